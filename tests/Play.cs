/*
 * Base for the game tests: each instance points the game at a new temporary save folder, captures
 * console output and makes ads report a finished view, and Dispose resets the engine, restores the
 * console and deletes the folder. Tests drive the game through Program and read its text screen,
 * where each value is a "path: text" line and buttons are "[name]" or "[name locked]" lines.
 * Parallel runs are off because the console, DataManager.Instance and the save path are shared.
 */
using System;
using System.IO;
using System.Linq;
using EVDARIA.WordTraveler;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>
    /// Each test starts the game afresh with its own save folder and plays it as a player would.
    /// </summary>
    public abstract class Play : IDisposable {
        /// <summary>
        /// Tests append a tag to this prefix to write save entries that Start then loads.
        /// </summary>
        protected const string Key = "GameData?encrypt=true&encryptiontype=obfuscate&password=YOUR_PASSWORD&tag=";
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "word-swipe-" + Guid.NewGuid());
        private readonly StringWriter _printed = new StringWriter();

        protected Play() {
            // Everything the game prints, such as analytics and ad lines, lands here for Printed.
            Console.SetOut(_printed);
            Application.persistentDataPath = SaveFolder;
            UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
        }

        public void Dispose() {
            Engine.Reset();
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            if (Directory.Exists(SaveFolder)) {
                Directory.Delete(SaveFolder, true);
            }
        }

        /// <summary>
        /// Read through DataManager.Instance on each access, so after Restart it reflects the
        /// reloaded data.
        /// </summary>
        protected static GameData Data => DataManager.Instance.GameData;
        protected static string Scene => SceneManager.GetActiveScene().name;

        protected void Start() => Program.Start(SaveFolder);

        /// <summary>Quits as the player would, then starts again on the same save.</summary>
        protected void Restart() {
            Application.Quit();
            Start();
        }

        /// <summary>What was printed since the last call.</summary>
        protected string Printed() {
            var text = _printed.ToString();
            _printed.GetStringBuilder().Clear();
            return text;
        }

        protected static void Tap(string name) {
            // Fails with the name when Program.Tap rejects it, then runs play forward by 3 so
            // scenes and animations settle before the next check.
            Assert.True(Program.Tap(name), name + " can't be tapped");
            Program.Run(3);
        }

        protected static void Swipe(params string[] points) {
            Program.Swipe(points);
            Program.Run(3);
        }

        protected static void Back() {
            Program.Back();
            Program.Run(3);
        }

        /// <summary>The text shown at that path, or null when none is shown.</summary>
        protected static string Shown(string path) {
            // Requiring ": " after the path keeps "Levels/Level1/Name" from matching
            // "Levels/Level11/Name"; the returned text may itself contain ": ", as in "Current
            // Location: Lisbon - 1".
            return Program.Screen().Split('\n').Where(l => l.StartsWith(path + ": ")).Select(l => l.Substring(path.Length + 2)).FirstOrDefault();
        }

        protected static bool Button(string name) => Program.Screen().Contains("[" + name + "]\n");

        protected static bool Locked(string name) => Program.Screen().Contains("[" + name + " locked]\n");

        /// <summary>Starts with the given progress saved, and plays into that pack's level.</summary>
        protected void OpenLevel(int pack, int level, int[] progress = null) {
            Start();
            // Without explicit progress, saves the pack with the id of its level at that position,
            // which First finds or throws on when there is none.
            Data.Progress = progress ?? new[] { pack, DataManager.Instance.Levels.First(l => l.packId == pack && l.levelInPack == level).id };
            Tap("Play");
            Tap("Pack" + pack);
            Tap("Level" + level);
        }

        protected static string Answers() {
            // Joins each answer line's text with spaces, giving for example "SEA MAP ___".
            return string.Join(" ", Program.Screen().Split('\n').Where(l => l.StartsWith("Game/Answers/")).Select(l => l.Split(": ")[1]));
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    }
}
