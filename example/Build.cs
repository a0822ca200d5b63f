using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the editor does for a scene: creates objects and sets their serialized fields.
/// </summary>
public static class Build
{
    public static GameObject Object(string name, Transform parent = null, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UI(string name, Transform parent = null) => Object(name, parent, true);

    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    /// <summary>Sets a serialized field, private or inherited, as the inspector would.</summary>
    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null) continue;
            f.SetValue(target, value);
            return;
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    public static CanvasGroup Group(GameObject go, bool visible)
    {
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = visible ? 1f : 0f;
        group.blocksRaycasts = group.interactable = visible;
        return group;
    }

    public static Text Label(string name, Transform parent, string text = "") => Add<Text>(UI(name, parent), ("text", text));

    /// <summary>A button object: its CanvasGroup shows and hides it, a child label or image shows its state.</summary>
    public static T Button<T>(string name, Transform parent, string label = null, bool visible = true) where T : BaseButton
    {
        var go = UI(name, parent);
        Group(go, visible);
        if (typeof(T) == typeof(ImageButton)) Add<Image>(UI("Image", go.transform));
        Label("Label", go.transform, label ?? name);
        return Add<T>(go, ("normalColor", Color.white), ("activeColor", Color.yellow), ("disabledColor", Color.gray));
    }

    /// <summary>A panel shown and hidden by CanvasGroupBased.Enable.</summary>
    public static T Panel<T>(string name, Transform parent, bool visible, bool blocksRaycasts = true) where T : CanvasGroupBased
    {
        var go = UI(name, parent);
        return Add<T>(go, ("canvasGroup", Group(go, visible)), ("blocksRaycasts", blocksRaycasts));
    }

    public static List<T> List<T>(params T[] items) => new List<T>(items);

    /// <summary>Unity's quad: four vertices in the xy plane, facing -z.</summary>
    public static Mesh QuadMesh() => new Mesh
    {
        vertices = new[] { new Vector3(-.5f, -.5f, 0f), new Vector3(.5f, -.5f, 0f), new Vector3(-.5f, .5f, 0f), new Vector3(.5f, .5f, 0f) }
    };
}
