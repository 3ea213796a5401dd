// The scenes, built in code as Unity's scene files would hold them. Setting a script's private
// [SerializeField] is the deserializer's job, so the scenes set such fields by name.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Layer numbers the scenes give objects; the GameController gets them as masks with one bit
    /// per layer, so GroundLayer 8 becomes 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int GroundLayer = 8;
    public const int RelayLayer = 9;

    public static void Register()
    {
        // The order of levels comes from nextSceneName: level1 leads to level2, which leads to
        // endScreen; only level1 gets a loose screen, and startScreen builds an empty scene.
        Engine.RegisterScene("level1", () => Level(true, "level2"));
        Engine.RegisterScene("level2", () => Level(false, "endScreen"));
        Engine.RegisterScene("endScreen", EndScreenScene);
        Engine.RegisterScene("startScreen", () => { });
    }

    // The rift at x -6 and the tree at x 6, on a ground that takes relays; an enemy patrols above.
    private static void Level(bool withLooseScreen, string nextSceneName)
    {
        Make("Main Camera", 0f, 0f, -10f, "MainCamera").AddComponent<Camera>();
        var start = Make("Start", -6f, 0f, 0f, "Mana");
        // Make parents before it places, so Rift's world position (-6, 0, 0) equals Start's and
        // its local position is zero.
        Make("Rift", -6f, 0f, 0f, parent: start).AddComponent<Animator>();
        var ground = Make("Ground", 0f, 0f, 0.5f);
        ground.layer = GroundLayer;
        Box(ground, 30f, 20f, 1f);

        // The mana stream, relay and particles are built here and turned into prefabs below, which
        // takes them out of the scene so they exist only as Instantiate copies.
        var stream = Make("ManaStream", tag: "ManaStream");
        stream.AddComponent<ManaTrail>().speed = 3f;
        var relay = Make("Relay", tag: "Relay");
        relay.layer = RelayLayer;
        Box(relay, 1f, 1f, 0.2f);
        var particles = Make("RiftParticles");
        // Two particle children, each with an emission rate of 60, so every copy of the prefab
        // carries two emitters.
        for (int i = 0; i < 2; i++)
        {
            Make("Particles", parent: particles).AddComponent<ParticleSystem>().emissionRate = 60f;
        }

        // CrossSceneInfo is made before the buttons, since Restart, Retry, Menu and Quit bind to
        // its methods.
        var cross = Make("CrossSceneInfo").AddComponent<CrossSceneInfo>();
        var game = Make("GameController").AddComponent<GameController>();
        game.manaStream = Engine.Prefab(stream);
        game.riftPartical = Engine.Prefab(particles);
        game.manaSound = Sound("ManaSound", 1f);
        game.relaySound = Sound("RelaySound", 0.5f);
        game.relayReclaimSound = Sound("RelayReclaimSound", 0.5f);
        var pause = Make("PauseScreen");
        game.pauseScreen = pause.AddComponent<Canvas>();
        Button("Resume", pause, game.TogglePause);
        Button("Restart", pause, cross.ReloadCurrent);
        // Deactivating the pause screen after its buttons are added hides them from
        // GameObject.Find until it is activated again; Awaken also skips inactive objects.
        pause.SetActive(false);
        // The private serialized fields are set by reflection; relayLayer gets the ground mask 256
        // and relayObjLayer the relay mask 1 << 9 = 512.
        Set(game, ("isDebugGameController", true), ("relayLayer", (LayerMask)(1 << GroundLayer)), ("relayObjLayer", (LayerMask)(1 << RelayLayer)), ("relay", Engine.Prefab(relay)));

        // For level2 loose stays null, so CrossSceneInfo's looseScreen is set to null there.
        GameObject loose = null;
        if (withLooseScreen)
        {
            loose = Make("LooseScreen");
            loose.AddComponent<Canvas>();
            Button("Retry", loose, cross.ReloadCurrent);
            Button("Menu", loose, cross.LoadStartScreen);
            Button("Quit", loose, cross.QuitGame);
            loose.SetActive(false);
        }
        Set(cross, ("isDebugCrossSceneInfo", true), ("looseScreen", loose), ("nextSceneName", nextSceneName));
        Set(Make("ResourceManager").AddComponent<ResourceManager>(), ("isDebugResourceManager", true), ("availableRelays", 5));

        var tree = Make("Tree", 6f, 0f, -0.2f, "Relay");
        Box(tree, 1f, 2f, 0.2f);
        var treeScript = tree.AddComponent<ManaTree>();
        treeScript.animTree = tree.AddComponent<Animator>();
        treeScript.treeDieSound = Sound("TreeDieSound", 1f);

        var enemy = Make("Enemy", 1f, 2f, -0.2f);
        enemy.AddComponent<Animator>();
        enemy.AddComponent<SpriteRenderer>();
        var enemyScript = enemy.AddComponent<Enemy>();
        enemyScript.agroSound = Sound("AggroSound", 1f);
        // The enemy starts at (1, 2) between its end points at x -3 and x 4, and the tree's
        // transform is the only entry in its goals.
        Set(enemyScript, ("isDebugEnemy", true), ("endPointOne", Make("EnemyEndOne", -3f, 2f, -0.2f).transform),
            ("endPointTwo", Make("EnemyEndTwo", 4f, 2f, -0.2f).transform), ("goals", new[] { tree.transform }));

        var music = Make("Music");
        var audio = music.AddComponent<AudioSource>();
        audio.loop = true;
        // With playOnAwake the stub AudioSource starts playing in Awake, which runs once the whole
        // scene is built; loop keeps isPlaying true from then on.
        audio.playOnAwake = true;
        music.AddComponent<PersistentMusicObject>();
    }

    private static void EndScreenScene()
    {
        var end = Make("EndScreen").AddComponent<EndScreen>();
        // The next-level button gets an Image and a child Text, so Show reports its sprite and the
        // child's text.
        var next = Button("NextLevelButton", null, end.LoadNextLevel);
        next.gameObject.AddComponent<Image>();
        Make("Text", parent: next.gameObject).AddComponent<Text>();
        Set(end, ("isDebugEndScreen", true), ("replayButton", Button("ReplayButton", null, end.ReloadLevel)), ("nextLevelButton", next),
            ("startScreenButton", Button("StartScreenButton", null, end.LoadStartScreen)),
            ("startMenuButtonSprite", new Sprite { name = "StartMenuSprite" }), ("nextButtonSprite", new Sprite { name = "NextSprite" }));
        // The quit button is kept in no field; only its listener links it to EndScreen.
        Button("QuitButton", null, end.QuitGame);
    }

    private static GameObject Make(string name, float x = 0f, float y = 0f, float z = 0f, string tag = "Untagged", GameObject parent = null)
    {
        var obj = new GameObject(name) { tag = tag };
        // Parenting comes before the position is set, so x, y and z are world coordinates; a null
        // parent leaves the object at the root.
        obj.transform.SetParent(parent?.transform);
        obj.transform.position = new Vector3(x, y, z);
        return obj;
    }

    private static void Box(GameObject obj, float x, float y, float z)
    {
        obj.AddComponent<BoxCollider>().size = new Vector3(x, y, z);
    }

    // A one-shot sound prefab.
    private static GameObject Sound(string name, float seconds)
    {
        var sound = Make(name);
        // The length in seconds is how long the stub AudioSource reports isPlaying after each
        // Play.
        sound.AddComponent<AudioSource>().length = seconds;
        sound.AddComponent<PlaySound>();
        return Engine.Prefab(sound);
    }

    private static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Make(name, parent: parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Finds each field by name on the target's runtime type, public or not; an unknown name makes
    /// GetField return null and SetValue then throws NullReferenceException, and a value of the
    /// wrong type throws ArgumentException.
    /// </summary>
    private static void Set(Object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
