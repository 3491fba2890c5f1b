using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes Unity would load, built as code: scene 0 the splash, scene 1 the main scene with every
/// manager and screen the game's classes expect, their references set as the scene sets them.
/// </summary>
public static partial class Scenes
{
    public static string contentUrl = "http://127.0.0.1:8000/content.json";

    public static void Register()
    {
        SceneManager.AddScene(0, "Splash", BuildSplash);
        SceneManager.AddScene(1, "Main", BuildMain);
    }

    /// <summary>An object by name or path, active or not.</summary>
    public static GameObject Find(string name) =>
        Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name);

    static void BuildSplash()
    {
        BuildSplashScreen();
    }

    static void BuildMain() => BuildParts("UI", "Audio", "Ads", "Screens", "Gameplay");

    /// <summary>Loads scene 1 holding only the named parts of the main scene (for tests of one part).</summary>
    public static void LoadParts(params string[] parts)
    {
        SceneManager.AddScene(1, "Main", () => BuildParts(parts));
        SceneManager.LoadScene(1);
    }

    static void BuildParts(params string[] parts)
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        foreach (string part in parts)
        {
            if (part == "UI") BuildUI(canvas);
            if (part == "Audio") BuildAudio(canvas);
            if (part == "Ads") BuildAds(canvas);
            if (part == "Screens") BuildScreens(canvas);
            if (part == "Gameplay") BuildGameplay(canvas);
        }
    }

    static partial void BuildUI(Transform canvas);
    static partial void BuildAudio(Transform canvas);
    static partial void BuildAds(Transform canvas);
    static partial void BuildScreens(Transform canvas);
    static partial void BuildGameplay(Transform canvas);

    /// <summary>Sets a serialized field, public or not, as the scene's inspector does.</summary>
    public static void Set(object component, string field, object value)
    {
        for (System.Type t = component.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(component, value);
                return;
            }
        }
        throw new System.MissingFieldException(component.GetType().Name, field);
    }

    /// <summary>A child object with a component, as a scene's hierarchy holds it.</summary>
    public static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
