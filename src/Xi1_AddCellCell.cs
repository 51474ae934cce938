/*
 * Applies one gate's operation to the fish school when an object on layer 14 enters its trigger.
 * It then disables all four colliders of its cell so that the cell acts only once. Init must be
 * called after adding the component to set the symbol and count.
 */
using UnityEngine;

public class Xi1_AddCellCell : MonoBehaviour
{
    string symbol;
    int count;

    public void Init(string symbol, int count)
    {
        this.symbol = symbol;
        this.count = count;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 14)
        {
            return;
        }

        // The piece sits under "left" or "right", whose parent is the cell root.
        Transform tempCell = transform.parent.parent;

        tempCell.Find("left").Find("red").GetComponent<Collider>().enabled = false;
        tempCell.Find("left").Find("blue").GetComponent<Collider>().enabled = false;
        tempCell.Find("right").Find("red").GetComponent<Collider>().enabled = false;
        tempCell.Find("right").Find("blue").GetComponent<Collider>().enabled = false;

        // Symbols other than these four only disable the cell's colliders.
        if (symbol == "+")
        {
            Xi1_FishManager.Instance.GenerateFish(count);
            Xi1_Main.Instance.PlayAudio("得分");
        }
        else if (symbol == "-")
        {
            Xi1_FishManager.Instance.JianFish(count);
            Xi1_Main.Instance.PlayAudio("减分");
        }
        else if (symbol == "x")
        {
            Xi1_FishManager.Instance.ChengFish(count);
            Xi1_Main.Instance.PlayAudio("得分");
        }
        else if (symbol == "/")
        {
            Xi1_FishManager.Instance.ChuFish(count);
            Xi1_Main.Instance.PlayAudio("减分");
        }
    }

}
