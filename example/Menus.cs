/*
 * Builds the main menu scene, the level list scene and the World, LevelSlot, SettingsItem and Page
 * prefabs, and registers both scenes by name and by build index. Register stores the prefabs
 * first, because the scene builders pass them to their managers as templates. In the main menu one
 * Tabs component is shared by WorldManager and SettingsManager, and each gets an empty parent
 * transform for its list. The stars and the pages use yellow for on and gray for off, which is the
 * colour Device.Show reads as an asterisk.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 0 (main menu), scene 1 (level list) and their prefabs, as the editor lays them out.
/// </summary>
public static class Menus
{
    /// <summary>
    /// Prefab templates set by Register; the scene builders pass them on, so they are null until
    /// then.
    /// </summary>
    private static GameObject world, levelSlot, settingsItem, page;

    public static void Register()
    {
        world = Engine.Prefab(World);
        levelSlot = Engine.Prefab(LevelSlot);
        settingsItem = Engine.Prefab(SettingsItem);
        page = Engine.Prefab(() => Page(UI("Page")));
        // Indices 0 and 1 make LoadScene(0) in Program open the main menu.
        SceneManager.Register("MainMenu", MainMenu, 0);
        SceneManager.Register("SelectLevel", SelectLevel, 1);
    }

    /// <summary>
    /// The current page is yellow and the others gray, so Device.Show prints the paginator as one
    /// asterisk among dots.
    /// </summary>
    private static GameObject Page(GameObject go) =>
        Add<Page>(go, ("image", Add<Image>(go)), ("current", Color.yellow), ("notCurrent", Color.gray)).gameObject;

    private static GameObject World()
    {
        var go = UI("World");
        var actions = UI("Actions", go.transform);
        // The four action buttons share an Actions parent with no CanvasGroup of its own.
        var action = Add<ActionWithWorld>(actions,
            ("buy", Button<BaseButton>("Purchase", actions.transform)), ("download", Button<BaseButton>("Download", actions.transform)),
            ("update", Button<BaseButton>("Update", actions.transform)), ("play", Button<BaseButton>("Play", actions.transform)));
        Add<World>(go, ("image", Add<Image>(UI("Preview", go.transform))), ("name", Label("Name", go.transform)),
            ("author", Label("Author", go.transform)), ("difficulty", Label("Difficulty", go.transform)),
            ("score", Label("Score", go.transform)), ("levels", Label("Levels", go.transform)), ("price", Label("Price", go.transform)),
            ("progress", Add<Image>(UI("Progress", go.transform))), ("actionWithWorld", action));
        return go;
    }

    public static Stars Stars(string name, Transform parent, bool visible = true)
    {
        // Three star images; filled stars are yellow and empty ones gray.
        var stars = Panel<Stars>(name, parent, visible);
        Set(stars, "stars", List(Add<Image>(UI("Star", stars.transform)), Add<Image>(UI("Star", stars.transform)), Add<Image>(UI("Star", stars.transform))));
        Set(stars, "star", Color.yellow);
        Set(stars, "empty", Color.gray);
        return stars;
    }

    private static GameObject LevelSlot()
    {
        var go = UI("Level");
        // The lock overlay starts hidden under its own CanvasGroup.
        var locked = Panel<CanvasGroupBased>("Lock", go.transform, false);
        Label("Label", locked.transform, "locked");
        Add<LevelSlot>(go, ("background", Add<Image>(UI("Background", go.transform))), ("number", Label("Number", go.transform)),
            ("_lock", locked), ("stars", Stars("Stars", go.transform)));
        return go;
    }

    private static GameObject SettingsItem()
    {
        var go = UI("SettingsItem");
        // Both buttons get an empty label and not null, so the name does not stand in for the
        // label; Device.Show prints them as [Row] and [Value].
        Add<SettingsItem>(go, ("button", Button<BaseButton>("Row", go.transform, "")), ("_name", Label("Name", go.transform)),
            ("description", Label("Description", go.transform)), ("icon", Add<Image>(UI("Icon", go.transform))),
            ("param", Button<BaseButton>("Value", go.transform, "")));
        return go;
    }

    /// <summary>
    /// Every entry carries the same parameter range, 0 to 6 in steps of 1; hasParam decides whether
    /// it is used.
    /// </summary>
    private static SettingsItemData Entry(string name, string description, bool param = false) => new SettingsItemData
    {
        Name = name,
        Description = description,
        hasParam = param,
        Param = new SettingsItemParam { MinValue = 0f, MaxValue = 6f, Step = 1f }
    };

    private static void MainMenu()
    {
        var canvas = UI("Canvas").transform;
        // The four tab buttons are children of the canvas, not of the Tabs object.
        var tabs = Add<Tabs>(UI("Tabs", canvas), ("tabs", List<BaseButton>(Button<TextButton>("Mine", canvas),
            Button<TextButton>("Free", canvas), Button<TextButton>("Paid", canvas), Button<TextButton>("Settings", canvas))));
        var worlds = UI("Worlds", canvas);
        var settings = UI("SettingsList", canvas);

        var error = Panel<Error>("Error", canvas, false);
        Set(error, "caption", Label("Caption", error.transform));
        Set(error, "description", Label("Description", error.transform));
        // The Close button starts hidden, on top of the hidden error panel.
        Set(error, "close", Button<BaseButton>("Close", error.transform, visible: false));

        var loadingObject = UI("Loading", canvas);
        // The loading overlay starts hidden.
        Group(loadingObject, false);
        var loading = Add<Loading>(loadingObject, ("text", Label("Text", loadingObject.transform)),
            ("image", Add<Image>(UI("Spinner", loadingObject.transform))), ("sprites", List(new Sprite(), new Sprite())));

        var bundles = Add<AssetBundleManager>(Object("AssetBundleManager"));
        var purchaser = Add<Purchaser>(Object("Purchaser"));
        Add<WorldManager>(Object("WorldManager"), ("assetBundleManager", bundles), ("purchaser", purchaser), ("worldPrefab", world),
            ("tabs", tabs), ("worldList", worlds.transform), ("error", error), ("loading", loading));
        // Mute and LockFramerate have two entries each; Focus has three, and only Auto and Mixed
        // have a parameter.
        Add<SettingsManager>(Object("SettingsManager"), ("itemPrefab", settingsItem), ("tabs", tabs), ("list", settings.transform),
            ("bundles", List(
                new SettingsItemBundle { Type = SettingsType.Mute, Data = List(Entry("Mute", "Off"), Entry("Mute", "On")) },
                new SettingsItemBundle { Type = SettingsType.LockFramerate, Data = List(Entry("Lock framerate", "On"), Entry("Lock framerate", "Off")) },
                new SettingsItemBundle { Type = SettingsType.Focus, Data = List(Entry("Focus", "Manual"), Entry("Focus", "Auto", true), Entry("Focus", "Mixed", true)) })));
        Add<EventSystem>(Object("EventSystem"));
    }

    private static void SelectLevel()
    {
        var canvas = UI("Canvas").transform;
        var grid = UI("Grid", canvas);
        var paginator = Add<Paginator>(UI("Pages", canvas), ("pagePrefab", page));
        Add<SelectLevel>(Object("SelectLevel"), ("levelSlotPrefab", levelSlot), ("grid", grid.transform), ("paginator", paginator),
            ("prev", Button<ImageButton>("Prev", canvas)), ("next", Button<ImageButton>("Next", canvas)), ("back", Button<BaseButton>("Back", canvas)));
        Add<EventSystem>(Object("EventSystem"));
    }
}
