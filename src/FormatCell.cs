/*
 * Unity component storing a cell's index, fish Transform and merge flag, all hidden from the
 * Inspector.
 */
using UnityEngine;

public class FormatCell : MonoBehaviour
{
    [HideInInspector]public int formatIndex;
    [HideInInspector]public Transform fish;
    [HideInInspector]public bool inMerge;
}
