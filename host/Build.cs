/*
 * Builds a scene's objects in code for the scene builders. Obj creates and places GameObjects. Add
 * and Set attach components and fill their serialized fields by name through reflection. Button
 * and Panel add the UI pieces on top of Obj. Fields are matched by their exact declared name, so a
 * misspelt or renamed field makes Set throw while the scene is being built, rather than leaving a
 * reference empty.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// What a scene file holds, made in code: objects, components with their serialized fields, blank
// placeholder art, and buttons whose OnClick is a persistent listener.
public static class Build
{
    /// <summary>
    /// Parents before placing, so x and y end up relative to the parent; with no parent they are
    /// world coordinates.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    // the scene's camera: tagged MainCamera, ten units behind the play field
    public static void MainCamera()
    {
        GameObject cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 5;
    }

    /// <summary>
    /// fields holds name, value pairs: Add&lt;BallScript&gt;(ball, "_speedY", 5f) adds the
    /// component and sets _speedY to 5. An odd count makes fields[i + 1] throw
    /// IndexOutOfRangeException after the component has already been added.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    public static void Set(object target, string name, object value)
    {
        // Walks from the runtime type up through its base types, because DeclaredOnly with
        // NonPublic is needed to reach a private field declared on a base class. At each level a
        // field wins over a property of the same name. If no level has either,
        // MissingMemberException names the type and member, and a value of the wrong type makes
        // SetValue throw ArgumentException.
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            if (type.GetField(name, flags) is FieldInfo field)
            {
                field.SetValue(target, value);
                return;
            }
            if (type.GetProperty(name, flags) is PropertyInfo property)
            {
                property.SetValue(target, value);
                return;
            }
        }
        throw new System.MissingMemberException(target.GetType().Name, name);
    }

    /// <summary>
    /// A 1x1 texture carrying the given name serves as the art, with the pivot at the sprite's
    /// bottom-left corner.
    /// </summary>
    public static Sprite Art(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

    public static Text Label(string name, Transform parent, string text = "")
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// With a null target no OnClick listener is added; text, when given, becomes a child Text
    /// named after the button plus "Text".
    /// </summary>
    public static Button Button(string name, Transform parent, Object target, string method, object argument = null, string text = null, bool active = true)
    {
        GameObject go = Obj(name, parent, active: active);
        go.AddComponent<Image>().sprite = Art(name);
        var button = go.AddComponent<Button>();
        if (target != null)
            button.onClick.AddPersistentListener(target, method, argument);
        if (text != null)
            Label(name + "Text", go.transform, text);
        return button;
    }

    /// <summary>
    /// Panels start inactive and, unless animated is false, carry an Animator.
    /// </summary>
    public static GameObject Panel(string name, Transform parent = null, bool active = false, bool animated = true)
    {
        GameObject go = Obj(name, parent, active: active);
        if (animated)
            go.AddComponent<Animator>();
        return go;
    }
}
