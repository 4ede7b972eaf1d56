using System;
using System.IO;
using System.Reflection;
using CodeDefence.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CodeDefence.Tests
{
    // Starts the game as the example does (its scenes, its phone screen), on a prefs file of the
    // test's own, and plays it: clicks, taps and frames. Console output is kept in Log.
    public sealed class Game : IDisposable
    {
        public const float FrameTime = 1f / 30;
        public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "codedefence-" + Guid.NewGuid() + ".prefs");
        public readonly StringWriter Log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        // prefs: the saved prefs file's lines ("key=value") before the first launch.
        public Game(string level = null, string prefs = null)
        {
            Console.SetOut(Log);
            if (prefs != null)
                File.WriteAllText(PrefsFile, prefs);
            Host.SetScreen(2436, 1125, new Rect(132, 63, 2172, 1062), ScreenOrientation.LandscapeLeft);
            Scenes.Register();
            Launch();
            if (level != null)
                Load(level);
        }

        // A new run of the program: nothing is left but the saved prefs.
        public void Launch()
        {
            Host.Reset();
            Host.SetPrefsFile(PrefsFile);
            Load(Scenes.MainMenu);
        }

        public void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Frames(1);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Host.Step(FrameTime);
        }

        public void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / FrameTime));

        public Button Button(string name)
        {
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
                if (button.name == name)
                    return button;
            return null;
        }

        // Clicks the active, interactable button of that name, then runs a frame.
        public void Click(string name)
        {
            Button button = Button(name);
            if (button == null || !button.interactable)
                throw new InvalidOperationException("No active, interactable button " + name);
            button.onClick.Invoke();
            Frames(1);
        }

        public void Tap(string name)
        {
            GameObject.Find(name).SendMessage("OnMouseDown");
            Frames(1);
        }

        public string Text(string name) => GameObject.Find(name)?.GetComponent<Text>()?.text;

        public static T Find<T>() => UnityEngine.Object.FindObjectOfType<T>();

        // Reads or writes a serialized field as the Inspector would, private ones included.
        public static T Get<T>(object target, string field) => (T)FieldOf(target, field).GetValue(target);

        public static void Set(object target, string field, object value) => FieldOf(target, field).SetValue(target, value);

        private static FieldInfo FieldOf(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                    return info;
            }
            throw new ArgumentException("No field " + field);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Host.Reset();
            File.Delete(PrefsFile);
        }
    }
}
