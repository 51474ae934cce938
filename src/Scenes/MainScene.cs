/*
 * Builds the main scene as live objects: roots, manager components, prefabs and canvas nodes that
 * the game's scripts look up by name or path, with blank placeholders standing in for art. Build
 * creates the Managers root and its components first and loads the config bytes. It then passes
 * the canvas and manager transforms to the Build* helpers in a fixed order. The helpers share no
 * fields; they meet only through SceneKit's find-or-create lookups, so a path named twice resolves
 * to one object. A helper that finds nodes by path needs the helper that creates them to run
 * first.
 */
using System;
using System.IO;
using CloudFine.FlockBox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main scene (build index 0) in its plainest working form: the objects the game's scripts find,
/// count, hit and bind, with the components they get; art is blank. Land lies at z &lt; 0 (y 0), the
/// water at z &gt; 0, its swimming depth at y -10; the arena is far off at x 300.
/// </summary>
public static partial class MainScene
{
    public static void Build()
    {
        // MainManager comes first, so its Start (every Init) runs before any other Start.
        Transform managers = SceneKit.Root("Managers");
        // MainManager is added before the spreadsheet is read, so if GameData.xlsx is missing,
        // File.ReadAllBytes throws and the scene holds only the Managers root with MainManager.
        MainManager main = managers.Add<MainManager>();
        // Config is a ScriptableObject made in memory rather than loaded as an asset; its GameData
        // field carries the raw spreadsheet bytes to the GameData component.
        var config = ScriptableObject.CreateInstance<Config>();
        config.GameData = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameData.xlsx"));
        managers.Add<GameData>().Config = config;
        managers.Add<TTRealName>();
        managers.Add<TTADManager>();
        AudioManager audio = managers.Add<AudioManager>();
        managers.Add<TimeManager>();
        managers.Add<UIPenetrate>();
        // These go on the same Managers object, which is why later helpers reach them with
        // managers.GetComponent<T>(). AddComponent(t) does not check for an existing component as
        // Add<T> does, so none of these types may also appear in the Add calls above.
        foreach (Type t in new[]
        {
            typeof(HapticManager), typeof(MoneyManager), typeof(SettingManager), typeof(BuffManager), typeof(BuildManager),
            typeof(SeaweedManager), typeof(YutangManager), typeof(FishManager), typeof(GuanliManager), typeof(TopManager),
            typeof(TaskManager), typeof(WaterBuffManager), typeof(ShopManager), typeof(OfflineManager), typeof(GuideManager),
            typeof(TreasureManager), typeof(TrainData), typeof(FishBookManager), typeof(RuqinEnemyData), typeof(RuqinManager),
            typeof(FormatManager), typeof(BarrackManager), typeof(TrainManager), typeof(RuqinGuideManager),
        })
            managers.gameObject.AddComponent(t);
        // Unity UI delivers pointer events through an EventSystem, which the Buttons made by the
        // helpers rely on.
        SceneKit.Root("EventSystem").Add<EventSystem>();

        // The audio source is a prefab kept outside the scene, and AudioManager receives it as a
        // GameObject.
        Transform audioSource = SceneKit.Prefab("audioSource");
        audioSource.Add<AudioSource>();
        audio.audioSource = audioSource.gameObject;
        // Reflection gives every public AudioClip field of AudioManager a blank clip named after
        // the field, so a new clip field needs no change here. Fields of other types, including
        // clip arrays, are left untouched.
        foreach (var f in typeof(AudioManager).GetFields())
            if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, SceneKit.Blank<AudioClip>(f.Name));

        // The canvas sits at the screen centre in pixels with integer division; a 1081 x 1920
        // screen puts it at (540, 960, 0).
        Transform canvas = SceneKit.Root("Canvas").At(Screen.width / 2, Screen.height / 2, 0);
        Transform tip = SceneKit.Prefab("tip");
        tip.Add<Image>();
        tip.Text("Text");
        // The tip prefab goes into no inspector field; it is reachable only through its
        // registration under "tip".
        Resources.Register("tip", tip.gameObject);

        // BuildPond reads main.flockLeader, which BuildPlayer sets, and BuildWorkers finds
        // Building/walkTop and Building/boatPackage, which BuildBuildings creates. Keep those
        // pairs in this order.
        BuildPlayer(main, canvas);
        BuildPond(managers, main);
        BuildBuildings(managers, canvas);
        BuildWorkers();
        BuildTop(managers, canvas);
        BuildDown(canvas);
        BuildPops(managers, canvas);
        BuildGuides(canvas);
        BuildCheat(canvas);
        BuildRuqin(managers, canvas);

        // The WipeEffect component lives on Managers, while the WipeScreen it drives sits on its
        // own Wipe root; both of its textures are blanks.
        Transform wipe = SceneKit.Root("Wipe");
        var wipeEffect = managers.Add<WipeEffect>();
        wipeEffect.wipeScreen = wipe.Add<BeautifulTransitions.Scripts.Transitions.Components.Screen.WipeScreen>();
        wipeEffect.overlayTexture = SceneKit.Blank<Texture2D>("overlay");
        wipeEffect.wipeTexture = SceneKit.Blank<Texture2D>("wipe");
    }

    static void BuildPlayer(MainManager main, Transform canvas)
    {
        // The player starts on land at z -25, ten units short of where the water begins at z 0.
        Transform player = SceneKit.Root("Player").At(0, 0, -25);
        player.Add<Animator>();
        // The player's box is solid and on layer 13. The kinematic Rigidbody lets its collider
        // raise trigger events with static triggers such as toDive, toGround and the seaweed,
        // while physics never pushes it.
        player.Box(Vector3.one, 13);
        player.Add<Rigidbody>().isKinematic = true;
        PlayerControl control = player.Add<PlayerControl>();
        control.rightHand = player.Node("rightHand").At(0.5f, 0.5f, 0.5f);
        control.splashPs = Effect("splashPs");
        control.fuluPs = Effect("fuluPs");
        Transform arrow = player.Node("battleArrow");
        arrow.Inactive();
        arrow.Add<BattleArrow>();

        // The camera sits 40 units straight above the player's start (same x and z) and is handed
        // the player as its follow target.
        Transform camera = SceneKit.Root("Main Camera").At(0, 40, -25);
        camera.gameObject.tag = "MainCamera";
        camera.Add<Camera>();
        camera.Add<CameraFollower>().target = player;

        canvas.Image("moveBg");
        // Because Node creates paths, this call reuses the moveBg made on the line above and nests
        // moveFg inside it.
        canvas.Image("moveBg/moveFg");
        // The flock leader starts in the water at swimming depth (y -10, z 30), and LeaderIdlePos
        // marks the same spot.
        main.flockLeader = SceneKit.Root("FlockLeader").At(-8, -10, 30);
        SceneKit.Root("LeaderIdlePos").At(-8, -10, 30);

        // The water's edge: walking +z dives at toDive; swimming back -z climbs out at toGround.
        SceneKit.Root("toDive").At(-8, 0, 1).Box(new Vector3(106, 2, 2), 0, true);
        // The two edge triggers are 106 wide and centred on x -8, so each spans x -61 to 45.
        // toGround sits at swimming depth and one unit farther out (z 2) than toDive (z 1).
        SceneKit.Root("toGround").At(-8, -10, 2).Box(new Vector3(106, 2, 2), 0, true);
    }

    static void BuildPond(Transform managers, MainManager main)
    {
        var seaweed = managers.GetComponent<SeaweedManager>();
        // Four materials are made, named seaweed0 to seaweed3.
        seaweed.seaweedMat = SceneKit.Blanks<Material>("seaweed", 4);
        Transform clump = SceneKit.Prefab("seaweed");
        clump.gameObject.tag = "seaweed";
        clump.Add<MeshRenderer>();
        // A 1-unit trigger box on layer 0, with its centre raised 0.5 so the box's bottom sits at
        // the clump's origin.
        clump.Box(Vector3.one, 0, true).center = new Vector3(0, 0.5f, 0);
        // The seaweed array holds a single prefab.
        seaweed.seaweed = new[] { clump.gameObject };
        main.leavesPs = new[] { Effect("leavesPs0"), Effect("leavesPs1"), Effect("leavesPs2"), Effect("leavesPs3") };
        SceneKit.Root("GeneratePos").At(-62, -12, 6);
        SceneKit.Root("SeaweedParent");

        // Pond fish: the flock follows the leader; FishManager switches their FishSkin children.
        FlockBox box = SceneKit.Root("FlockBox").Add<FlockBox>();
        // This is the leader object BuildPlayer created, so the pond flock steers toward it.
        box.target = main.flockLeader;
        // Only the plain fish gets the five FishSkin children; fuluFish has none.
        box.fishPrefab = PondFish("fish", true);
        box.fuluFishPrefab = PondFish("fuluFish", false);
        var fish = managers.GetComponent<FishManager>();
        fish.flockBox = box;
        fish.splashFish = Effect("splashFish");
        fish.fuluFish = Effect("fuluFishPs");
        Transform foodTip = SceneKit.Prefab("foodTip");
        foodTip.Add<Image>();
        foodTip.Text("count");
        fish.foodTip = foodTip;

        var water = managers.GetComponent<WaterBuffManager>();
        SceneKit.Root("BuffPosLeft").At(-50, -10, 15);
        SceneKit.Root("BuffPosRight").At(35, -10, 130);
        // Indices follow the types array: 0 is guoshi and 5 is gold. The top bar's buff list uses
        // a different order, but it finds each buff by name, not by index.
        water.buffGos = new GameObject[6];
        string[] types = { "guoshi", "tougu", "woniu", "diamond", "yurou", "gold" };
        for (int i = 0; i < 6; i++)
        {
            // Each buff prefab is placed at swimming depth, y -10.
            Transform buff = SceneKit.Prefab(types[i]).At(0, -10, 0);
            buff.Add<WaterBuffCell>();
            water.buffGos[i] = buff.gameObject;
        }
        water.buffFill = SceneKit.Prefab("buffFill");
        water.buffFill.Node("fill").Add<SpriteRenderer>();
    }

    static GameObject PondFish(string name, bool skins)
    {
        Transform fish = SceneKit.Prefab(name);
        // Every pond fish is on layer 11 and has a solid sphere of radius 0.5 on a non-kinematic
        // Rigidbody, unlike the kinematic player.
        fish.gameObject.layer = 11;
        fish.Add<FishCell>();
        fish.Add<PhysicsSteeringAgent>();
        fish.Add<Rigidbody>();
        fish.Add<SphereCollider>().radius = 0.5f;
        fish.Node("tag").Inactive();
        if (skins)
            for (int i = 0; i < 5; i++) fish.Node("FishSkin/skin" + i);
        return fish.gameObject;
    }

    // A building's pad: the collider on layer 9 under the spot where the player stands on it.
    static Transform Building(Transform building, string name, float x, float z, float padY = -1)
    {
        // The node is placed at (x, 0, z) under the Building root. Its pad is a solid 6 x 1 x 6
        // box on layer 9, at local height padY (default -1). For 管理 at (-40, -15), the pad centre
        // is (-40, -1, -15), since the Building root sits at the origin.
        Transform b = building.Node(name).At(x, 0, z);
        b.Node("pad").At(0, padY, 0).Box(new Vector3(6, 1, 6), 9);
        return b;
    }

    static void Slots(Transform parent, int count)
    {
        // This names children slot0 to slot(count-1), all inactive; a count of 0 creates none.
        for (int i = 0; i < count; i++) parent.Node("slot" + i).Inactive();
    }

    static void BuildBuildings(Transform managers, Transform canvas)
    {
        var build = managers.GetComponent<BuildManager>();
        build.unlockPs = Effect("unlockPs");
        build.fishFoodGo = Effect("fishFood");
        build.liaoliSprites = SceneKit.Blanks<Sprite>("liaoli", 3);
        Transform building = SceneKit.Root("Building");

        Building(building, "管理", -40, -15).Node("translate").At(0, 8, 0);
        Transform jiagong = Building(building, "初始加工", -25, -15);
        jiagong.Node("xiruPs").Inactive();
        jiagong.Node("rotate");
        jiagong.Node("FoodPos/left").At(-2, 1, 3);
        jiagong.Node("FoodPos/right").At(2, 1, 3);
        jiagong.Node("FoodInitPos").At(0, 3, 0);
        // The 14 FishFood slots match the 14 foodPos slots that BuildWorkers gives the walking
        // worker.
        Slots(jiagong.Node("FishFood"), 14);
        jiagong.TextMesh("translate/cur/count");
        jiagong.Node("translate/tip").Inactive();
        // These three are set by world position, not localPosition. With 初始加工 at (-25, 0, -15),
        // firstPos ends up at local (0, 5, 18).
        jiagong.Node("firstPos").position = new Vector3(-25, 5, 3);
        jiagong.Node("enterPos").position = new Vector3(-25, 3, -15);
        jiagong.Node("exitPos").position = new Vector3(-25, -10, 10);

        // The three cooking buildings are 15 apart along z -15: i = 0 gives x -10, i = 1 gives 5,
        // and i = 2 gives 20.
        string[] cooks = { "刺身", "烤鱼", "水煮鱼" };
        for (int i = 0; i < 3; i++)
        {
            Transform b = Building(building, cooks[i], -10 + 15 * i, -15);
            Transform go = b.Node("Go");
            Transform translate = go.Node("translate");
            translate.TextMesh("cur");
            translate.TextMesh("next");
            translate.TextMesh("tip/name");
            translate.Node("tip").Inactive();
            translate.Node("fillBg/fill");
            // The two title texts are hidden, while their titleBg parent stays active.
            translate.TextMesh("titleBg/cur").gameObject.SetActive(false);
            translate.TextMesh("titleBg/next").gameObject.SetActive(false);
            go.TextMesh("info/count");
            go.TextMesh("info/reward");
            Slots(go.Node("package"), 9);
            go.Node("speed").Inactive();
            b.Node("Not_Unlock");
            b.Node("pos").At(0, 0, 4);
        }
        // Find walks a child path, so this relies on the loop above having already created the Go
        // node under 刺身.
        Transform cishen = building.Find("刺身/Go");
        cishen.Node("anima/fish");
        cishen.Node("anima/dachui");
        // The curve rises linearly from (0, 0) to (1, 1).
        cishen.Node("anima").Add<CishenAnima>().curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Transform kaoyu = building.Find("烤鱼/Go");
        kaoyu.Node("anima/fish");
        kaoyu.Node("anima/yasuo");
        kaoyu.Node("anima").Add<ShaohuoAnima>();
        Transform zhuyu = building.Find("水煮鱼/Go");
        zhuyu.Node("anima/yan");
        zhuyu.Node("anima").Add<ZhuyuAnima>();

        Building(building, "码头", 35, -15);
        Transform shop = Building(building, "入侵商店", -10, -35);
        shop.Node("Go/art");
        shop.Node("Go").Inactive();
        shop.Node("Not_Unlock");
        Transform book = Building(building, "入侵图鉴", 5, -35);
        book.Node("Go/ps");
        book.Node("Go").Inactive();
        book.Node("Not_Unlock");
        // 物种入侵's pad lies under 解锁入侵's: it is reached once the unlock building is hidden.
        Building(building, "解锁入侵", -25, -35).Node("pos").At(0, 2, 0);
        // This pad is at y -3, two units below 解锁入侵's pad at -1, at the same x and z.
        Building(building, "物种入侵", -25, -35, -3);

        building.TextMesh("walkTop/count");
        building.TextMesh("boatTop/count");
        Transform boatPos = building.Node("BoatManPos");
        // These are world positions for stop0 to stop4. The last three line up in x with the three
        // cooking buildings, at z -10.
        Vector3[] stops = { new Vector3(35, 0, -5), new Vector3(35, 0, -10), new Vector3(-10, 0, -10), new Vector3(5, 0, -10), new Vector3(20, 0, -10) };
        for (int i = 0; i < 5; i++) boatPos.Node("stop" + i).position = stops[i];
        building.Node("tempBoat");
        // Eight boat package slots; BoatManManager.packageParent is later pointed at this node.
        Slots(building.Node("boatPackage"), 8);
    }

    static void BuildWorkers()
    {
        Transform walkPos = SceneKit.Root("WalkManPos");
        // The four walking stops fall at x -25, -10, 5 and 20, the x of 初始加工 and the three cooking
        // buildings, at z -9, six units in front of their z -15.
        for (int i = 0; i < 4; i++) walkPos.Node("stop" + i).position = new Vector3(-25 + 15 * i, 0, -9);
        Transform walkMan = SceneKit.Root("WalkMan").At(-25, 0, -9);
        walkMan.Add<Animator>();
        walkMan.Node("trail").Inactive();
        Transform foodPos = walkMan.Node("foodPos");
        Slots(foodPos, 14);
        walkMan.Add<WalkManManager>().foodPos = foodPos;
        // Found by path, so this needs BuildBuildings to have created Building/walkTop already.
        Transform walkTop = Engine.FindPath("Building/walkTop");
        walkTop.Add<TopFollow>().target = walkMan;

        Transform boatMan = SceneKit.Root("BoatMan").At(35, 0, -5);
        boatMan.Add<Animator>();
        boatMan.Node("boat");
        // BoatMan gets its own eight packageParent slots, but the manager's packageParent field
        // below is set to Building/boatPackage instead.
        Slots(boatMan.Node("packageParent"), 8);
        boatMan.Node("ps").Inactive();
        boatMan.Node("trail").Inactive();
        BoatManManager boat = boatMan.Add<BoatManManager>();
        boat.boatLeft = boatMan.Node("boatLeft").gameObject;
        boat.boatRight = boatMan.Node("boatRight").gameObject;
        boat.personLeft = boatMan.Node("personLeft").gameObject;
        boat.personRight = boatMan.Node("personRight").gameObject;
        boat.packageParent = Engine.FindPath("Building/boatPackage");
        Engine.FindPath("Building/boatTop").Add<TopFollow>().target = boatMan;
    }

    static void BuildTop(Transform managers, Transform canvas)
    {
        Transform top = canvas.Node("Top");
        top.Text("countBg/count");
        top.Text("foodBg/count");
        top.Text("goldBg/count");
        top.Text("goldBg/reward/count");
        top.Text("diamondBg/count");
        top.Text("boneBg/count");
        top.Text("gift/count");
        Transform level = top.Node("levelBg");
        // The level bar starts empty.
        level.Image("fill").fillAmount = 0;
        level.Text("percent");
        level.Text("level");
        level.Button("upgrade");
        top.Button("setting");
        // Each buff's time text and ps node are made by name under buff/, in this list's order.
        foreach (string b in new[] { "woniu", "guoshi", "tougu", "diamond", "yurou", "gold" })
        {
            top.Text("buff/" + b + "/time");
            top.Node("buff/" + b + "/ps");
        }
        var topManager = managers.GetComponent<TopManager>();
        // flyFish and, below, flyGold and flyBone are bare prefabs with no components added here.
        topManager.flyFish = SceneKit.Prefab("flyFish");
        Transform rewardTip = SceneKit.Prefab("rewardTip");
        rewardTip.Add<Text>();
        topManager.rewardTip = rewardTip.gameObject;

        var money = managers.GetComponent<MoneyManager>();
        money.flyGold = SceneKit.Prefab("flyGold");
        money.flyBone = SceneKit.Prefab("flyBone");
        Transform goldTip = SceneKit.Prefab("goldTip");
        goldTip.Node("yurou").Inactive();
        goldTip.Text("count");
        money.goldTip = goldTip.gameObject;
    }

    static void BuildDown(Transform canvas)
    {
        Transform down = canvas.Node("Down");
        Transform task = down.Node("task");
        task.Button("fill");
        task.Text("content");
        task.Text("reward");
        task.Node("claim").Add<TipAnima>();
        Finger(task, "finger");
        // Each of the five bottom buffs gets an Image and a Button on the slot itself, with its
        // guide and ps children hidden.
        foreach (string b in new[] { "magic", "cuishu", "exp", "ice", "reward" })
        {
            Transform slot = down.Node("buff/" + b);
            slot.Add<Image>();
            slot.Add<Button>();
            slot.Text("time");
            slot.Node("guide").Inactive();
            slot.Node("ps").Inactive();
        }
        // waterBuffTip hangs directly under the canvas, not under Down.
        canvas.Node("waterBuffTip").Inactive();
    }

    // A pointing hand, animated while shown.
    static void Finger(Transform parent, string name)
    {
        Transform finger = parent.Node(name);
        finger.Node("1");
        finger.Node("2");
        finger.Add<FingerAnima>();
        // The finger is hidden after its children and FingerAnima are added, so it starts off
        // until shown.
        finger.Inactive();
    }

    static Transform Pop(Transform canvas, string name)
    {
        // The pop lives under Canvas/Pop and starts hidden. The helper returns its content child,
        // so every later call on c builds under Pop/name/content, and all of it stays hidden along
        // with the pop.
        Transform pop = canvas.Node("Pop/" + name);
        pop.Inactive();
        return pop.Node("content");
    }

    static void BuildPops(Transform managers, Transform canvas)
    {
        Transform c = Pop(canvas, "SettingPop");
        c.Button("back");
        foreach (string s in new[] { "music", "haptic" })
        {
            c.Button(s + "/Button");
            c.Node(s + "/open");
            c.Node(s + "/close");
        }
        c.Button("yinsi");
        c.Button("tiaokuan");

        c = Pop(canvas, "buildUnlock");
        // The image is a child also called content, so its full path is
        // Pop/buildUnlock/content/content.
        c.Image("content");
        c.Button("unlockBtn");
        c.Text("unlockBtn/price");
        c.Button("backBtn");

        c = Pop(canvas, "buildUpgrade");
        c.Text("title/title");
        c.Image("bg1/content");
        // The nested loops make six texts, from bg1/cur through bg2/level.
        foreach (string bg in new[] { "bg1", "bg2" })
            foreach (string t in new[] { "cur", "next", "level" }) c.Text(bg + "/" + t);
        c.Button("backBtn");
        c.Button("upgradeBtn");
        c.Text("upgradeBtn/price");
        Finger(c, "finger");
        Finger(c, "finger2");

        c = Pop(canvas, "personUpgrade");
        c.Button("backBtn");
        foreach (string bg in new[] { "bg1", "bg2" })
        {
            foreach (string t in new[] { "cur", "next", "level" }) c.Text(bg + "/" + t);
            c.Button(bg + "/upgradeBtn");
            c.Text(bg + "/upgradeBtn/price");
        }
        Finger(c, "finger");
        Finger(c, "finger2");

        // All three ruqin unlock pops get the same layout: back and unlock buttons, and lock and
        // unlock nodes under the unlock button.
        foreach (string name in new[] { "ruqinShopUnlock", "ruqinBookUnlock", "ruqinUnlock" })
        {
            c = Pop(canvas, name);
            c.Button("backBtn");
            c.Button("unlockBtn");
            c.Node("unlockBtn/lock");
            c.Node("unlockBtn/unlock");
        }

        c = Pop(canvas, "yutang");
        c.Text("cur");
        c.Text("next");
        c.Text("reward/count");
        c.Button("adBtn");
        c.Button("backBtn");

        c = Pop(canvas, "yutangUpgrade");
        c.Button("backBtn");
        c.Text("cur");
        c.Text("next");
        c.Text("require2/Text");
        c.Node("require2/finish");
        c.Node("require2/undone");
        c.Button("adBtn");
        foreach (string add in new[] { "add1", "add2" })
        {
            c.Text(add + "/cur");
            c.Text(add + "/next");
        }

        c = Pop(canvas, "guanli");
        // GuanliManager receives six sprites, named fishSkin0 to fishSkin5.
        managers.GetComponent<GuanliManager>().fishSprites = SceneKit.Blanks<Sprite>("fishSkin", 6);
        c.Button("backBtn");
        c.Text("bg1/countBg/count");
        c.Image("bg1/oneFish/image");
        c.Text("bg1/oneFish/count");
        c.Image("bg1/twoFish/curImage");
        c.Image("bg1/twoFish/nextImage");
        c.Text("bg1/twoFish/curCount");
        c.Text("bg1/twoFish/nextCount");
        c.Image("bg2/oneFish/image");
        c.Image("bg2/twoFish/cur");
        c.Image("bg2/twoFish/next");
        c.Text("bg2/kuochong/cur");
        c.Text("bg2/kuochong/next");
        c.Text("bg2/title/text");
        c.Button("upgradeBtn");
        c.Text("upgradeBtn/price");
        Finger(c, "finger");
        Finger(c, "finger2");

        c = Pop(canvas, "UiBuffPop");
        c.Node("contentImage/magic");
        foreach (string b in new[] { "cuishu", "exp", "ice", "reward" }) c.Text("contentImage/" + b + "/time");
        foreach (string b in new[] { "backBtn", "adBtn", "freeBtn" }) c.Button(b);

        c = Pop(canvas, "WaterBuffPop");
        foreach (string b in new[] { "woniu", "guoshi", "tougu", "diamond" }) c.Node("contentImage/" + b);
        c.Text("contentImage/yurou/cur");
        c.Text("contentImage/gold/cur");
        foreach (string b in new[] { "backBtn", "adBtn", "freeBtn" }) c.Button(b);

        c = Pop(canvas, "MoneyPop");
        c.Text("reward");
        c.Button("backBtn");
        c.Button("adBtn");

        c = Pop(canvas, "BonePop");
        c.Text("reward");
        c.Text("remain");
        c.Button("backBtn");
        c.Button("adBtn");
        c.Text("time/time");
        // The time text exists, but its time parent starts hidden.
        c.Node("time").Inactive();

        c = Pop(canvas, "OfflinePop");
        c.Text("reward");
        c.Button("backBtn");
        c.Button("adBtn");
        c.Text("offlineTime");

        c = Pop(canvas, "boneTipPop");
        c.Button("unlockBtn");

        BuildShop(canvas);
    }

    static void ShopCell(Transform cell, int stars)
    {
        // This creates star children s0 to s(stars-1). The star container, select node and the
        // whole cell start hidden; ps is the only child given a ParticleSystem.
        for (int i = 0; i < stars; i++) cell.Node("star/s" + i);
        cell.Node("star").Inactive();
        cell.Node("select").Inactive();
        cell.Node("Image");
        cell.Image("target");
        cell.Text("nameBg/Text");
        cell.Image("bg");
        cell.Node("ps").Add<ParticleSystem>();
        cell.Button("btn");
        cell.Inactive();
    }

    static void BuildShop(Transform canvas)
    {
        Transform c = Pop(canvas, "ShopPop");
        c.Button("backBtn");
        c.Button("卡包/高级卡包/adBtn");
        c.Text("卡包/高级卡包/remain");
        c.Button("卡包/高级卡包/timeBtn");
        c.Text("卡包/高级卡包/timeBtn/price");
        c.Text("卡包/史诗卡包/remain");
        c.Button("卡包/史诗卡包/Btn");
        c.Button("卡包/史诗卡包/free");
        c.Text("每日超值/remain");
        c.Button("每日超值/adBtn");
        c.Button("每日超值/timeBtn");
        c.Text("每日超值/timeBtn/price");
        c.Node("新手礼包");
        c.Node("鱼骨");
        // adPop gets one cell and diamondPop three, each cell with two stars. Both card nodes and
        // the whole sub-pop start hidden inside ShopPop's content.
        foreach (var (pop, cells) in new[] { ("adPop", 1), ("diamondPop", 3) })
        {
            Transform p = c.Node(pop);
            p.Node("card1").Inactive();
            p.Node("card2").Inactive();
            for (int i = 0; i < cells; i++) ShopCell(p.Node("content/cell/cell" + i), 2);
            p.Text("content/Text");
            p.Button("content/claimBtn");
            p.Inactive();
        }

        c = Pop(canvas, "GetFishPop");
        c.Text("title/Text");
        CellArt(c.Node("barrackCell"));
        // GetFishPop's barrack cell gets three stars, s0 to s2, all left active.
        for (int i = 0; i < 3; i++) c.Node("barrackCell/star/s" + i);
        c.Text("from");
        c.Button("claimBtn");

        c = Pop(canvas, "UnlockFishPop");
        CellArt(c.Node("barrackCell"));
        c.Node("rotate");
        c.Text("name");
        c.Button("claimBtn");
        c.Text("from");
    }

    static void BuildGuides(Transform canvas)
    {
        Transform world = SceneKit.Root("GuideParent");
        Transform ui = canvas.Node("Guide");
        // Each of these 14 guides has a hidden world node under GuideParent and a hidden UI node
        // under Canvas/Guide, with the same name.
        foreach (string g in new[] { "guide1", "guide2", "guide3", "guide4", "guide5", "guide6", "guideWater", "cishenGuide1",
            "cishenGuide2", "chuanfuGuide1", "shopGuide", "ruqinGuide1", "ruqinGuide2", "ruqinGuide3" })
        {
            world.Node(g).Inactive();
            ui.Node(g).Inactive();
        }
        // These four exist only on the UI side.
        foreach (string g in new[] { "chuanfuGuide2", "maxGuide", "waterText1", "waterText2" }) ui.Node(g).Inactive();
    }

    static void BuildCheat(Transform canvas)
    {
        Transform cheat = canvas.Node("Cheat");
        foreach (string b in new[] { "yutangUp", "yutangDown", "shuicao", "gold", "diamond", "bone", "level" }) cheat.Button(b);
        cheat.Node("input").Add<InputField>();
        // CheatManager is added to Cheat after its seven buttons and input field exist.
        cheat.Add<CheatManager>();
    }
}
