using System;
using System.Linq;
using System.Text.RegularExpressions;
using EVDARIA.WordTraveler;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// Plays the engine's part: loads scene 0, runs the frames and turns typed commands into taps,
    /// swipes and the back key, printing the screen after each.
    /// </summary>
    public static class Program {
        public const int FramesPerSecond = 30;
        private const string Help = "commands: show, tap NAME, swipe X,Y X,Y ..., back, wait SECONDS, quit";

        public static void Main(string[] args) {
            Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine(Help);
            Console.Write(Screen());
            string line;
            while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) {
                    continue;
                }
                switch (words[0]) {
                    case "show":
                        break;
                    case "tap" when words.Length == 2:
                        Tap(words[1]);
                        break;
                    case "swipe" when words.Length > 1:
                        Swipe(words.Skip(1).ToArray());
                        break;
                    case "back":
                        Back();
                        break;
                    case "wait" when words.Length == 2 && float.TryParse(words[1], out var seconds):
                        Run(seconds);
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine(Help);
                        continue;
                }
                if (!Engine.HasQuit) {
                    Run(3);
                    Console.Write(Screen());
                }
            }
            if (!Engine.HasQuit) {
                Application.Quit();
            }
        }

        /// <summary>A fresh engine with saved data under saveFolder, run until the title shows.</summary>
        public static void Start(string saveFolder) {
            Engine.Reset();
            if (saveFolder != null) {
                Application.persistentDataPath = System.IO.Path.GetFullPath(saveFolder);
            }
            Scenes.Register();
            SceneManager.LoadScene(0);
            Run(3);
        }

        public static void Run(float seconds) {
            for (int i = 0; i < seconds * FramesPerSecond && !Engine.HasQuit; i++) {
                Engine.Step(1f / FramesPerSecond);
            }
        }

        /// <summary>Presses the active button of that name, if it can be pressed.</summary>
        public static bool Tap(string name) {
            var button = Shown<Button>(name);
            if (button == null || !CanPress(button)) {
                Console.WriteLine(button == null ? "No button " + name : name + " is locked");
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Touches the tiles at the points named "X,Y", one a frame: the first starts the touch, the
        /// others enter it, and the touch ends on the last.
        /// </summary>
        public static void Swipe(params string[] points) {
            var tiles = points.Select(Shown<Tile>).ToList();
            for (int i = 0; i < tiles.Count; i++) {
                if (tiles[i] == null) {
                    Console.WriteLine("No tile " + points[i]);
                } else if (i == 0) {
                    tiles[i].OnTouchStart();
                } else {
                    tiles[i].OnTouchEnter();
                }
                Engine.Step(1f / FramesPerSecond);
            }
            tiles.LastOrDefault(t => t != null)?.OnTouchEnd();
        }

        public static void Back() {
            Engine.Press(KeyCode.Escape);
        }

        /// <summary>The scene's name, each shown text as its path and text, and each button.</summary>
        public static string Screen() {
            var screen = "== " + SceneManager.GetActiveScene().name + " ==\n";
            foreach (var o in Active()) {
                foreach (var text in o.GetComponents<TMP_Text>()) {
                    screen += Path(o.transform) + ": " + Shown(text.text) + "\n";
                }
                foreach (var button in o.GetComponents<Button>()) {
                    screen += "[" + button.name + (CanPress(button) ? "" : " locked") + "]\n";
                }
            }
            return screen;
        }

        /// <summary>Active objects that are not scaled to nothing, in the order they were made.</summary>
        private static System.Collections.Generic.IEnumerable<GameObject> Active() {
            return Engine.Objects.Where(o => o.activeInHierarchy && Visible(o.transform));
        }

        /// <summary>The first shown component of that type on an object of that name.</summary>
        private static T Shown<T>(string name) where T : Component {
            return Active().SelectMany(o => o.GetComponents<T>()).FirstOrDefault(c => c.name == name);
        }

        private static bool Visible(Transform t) {
            return t == null || (t.localScale != Vector3.zero && Visible(t.parent));
        }

        private static bool CanPress(Button button) {
            return button.enabled && button.interactable;
        }

        private static string Path(Transform t) {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        /// <summary>Sprite tags show as "_"; other tags and line breaks are dropped.</summary>
        private static string Shown(string text) {
            text = Regex.Replace(text, "<sprite[^>]*>", "_");
            text = Regex.Replace(text, "<[^>]*>", "");
            return Regex.Replace(text.Trim(), @"\s*\n\s*", " ");
        }
    }
}
