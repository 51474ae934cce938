/*
 * Singleton helper that reports whether a screen point lies over UI, by raycasting a synthetic
 * pointer event through the current EventSystem.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class UIPenetrate : MonoBehaviour
{

    private static UIPenetrate instance;
    public static UIPenetrate Instance => instance;
    void Awake()
    {
        instance = this;
    }


    /// <summary>
    /// 检测点击的ui是否可以穿透
    /// </summary>
    /// <param name="screenPosition">鼠标位置</param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        // Needs EventSystem.current to exist; the pointer event carries only the position, which
        // is all the raycasters need.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Hit order is ignored; any raycast target hit, interactive or not, returns true, and no
        // hit returns false.
        return results.Count > 0;
    }
}
