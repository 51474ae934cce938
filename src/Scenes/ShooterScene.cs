using UnityEngine;

/// <summary>
/// The shooting prototype (build index 2): the player at the origin with its money gun (dollarPs) just
/// ahead of it, three enemies farther than the shooting range (6) at z 10 and 14, the gold counter on
/// the top bar, and the managers that paying and getting gold call.
/// </summary>
public static class ShooterScene
{
    public static void Build()
    {
        Transform canvas = SceneKit.Root("Canvas").At(375, 667, 0);
        canvas.Image("moveBg/moveFg");
        canvas.Text("Top/goldBg/count");

        Transform player = SceneKit.Root("Player");
        player.gameObject.tag = "Player";
        player.Add<Animator>();
        player.Add<Rigidbody>().isKinematic = true;
        player.Box(Vector3.one, 0);
        player.Add<PlayerMove>().dollarPs = player.Node("dollarPs").At(0, 0, 1).Add<ParticleSystem>();

        Transform enemies = SceneKit.Root("Enemies");
        Vector3[] at = { new Vector3(0, 0, 10), new Vector3(10, 0, 14), new Vector3(-10, 0, 14) };
        for (int i = 0; i < at.Length; i++)
        {
            Transform enemy = enemies.Node("enemy" + i).At(at[i].x, at[i].y, at[i].z);
            enemy.gameObject.tag = "Enemy";
            enemy.Add<Animator>();
            enemy.Box(Vector3.one, 0);
            enemy.Add<Enemy>();
            enemy.Node("lock").Inactive();
        }

        Transform gold = SceneKit.Prefab("gold");
        gold.Add<GoldCell>();
        gold.Box(Vector3.one, 0, true);
        SceneKit.Root("EnemyManager").Add<EnemyManager>().goldGo = gold.gameObject;

        Transform audio = SceneKit.Prefab("audioSource");
        audio.Add<AudioSource>();
        AudioManager audioManager = SceneKit.Root("AudioManager").Add<AudioManager>();
        audioManager.audioSource = audio.gameObject;
        audioManager.bgmPlay = SceneKit.Blank<AudioClip>("bgmPlay");
        audioManager.getMoney = SceneKit.Blank<AudioClip>("getMoney");
        SceneKit.Root("MoneyManager").Add<MoneyManager>();
        SceneKit.Root("TaskManager").Add<TaskManager>();
    }
}
