/*
 * Creates scene objects: Add makes a named GameObject under a parent and sets whether it is
 * active, Add<T> and Text build on it, and Button and AddButton put a label and a Button on the
 * same object with the click handler attached.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Creates scene objects as a scene file would: GameObjects under a parent, texts and buttons wired
/// to their handlers.
/// </summary>
public static class SceneBuilder
{
    public static GameObject Add(string name, Transform parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent leaves the object at the root.
        gameObject.transform.parent = parent;
        // Deactivating a parent also hides everything added under it later.
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Objects made through this overload are always active.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Add(name, parent).AddComponent<T>();
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI textMesh = Add<TextMeshProUGUI>(name, parent);
        textMesh.text = text;
        return textMesh;
    }

    public static Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        return AddButton(Add(name, parent), label, onClick);
    }

    public static Button AddButton(GameObject gameObject, string label, UnityAction onClick)
    {
        // The label and the Button share one object, so the screen print shows both on one line.
        gameObject.AddComponent<TextMeshProUGUI>().text = label;
        Button button = gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
