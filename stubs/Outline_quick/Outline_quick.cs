// Stand-in for the Outline_quick plug-in: the outline component, keeping the colour and width it is given.
using UnityEngine;

public class Outline_quick : MonoBehaviour
{
    public Color OutlineColor = Color.white;
    public float OutlineWidth = 2f;
}
