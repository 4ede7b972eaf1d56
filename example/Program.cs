// Starts the game and plays Unity's part: it registers the scenes, loads the main menu, runs
// frames and passes on the player's commands (one a line on standard input), then prints what
// the screen shows. Commands: click NAME, tap NAME, drag DX DY, wait SECONDS, rotate ORIENTATION, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CodeDefence.Units;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CodeDefence.Example
{
    public static class Program
    {
        // A phone screen with a notch: the safe area is inset on both axes.
        private const int ScreenWidth = 2436, ScreenHeight = 1125;
        /// <summary>
        /// The margins work out as 132 on the left and 132 on the right (132 + 2172 = 2304, and
        /// 2436 - 2304 = 132). Vertically the area starts at 63 and ends at 1125, the full screen
        /// height.
        /// </summary>
        private static readonly Rect SafeArea = new Rect(132, 63, 2172, 1062);

        public static void Main(string[] args)
        {
            // The preferences file is the first command-line argument if one is given; otherwise
            // it is a file in the user's profile folder.
            Host.SetPrefsFile(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".codedefence.prefs"));
            // The screen must be set before any scene is built, because the scene builders read
            // Screen.height once to get each canvas's scale factor.
            Host.SetScreen(ScreenWidth, ScreenHeight, SafeArea, ScreenOrientation.LandscapeLeft);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.MainMenu);
            // One frame is stepped before the first print, just as every command that reaches
            // Print steps at least one frame first.
            Frames(1);
            Print();

            string line;
            // The loop ends when input is exhausted (ReadLine returns null) or on quit.
            while ((line = Console.ReadLine()) != null)
            {
                // The line is split into at most two parts, the command and the rest. For example,
                // "drag 10 -5" gives "drag" and "10 -5". A blank line gives a single empty word,
                // which is handled by the empty case.
                string[] words = line.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "click":
                        Click(argument);
                        Frames(1);
                        break;
                    case "tap":
                        // GameObject.Find only sees active objects. A hit gets OnMouseDown sent to
                        // it, as a press on its collider would.
                        GameObject target = GameObject.Find(argument);
                        if (target == null)
                            Console.WriteLine("Nothing named " + argument);
                        else
                            target.SendMessage("OnMouseDown");
                        Frames(1);
                        break;
                    case "drag":
                        Drag(argument);
                        break;
                    case "wait":
                        // The seconds are divided by the frame time and rounded up. For example,
                        // "wait 2" at 30 frames a second gives about 60 frames, and any fraction
                        // adds a whole frame. Zero or a negative value steps no frames but still
                        // prints.
                        Frames((int)Math.Ceiling(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime()));
                        break;
                    case "rotate":
                        // The name is matched ignoring case. Only the orientation changes; the
                        // size and safe area stay the same.
                        Host.SetScreen(ScreenWidth, ScreenHeight, SafeArea, Enum.Parse<ScreenOrientation>(argument, true));
                        Frames(1);
                        break;
                    case "quit":
                        return;
                    // Empty lines and unknown commands use continue, so they skip both the frame
                    // step and Print; every case that breaks prints afterwards.
                    case "":
                        continue;
                    default:
                        Console.WriteLine("Commands: click NAME, tap NAME, drag DX DY, wait SECONDS, rotate ORIENTATION, quit");
                        continue;
                }
                Print();
            }
        }

        // Frames run at the game's target frame rate (30 or 60).
        private static float FrameTime() => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Host.Step(FrameTime());
            }
        }

        private static void Click(string name)
        {
            // FindObjectsOfType returns active objects only. The first button with a matching name
            // that is also interactable is clicked and the search stops, so a disabled button with
            // that name produces the message instead.
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (button.name == name && button.interactable)
                {
                    // Unity's event system logs an exception from a click and carries on.
                    try
                    {
                        button.onClick.Invoke();
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError(exception);
                    }
                    return;
                }
            }
            Console.WriteLine("No active, interactable button named " + name);
        }

        // Press at the centre of the screen, move by DX DY over a frame, release.
        private static void Drag(string argument)
        {
            // Both DX and DY are needed. The press starts at the integer centre, (1218, 562) for
            // 2436x1125, so a drag takes three frames in all.
            string[] delta = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Vector3 start = new Vector3(ScreenWidth / 2, ScreenHeight / 2, 0);
            Vector3 end = start + new Vector3(float.Parse(delta[0], CultureInfo.InvariantCulture), float.Parse(delta[1], CultureInfo.InvariantCulture), 0);
            Host.SetMouse(start, true);
            Frames(1);
            Host.SetMouse(end, true);
            Frames(1);
            Host.SetMouse(end, false);
            Frames(1);
        }

        /// <summary>
        /// The output prints in this order: scene name, free-standing texts, the button list, the
        /// camera, then each enemy and each turret.
        /// </summary>
        private static void Print()
        {
            Console.WriteLine("== " + SceneManager.GetActiveScene().name);
            List<string> buttons = new List<string>();
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                Text label = button.GetComponentInChildren<Text>();
                // The label is shown only when it differs from the button's name. For example, the
                // Question button with "?" prints as [Question: ?], while "Play" with "Play"
                // prints as [Play].
                string shown = label != null && label.text != button.name ? button.name + ": " + label.text : button.name;
                buttons.Add("[" + shown + (button.interactable ? "]" : " (disabled)]"));
            }
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                // Texts inside a button are skipped here because they already appear in the button
                // list.
                if (text.GetComponentInParent<Button>() == null)
                    Console.WriteLine(text.name + ": " + text.text);
            }
            Console.WriteLine("Buttons: " + string.Join(" ", buttons));
            if (Camera.main != null)
                Console.WriteLine("Camera at " + Camera.main.transform.position);
            foreach (EnemyUnit enemy in UnityEngine.Object.FindObjectsOfType<EnemyUnit>())
            {
                // The "0.#" format keeps at most one decimal, so 72.46 prints as 72.5 and 60
                // prints as 60.
                Console.WriteLine("Enemy " + enemy.name + ": health " + enemy.currentHealth.ToString("0.#", CultureInfo.InvariantCulture) + "/" + enemy.maxHealth);
            }
            foreach (Turret turret in UnityEngine.Object.FindObjectsOfType<Turret>())
            {
                Console.WriteLine("Turret " + turret.name + " at " + turret.parentSpawnPoint.name + ": V" + turret.currentLevel);
            }
        }
    }
}
