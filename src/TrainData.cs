/*
 * Holds three lookup tables of training setups, all keyed by the same thirty string keys, and
 * exposes them through a static instance set in Awake. Init must run after Awake and before any
 * table is read, since until then all three public fields are null. Each Init helper fills a local
 * dictionary from literal data and assigns it to its field only once it is complete. A second Init
 * therefore swaps in fresh dictionaries rather than appending to the old ones. The int lists, name
 * lists and enemy strings are stored as plain data, and nothing in this class checks or parses
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainData : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance. It stays null until some TrainData runs Awake, and if several
    /// such components wake, the last one to do so is the value kept.
    /// </summary>
    private static TrainData instance;
    public static TrainData Instance => instance;

    /// <summary>
    /// Maps each key to a list of integers. Under a shared name stem the entries ending in 1 and 2
    /// hold identical lists, except for 咸鱼步兵 and 鱼法师.
    /// </summary>
    public Dictionary<string, List<int>> trainFormatDic;
    /// <summary>
    /// Maps each key to a list of unit names, each ending in an underscore and a number. A List
    /// keeps duplicates, so a name written three times stays three separate entries.
    /// </summary>
    public Dictionary<string, List<string>> trainFishDic;
    /// <summary>
    /// Maps each key to entries of the form name_number_number, kept as whole strings.
    /// </summary>
    public Dictionary<string, List<string>> trainEnemyDic;
    private void Awake()
    {
        // Overwrites any earlier value and does not build the tables, so the dictionaries remain
        // null until Init is called.
        instance = this;        
    }

    /// <summary>
    /// Fills the three tables one after another. None of the helpers reads another's result, so
    /// their order does not change the outcome. Calling Init again replaces all three dictionaries
    /// with new instances holding the same data.
    /// </summary>
    public void Init()
    {
        InitFormatDic();
        InitFishDic();
        InitEnemyDic();
    }

    /// <summary>
    /// Builds trainFormatDic. From the 6-entry list on, each longer list begins with the whole
    /// previous one, so the sizes go 1, 6, 9, 12, 20, 25. For example, the 9-entry list is
    /// 3,4,5,10,11,12 followed by 17,18,19.
    /// </summary>
    private void InitFormatDic()
    {
        Dictionary<string, List<int>> formatDic = new Dictionary<string, List<int>>();
        //鱼列阵初始数据
        formatDic.Add("咸鱼步兵1", new List<int>{ 4 });
        // Dictionary.Add throws ArgumentException on a repeated key, so every key added here must
        // be new. All thirty keys in this method are distinct.
        formatDic.Add("咸鱼步兵2", new List<int>{ 3, 4, 5, 10, 11, 12});
        formatDic.Add("咸鱼弓兵1", new List<int>{ 3, 4, 5, 10, 11, 12 });
        formatDic.Add("咸鱼弓兵2", new List<int>{ 3, 4, 5, 10, 11, 12});
        formatDic.Add("咸鱼盾兵1", new List<int>{3,4,5,10,11,12});
        formatDic.Add("咸鱼盾兵2", new List<int>{3, 4, 5, 10, 11, 12});
        formatDic.Add("咸鱼炸弹兵1", new List<int>{3,4,5,10,11,12,17,18,19 });
        formatDic.Add("咸鱼炸弹兵2", new List<int>{3,4,5,10,11,12,17,18,19});
        formatDic.Add("鱼法师1", new List<int>{3, 4, 5, 10, 11, 12, 17, 18, 19});
        formatDic.Add("鱼法师2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26});
        formatDic.Add("鱼刺客1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26});
        formatDic.Add("鱼刺客2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26});
        // The 20-entry list appends 2,9,16,23 and then 6,13,20,27 after the 12 entries above, so
        // its values are not in ascending order.
        formatDic.Add("巨型鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        formatDic.Add("巨型鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        formatDic.Add("投石鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        formatDic.Add("投石鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        formatDic.Add("自爆鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        formatDic.Add("自爆鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27});
        // This 25-entry list is shared by the last twelve keys and adds 30 through 34 at its end.
        formatDic.Add("死灵法师1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("死灵法师2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("鱼骑士1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("鱼骑士2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("鱼奶妈1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("鱼奶妈2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("寒冰鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("寒冰鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("剑圣鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("剑圣鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("烈焰鱼1", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        formatDic.Add("烈焰鱼2", new List<int>{3,4,5,10,11,12,17,18,19,24,25,26,2,9,16,23,6,13,20,27,30,31,32,33,34});
        // The field is assigned only after every Add has succeeded, so it never holds a
        // half-filled table. If an Add threw, the field would keep its previous value.
        trainFormatDic = formatDic;
        
    }
    /// <summary>
    /// Builds trainFishDic with the same thirty keys as the format table. For every key, the name
    /// list is no longer than the int list under that key; for example, 咸鱼盾兵2 holds five names
    /// against six integers.
    /// </summary>
    private void InitFishDic()
    {
        var fishDic = new Dictionary<string, List<string>>();
        //鱼列阵初始数据
        fishDic.Add("咸鱼步兵1", new List<string>{ "咸鱼步兵_1" });
        // The repeated name is kept three times, so this list has three entries.
        fishDic.Add("咸鱼步兵2", new List<string>{ "咸鱼步兵_1", "咸鱼步兵_1", "咸鱼步兵_1"});
        fishDic.Add("咸鱼弓兵1", new List<string>{ "咸鱼弓兵_1" });
        fishDic.Add("咸鱼弓兵2", new List<string>{"咸鱼弓兵_1", "咸鱼弓兵_1", "咸鱼步兵_1"});
        fishDic.Add("咸鱼盾兵1", new List<string>{"咸鱼步兵_1", "咸鱼盾兵_1", "咸鱼盾兵_1", "咸鱼弓兵_1"});
        fishDic.Add("咸鱼盾兵2", new List<string>{"咸鱼盾兵_1", "咸鱼盾兵_1", "咸鱼盾兵_1", "咸鱼弓兵_1","咸鱼弓兵_1"});
        fishDic.Add("咸鱼炸弹兵1", new List<string>{"咸鱼炸弹兵_1", "咸鱼步兵_2", "咸鱼炸弹兵_1"});
        fishDic.Add("咸鱼炸弹兵2", new List<string>{"咸鱼步兵_1", "咸鱼步兵_1", "咸鱼弓兵_1","咸鱼炸弹兵_1","咸鱼炸弹兵_1"});
        fishDic.Add("鱼法师1", new List<string>{"鱼法师_1", "鱼法师_1"});
        fishDic.Add("鱼法师2", new List<string>{"鱼法师_2","鱼法师_2","鱼法师_1"});
        fishDic.Add("鱼刺客1", new List<string>{"鱼刺客_1", "咸鱼步兵_1", "咸鱼步兵_1"});
        fishDic.Add("鱼刺客2", new List<string>{"鱼刺客_1", "鱼刺客_1", "鱼刺客_1","咸鱼步兵_1"});
        fishDic.Add("巨型鱼1", new List<string>{"巨型鱼_1","咸鱼弓兵_1","咸鱼弓兵_1"});
        fishDic.Add("巨型鱼2", new List<string>{"巨型鱼_1", "咸鱼盾兵_1","咸鱼弓兵_1","鱼法师_1"});
        fishDic.Add("投石鱼1", new List<string>{"咸鱼步兵_2", "咸鱼步兵_2", "咸鱼步兵_2","投石鱼_2"});
        fishDic.Add("投石鱼2", new List<string>{"投石鱼_2",  "咸鱼盾兵_2", "咸鱼盾兵_1", "咸鱼盾兵_1"});
        fishDic.Add("自爆鱼1", new List<string>{"自爆鱼_2", "咸鱼步兵_2"});
        fishDic.Add("自爆鱼2", new List<string>{"自爆鱼_2", "咸鱼步兵_2", "咸鱼弓兵_2","咸鱼步兵_2"});
        fishDic.Add("死灵法师1", new List<string>{"死灵法师_1","死灵法师_1","咸鱼盾兵_1"});
        fishDic.Add("死灵法师2", new List<string>{"死灵法师_2","死灵法师_1","咸鱼弓兵_2","咸鱼弓兵_2","咸鱼弓兵_2"});
        fishDic.Add("鱼骑士1", new List<string>{"鱼骑士_2"});
        fishDic.Add("鱼骑士2", new List<string>{"鱼骑士_2","咸鱼盾兵_1","咸鱼炸弹兵_2"});
        fishDic.Add("鱼奶妈1", new List<string>{"鱼奶妈_1", "鱼奶妈_1","巨型鱼_1"});
        fishDic.Add("鱼奶妈2", new List<string>{"鱼奶妈_2", "咸鱼步兵_2", "巨型鱼_2","咸鱼炸弹兵_2"});
        fishDic.Add("寒冰鱼1", new List<string>{"寒冰鱼_1"});
        fishDic.Add("寒冰鱼2", new List<string>{"寒冰鱼_1", "咸鱼盾兵_2", "咸鱼盾兵_2"});
        fishDic.Add("剑圣鱼1", new List<string>{"剑圣鱼_1"});
        fishDic.Add("剑圣鱼2", new List<string>{"剑圣鱼_1", "剑圣鱼_1"});
        fishDic.Add("烈焰鱼1", new List<string>{"烈焰鱼_1","咸鱼盾兵_2"});
        fishDic.Add("烈焰鱼2", new List<string>{"烈焰鱼_1","烈焰鱼_1","巨型鱼_1"});
        trainFishDic = fishDic;
        
    }
    /// <summary>
    /// Builds trainEnemyDic with the same thirty keys. Each entry is a unit name followed by two
    /// numbers, all separated by underscores, and the strings are stored whole without being split.
    /// </summary>
    private void InitEnemyDic()
    {
        var enemyDic = new Dictionary<string, List<string>>();
        // Here the name is 咸鱼弓兵 and the two numbers are 0 and 3.
        enemyDic.Add("咸鱼步兵1", new List<string>{"咸鱼弓兵_0_3"});
        enemyDic.Add("咸鱼步兵2", new List<string>{"咸鱼弓兵_0_2", "咸鱼弓兵_1_3", "咸鱼弓兵_0_4"});
        enemyDic.Add("咸鱼弓兵1", new List<string>{"咸鱼步兵_1_3" });
        enemyDic.Add("咸鱼弓兵2", new List<string>{"咸鱼步兵_1_2", "咸鱼步兵_1_3", "咸鱼步兵_1_4","咸鱼步兵_1_10"});
        enemyDic.Add("咸鱼盾兵1", new List<string>{"咸鱼弓兵_1_2", "咸鱼弓兵_1_3", "咸鱼弓兵_1_4"});
        enemyDic.Add("咸鱼盾兵2", new List<string>{"咸鱼步兵_1_2", "咸鱼步兵_1_3", "咸鱼步兵_1_4","咸鱼弓兵_1_9","咸鱼弓兵_1_10"});
        enemyDic.Add("咸鱼炸弹兵1", new List<string>{"咸鱼弓兵_1_2","咸鱼弓兵_1_3", "咸鱼弓兵_1_9","咸鱼弓兵_1_10"});
        enemyDic.Add("咸鱼炸弹兵2", new List<string>{"咸鱼步兵_1_3", "咸鱼弓兵_1_9", "咸鱼弓兵_1_10", "咸鱼弓兵_1_11","咸鱼弓兵_1_17"});
        enemyDic.Add("鱼法师1", new List<string>{"咸鱼步兵_1_3", "咸鱼步兵_1_10","咸鱼步兵_1_17", "咸鱼步兵_1_24"});
        // This initializer spans two source lines and yields nine entries.
        enemyDic.Add("鱼法师2", new List<string>{"咸鱼步兵_1_3","咸鱼步兵_1_10","咸鱼步兵_1_17", "咸鱼步兵_1_2",
            "咸鱼步兵_1_9","咸鱼步兵_1_16", "咸鱼步兵_1_4","咸鱼步兵_1_11","咸鱼步兵_1_18"});
        enemyDic.Add("鱼刺客1", new List<string>{"咸鱼步兵_1_3","咸鱼步兵_1_4","咸鱼弓兵_1_17"});
        enemyDic.Add("鱼刺客2", new List<string>{"咸鱼步兵_1_2", "咸鱼步兵_1_4", "咸鱼弓兵_2_16", "咸鱼弓兵_2_17", "咸鱼弓兵_2_18"});
        enemyDic.Add("巨型鱼1", new List<string>{"咸鱼步兵_2_2","咸鱼步兵_2_3","咸鱼步兵_2_4"});
        enemyDic.Add("巨型鱼2", new List<string>{"咸鱼盾兵_1_2", "咸鱼盾兵_1_3", "咸鱼盾兵_1_4", "咸鱼炸弹兵_1_17"});
        enemyDic.Add("投石鱼1", new List<string>{"咸鱼步兵_2_2","咸鱼步兵_2_3","咸鱼步兵_2_4","咸鱼步兵_2_5"});
        enemyDic.Add("投石鱼2", new List<string>{"咸鱼盾兵_2_2", "咸鱼盾兵_2_3", "咸鱼盾兵_2_4", "咸鱼炸弹兵_2_10"});
        enemyDic.Add("自爆鱼1", new List<string>{"咸鱼步兵_2_3", "巨型鱼_1_2","咸鱼弓兵_2_10"});
        enemyDic.Add("自爆鱼2", new List<string>{"咸鱼步兵_2_3", "咸鱼步兵_2_4", "鱼刺客_2_16", "鱼刺客_2_17"});
        enemyDic.Add("死灵法师1", new List<string>{"咸鱼盾兵_1_2","咸鱼盾兵_1_3","咸鱼盾兵_1_4"});
        enemyDic.Add("死灵法师2", new List<string>{"咸鱼弓兵_2_2", "咸鱼弓兵_2_3", "咸鱼弓兵_2_9", "咸鱼弓兵_2_10", "咸鱼弓兵_2_11"});
        enemyDic.Add("鱼骑士1", new List<string>{"咸鱼步兵_2_2", "咸鱼步兵_2_3", "咸鱼步兵_2_4"});
        enemyDic.Add("鱼骑士2", new List<string>{"咸鱼步兵_2_2", "咸鱼步兵_2_3", "咸鱼步兵_2_4", "咸鱼弓兵_2_9", "咸鱼弓兵_2_10"});
        enemyDic.Add("鱼奶妈1", new List<string>{"咸鱼步兵_2_2", "咸鱼步兵_2_3", "咸鱼步兵_2_4"});
        // A trailing comma after the last element is allowed in a collection initializer and adds
        // no empty entry, so this list has six items.
        enemyDic.Add("鱼奶妈2", new List<string>{"咸鱼弓兵_2_2", "咸鱼弓兵_2_3", "咸鱼弓兵_2_4","鱼刺客_2_16", "鱼刺客_2_17", "鱼刺客_2_18",});
        enemyDic.Add("寒冰鱼1", new List<string>{"巨型鱼_2_10"});
        enemyDic.Add("寒冰鱼2", new List<string>{"鱼骑士_1_3","鱼法师_1_19","鱼法师_1_15"});
        enemyDic.Add("剑圣鱼1", new List<string>{"咸鱼步兵_2_2","咸鱼步兵_2_3","咸鱼步兵_2_4",
            "咸鱼步兵_2_10"});
        enemyDic.Add("剑圣鱼2", new List<string>{"咸鱼步兵_2_2","咸鱼步兵_2_3","咸鱼步兵_2_4",
            "咸鱼步兵_2_10", "咸鱼盾兵_2_9","咸鱼盾兵_2_11", "咸鱼盾兵_2_16","咸鱼盾兵_2_17", "咸鱼盾兵_2_18"});
        enemyDic.Add("烈焰鱼1", new List<string>{"咸鱼盾兵_2_2","咸鱼盾兵_2_3","咸鱼盾兵_2_4", "咸鱼盾兵_2_9",
            "咸鱼盾兵_2_10", "咸鱼盾兵_2_11"});
        // This twelve-entry list is the longest in the enemy table and also ends with a trailing
        // comma that adds nothing.
        enemyDic.Add("烈焰鱼2", new List<string>{"咸鱼盾兵_2_2","咸鱼盾兵_2_3","咸鱼盾兵_2_4", "咸鱼盾兵_2_9",
            "咸鱼盾兵_2_10", "咸鱼盾兵_2_11", "咸鱼盾兵_2_16", "咸鱼盾兵_2_17", "咸鱼盾兵_2_18",
            "咸鱼盾兵_2_23", "咸鱼盾兵_2_24","咸鱼盾兵_2_25",});
        // Like the other two tables, this one is assigned only after the whole dictionary has been
        // built.
        trainEnemyDic = enemyDic;
        
    }
}
