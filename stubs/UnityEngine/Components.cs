// Stand-in for Unity's audio, animation, particle and rendering components and assets: each records
// what the game tells it (clip, volume, triggers, colours, sprites, text), so that the host can show it.
// Art is blank: a Sprite, AudioClip, Material or Texture2D is a named placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Texture2D : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>The shader's float properties the game set.</summary>
        public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => Floats[name] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool mute, loop;
        /// <summary>Every clip this source was told to play, in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null) Played.Add(clip);
        }

        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly HashSet<string> triggers = new HashSet<string>();
        /// <summary>The last trigger set.</summary>
        public string LastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            LastTrigger = name;
        }

        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule(this);

        // Unity's MainModule writes through to its particle system.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Cubic Hermite between the two keys round t, as Unity evaluates it; clamped outside.
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (t > keys[i + 1].time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Host: the scene registers the objects that Resources.Load finds under a path.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static Object Load(string path) => assets.TryGetValue(path, out var o) ? o : null;
    }

    public static class Handheld
    {
        /// <summary>How many times the device was told to vibrate.</summary>
        public static int VibrateCount { get; internal set; }
        public static void Vibrate()
        {
            VibrateCount++;
            Console.WriteLine("[device] vibrate");
        }
    }
}
