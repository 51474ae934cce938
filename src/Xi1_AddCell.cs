/*
 * Builds a row of gate cells from a fixed level table at start, each cell offering a left and a
 * right choice. InitLevel fills levelList with "symbol_number" pairs. GenerateCell then spawns one
 * cell prefab per row, spaced along forward, colours and labels each side, and fits every side
 * piece with a Xi1_AddCellCell, a kinematic Rigidbody and a trigger BoxCollider so that passing
 * through it applies its operation. InitLevel must run before GenerateCell, which indexes
 * levelList directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class Xi1_AddCell : MonoBehaviour
{
    public GameObject cell;
    public Transform cellPos;

    float distance;
    /// <summary>
    /// One entry per cell; each inner list holds the left token, then the right token, each a
    /// symbol and a number joined by an underscore.
    /// </summary>
    List<List<string>> levelList;

    void Start()
    {
        InitLevel();
        // Gap in world units between consecutive cells; with 50, cell 3 sits 150 units ahead of
        // cellPos.
        distance = 50;

        // The count must not exceed the rows in levelList, which holds seven.
        GenerateCell(7);
    }

    void GenerateCell(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Transform tempCell = Instantiate(cell, cellPos).transform;
            // The cell is parented under cellPos, then placed in world space so the spacing is
            // measured from cellPos.
            tempCell.position = cellPos.position + (Vector3.forward * distance * i);

            // Splitting "+_10" yields "+" and "10"; the second part is parsed as an int further
            // down, so every token needs a numeric number part.
            string leftSymbol = levelList[i][0].Split('_')[0];
            string leftNumber = levelList[i][0].Split('_')[1];
            string rightSymbol = levelList[i][1].Split('_')[0];
            string rightNumber = levelList[i][1].Split('_')[1];

            // "+" and "x" show the blue piece and any other symbol shows the red one, so exactly
            // one piece of each side's pair is active.
            bool isLeftBlue = (leftSymbol == "+" || leftSymbol == "x");
            bool isRightBlue = (rightSymbol == "+" || rightSymbol == "x");

            tempCell.Find("left").Find("red").gameObject.SetActive(!isLeftBlue);
            tempCell.Find("left").Find("blue").gameObject.SetActive(isLeftBlue);

            tempCell.Find("right").Find("red").gameObject.SetActive(!isRightBlue);
            tempCell.Find("right").Find("blue").gameObject.SetActive(isRightBlue);

            // "/" is shown as the division sign, while the symbol stored on the piece stays "/".
            if (leftSymbol == "/")
            {
                tempCell.Find("left").Find("text").GetComponent<TextMesh>().text = "÷" + leftNumber;
            }
            else
            {
                tempCell.Find("left").Find("text").GetComponent<TextMesh>().text = leftSymbol + leftNumber;
            }
            if (rightSymbol == "/")
            {
                tempCell.Find("right").Find("text").GetComponent<TextMesh>().text = "÷" + rightNumber;
            }
            else
            {
                tempCell.Find("right").Find("text").GetComponent<TextMesh>().text = rightSymbol + rightNumber;
            }

            // Both pieces get the handler, but only the active one can register hits.
            tempCell.Find("left").Find("red").gameObject.AddComponent<Xi1_AddCellCell>().Init(leftSymbol, int.Parse(leftNumber));
            tempCell.Find("left").Find("blue").gameObject.AddComponent<Xi1_AddCellCell>().Init(leftSymbol, int.Parse(leftNumber));
            tempCell.Find("right").Find("red").gameObject.AddComponent<Xi1_AddCellCell>().Init(rightSymbol, int.Parse(rightNumber));
            tempCell.Find("right").Find("blue").gameObject.AddComponent<Xi1_AddCellCell>().Init(rightSymbol, int.Parse(rightNumber));

            // A kinematic body lets the trigger fire without physics moving the piece.
            tempCell.Find("left").Find("red").gameObject.AddComponent<Rigidbody>().isKinematic = true;
            tempCell.Find("left").Find("blue").gameObject.AddComponent<Rigidbody>().isKinematic = true;
            tempCell.Find("right").Find("red").gameObject.AddComponent<Rigidbody>().isKinematic = true;
            tempCell.Find("right").Find("blue").gameObject.AddComponent<Rigidbody>().isKinematic = true;

            tempCell.Find("left").Find("red").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            tempCell.Find("left").Find("blue").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            tempCell.Find("right").Find("red").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            tempCell.Find("right").Find("blue").gameObject.AddComponent<BoxCollider>().isTrigger = true;
        }
    }

    void InitLevel()
    {
        levelList = new List<List<string>>()
        {
            new List<string> { "+_5", "x_2" },
            new List<string> { "x_3", "-_1" },
            new List<string> { "+_10", "+_4" },
            new List<string> { "x_2", "+_15" },
            new List<string> { "/_3", "-_12" },
            new List<string> { "+_21", "+_12" },
            new List<string> { "/_1", "/_2" }
        };
    }

}
