/*
 * Turns typed command lines into input on the live scene and prints a text snapshot of what can be
 * seen. Execute splits a line into words and dispatches to Click, Slider, Tap, Hold, Drag, Scroll,
 * Key, a timed run or Show. Each input action ends with Engine.Step, so handlers and frame logic
 * react before the next command is read. Visibility comes from walking the CanvasGroups from an
 * object up to its root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The device and screen stand-ins: typed commands become taps, holds, drags, wheel turns and keys;
/// `show` prints what is on the screen.
/// </summary>
public static class Device
{
    private static IEnumerable<GameObject> Objects() => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);

    /// <summary>
    /// Yields the groups on the object first, then those on each ancestor; an object with no group
    /// yields nothing, so Visible and Clickable are then true.
    /// </summary>
    private static IEnumerable<CanvasGroup> Groups(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
            foreach (var group in t.GetComponents<CanvasGroup>()) yield return group;
    }

    /// <summary>
    /// One hidden ancestor hides the whole subtree: a button with alpha 1 inside a panel with alpha
    /// 0 is not visible.
    /// </summary>
    private static bool Visible(GameObject go) => Groups(go).All(g => g.alpha > 0f);

    /// <summary>
    /// Also needs blocksRaycasts on every group; interactable is not checked.
    /// </summary>
    private static bool Clickable(GameObject go) => Visible(go) && Groups(go).All(g => g.blocksRaycasts);

    /// <summary>Taps the n-th visible UI object of that name; false when there is none.</summary>
    public static bool Click(string name, int n = 1)
    {
        // n counts from 1 among matches that carry a click handler, so a plain label with the same
        // name is never counted; n of 0 or less skips nothing and takes the first.
        var target = Objects().Where(go => go.name == name && Clickable(go) && go.GetComponents<IPointerClickHandler>().Length > 0).Skip(n - 1).FirstOrDefault();
        if (target == null) return false;
        // Every click handler on the object gets its own fresh event; on a BaseButton this raises
        // OnClick.
        foreach (var handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Engine.Step();
        return true;
    }

    public static bool Slider(string name, float value)
    {
        // Takes the first visible object of that name that has a Slider, so a same-named counter
        // without one is passed over; raycast blocking is not required here.
        var slider = Objects().Where(go => go.name == name && Visible(go)).Select(go => go.GetComponent<Slider>()).FirstOrDefault(s => s != null);
        if (slider == null) return false;
        slider.value = value;
        Engine.Step();
        return true;
    }

    private static Vector3 ScreenPoint(Vector3 world) => UnityEngine.Object.FindObjectOfType<Camera>().WorldToScreenPoint(world);

    /// <summary>Presses where the world point shows, holds, then releases.</summary>
    public static void Hold(Vector3 world, float seconds)
    {
        // The press and the release each get their own Step, so even Tap, a hold of zero seconds,
        // is seen as a separate press and release.
        Input.Press(ScreenPoint(world));
        Engine.Step();
        Engine.Run(seconds);
        Input.Release();
        Engine.Step();
    }

    public static void Tap(Vector3 world) => Hold(world, 0f);

    public static void Drag(float dx)
    {
        // Starts at a fixed screen point and moves only along x in eight equal steps; for dx 80
        // the pointer visits x 210, 220 and so on up to 280, with one Step after each move.
        var start = new Vector3(200f, 200f, 0f);
        Input.Press(start);
        Engine.Step();
        for (int i = 1; i <= 8; i++)
        {
            Input.Move(start + new Vector3(dx * i / 8f, 0f, 0f));
            Engine.Step();
        }
        Input.Release();
        Engine.Step();
    }

    public static void Scroll(float delta)
    {
        Input.Scroll(delta);
        Engine.Step();
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Step();
    }

    /// <summary>The visible UI texts and buttons, then the level: blocks, highlighted tiles and cubes.</summary>
    public static string Show()
    {
        var s = new StringBuilder();
        // Only roots are passed in; the recursive Show reaches the children.
        foreach (var root in Objects().Where(go => go.transform.parent == null)) Show(root, s);
        // Yaw is rounded to whole degrees; zoom is the child camera's orthographic size with at
        // most two decimals.
        foreach (var rig in UnityEngine.Object.FindObjectsOfType<CameraController>())
            s.AppendLine("  Camera at " + Grid(rig.transform.position) + " turned " + Mathf.RoundToInt(rig.transform.rotation.eulerAngles.y)
                + " zoom " + rig.GetComponentInChildren<Camera>().orthographicSize.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (var block in UnityEngine.Object.FindObjectsOfType<Block>())
            s.AppendLine("  " + block.GetType().Name + " " + block.name + " at " + Grid(block.transform.position) + (block.IsConnected ? " joined" : ""));
        // Highlighted tiles are the enabled renderers under any MovesPool; the game scene creates
        // all 64 of them disabled.
        var tiles = UnityEngine.Object.FindObjectsOfType<MovesPool>().SelectMany(p => p.GetComponentsInChildren<Renderer>()).Where(r => r.enabled).ToList();
        if (tiles.Count > 0)
            s.AppendLine("  highlighted: " + string.Join(" ", tiles.Select(r => Grid(r.transform.position))));
        foreach (var cubes in UnityEngine.Object.FindObjectsOfType<Cubes>())
            s.AppendLine("  Cubes x" + cubes.Count + " at " + Grid(cubes.transform.position));
        return s.ToString();
    }

    private static void Show(GameObject go, StringBuilder s)
    {
        // An inactive or hidden object is skipped together with its whole subtree.
        if (!go.activeInHierarchy || !Visible(go)) return;
        var slot = go.GetComponent<LevelSlot>();
        var label = go.GetComponentInChildren<Text>();
        // A level slot is one line and its children are not visited: an Open slot with Index 0
        // prints 01 and its stars, other non-empty types print locked, Empty prints nothing.
        if (slot != null)
        {
            if (slot.Type != LevelSlotType.Empty)
                s.AppendLine("  [Level] " + (slot.Type == LevelSlotType.Open ? (slot.Index + 1).ToString("00") + " " + Stars(slot.Stars) : "locked"));
            return;
        }
        if (go.GetComponent<IPointerClickHandler>() != null)
        {
            var button = go.GetComponent<BaseButton>();
            // label is the first Text in the object or below it; its text is shown only when it
            // differs from the name, as in [MainMenu: Main menu], and any state other than Normal
            // follows in brackets.
            if (Clickable(go) && (label == null || label.enabled))
                s.AppendLine("  [" + go.name + (label != null && label.text.Length > 0 && label.text != go.name ? ": " + label.text : "") + "]"
                    + (button == null || button.State == BaseButton.ButtonState.Normal ? "" : " (" + button.State + ")"));
            // A BaseButton ends its subtree here; another click handler falls through, so its own
            // text, stars and children are listed too.
            if (button != null) return;
        }
        var text = go.GetComponent<Text>();
        if (text != null && text.enabled && text.text.Length > 0) s.AppendLine("  " + text.text);
        if (go.GetComponent<Stars>() != null || go.GetComponent<Rating>() != null || go.GetComponent<Paginator>() != null) s.AppendLine("  " + go.name + ": " + Stars(go.transform));
        var slider = go.GetComponent<Slider>();
        if (slider != null) s.AppendLine("  " + go.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture) + " of " + slider.maxValue.ToString(CultureInfo.InvariantCulture));
        foreach (Transform child in go.transform) Show(child.gameObject, s);
    }

    /// <summary>
    /// Each Image in the subtree, the component's own included, becomes an asterisk only when its
    /// colour equals yellow exactly and a dot otherwise, so three stars with one filled read as one
    /// asterisk and two dots.
    /// </summary>
    private static string Stars(Component stars) =>
        new string(stars.GetComponentsInChildren<Image>().Select(i => i.color.Equals(Color.yellow) ? '*' : '.').ToArray());

    /// <summary>
    /// Rounds each coordinate to the nearest half: 1.26 becomes 2.52, rounds to 3, then 1.5; adding
    /// 0.0 turns a negative zero from -0.1 into plain 0.
    /// </summary>
    private static string Grid(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.#},{1:0.#},{2:0.#})",
        Math.Round(p.x * 2) / 2 + 0.0, Math.Round(p.y * 2) / 2 + 0.0, Math.Round(p.z * 2) / 2 + 0.0);

    /// <summary>
    /// Word 0 is the command, so x, y and z are words 1 to 3.
    /// </summary>
    private static Vector3 Point(string[] w) => new Vector3(F(w[1]), F(w[2]), F(w[3]));

    /// <summary>
    /// Invariant culture keeps the dot as the decimal separator on any locale.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed command; returns false for one it does not know.</summary>
    public static bool Execute(string line)
    {
        // Spaces are the only separator and empty words are dropped; a blank line does nothing and
        // still counts as known.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "click":
                if (!Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1)) Console.WriteLine("No visible " + w[1]);
                return true;
            case "slider":
                if (!Slider(w[1], F(w[2]))) Console.WriteLine("No visible " + w[1]);
                return true;
            case "tap": Tap(Point(w)); return true;
            case "hold": Hold(Point(w), F(w[4])); return true;
            case "drag": Drag(F(w[1])); return true;
            case "scroll": Scroll(F(w[1])); return true;
            // Always sends Escape; any word after key is ignored.
            case "key": Key(KeyCode.Escape); return true;
            case "wait": Engine.Run(F(w[1])); return true;
            case "show": Console.Write(Show()); return true;
            case "pause":
                Engine.Pause(true);
                return true;
            case "quit": Application.Quit(); return true;
        }
        // Program prints the unknown-command message for this.
        return false;
    }
}
