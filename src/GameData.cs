/*
 * Loads the game's balance tables from a workbook built from Config.GameData and exposes each
 * table row as a public array on one shared instance. Awake stores the instance. Init must then be
 * called to build the WorkBook, after which each InitX method reads one named sheet and copies
 * fixed rows into arrays. Every reader uses the same layout: row 0 and column 0 of a sheet are
 * never read, and cell i of a row lands at index i - 1. GuanliManager copies one of these arrays
 * in its own Init, so GameData.Init has to run first.
 */
using FlexFramework.Excel;
using UnityEngine;

public class GameData : MonoBehaviour
{
    private static GameData instance;

    /// <summary>
    /// Set in Awake, so it is null before any GameData has awoken; if several exist, the last one
    /// to wake replaces the others.
    /// </summary>
    public static GameData Instance { get { return instance; } }

    /// <summary>
    /// Config.GameData is passed straight to the WorkBook constructor in Init, so it must be
    /// assigned before Init runs.
    /// </summary>
    public Config Config;

    /// <summary>
    /// Built in Init and only read by the InitX methods, each of which looks up its sheet by a name
    /// string.
    /// </summary>
    private WorkBook GameBook;

    /// <summary>
    /// These arrays are filled at runtime by Init rather than in the Inspector, and each stays null
    /// until its InitX method has run.
    /// </summary>
    [HideInInspector]
    public float[] yutangUpgradeExp;
    [HideInInspector]
    public int[] yutangUpgradeReward;

    [HideInInspector]
    public float[] shuicaoExp;
    [HideInInspector]
    public double[] shuicaoTizhong;
    [HideInInspector]
    public double[] shuicaoHealth;

    [HideInInspector]
    public double[] yuqunXiaohaoCount;

    [HideInInspector]
    public double[] yurouMax;

    [HideInInspector]
    public double[] banzhuanCount;
    [HideInInspector]
    public double[] banzhuanUpgradePrice;
    [HideInInspector]
    public double[] jiagongMax;

    [HideInInspector]
    public double[] chuanfuCount;
    [HideInInspector]
    public double[] chuanfuUpgradePrice;

    [HideInInspector]
    public double[] cishenXiaolv;
    [HideInInspector]
    public double[] cishenMax;
    [HideInInspector]
    public double[] cishenUpgradePrice;

    [HideInInspector]
    public double[] zhuyuXiaolv;
    [HideInInspector]
    public double[] zhuyuMax;
    [HideInInspector]
    public double[] zhuyuUpgradePrice;

    [HideInInspector]
    public double[] kaoyuXiaolv;
    [HideInInspector]
    public double[] kaoyuMax;
    [HideInInspector]
    public double[] kaoyuUpgradePrice;

    /// <summary>
    /// Rows 1 to 3 of the same sheet, so taskDiamond[k], taskType[k] and taskParam[k] all come from
    /// column k + 1 of that sheet.
    /// </summary>
    [HideInInspector]
    public int[] taskDiamond;
    [HideInInspector]
    public string[] taskType;
    [HideInInspector]
    public double[] taskParam;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Must run after Awake and after Config is set. It builds the workbook first, because every
    /// InitX call reads GameBook. The InitX calls only read GameBook and write their own fields, so
    /// their order among themselves does not matter. Calling Init again rebuilds the workbook and
    /// replaces every array with a new one.
    /// </summary>
    public void Init()
    {
        GameBook = new WorkBook(Config.GameData);
        InitYutang();
        InitShuicao();
        InitYuqun();
        InitYurou();
        InitBanzhuan();
        InitChuanfu();
        InitCishen();
        InitKaoyu();
        InitZhuyu();
        InitTask();
    }

    private void InitYutang()
    {
        // Row 1 of this sheet becomes the float array and row 2 the int array; row 0 is never
        // read.
        var sheet = GameBook["鱼塘等级"];
        var row1 = sheet[1];
        // Column 0 is skipped, so the array is one shorter than the row. For example, a row of 6
        // cells gives 5 values, with cell 1 at index 0, and a row with a single cell gives an
        // empty array.
        yutangUpgradeExp = new float[row1.Count - 1];
        for (int i = 1; i < row1.Count; i++)
        {
            yutangUpgradeExp[i - 1] = row1[i].Convert<float>();
        }
        var row2 = sheet[2];
        yutangUpgradeReward = new int[row2.Count - 1];
        for (int i = 1; i < row2.Count; i++)
        {
            yutangUpgradeReward[i - 1] = row2[i].Convert<int>();
        }
    }

    private void InitShuicao()
    {
        // Three rows of one sheet: row 1 is read as float, and rows 2 and 3 as double. Each array
        // is sized from its own row, so the lengths differ if the rows differ in length.
        var sheet = GameBook["水草"];
        var row1 = sheet[1];
        shuicaoExp = new float[row1.Count - 1];
        for (int i = 1; i < row1.Count; i++)
        {
            shuicaoExp[i - 1] = row1[i].Convert<float>();
        }
        var row2 = sheet[2];
        shuicaoTizhong = new double[row2.Count - 1];
        for (int i = 1; i < row2.Count; i++)
        {
            shuicaoTizhong[i - 1] = row2[i].Convert<double>();
        }
        var row3 = sheet[3];
        shuicaoHealth = new double[row3.Count - 1];
        for (int i = 1; i < row3.Count; i++)
        {
            shuicaoHealth[i - 1] = row3[i].Convert<double>();
        }
    }

    private void InitYuqun()
    {
        var sheet = GameBook["鱼群数量"];
        var row = sheet[1];
        // A single-row table, which GuanliManager indexes by purchase number to get each
        // purchase's price.
        yuqunXiaohaoCount = new double[row.Count-1];
        for (int i = 1; i < row.Count; i++)
        {
            yuqunXiaohaoCount[i-1] = row[i].Convert<double>();
        }
    }
    
    private void InitYurou()
    {
        var sheet = GameBook["鱼肉上限"];
        var row = sheet[1];
        yurouMax = new double[row.Count-1];
        for (int i = 1; i < row.Count; i++)
        {
            yurouMax[i-1] = row[i].Convert<double>();
        }
    }
    
    private void InitBanzhuan()
    {
        // Rows 1 to 3 go to banzhuanCount, banzhuanUpgradePrice and jiagongMax, all read from the
        // same sheet.
        var sheet = GameBook["搬砖工人"];
        var row1 = sheet[1];
        banzhuanCount = new double[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            banzhuanCount[i-1] = row1[i].Convert<double>();
        }
        var row2 = sheet[2];
        banzhuanUpgradePrice = new double[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            banzhuanUpgradePrice[i-1] = row2[i].Convert<double>();
        }
        var row3 = sheet[3];
        jiagongMax = new double[row3.Count-1];
        for (int i = 1; i < row3.Count; i++)
        {
            jiagongMax[i-1] = row3[i].Convert<double>();
        }
    }
    
    private void InitChuanfu()
    {
        var sheet = GameBook["船夫"];
        var row1 = sheet[1];
        chuanfuCount = new double[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            chuanfuCount[i-1] = row1[i].Convert<double>();
        }
        var row2 = sheet[2];
        chuanfuUpgradePrice = new double[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            chuanfuUpgradePrice[i-1] = row2[i].Convert<double>();
        }
    }
    
    private void InitCishen()
    {
        // InitCishen, InitZhuyu and InitKaoyu share one layout: row 1 goes to the Xiaolv array,
        // row 2 to the Max array and row 3 to the UpgradePrice array.
        var sheet = GameBook["刺身工厂"];
        var row1 = sheet[1];
        cishenXiaolv = new double[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            cishenXiaolv[i-1] = row1[i].Convert<double>();
        }
        var row2 = sheet[2];
        cishenMax = new double[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            cishenMax[i-1] = row2[i].Convert<double>();
        }
        var row3 = sheet[3];
        cishenUpgradePrice = new double[row3.Count-1];
        for (int i = 1; i < row3.Count; i++)
        {
            cishenUpgradePrice[i-1] = row3[i].Convert<double>();
        }
    }

    private void InitZhuyu()
    {
        var sheet = GameBook["煮鱼工厂"];
        var row1 = sheet[1];
        zhuyuXiaolv = new double[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            zhuyuXiaolv[i-1] = row1[i].Convert<double>();
        }
        var row2 = sheet[2];
        zhuyuMax = new double[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            zhuyuMax[i-1] = row2[i].Convert<double>();
        }
        var row3 = sheet[3];
        zhuyuUpgradePrice = new double[row3.Count-1];
        for (int i = 1; i < row3.Count; i++)
        {
            zhuyuUpgradePrice[i-1] = row3[i].Convert<double>();
        }
    }

    private void InitKaoyu()
    {
        var sheet = GameBook["烤鱼工厂"];
        var row1 = sheet[1];
        kaoyuXiaolv = new double[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            kaoyuXiaolv[i-1] = row1[i].Convert<double>();
        }
        var row2 = sheet[2];
        kaoyuMax = new double[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            kaoyuMax[i-1] = row2[i].Convert<double>();
        }
        var row3 = sheet[3];
        kaoyuUpgradePrice = new double[row3.Count-1];
        for (int i = 1; i < row3.Count; i++)
        {
            kaoyuUpgradePrice[i-1] = row3[i].Convert<double>();
        }
    }
    
    private void InitTask()
    {
        // Row 2 is read as strings, while rows 1 and 3 are numeric.
        var sheet = GameBook["主线任务"];
        var row1 = sheet[1];
        taskDiamond = new int[row1.Count-1];
        for (int i = 1; i < row1.Count; i++)
        {
            taskDiamond[i-1] = row1[i].Convert<int>();
        }
        var row2 = sheet[2];
        taskType = new string[row2.Count-1];
        for (int i = 1; i < row2.Count; i++)
        {
            taskType[i-1] = row2[i].Convert<string>();
        }
        var row3 = sheet[3];
        taskParam = new double[row3.Count-1];
        for (int i = 1; i < row3.Count; i++)
        {
            taskParam[i-1] = row3[i].Convert<double>();
        }
    }
}
