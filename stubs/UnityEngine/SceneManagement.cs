// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders that the host registers, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    internal static readonly Dictionary<string, Action> scenes = new();
    internal static string pending, active = "";

    // The load happens at the start of the next frame (Host.Step).
    public static void LoadScene(string sceneName)
    {
        if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
        pending = sceneName;
    }

    public static Scene GetActiveScene() => new Scene { name = active };

    // Host only
    public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
}
