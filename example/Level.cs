// The host's part for one level, built the way its scene would be: the objects that the scripts look up by
// name, a start island that is alive with a rooted seed on it, a final island, one free seed, the seed and
// link prefabs, and blank placeholder clips. Drag plays a player's drag and drop.
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public class Level {
    /// <summary>
    /// The build list in build-index order, so Menu is 0 and Level1 is 1. Build passes the index of
    /// its scene name to Host.Reset, which makes that scene the active one.
    /// </summary>
    public static readonly string[] Scenes = { "Menu", "Level1", "Level2", "Level3", "Level4", "Level5", "Level6", "Level7" };

    public GraphHandler graphHandler;
    public SceneController sceneController;
    public SDKManager sdk;
    public Island startIsland, finalIsland;
    public Node rootedSeed, freeSeed;
    public GameObject endPanel, seedPrefab, vegetation;

    public static Level Build(string scene = "Level1") {
        Host.Reset(Scenes, System.Array.IndexOf(Scenes, scene));
        // Layer 8 must be named before the seed prefab asks LayerMask.NameToLayer for "Seed"
        // below.
        Host.Layers[8] = "Seed";
        Level level = new Level();

        // Tagged MainCamera so that Camera.main finds it. Host.MoveMouse turns world points into
        // screen points through this camera, so Drag needs it to exist.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject canvas = new GameObject("GameCanvas");
        Child(canvas, "Skip").AddComponent<Button>();
        Child(canvas, "FreeAdd").AddComponent<Button>();
        level.endPanel = Child(canvas, "EndPanel");
        Child(level.endPanel, "Button Menu").AddComponent<Button>();
        // Hidden only after its button child exists, so the panel starts off as it would in the
        // scene. Program reads endPanel.activeSelf to report whether the end screen came up.
        level.endPanel.SetActive(false);

        level.sdk = new GameObject("SDK").AddComponent<SDKManager>();
        level.sdk.backButtonCooldown = 2f;

        // A prefab is an asset outside the scene: its scripts are never woken or updated, and only
        // the copies that Instantiate makes take part in play.
        level.seedPrefab = Host.Prefab("Seed");
        level.seedPrefab.layer = LayerMask.NameToLayer("Seed");
        level.seedPrefab.AddComponent<CircleCollider2D>().radius = 0.25f;
        // Node's [RequireComponent] attributes bring a Rigidbody2D and an AudioSource onto the
        // prefab with it.
        level.seedPrefab.AddComponent<Node>();
        level.seedPrefab.AddComponent<NodeIsland>();

        GameObject link = Host.Prefab("Edge");
        link.AddComponent<SpriteRenderer>();
        link.AddComponent<EdgeCollider2D>();
        Edge edge = link.AddComponent<Edge>();
        edge.tip = Child(link, "tip").transform;
        edge.tip.localPosition = new Vector3(2, 0, 0);
        edge.details = new Transform[3];
        for (int i = 0; i < edge.details.Length; i++) {
            edge.details[i] = Child(link, "Detail " + (i + 1)).transform;
            // The details start inactive; each copy of the link inherits that state.
            edge.details[i].gameObject.SetActive(false);
        }

        GameObject levelObject = new GameObject("Level");
        // Clip gives a blank one-second clip: 44100 samples at 44100 Hz.
        levelObject.AddComponent<AudioSource>().clip = Clip("creaking");
        level.graphHandler = levelObject.AddComponent<GraphHandler>();
        level.graphHandler.nodePrefab = level.seedPrefab;
        level.graphHandler.edgePrefab = edge;
        level.graphHandler.endScreen = level.endPanel;
        foreach (string set in new[] { "death", "select", "collide", "flourish", "attach", "explode" }) {
            // Each sound list of the level's AudioHandler is set by field name, with one blank
            // clip named after it. Set throws if a name is not a field of that class.
            Set(levelObject.GetComponent<AudioHandler>(), set, new[] { Clip(set) });
        }

        level.sceneController = new GameObject("SceneController").AddComponent<SceneController>();
        GameObject fade = new GameObject("Fade");
        fade.AddComponent<Animator>();
        level.sceneController.fadeController = fade.AddComponent<FadeController>();
        for (int i = 0; i < level.sceneController.free.Length; i++) {
            level.sceneController.free[i] = new GameObject("Free " + (i + 1));
        }

        // The islands are 4 apart with trigger radius 1.5, so their circles don't meet. Program's
        // default drop at 3,0 lies 1 from the final island's centre, inside its circle.
        level.startIsland = MakeIsland("Start Island", new Vector2(0, 0), true);
        level.finalIsland = MakeIsland("Final Island", new Vector2(4, 0), false);
        level.finalIsland.isFinal = true;
        GameObject renderings = Child(level.finalIsland.gameObject, "Renderings");
        renderings.AddComponent<SpriteRenderer>().sortingOrder = 5;
        level.vegetation = Child(renderings, "Vegetation");
        level.vegetation.AddComponent<SpriteRenderer>().sortingOrder = 1;
        level.vegetation.SetActive(false);
        renderings.AddComponent<IslandRenderings>().vegetation = level.vegetation;

        // This seed is 1.5 from the start island's centre and 2.5 from the final island's.
        level.rootedSeed = level.MakeSeed(new Vector2(1.5f, 0));
        Set(level.rootedSeed, "isRooted", true);
        // The free seed is about 3.9 from the start island's centre (the square root of 9 + 6.25),
        // so it lies outside both island circles.
        level.freeSeed = level.MakeSeed(new Vector2(-3, -2.5f));
        return level;
    }

    public Node MakeSeed(Vector2 position) {
        // Instantiate copies the prefab into the scene and wakes the copy. Node.Start runs only on
        // the next frame, so it records the position set below as the place a revived seed returns
        // to.
        Node seed = Object.Instantiate(this.seedPrefab).GetComponent<Node>();
        seed.transform.position = position;
        return seed;
    }

    public static Island MakeIsland(string name, Vector2 position, bool alive) {
        GameObject island = new GameObject(name);
        island.transform.position = position;
        island.AddComponent<SpriteRenderer>();
        CircleCollider2D collider = island.AddComponent<CircleCollider2D>();
        collider.radius = 1.5f;
        collider.isTrigger = true;
        Island component = island.AddComponent<Island>();
        Set(component, "isAlive", alive);
        return component;
    }

    public static GameObject Child(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    public static AudioClip Clip(string name) {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    /// <summary>Sets a serialized field, as the scene's saved data would.</summary>
    public static void Set(object target, string field, object value) {
        // GetField gives null for a name the type doesn't declare, so a misspelt field ends in a
        // NullReferenceException here.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>A player's drag: onto the seed, press, move to the point, release and move the cursor away.</summary>
    public static void Drag(Node seed, Vector2 to) {
        Vector2 from = seed.transform.position;
        // One frame with the cursor over the seed comes before the press. The press then lands on
        // a frame of its own, where GetMouseButtonDown(0) is true.
        Host.MoveMouse(from);
        Host.Frame();
        Host.SetMouseButton(0, true);
        Host.Frame();
        // Ten steps, one per frame, with step i at i tenths of the way. For example, from -3,-2.5
        // to the default 3,0, step 5 is at 0,-1.25.
        for (int i = 1; i <= 10; i++) {
            Host.MoveMouse(from + (to - from) * (i / 10f));
            Host.Frame();
        }
        Host.SetMouseButton(0, false);
        // The frame that reports the button up already sees the cursor at screen origin. Through
        // this camera that is the world point near -8.89,-5, not the drop point.
        Host.MousePosition = Vector3.zero;
        Host.Frame();
    }
}
