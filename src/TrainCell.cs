/*
 * Unity component that holds a fish name, a star value and a UI flag, all set through Init.
 */
using UnityEngine;

public class TrainCell : MonoBehaviour
{
    [HideInInspector]
    public string fishName;

    [HideInInspector]
    public int fishStar;

    [HideInInspector]
    public bool isUi;

    /// <summary>
    /// Overwrites all three fields at once and does no checks on the values.
    /// </summary>
    public void Init(string fishName, int fishStar, bool isUi)
    {
        this.fishName = fishName;
        this.fishStar = fishStar;
        this.isUi = isUi;
    }
}
