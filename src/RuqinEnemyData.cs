using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy line-ups of the 110 defence levels: row r is level r+1, each entry "name_star_slot" as in
/// TrainData's enemy table, the slot a 1-based child of EnemyFormat.
/// </summary>
public class RuqinEnemyData : MonoBehaviour
{
    private static RuqinEnemyData instance;
    public static RuqinEnemyData Instance => instance;

    public List<List<string>> enemyDic;

    private void Awake()
    {
        instance = this;
        InitEnemyDic();
    }

    /// <summary>
    /// Level L brings 1 + L/5 enemies of star L/20, drawn from the first 1 + L/10 kinds in the
    /// order the player unlocks them. Slots fill the middle column of the grid (rows of 5) first, then
    /// the columns beside it.
    /// </summary>
    private void InitEnemyDic()
    {
        string[] names = { "咸鱼步兵", "咸鱼弓兵", "鱼刺客", "咸鱼炸弹兵", "咸鱼盾兵", "鱼法师", "巨型鱼", "自爆鱼",
            "投石鱼", "死灵法师", "鱼奶妈", "鱼骑士" };
        int[] slots = { 3, 8, 13, 18, 23, 2, 7, 12, 17, 22, 4, 9, 14, 19, 24, 1, 6, 11, 16, 21, 5, 10, 15 };
        enemyDic = new List<List<string>>();
        for (int level = 1; level <= 110; level++)
        {
            var enemies = new List<string>();
            for (int i = 0; i < 1 + level / 5; i++)
            {
                enemies.Add(names[(level + i) % (1 + level / 10)] + "_" + level / 20 + "_" + slots[i]);
            }
            enemyDic.Add(enemies);
        }
    }
}
