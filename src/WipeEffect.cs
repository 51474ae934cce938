/*
 * Plays a screen wipe that covers the view, runs a caller's action while the view is covered, and
 * then uncovers it. Start gives both directions of the WipeScreen a white color and the same
 * overlay and mask textures, and Awake exposes the component as Instance.
 */
using System.Collections;
using System.Collections.Generic;
using BeautifulTransitions.Scripts.Transitions;
using BeautifulTransitions.Scripts.Transitions.Components;
using BeautifulTransitions.Scripts.Transitions.Components.Screen;
using UnityEngine;
using UnityEngine.UI;

public class WipeEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
        wipeScreen.InConfig.Color = Color.white;
        wipeScreen.OutConfig.Color = Color.white;
        wipeScreen.InConfig.Texture = overlayTexture;
        wipeScreen.OutConfig.Texture = overlayTexture;
        wipeScreen.InConfig.MaskTexture = wipeTexture;
        wipeScreen.OutConfig.MaskTexture = wipeTexture;
	}
    static WipeEffect instance;
    public static WipeEffect Instance { get => instance; }

    public WipeScreen wipeScreen;
    public Texture2D overlayTexture;
    public Texture2D wipeTexture;
    private void Awake()
    {
        instance = this;
    }

    public void StartWipe(System.Action action)
    {
        StartCoroutine(Wipe(wipeScreen,action));
    }

    IEnumerator Wipe(TransitionBase transitionBase,System.Action action)
    {
        List<TransitionBase> transitions = new List<TransitionBase>();
        transitions.Add(transitionBase);
        // The wait matches the out transition's own length, so action runs once the screen is
        // fully covered; the extra 0.5 s keeps it covered before TransitionIn.
        float timeToGo = TransitionHelper.GetTransitionOutTime(transitions);
        transitionBase.InitTransitionOut();
        transitionBase.TransitionOut();
        yield return new WaitForSeconds(timeToGo);
        action();
        yield return new WaitForSeconds(0.5f);
        transitionBase.TransitionIn();
    }
}
