/*
 * Shows exactly one of two object bundles; at startup the basic bundle is shown and the toggle is
 * set off and made non-interactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class DOTSToggleUI : MonoBehaviour
{
    public GameObject DOTSBundle, BasicBundle;
    public Toggle dotsToggle;

    private void Awake()
    {
        SetDOTSEnabled(false);

        dotsToggle.interactable = false;
        dotsToggle.isOn = false;
    }

    public void SetDOTSEnabled(bool dots)
    {
        DOTSBundle.SetActive(dots);
        BasicBundle.SetActive(!dots);
    }
}
