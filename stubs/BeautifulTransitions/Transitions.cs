// Stand-in for the BeautifulTransitions plug-in: a transition that covers the screen (out) or uncovers
// it (in) over frames, taking its out or in time, the wipe screen with its in and out settings, and
// the helper that gives the longest out time.
using System.Collections.Generic;
using BeautifulTransitions.Scripts.Transitions.Components;
using UnityEngine;

namespace BeautifulTransitions.Scripts.Transitions
{
    public static class TransitionHelper
    {
        public static float GetTransitionOutTime(List<TransitionBase> transitions)
        {
            float longest = 0;
            foreach (TransitionBase t in transitions) longest = Mathf.Max(longest, t.OutTime);
            return longest;
        }
    }
}

namespace BeautifulTransitions.Scripts.Transitions.Components
{
    public abstract class TransitionBase : MonoBehaviour
    {
        public float InTime = 1f, OutTime = 1f;
        /// <summary>How much of the screen is covered, 0 to 1.</summary>
        public float Progress { get; private set; }
        public bool Covered => target == 1 && Progress == 1;
        float from, target, start, duration;

        public void InitTransitionOut() => Progress = target = 0;
        public void TransitionOut() => Begin(1, OutTime);
        public void TransitionIn() => Begin(0, InTime);

        void Begin(float to, float time)
        {
            from = Progress;
            target = to;
            start = Time.time;
            duration = time;
        }

        void Update()
        {
            if (Progress == target) return;
            Progress = Time.time >= start + duration - 1e-5f ? target : Mathf.Lerp(from, target, (Time.time - start) / duration);
        }
    }
}

namespace BeautifulTransitions.Scripts.Transitions.Components.Screen
{
    public class WipeScreen : TransitionBase
    {
        public class Config
        {
            public Color Color = Color.white;
            public Texture2D Texture, MaskTexture;
        }

        public Config InConfig = new Config(), OutConfig = new Config();
    }
}
