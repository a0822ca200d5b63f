/*
 * Builds in code the game scene, the player and block prefabs and three sample levels, and
 * registers each builder with SceneManager by name. Register has to run before any level loads,
 * because the level builders copy the prefab templates it stores. Components are wired through
 * Set, which writes serialized fields by name, so every field name here must match the receiving
 * class. Scene gathers the managers, the camera rig and the canvas UI into MainComponentsCache and
 * hands that to MainController. Each level builds a Map of floor tiles and then places special
 * tiles, blocks, cubes and scenario state machines. The Debug scene builds the game scene in debug
 * mode and Level1 together in one scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 2 (the game scene), the block prefabs and the sample world's levels, which the engine loads
/// by the scene names in the world's bundle. The debug scene holds scene 2 and a level together.
/// </summary>
public static class Game
{
    /// <summary>
    /// Prefab templates filled by Register; Place instantiates copies of them, so both are null
    /// until Register has run.
    /// </summary>
    private static GameObject player, block;

    public static void Register()
    {
        // Both prefabs come from the same builder; only the player is made master and is given a
        // yellow body colour.
        player = Engine.Prefab(() => Block<Player, PlayerConnector>("Player", true, new Color(1f, .9f, .2f)));
        block = Engine.Prefab(() => Block<Block, BlockConnector>("Block", false, Color.gray));
        // Only the game scene gets a build index, 2; the levels are reached by name only.
        SceneManager.Register("Game", () => Scene(false), 2);
        SceneManager.Register("Level1", Level1);
        SceneManager.Register("Level2", Level2);
        SceneManager.Register("Level3", Level3);
        SceneManager.Register("Debug", () =>
        {
            Scene(true);
            Level1();
        });
    }

    #region Block prefab

    /// <summary>
    /// One Sample ties the block's renderer to a Colors built from the given colour and black with
    /// lerp switched on.
    /// </summary>
    private static Palette Palette(string name, Transform parent, Renderer renderer, Color color)
    {
        var colors = new Colors(color, Color.black);
        Set(colors, "lerp", true);
        return Add<Palette>(Object(name, parent), ("samples", List(new Sample(renderer, List(colors)))));
    }

    /// <summary>
    /// The 0.9 collider leaves a 0.1 gap between neighbours on the integer grid that Place uses.
    /// </summary>
    private static GameObject Block<TBlock, TConnector>(string name, bool master, Color color) where TBlock : Block where TConnector : Connector
    {
        var go = Object(name);
        var renderer = Add<MeshRenderer>(go);
        Add<BoxCollider>(go, ("size", Vector3.one * .9f));
        // The same renderer gets two palettes: the block's own colour is used while disconnected
        // and yellow while connected, through the visualizer config below.
        var original = Palette("Palette", go.transform, renderer, color);
        var joined = Palette("Joined", go.transform, renderer, new Color(1f, .9f, .2f));
        // The cache is filled field by field as each component is added; all of them sit on the
        // root object, and only the faces are children.
        var cache = go.AddComponent<BlockComponentsCache>();
        Set(cache, "block", Add<TBlock>(go, ("isMaster", master)));
        Set(cache, "blocks", Add<Blocks>(go));
        Set(cache, "rotator", Add<Rotator>(go));
        Set(cache, "translator", Add<Translator>(go));
        Set(cache, "navigator", Add<Navigator>(go));
        Set(cache, "stateResolver", Add<BlockStateResolver>(go));
        var config = new VisualizationConfig();
        Set(config, "blockType", "Player");
        Set(config, "connected", joined);
        Set(config, "disconnected", original);
        Set(cache, "connectionVisualizer", Add<ConnectionVisualizer>(go, ("renderers", List<Renderer>(renderer)), ("configs", List(config))));
        Set(cache, "connector", Add<TConnector>(go));
        Set(cache, "fader", Add<Fader>(go, ("fadeMaterial", new Material())));
        Set(cache, "painter", Add<Painter>(go));
        // Each face is half a unit out from the centre and turned so that the quad's -z normal
        // points outward: Bottom, rotated -90 about x, ends up facing down, and Right, rotated -90
        // about y, ends up facing +x.
        var faces = new (string, Vector3, Vector3)[]
        {
            ("Bottom", Vector3.up * -.5f, new Vector3(-90f, 0f, 0f)), ("Top", Vector3.up * .5f, new Vector3(90f, 0f, 0f)),
            ("Front", Vector3.forward * .5f, new Vector3(0f, 180f, 0f)), ("Back", Vector3.forward * -.5f, Vector3.zero),
            ("Right", Vector3.right * .5f, new Vector3(0f, -90f, 0f)), ("Left", Vector3.right * -.5f, new Vector3(0f, 90f, 0f))
        };
        foreach (var (face, position, rotation) in faces)
            Tile<Quad>(face, go.transform, position, Quaternion.Euler(rotation));
        return go;
    }

    /// <summary>A face: Unity's quad mesh with a thin box collider; its normal is its local -z.</summary>
    public static T Tile<T>(string name, Transform parent, Vector3 position, Quaternion rotation) where T : Quad
    {
        // Position and rotation are local, so faces follow the block and floor tiles follow the
        // map.
        var go = Object(name, parent);
        go.transform.localPosition = position;
        go.transform.localRotation = rotation;
        Add<MeshFilter>(go, ("mesh", QuadMesh()));
        // The box is as large as the quad and 0.02 deep, so it can be hit by rays while staying
        // flat in the face's plane.
        Add<BoxCollider>(go, ("size", new Vector3(1f, 1f, .02f)));
        return go.AddComponent<T>();
    }

    #endregion

    #region Game scene

    public static MainController Scene(bool debug)
    {
        var selector = Add<Selector>(Object("Selector"));
        var pool = Object("MovesPool");
        var tiles = Object("Tiles", pool.transform);
        // Sixty-four hidden renderers form the pool under tilesContainer; Device.Show lists only
        // those that have been enabled.
        for (int i = 0; i < 64; i++) Add<MeshRenderer>(Object("Tile", tiles.transform), ("enabled", false));
        var movesPool = Add<MovesPool>(pool, ("tilesContainer", tiles.transform));
        var sounds = Add<SoundManager>(Object("Sounds"));
        // One child per sound type, each with a Sound tagged with that type and its own
        // AudioSource.
        foreach (var type in new[] { SoundType.Step, SoundType.PickUp })
        {
            var sound = Object(type.ToString(), sounds.transform);
            Add<Sound>(sound, ("type", type));
            Add<AudioSource>(sound);
        }
        var cacheManager = Add<CacheManager>(Object("CacheManager"));

        var canvas = UI("Canvas").transform;
        var focus = Panel<Focus>("Focus", canvas, true);
        var rig = Object("CameraRig");
        var cameraObject = Object("Camera", rig.transform);
        // The camera sits 20 units above the rig and is pitched 90 degrees, so it looks straight
        // down at it; turning or moving the rig carries the view with it.
        cameraObject.transform.localPosition = Vector3.up * 20f;
        cameraObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        var camera = Add<Camera>(cameraObject);
        // The rating is built on the canvas and then moved under the menu, so the menu's
        // CanvasGroup also hides it; worldPositionStays is false, so its local layout is kept.
        var rating = Panel<Rating>("Rating", canvas, false);
        Set(rating, "images", List(Add<Image>(UI("Star", rating.transform)), Add<Image>(UI("Star", rating.transform)), Add<Image>(UI("Star", rating.transform))));
        Set(rating, "fillColor", Color.yellow);
        Set(rating, "emptyColor", Color.gray);

        var menu = Panel<Menu>("Menu", canvas, false);
        Set(menu, "caption", Label("Caption", menu.transform));
        rating.transform.SetParent(menu.transform, false);
        Set(menu, "rating", rating);
        // Each label is named after the menu field it fills.
        foreach (var text in new[] { "progress", "time", "score" }) Set(menu, text, Label(text, menu.transform));
        Set(menu, "menu", Button<BaseButton>("MainMenu", menu.transform, "Main menu"));
        Set(menu, "next", Button<BaseButton>("Next", menu.transform));
        Set(menu, "back", Button<BaseButton>("Back", menu.transform));
        Set(menu, "restart", Button<BaseButton>("Restart", menu.transform));

        // The help panel is passed blocksRaycasts false.
        var help = Panel<Help>("Help", canvas, false, false);
        Set(help, "text", Label("Text", help.transform));
        var walkthroughHelp = Panel<WalkthroughHelp>("WalkthroughHelp", canvas, false);
        Set(walkthroughHelp, "stepsSlider", Add<Slider>(UI("Steps", walkthroughHelp.transform)));
        Set(walkthroughHelp, "stepsText", Label("StepsText", walkthroughHelp.transform));
        Set(walkthroughHelp, "showButton", Button<TextButton>("Show", walkthroughHelp.transform));
        Set(walkthroughHelp, "backButton", Button<TextButton>("Back", walkthroughHelp.transform));
        // The Shor object is created first so that its own hidden CanvasGroup can be passed to the
        // component.
        var shorObject = UI("Shor", canvas);
        // The Count labels are children of the canvas and not of their counters; the Steps counter
        // object has no Slider, so Device.Slider with Steps finds the one in WalkthroughHelp
        // instead.
        var sceneUI = Add<SceneUI>(canvas.gameObject,
            ("cubesCounter", Add<CubesCounter>(UI("Cubes", canvas), ("text", Label("Count", canvas)))),
            ("stepsCounter", Add<StepsCounter>(UI("Steps", canvas), ("text", Label("Count", canvas)))),
            ("menu", menu), ("menuButton", Button<BaseButton>("MenuButton", canvas, "Menu")), ("focus", focus), ("help", help),
            ("walkthroughHelpCaller", Panel<WalkthroughHelpCaller>("Hint", canvas, true)), ("walkthroughHelp", walkthroughHelp),
            ("shor", Add<Shor>(shorObject, ("canvasGroup", Group(shorObject, false)))));

        // The cacheManager is shared by BlocksUpdater and the cache; CameraController sits on the
        // rig and gets the child camera and the focus panel, and WireDrawer sits on the camera
        // object.
        var components = Add<MainComponentsCache>(Object("Components"),
            ("selector", selector), ("movesPool", movesPool), ("soundManager", sounds),
            ("blocksUpdater", Add<BlocksUpdater>(Object("BlocksUpdater"), ("cacheManager", cacheManager))),
            ("cacheManager", cacheManager),
            ("playerStateMachine", Add<PlayerStateMachine>(Object("PlayerStateMachine"))),
            ("globalStateMachine", Add<GlobalStateMachine>(Object("GlobalStateMachine"))),
            ("globalStateResolver", Add<GlobalStateResolver>(Object("GlobalStateResolver"))),
            ("shapeManager", Add<ShapeManager>(Object("ShapeManager"))),
            ("cameraController", Add<CameraController>(rig, ("_camera", camera), ("focus", focus))),
            ("levelManager", Add<LevelManager>(Object("LevelManager"))),
            ("sceneUI", sceneUI),
            ("wireDrawer", Add<WireDrawer>(cameraObject, ("camera", camera), ("material", new Material()))),
            ("batcher", Add<Batcher>(Object("Batcher"))),
            ("analytics", Add<Analytics>(Object("Analytics"), ("score", Add<ScoreAnalytics>(Object("ScoreAnalytics"))))));
        // Device.Click builds its pointer events with EventSystem.current.
        Add<EventSystem>(Object("EventSystem"));
        return Add<MainController>(Object("MainController"), ("components", components), ("isDebug", debug),
            ("walkthroughType", WalkthroughType.User), ("levelData", new LevelData { MinSteps = 4, MaxSteps = 8, MinTime = 10 }));
    }

    #endregion

    #region Levels

    /// <summary>
    /// Builds an ordinary floor for every cell in the inclusive ranges x0..x1 and z0..z1 except the
    /// holes, which callers fill with special tiles. For Level1, x 0..4 and z -1..1 give 15 cells,
    /// and the hole at (4,0) leaves 14 floors. IndexOf compares the tuples by value. Every map also
    /// adds its own level progression analytics object.
    /// </summary>
    public static Map Map(int startingCubes, int x0, int x1, int z0, int z1, params (int x, int z)[] holes)
    {
        var map = Add<Map>(Object("Map"), ("startingCubesAmount", startingCubes));
        for (int x = x0; x <= x1; x++)
            for (int z = z0; z <= z1; z++)
                if (System.Array.IndexOf(holes, (x, z)) < 0) Floor<OrdinaryQuad>("Floor", map, x, z);
        var analytics = Object("LevelProgression");
        Add<LevelProgressionAnalytics>(analytics, ("levelStart", Add<AnalyticsEventTracker>(Object("LevelStart", analytics.transform))),
            ("levelComplete", Add<AnalyticsEventTracker>(Object("LevelComplete", analytics.transform))));
        return map;
    }

    /// <summary>A floor tile facing up under the cell (x, 0, z).</summary>
    public static T Floor<T>(string name, Map map, int x, int z) where T : Quad =>
        Tile<T>(name, map.transform, new Vector3(x, -.5f, z), Quaternion.Euler(90f, 0f, 0f));

    /// <summary>A teleport tile with its renderer and its role markers, open to every block.</summary>
    public static TeleportQuad Teleport(Map map, int x, int z)
    {
        // Besides the floor tile itself, a teleport gets a renderer child, empty Masters and
        // Slaves children and an empty allowedTypes list.
        var teleport = Floor<TeleportQuad>("Teleport", map, x, z);
        Add<MeshRenderer>(Object("Renderer", teleport.transform));
        Object("Masters", teleport.transform);
        Object("Slaves", teleport.transform);
        Set(teleport, "allowedTypes", new List<Block>());
        return teleport;
    }

    public static Block Place(bool isPlayer, string name, int x, int z) => Place(isPlayer ? player : block, name, x, z);

    private static Block Place(GameObject prefab, string name, int x, int z)
    {
        // Each copy is renamed so that Device.Show and Click can refer to it, and is centred on
        // the cell at height 0.
        var copy = UnityEngine.Object.Instantiate(prefab);
        copy.name = name;
        copy.transform.position = new Vector3(x, 0f, z);
        return copy.GetComponent<Block>();
    }

    /// <summary>
    /// A Move task sends the block to the point (x, 0, z).
    /// </summary>
    private static Task Move(Block target, int x, int z)
    {
        var task = new Task();
        Set(task, "block", target);
        Set(task, "type", Task.TaskType.Move);
        Set(task, "target", Task.TargetType.Point);
        Set(task, "destination", new Vector3(x, 0f, z));
        return task;
    }

    public static ScenarioBasedStateMachine Scenario(string name, bool walkthrough, bool looped, int index, params Task[] tasks) =>
        Add<ScenarioBasedStateMachine>(Object(name), ("walkthrough", walkthrough), ("looped", looped), ("index", index), ("tasks", new List<Task>(tasks)));

    /// <summary>
    /// The trigger box is half the size of a cell, centred on it at height 0.
    /// </summary>
    private static void Cubes(int x, int z, int count)
    {
        var go = Object("Cubes");
        go.transform.position = new Vector3(x, 0f, z);
        Add<Cubes>(go, ("count", count));
        Add<BoxCollider>(go, ("isTrigger", true), ("size", Vector3.one * .5f));
    }

    /// <summary>A straight run to the exit; the walkthrough rolls it in four steps.</summary>
    private static void Level1()
    {
        // Five by three cells with the exit at (4,0); the walkthrough steps the player along x one
        // cell at a time from (0,0).
        var map = Map(0, 0, 4, -1, 1, (4, 0));
        Floor<ExitQuad>("Exit", map, 4, 0);
        var p = Place(player, "Player", 0, 0);
        Scenario("Walkthrough", true, false, -1, Move(p, 1, 0), Move(p, 2, 0), Move(p, 3, 0), Move(p, 4, 0));
        var wire = Object("Wire");
        // The wire runs across the exit's column, from z -1 to z 1 at x 4.
        Add<WireObject>(wire, ("points", new[] { new Point { Start = new Vector3(4f, 0f, -1f), End = new Vector3(4f, 0f, 1f) } }));
    }

    /// <summary>Cubes on the way and a block beside it, to join and split.</summary>
    private static void Level2()
    {
        var map = Map(0, 0, 4, -1, 1, (4, 0));
        Floor<ExitQuad>("Exit", map, 4, 0);
        var p = Place(player, "Player", 0, 0);
        // The block stands at (1,1), beside the cubes at (1,0), which lie on the player's path.
        Place(block, "Block", 1, 1);
        Cubes(1, 0, 1);
        Scenario("Walkthrough", true, false, -1, Move(p, 1, 0), Move(p, 2, 0), Move(p, 3, 0), Move(p, 4, 0));
    }

    /// <summary>A launcher, a teleport pair, an impassable tile and a block that a looped scenario moves.</summary>
    private static void Level3()
    {
        // x 0..6 and z -1..2 give 28 cells; the five holes leave 23 ordinary floors and are filled
        // below by the launcher, both teleports, the impassable tile and the exit.
        var map = Map(0, 0, 6, -1, 2, (1, 0), (4, 0), (4, 2), (3, -1), (6, 2));
        var launcher = Floor<SlippyQuad>("Launcher", map, 1, 0);
        Object("Arrow", launcher.transform);
        Set(launcher, "isLauncher", true);
        Set(launcher, "axis", Axis3D.X);
        Set(launcher, "steps", 2);
        var from = Teleport(map, 4, 0);
        var to = Teleport(map, 4, 2);
        // The two teleports point at each other, one at (4,0) and the other at (4,2).
        Set(from, "destination", to);
        Set(to, "destination", from);
        Floor<ImpassableQuad>("Impassable", map, 3, -1);
        Floor<ExitQuad>("Exit", map, 6, 2);
        var p = Place(player, "Player", 0, 0);
        var mover = Place(block, "Mover", 6, -1);
        // A looped, non-walkthrough scenario moves the Mover back and forth between (6,-1) and
        // (5,-1).
        Scenario("Mover", false, true, 1, Move(mover, 5, -1), Move(mover, 6, -1));
        // The walkthrough goes to the launcher at (1,0), then the teleport at (4,0), then (5,2)
        // and the exit at (6,2).
        Scenario("Walkthrough", true, false, -1, Move(p, 1, 0), Move(p, 4, 0), Move(p, 5, 2), Move(p, 6, 2));
    }

    #endregion
}
