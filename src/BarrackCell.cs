/*
 * Per-cell data fields, hidden in the Inspector and set from code.
 */
using UnityEngine;

public class BarrackCell : MonoBehaviour
{
    [HideInInspector]
    public string fishInfo;

    [HideInInspector]
    public int barrackIndex;
}
