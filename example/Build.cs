/*
 * Static helpers the scene builders call to create named GameObjects, attach components with an
 * optional setup callback, and make empty audio and animation clips. Most of them are built on Obj
 * and Add, so one call returns a parented object with its component already configured. PathOf
 * produces the slash path that Host prints and matches objects against.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers the scene builders use: objects, components and blank placeholder assets with names.
/// </summary>
public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local values, so it sits at the parent's origin.
        // Activation is set only after parenting.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Obj(string name, Transform parent, Vector3 localPosition, bool active = true)
    {
        var go = Obj(name, parent, active);
        // The position is local to the parent, or a world position when there is no parent.
        go.transform.localPosition = localPosition;
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        var c = go.AddComponent<T>();
        // The callback runs on the new component before the caller gets it, so its fields are
        // filled in when it is created.
        init?.Invoke(c);
        return c;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
    {
        return Add<TextMeshProUGUI>(Obj(name, parent, active), t => t.text = text);
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        return Add<Image>(Obj(name, parent, active));
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        // Mono at 44100 Hz. The sample count is truncated, so 0.3 s gives 13230 samples.
        return AudioClip.Create(name, (int) (seconds * 44100), 1, 44100, false);
    }

    public static AnimationClip AnimClip(string name, float seconds = 1f)
    {
        return new AnimationClip {name = name, length = seconds};
    }

    /// A legacy Animation with clips of the given names and lengths; the first is the default clip.
    public static Animation Animation(GameObject go, params (string name, float seconds)[] clips)
    {
        var animation = go.AddComponent<Animation>();
        // The clips stay idle until a script plays them.
        animation.playAutomatically = false;
        foreach (var (name, seconds) in clips) animation.AddClip(AnimClip(name, seconds), name);
        // If no clips are given, the default clip is left unset.
        if (animation.clips.Count > 0) animation.clip = animation.clips[0];
        return animation;
    }

    public static AudioSource Audio(GameObject go, AudioClip clip = null)
    {
        return Add<AudioSource>(go, a =>
        {
            a.clip = clip;
            a.playOnAwake = false;
        });
    }

    public static LanguageTranslator Translated(TextMeshProUGUI text, string japanese, string italian, string french,
        string spanish, string german, string chinese)
    {
        return Add<LanguageTranslator>(text.gameObject, t =>
        {
            t.japanese = japanese;
            t.italian = italian;
            t.french = french;
            t.spanish = spanish;
            t.german = german;
            t.chinese = chinese;
        });
    }

    /// Sets a private serialized field, as the inspector does.
    public static void Set(object target, string field, object value)
    {
        // With these flags GetField searches the runtime type's own instance fields. A private
        // field declared on a base class is not found. An unknown name makes GetField return null,
        // and SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
                                         System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    public static T Prefab<T>(Func<T> make) where T : UnityEngine.Object => Engine.Asset(make);

    public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, int layer = 0)
    {
        var go = Obj(name, parent, position);
        go.layer = layer;
        // The size goes to the collider, not to the transform's scale, so children of the box are
        // not stretched.
        Add<BoxCollider>(go, b => b.size = size);
        Add<MeshRenderer>(go, r => r.sharedMaterial = new Material(name));
        return go;
    }

    /// The path of an object from its root, as GameObject.Find takes it.
    public static string PathOf(GameObject go)
    {
        var path = go.name;
        // Names are prepended while walking up the parents. Intro under PlayerSpawnHolder under
        // Canvas yields Canvas/PlayerSpawnHolder/Intro.
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }
}
