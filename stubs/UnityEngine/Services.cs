// Stand-in for the Unity engine (UnityEngine): time, input, screen, saved preferences, application, quality, system info and the log, written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

public static class Time
{
    public static float time => (float)Engine.now;
    public static float deltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1;
}

public static class Input
{
    internal static bool held, was, down;
    public static Vector3 mousePosition { get; internal set; }
    /// <summary>
    /// Only button 0 is tracked, so any other button reads false here, unlike Unity, which also
    /// reports the right and middle buttons.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetMouseButton(int button) => button == 0 && held;
    internal static void Tick() { down = held && !was; was = held; }
}

public static class Screen
{
    public static int width { get; internal set; } = 1920;
    public static int height { get; internal set; } = 1080;
    public static Rect safeArea { get; internal set; } = new Rect(0, 0, 1920, 1080);
    public static ScreenOrientation orientation { get; internal set; } = ScreenOrientation.LandscapeLeft;
}

public static class PlayerPrefs
{
    static string path = "codedefence.prefs";
    static Dictionary<string, int> values;

    static Dictionary<string, int> Values
    {
        get
        {
            if (values != null) return values;
            values = new Dictionary<string, int>();
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path))
                {
                    int i = line.LastIndexOf('=');
                    if (i > 0 && int.TryParse(line.Substring(i + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) values[line.Substring(0, i)] = v;
                }
            return values;
        }
    }

    internal static void Use(string file) { path = file; values = null; }

    public static bool HasKey(string key) => Values.ContainsKey(key);
    public static int GetInt(string key) => Values.TryGetValue(key, out int v) ? v : 0;
    /// <summary>
    /// Every SetInt rewrites the whole file at once, while Unity keeps changes in memory until Save
    /// or quit.
    /// </summary>
    public static void SetInt(string key, int value) { Values[key] = value; Save(); }

    public static void Save()
    {
        var text = new StringBuilder();
        foreach (var kv in Values) text.Append(kv.Key).Append('=').Append(kv.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
        File.WriteAllText(path, text.ToString());
    }
}

public static class Application
{
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// This only logs the URL, where Unity opens it.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
}

public static class QualitySettings
{
    static int level;
    public static void SetQualityLevel(int index) => level = index;
    public static int GetQualityLevel() => level;
}

public static class SystemInfo
{
    public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024 / 1024);
    public static int processorCount => Environment.ProcessorCount;
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
}
