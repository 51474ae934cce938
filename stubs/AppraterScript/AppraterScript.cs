// Stand-in for the app-rating plug-in (AppraterScript): prints that the rating popup was asked for.
using UnityEngine;

public static class AppraterScript
{
    public static void ShowRaterPopup() => Debug.Log("rating popup asked for");
}
