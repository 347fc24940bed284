// Stands in for the engine's scene files: which of the program's components each scene holds, and
// the few serialized values a job cannot run without. Everything else is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[AttributeUsage(AttributeTargets.Method)]
public class SceneAttribute : Attribute
{
    public readonly string Name;
    public SceneAttribute(string name) { Name = name; }
}

public static partial class SceneTable
{
    const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static readonly Dictionary<string, MethodInfo> s_scenes = typeof(SceneTable)
        .GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
        .Where(m => m.GetCustomAttribute<SceneAttribute>() != null)
        .ToDictionary(m => m.GetCustomAttribute<SceneAttribute>().Name);

    public static IEnumerable<string> Names => s_scenes.Keys;

    // Every scene holds the GameSystemHolder, so any scene can be the first one opened.
    public static void Build(string scene)
    {
        if (!s_scenes.TryGetValue(scene, out MethodInfo build))
            throw new ArgumentException("no scene " + scene);
        Set(Add<GameSystemHolder>("GameSystemHolder"), "m_gameSystemPrefab", Program.GameSystemPrefab);
        build.Invoke(null, null);
    }

    // A placeholder object holding the given components, added in order.
    static GameObject Object(string name, params Type[] components)
    {
        GameObject g = EngineHost.CreatePlaceholder(name);
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    static T Add<T>(string name) where T : Component => Object(name, typeof(T)).GetComponent<T>();

    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, AnyInstance).SetValue(component, value);

    static T Get<T>(object component, string field) =>
        (T)component.GetType().GetField(field, AnyInstance).GetValue(component);

    // A scene object that starts hidden (a popup until the code opens it).
    static void Hide(object component, params string[] fields)
    {
        foreach (string f in fields)
        {
            object value = Get<object>(component, f);
            (value as GameObject ?? ((Component)value).gameObject).SetActive(false);
        }
    }

    // Prefab content the code relies on before it looks the parts up: children made ahead, by path.
    static void Shape(string resource, params string[] paths)
    {
        Transform prefab = Resources.Load<Transform>(resource);
        foreach (string path in paths)
        {
            Transform t = prefab;
            foreach (string name in path.Split('/')) t = t.Find(name);
        }
    }

    // Prefab content every scene shares, made once at start: the colour bank's palette, the loading
    // popup's spinner, the hover cursor on popup buttons.
    public static void Prefabs()
    {
        // The colour bank prefab's palette, as far as the screens tell states apart by it: ticks are
        // done (Secondary) or not done (Grey).
        Resources.Load<ColourBank>("ColourBank").appColours.colourBankData = new List<ColourBank.ColourBankDataEntry>
        {
            new ColourBank.ColourBankDataEntry { colourType = ColourBank.ColourType.Secondary, colour = Color.green },
            new ColourBank.ColourBankDataEntry { colourType = ColourBank.ColourType.Grey, colour = new Color(0.5f, 0.5f, 0.5f) },
        };
        Resources.Load<Transform>("LoadingPopup").Find("Spinner").GetComponent<RotateSpinner>();
        foreach (string button in new[] { "ServerErrorPopup/RetryButton", "ServerErrorPopup/QuitButton", "GeneralPopup/OkButton", "UpdatePopup/UpdateButton", "UpdatePopup/DismissButton" })
        {
            Transform t = Resources.Load<Transform>(button.Split('/')[0]).Find("AlphaBackground").Find("Background").Find(button.Split('/')[1]);
            t.GetComponent<Button>();
            t.GetComponent<HoverPointer>();
        }
    }

    [Scene("EntryPoint")]
    static void EntryPointScene()
    {
        Add<EntryPoint>("EntryPoint");
        Object("Logo", typeof(Bob), typeof(Rotator));
    }


    [Scene("HeadPoseTest")]
    static void HeadPoseTestScene() => Add<HeadPoseTest>("HeadPoseTest");

    // The report tool reads the saved file through the performance tracking, as the playback does.
    [Scene("ReportFileGenerator")]
    static void ReportFileGeneratorScene()
    {
        Add<ReportFileGenerator>("ReportFileGenerator");
        TrackingWithoutGraph();
    }
}
