/*
 * Builds the defence arena of the main scene in code and hands what it builds to the manager
 * components on the managers object. BuildRuqin lays out world nodes around the offset R: entry
 * points, camera poses, the player's nine 2x2 blocks, the 25-slot enemy grid, the 35-slot training
 * grid and a drag plane. It then fills the canvas and prefabs through BuildRuqinCanvas,
 * BuildFishBook, BuildTraining and BuildRuqinPrefabs, in that order. Those steps write into fields
 * of FishBookManager, TrainManager, FormatManager, RuqinManager and BarrackManager, so each of
 * those components must already sit on managers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The defence half of the main scene: the arena (Ruqin) far from the pond, its cameras, the arena,
/// barrack, training and fish-book UI, and the fish and effect prefabs.
/// </summary>
public static partial class MainScene
{
    // The arena lies far from the pond, so the pond camera never sees its cells.
    static readonly Vector3 R = new Vector3(300, 0, 0);

    // In InitName's order: the key, the unit's class name, units per star, whether fish_red/fish_blue
    // carry 武器 and 披风.
    static readonly (string key, string unit, bool squad, bool weapon, bool cape)[] fishKinds =
    {
        ("咸鱼步兵", "步兵", true, false, false), ("咸鱼弓兵", "弓兵", true, true, false),
        ("咸鱼盾兵", "盾兵", true, true, false), ("咸鱼炸弹兵", "炸弹兵", false, false, false),
        ("鱼法师", "法师", false, true, true), ("鱼刺客", "刺客", true, true, false),
        ("巨型鱼", "巨型鱼", false, true, false), ("投石鱼", "投石鱼", false, false, false),
        ("自爆鱼", "自爆鱼", true, false, false), ("死灵法师", "死灵法师", false, true, false),
        ("鱼骑士", "鱼骑士", false, false, false), ("鱼奶妈", "鱼奶妈", true, false, false),
        ("寒冰鱼", "寒冰鱼", true, true, false), ("剑圣鱼", "剑圣鱼", false, true, false),
        ("烈焰鱼", "烈焰鱼", false, true, false),
    };

    /// <summary>
    /// The arena root is placed at R, but only some nodes add R: personEnterPos is set to world
    /// (40, 0, -35) as given, while personPos is R + (-8, -10, -12) = (292, -10, -12).
    /// </summary>
    static void BuildRuqin(Transform managers, Transform canvas)
    {
        Transform ruqin = SceneKit.Root("Ruqin").At(R.x, R.y, R.z);
        managers.GetComponent<RuqinManager>().ruqinTrans = ruqin;
        ruqin.Node("personEnterPos").position = new Vector3(40, 0, -35);
        ruqin.Node("personPos").position = R + new Vector3(-8, -10, -12);
        ruqin.Node("PsParent");
        // The three camera poses are separate roots at height 40, tilted 60 degrees down, that
        // differ only in z: 0, -8 and 10.
        SceneKit.Root("ruqinCamera1Pos").At(R.x, 40, R.z).localEulerAngles = new Vector3(60, 0, 0);
        SceneKit.Root("ruqinCamera2Pos").At(R.x, 40, R.z - 8).localEulerAngles = new Vector3(60, 0, 0);
        SceneKit.Root("ruqinCamera3Pos").At(R.x, 40, R.z + 10).localEulerAngles = new Vector3(60, 0, 0);

        Transform scene = ruqin.Node("Scene");
        // Nine blocks of 2x2 cells on layer 14; FormatManager adds each cell's FormatCell.
        Transform format = scene.Node("Format"), unlock = scene.Node("FormatUnlock"), unlockText = scene.Node("FormatUnlockText");
        for (int b = 0; b < 9; b++)
        {
            Transform block = format.Node("block" + b);
            // Blocks form a 3x3 grid 5 units apart, with b % 3 the column and b / 3 the row. Block
            // 0 centres at (286.25, 0, -5), block 4 at (291.25, 0, 0) and block 8 at (296.25, 0,
            // 5).
            Vector3 centre = R + new Vector3(-15 + 5 * (b % 3) + 1.25f, 0, -6.25f + 5 * (b / 3) + 1.25f);
            for (int r = 0; r < 2; r++)
                for (int c = 0; c < 2; c++)
                {
                    Transform cell = block.Node("cell" + (r * 2 + c));
                    // Cells sit 1.25 to either side of the centre, so neighbours are 2.5 apart and
                    // the 2.4 boxes leave a 0.1 gap. The index r * 2 + c makes cell0 the -x,-z
                    // corner and cell3 the +x,+z corner.
                    cell.position = centre + new Vector3(-1.25f + 2.5f * c, 0, -1.25f + 2.5f * r);
                    cell.Box(new Vector3(2.4f, 0.5f, 2.4f), 14);
                    cell.Node("outline").Inactive();
                    UpAnima(cell.Node("upAnima"));
                }
            // Each block's unlock node and unlock text marker share the block's centre.
            unlock.Node("block" + b).position = centre;
            unlockText.Node("side" + b).Node("marker").position = centre;
        }
        Transform enemyFormat = scene.Node("EnemyFormat");
        // Enemy slots are numbered from 1, five to a row: slot N uses k = N - 1, so slot 3 lies at
        // (309, 0, -5) and slot 25 at (314, 0, 5). The grid spans x from 304 to 314, on the +x
        // side of the player's cells, which end near 297.5.
        for (int k = 0; k < 25; k++)
            enemyFormat.Node("slot" + (k + 1)).position = R + new Vector3(4 + 2.5f * (k % 5), 0, -5 + 2.5f * (k / 5));
        Transform trainFormat = scene.Node("TrainFormat");
        // Training slots run seven to a row over five rows, with x from 284 to 299 and z from -5
        // to 5. Each has the same 2.4 box on layer 14 as the block cells, and the whole grid
        // starts hidden.
        for (int k = 0; k < 35; k++)
        {
            Transform slot = trainFormat.Node("slot" + (k + 1));
            slot.position = R + new Vector3(-16 + 2.5f * (k % 7), 0, -5 + 2.5f * (k / 7));
            slot.Box(new Vector3(2.4f, 0.5f, 2.4f), 14);
            slot.Node("outline").Inactive();
        }
        trainFormat.Inactive();
        scene.Node("SelfFish");
        scene.Node("EnemyFish");
        // The drag plane is a 60 by 90 box on layer 15, centred at (300, -1, -5), one unit below
        // the cells.
        Transform plane = scene.Node("DragPlane");
        plane.position = R + new Vector3(0, -1, -5);
        plane.Box(new Vector3(60, 1, 90), 15);

        BuildRuqinCanvas(canvas);
        BuildFishBook(managers, canvas);
        BuildTraining(managers, canvas);
        BuildRuqinPrefabs(managers);
    }

    /// <summary>
    /// Each cell's upgrade marker gets three mesh renderers named 1 to 3, an arrow node and
    /// RuqinUpAnima, and it starts hidden.
    /// </summary>
    static void UpAnima(Transform upAnima)
    {
        for (int i = 1; i <= 3; i++) upAnima.Node(i.ToString()).Add<MeshRenderer>();
        upAnima.Node("arrow/a");
        upAnima.Add<RuqinUpAnima>();
        upAnima.Inactive();
    }

    static void StarRow(Transform parent)
    {
        // The five star nodes are numbered from star0 to star4.
        for (int i = 0; i < 5; i++) parent.Node("star" + i);
    }

    /// <summary>
    /// Each reward name becomes its own count text. The arena passes bone, food and diamond, giving
    /// reward/bone/count and so on, while training passes only win. The new-fish display, ad button
    /// and claim button are the same for both.
    /// </summary>
    static void SettleContent(Transform content, params string[] rewards)
    {
        foreach (string title in new[] { "winTitle", "failTitle", "winText", "failText" }) content.Node(title);
        foreach (string reward in rewards) content.Text("reward/" + reward + "/count");
        content.Image("reward/new/target");
        content.Text("reward/new/name");
        content.Button("btn/adBtn");
        content.Text("btn/adBtn/price");
        content.Node("btn/adBtn/ps");
        content.Button("btn/claimBtn");
        content.Button("failBtn");
    }

    /// <summary>
    /// The arena's top bar and the training canvas share this PK bar; its pkLeft and pkRight
    /// markers sit 250 units to either side.
    /// </summary>
    static void PkBar(Transform pk)
    {
        pk.Text("self/count");
        pk.Text("enemy/count");
        pk.Image("fillBg/fill");
        pk.Node("pkLeft").At(-250, 0, 0);
        pk.Node("pkRight").At(250, 0, 0);
        pk.Node("pk");
        pk.Text("Text");
    }

    static void BuildRuqinCanvas(Transform canvas)
    {
        // Builds Canvas/RuqinCanvas with its top bar, bottom bar and popups. Fingers, guides, tips
        // and popups are hidden one by one, and the whole canvas is hidden at the end.
        Transform rc = canvas.Node("RuqinCanvas");
        Transform top = rc.Node("Top");
        top.Button("backBtn");
        top.Node("backBtn/finger").Inactive();
        Transform pk = top.Node("PK");
        PkBar(pk);
        pk.Button("backBtn");
        pk.Inactive();

        Transform down = rc.Node("Down");
        down.Button("开战");
        down.Text("开战/level");
        down.Text("开战/finger/Text");
        down.Node("开战/finger").Inactive();
        Transform progress = down.Node("LevelProgress/LevelProgress");
        // Ten level slots, each with pass, cur and next texts and gift, fulu, diamond and new
        // tags.
        for (int i = 0; i < 10; i++)
        {
            Transform slot = progress.Node("slot" + i);
            foreach (string s in new[] { "pass", "cur", "next" }) slot.Text(s + "/Text");
            foreach (string t in new[] { "gift", "fulu", "diamond", "new" }) slot.Node("tag/" + t);
        }
        Transform buy = down.Node("抽卡");
        buy.Button("btn");
        buy.Text("price");
        // The draw button's fill starts empty.
        buy.Image("fillImage").fillAmount = 0;
        buy.Text("fillText");
        buy.Node("ps");
        buy.Text("tip/Text");
        buy.Node("tip").Inactive();
        buy.Node("finger").Inactive();
        Transform barrack = down.Node("军营");
        barrack.Text("remain");
        barrack.Button("btn");
        barrack.Node("guide/arrow").Add<BarrackArrowAnima>();
        barrack.Node("guide").Inactive();
        down.Button("图鉴/btn");
        down.Button("商店/btn");

        Transform pop = rc.Node("Pop");
        Transform barrackPop = pop.Node("barrackPop");
        barrackPop.Node("barrackPos").At(0, -267, 0);
        barrackPop.Node("grid").Add<ScrollRect>();
        Transform content = barrackPop.Node("grid/Viewport/Content");
        // The barrack's card grid sits at R + (-14, 5, -28) = (286, 5, -28), 8 units short in z of
        // training's grid at (286, 5, -20).
        Grid(content, R + new Vector3(-14, 5, -28));
        barrackPop.Button("backBtn");
        barrackPop.Text("Text");
        barrackPop.Inactive();

        Transform settle = pop.Node("settlePop");
        SettleContent(settle.Node("content"), "bone", "food", "diamond");
        settle.Node("content/reward/gift/guide").Inactive();
        settle.Node("content/reward/fish");
        settle.Inactive();

        MergeInfo(pop.Node("mergeInfo"));
        Transform finger = rc.Node("mergeFinger");
        finger.Node("1");
        finger.Add<MergeFingerAnima>();
        finger.Inactive();
        rc.Inactive();
    }

    // The barrack's and training's cards lie flat in the arena, under the camera, in rows of ten.
    static void Grid(Transform grid, Vector3 position)
    {
        grid.position = position;
        grid.localEulerAngles = new Vector3(90, 0, 0);
        GridLayoutGroup layout = grid.Add<GridLayoutGroup>();
        layout.cellSize = new Vector2(3.2f, 3.2f);
        layout.constraintCount = 10;
    }

    static void MergeInfo(Transform info)
    {
        info.Text("name");
        StarRow(info.Node("star"));
        info.Inactive();
    }

    static void BuildFishBook(Transform managers, Transform canvas)
    {
        // The book has 15 cells, one per fishKinds entry, and takes 15 blank fish sprites and 4
        // blank rate sprites.
        var book = managers.GetComponent<FishBookManager>();
        book.fishSprite = SceneKit.Blanks<Sprite>("fish", 15);
        book.fishRateSprite = SceneKit.Blanks<Sprite>("rate", 4);
        Transform content = Pop(canvas, "fishBookPop");
        content.Node("view").Add<ScrollRect>();
        Transform cells = content.Node("view/viewport/content");
        for (int i = 0; i < 15; i++)
        {
            Transform cell = cells.Node("cell" + i);
            cell.Node("mask");
            cell.Image("bg");
            cell.Image("target");
            cell.Text("nameBg/Text");
            cell.Node("tag");
            cell.Button("btn");
        }
        content.Text("title/percent");
        content.Button("backBtn");
        Transform info = content.Node("infoPop");
        Transform ic = info.Node("content");
        ic.Text("title/Text");
        ic.Button("backBtn");
        // The info card reuses the card art and star row of the barrack cards.
        CellArt(ic.Node("barrackCell"));
        StarRow(ic.Node("barrackCell/star"));
        foreach (string bg in new[] { "healthBg", "attackBg", "atkSpeedBg", "moveSpeedBg", "numberBg" }) ic.Text("infoBg/" + bg + "/count");
        foreach (string t in new[] { "content", "from", "level" }) ic.Text("contentBg/" + t);
        ic.Button("pre");
        ic.Button("next");
        ic.Button("diamond/claimBtn");
        info.Inactive();
    }

    // The art of a fish card as FishBookManager.SetCellColor and the barrack read it.
    static void CellArt(Transform cell)
    {
        cell.Image("bg");
        cell.Image("mask/target");
        cell.Image("mask/Image");
    }

    static void BuildTraining(Transform managers, Transform canvas)
    {
        // Fills TrainManager and the training UI: the training popup with its two-option level
        // popup, a train button on Canvas/Top, the training canvas with its own PK bar, grid,
        // merge info and settle popup, and the trainCell and trainBarrackCell prefabs.
        var train = managers.GetComponent<TrainManager>();
        Transform trainPop = Pop(canvas, "trainPop");
        trainPop.Node("scroll/view/content");
        trainPop.Button("backBtn");
        Transform level = trainPop.Node("levelPop");
        Transform lc = level.Node("content");
        lc.Text("title/Text");
        lc.Button("backBtn");
        for (int i = 1; i <= 2; i++)
        {
            lc.Button("bg" + i + "/btn");
            lc.Node("bg" + i + "/finish");
        }
        lc.Node("bg1/finger").Inactive();
        lc.Image("bg2/reward/image");
        level.Inactive();

        Transform top = canvas.Node("Top");
        top.Button("train");
        top.Node("train/finger").Inactive();
        top.Node("train/tip");

        Transform tc = canvas.Node("TrainCanvas");
        tc.Button("backBtn");
        tc.Button("开战");
        tc.Text("开战/level");
        Transform pk = tc.Node("PK");
        PkBar(pk);
        pk.Inactive();
        Transform grid = tc.Node("fishGrid");
        Grid(grid, R + new Vector3(-14, 5, -20));
        MergeInfo(tc.Node("mergeInfo"));
        tc.Node("finger").Inactive();
        tc.Node("guide").Inactive();
        Transform settle = tc.Node("settlePop");
        SettleContent(settle.Node("content"), "win");
        settle.Node("content/reward/fail");
        settle.Inactive();
        tc.Inactive();

        Transform row = SceneKit.Prefab("trainCell");
        CellArt(row.Node("barrackCell"));
        row.Text("name");
        row.Text("content");
        row.Button("enterBtn");
        row.Node("tip").Inactive();
        row.Node("finger").Inactive();
        train.trainCell = row.gameObject;

        Transform card = SceneKit.Prefab("trainBarrackCell");
        card.Add<TrainCell>();
        // Each kind of card gets its own layer: training cards use 18, barrack cells 16, and the
        // slots and block cells 14.
        card.Box(new Vector3(3, 0.5f, 3), 18);
        CellArt(card);
        card.Text("star/count");
        train.trainBarrackCell = card.gameObject;
    }

    static void BuildRuqinPrefabs(Transform managers)
    {
        var book = managers.GetComponent<FishBookManager>();
        book.fishTrans = new Transform[15];
        // Squad kinds field 3, 5, 7, 9 and 9 units at stars 1 to 5, and every other kind fields
        // one unit at each star.
        int[] squad = { 3, 5, 7, 9, 9 };
        for (int i = 0; i < 15; i++)
        {
            var kind = fishKinds[i];
            Transform fish = SceneKit.Prefab(kind.key);
            for (int s = 0; s < 5; s++)
            {
                Transform variant = fish.Node("star" + (s + 1));
                int units = kind.squad ? squad[s] : 1;
                for (int u = 0; u < units; u++)
                    Unit(variant.Node("unit" + u).At(u % 3 - 1, 0, u / 3 - 1), kind.unit, kind.weapon, kind.cape);
                // Hidden until SetFishStar shows the one it uses (star 0 shows the first and hides no other).
                variant.Inactive();
            }
            // fishTrans follows the order of fishKinds, so index 0 is 咸鱼步兵 and index 14 is 烈焰鱼.
            book.fishTrans[i] = fish;
        }

        var format = managers.GetComponent<FormatManager>();
        Transform boneFish = SceneKit.Prefab("boneFish");
        // The bone fish is a single 步兵 unit, with no weapon or cape, built on the prefab root
        // itself.
        Unit(boneFish, "步兵", false, false);
        format.boneFish = boneFish.gameObject;
        format.mergePs = Effect("mergePs");
        // Effects appends the index to the name, so starPs1_ gives starPs1_0 to starPs1_4 and
        // attackPs gives attackPs0 to attackPs14.
        format.starPs1 = Effects("starPs1_", 5);
        format.starPs9 = Effects("starPs9_", 5);

        var ruqin = managers.GetComponent<RuqinManager>();
        ruqin.attackPs = Effects("attackPs", 15);
        ruqin.attackPs2 = Effects("attackPs2_", 15);
        ruqin.attackPs3 = Effects("attackPs3_", 8);
        // Each single effect (soulPs, qishiPs1, ...) is a blank prefab named after its field.
        foreach (var f in typeof(RuqinManager).GetFields())
            if (f.FieldType == typeof(GameObject) && f.Name != "mainCamera") f.SetValue(ruqin, Effect(f.Name));

        var barrack = managers.GetComponent<BarrackManager>();
        // Barrack cells have their black and upgrade overlays hidden and go to BarrackManager
        // together with two unlock-text prefabs, of which only the first gets a TextMesh.
        Transform cell = SceneKit.Prefab("barrackCell");
        cell.Add<BarrackCell>();
        cell.Box(new Vector3(3, 0.5f, 3), 16);
        CellArt(cell);
        cell.Text("star/count");
        cell.Node("black").Inactive();
        cell.Node("upgrade").Inactive();
        barrack.barrackCell = cell;
        barrack.formatUnlockText = SceneKit.Prefab("formatUnlockText");
        barrack.formatUnlockText.Add<TextMesh>();
        barrack.formatUnlockText2 = SceneKit.Prefab("formatUnlockText2");
    }

    // One fighting unit: its class, a body that physics moves, a collider, and its two coloured bodies.
    static void Unit(Transform unit, string unitName, bool weapon, bool cape)
    {
        // FormatFish gets the class name rather than the kind key, so 咸鱼步兵 units carry 步兵. While
        // isKinematic stays true, code rather than forces moves the body. The 0.8 box is on layer
        // 0. fish_red and fish_blue get the weapon and cape nodes only when the kind's flags set
        // them.
        unit.Add<FormatFish>().fishName = unitName;
        Rigidbody body = unit.Add<Rigidbody>();
        body.isKinematic = true;
        body.drag = 3;
        unit.Box(new Vector3(0.8f, 0.8f, 0.8f), 0);
        foreach (string colour in new[] { "fish_red", "fish_blue" })
        {
            Transform f = unit.Node(colour);
            if (weapon) f.Node("武器");
            if (cape) f.Node("披风");
        }
        unit.Node("ps");
    }

    static GameObject Effect(string name) => SceneKit.Prefab(name).gameObject;

    static GameObject[] Effects(string name, int count)
    {
        // Returns count prefabs in index order.
        var all = new GameObject[count];
        for (int i = 0; i < count; i++) all[i] = Effect(name + i);
        return all;
    }
}
