/*
 * Builds the Xi1 runner scene. It adds a kinematic player on layer 14, a camera 40 above it, and a
 * flock box whose fish target the player. It also creates the gate cell prefab with left and right
 * halves, the seaweed prefab and its two spawn points, and Xi1_Main with its edge markers, blank
 * clips, audio source and leaves effect.
 */
using CloudFine.FlockBox;
using UnityEngine;

/// <summary>
/// The Xi1 runner (build index 1): the player starts at the origin and swims toward +z; the gate rows
/// stand every 50 units from z 30, a lane each side of x 0; the seaweed field runs from z 10 and the
/// last patch from z 500, where pos1 and pos2 mark its near edge.
/// </summary>
public static class Xi1Scene
{
    public static void Build()
    {
        Transform canvas = SceneKit.Root("Canvas").At(375, 667, 0);
        canvas.Image("moveBg/moveFg");

        Transform player = SceneKit.Root("Player");
        player.Add<Animator>();
        player.Add<Rigidbody>().isKinematic = true;
        // The player here is on layer 14; the main scene's player uses 13.
        player.Box(Vector3.one, 14);
        player.Add<Xi1_PlayerMove>();

        Transform cam = SceneKit.Root("Main Camera").At(0, 40, 0);
        cam.gameObject.tag = "MainCamera";
        cam.Add<Camera>();
        cam.Add<Xi1_Camera>().target = player;

        Transform fish = SceneKit.Prefab("fish");
        fish.Add<FishCell>();
        fish.Add<Rigidbody>();
        fish.Add<SphereCollider>();
        fish.Add<PhysicsSteeringAgent>();
        FlockBox box = SceneKit.Root("FlockBox").Add<FlockBox>();
        // The prefab goes into xi1FishPrefab, not fishPrefab as in the main scene.
        box.xi1FishPrefab = fish.gameObject;
        box.target = player;
        SceneKit.Root("FishManager").Add<Xi1_FishManager>().flockBox = box;

        Transform cell = SceneKit.Prefab("cell");
        foreach (string side in new[] { "left", "right" })
        {
            // Left is placed at x -6 and right at x 6. Each gets red and blue children scaled 10 x
            // 4 x 1 and a TextMesh.
            Transform s = cell.Node(side).At(side == "left" ? -6 : 6, 0, 0);
            s.Node("red").localScale = s.Node("blue").localScale = new Vector3(10, 4, 1);
            s.TextMesh("text");
        }
        Xi1_AddCell addCell = SceneKit.Root("AddCell").Add<Xi1_AddCell>();
        addCell.cell = cell.gameObject;
        addCell.cellPos = SceneKit.Root("cellPos").At(0, 0, 30);

        Transform seaweed = SceneKit.Prefab("seaweed");
        seaweed.gameObject.tag = "seaweed";
        seaweed.Box(new Vector3(1, 4, 1), 0, true);
        Xi1_Seedweed field = SceneKit.Root("Seaweed").Add<Xi1_Seedweed>();
        field.seaweed = new[] { seaweed.gameObject };
        field.generatePos = SceneKit.Root("generatePos").At(-22.5f, 0, 10);
        // The second spawn point sits 18 units farther left (x -40.5) than the first (-22.5).
        field.generatePos2 = SceneKit.Root("generatePos2").At(-40.5f, 0, 500);
        field.seaweedParent = SceneKit.Root("seaweedParent");

        Xi1_Main main = SceneKit.Root("Xi1_Main").Add<Xi1_Main>();
        // pos1 and pos2 lie at x -20 and 20 on z 500.
        main.pos1 = SceneKit.Root("pos1").At(-20, 0, 500);
        main.pos2 = SceneKit.Root("pos2").At(20, 0, 500);
        main.defen = SceneKit.Blank<AudioClip>("defen");
        main.jianfen = SceneKit.Blank<AudioClip>("jianfen");
        main.eat = SceneKit.Blank<AudioClip>("eat");
        Transform audio = SceneKit.Prefab("audioSource");
        audio.Add<AudioSource>();
        main.audioSource = audio.gameObject;
        Transform leaves = SceneKit.Prefab("leavesPs");
        leaves.Add<ParticleSystem>();
        main.leavesPs = new[] { leaves.gameObject };
    }
}
