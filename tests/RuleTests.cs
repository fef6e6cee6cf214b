/*
 * Tests that drive the game through its base harness and check saved data, screen text, scene
 * names and printed output. Each test sets its own starting state in one of three ways: values
 * saved with ES2 under names that begin with Key, progress passed to OpenLevel, or fields set on
 * Data. It then acts through Start, Swipe and Tap. The last test saves UI components and an audio
 * clip with ES2, loads them back, and checks that they match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVDARIA.WordTraveler;
using Example;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : Play {
        /// <summary>
        /// Expected repairs: with no saved progress the result is pack 1, level 1. With {0, 4} the
        /// pack becomes 1 and level 4 is kept. The one-element {2} resets to {1, 1}.
        /// </summary>
        [Theory]
        [InlineData(null, 1, 1)]
        [InlineData(new[] { 0, 4 }, 1, 4)]
        [InlineData(new[] { 2 }, 1, 1)]
        public void StartRepairsBadSavedValues(int[] progress, int pack, int level) {
            // Every value saved below is out of range: a negative hint count and empty time
            // strings. Start is expected to replace them with 0 and with the text of
            // DateTime.MinValue.
            ES2.Save(true, Key + "InitRunComplete");
            ES2.Save(-1, Key + "HintsAvailable");
            ES2.Save("", Key + "FreeHintTime");
            ES2.Save("", Key + "FbClueTime");
            if (progress != null) {
                ES2.Save(progress, Key + "Progress");
            }
            // Start runs only after all the saves, so it reads the bad values.
            Start();

            Assert.Equal(0, Data.HintsAvailable);
            Assert.Equal(DateTime.MinValue.ToString(), Data.FreeHintTime);
            Assert.Equal(DateTime.MinValue.ToString(), Data.FbClueTime);
            Assert.Equal(new[] { pack, level }, Data.Progress);
        }

        [Fact]
        public void StartTurnsTheOldClueDictionaryIntoASavedCount() {
            ES2.Save(true, Key + "InitRunComplete");
            // Three of the four entries hold 1, so the expected count is 3. The dictionary is
            // expected to be emptied and the count saved under its own key.
            ES2.Save(new Dictionary<string, int> { { "1", 1 }, { "2", 0 }, { "3", 1 }, { "4", 1 } }, Key + "Clues");
            Start();

            Assert.Equal(3, Data.CluesAvailable);
            Assert.Empty(Data.Clues);
            Assert.Equal(3, ES2.Load<int>(Key + "CluesAvailable"));
        }

        /// <summary>
        /// Pack 1 has size 2 and 200 points, and each of its levels expects 20. Pack 3 has size 4
        /// and 200 points, and its level expects 10. The numbering restarts at 1 for the level in
        /// pack 3.
        /// </summary>
        [Fact]
        public void LevelsAreNumberedInTheirPackAndShareItsPoints() {
            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.Step();
            // The JSON is assigned between two Engine.Step calls, and Levels is read only after
            // the second one.
            DataManager.Instance.PacksJson = new TextAsset("[{\"id\":1,\"size\":2,\"points\":200,\"file\":\"a\"},{\"id\":3,\"size\":4,\"points\":200,\"file\":\"b\"}]");
            DataManager.Instance.LevelsJson = new TextAsset("[{\"id\":1,\"packId\":1,\"words\":\"A,B\"},{\"id\":2,\"packId\":1,\"words\":\"C\"},{\"id\":3,\"packId\":3,\"words\":\"D\"}]");
            Engine.Step();

            Assert.Equal(new[] { 1, 2, 1 }, DataManager.Instance.Levels.Select(l => l.levelInPack));
            Assert.Equal(new[] { 20, 20, 10 }, DataManager.Instance.Levels.Select(l => l.points));
            // The words string "A,B" is expected to be split on the comma into two words.
            Assert.Equal(new[] { "A", "B" }, DataManager.Instance.Levels[0].words);
        }

        [Fact]
        public void SwipeIgnoresTilesThatDontNeighbourTheLastAndFillsTheSlotInSwipeOrder() {
            OpenLevel(2, 1);
            // The second tile, 2,2, is two cells from 0,0 on both axes and is not a neighbour, so
            // it is ignored. The other nine tiles form a chain of neighbours, and they fill the
            // nine-letter answer in the order they were swiped.
            Program.Swipe("0,0", "2,2", "1,0", "2,0", "2,1", "1,1", "0,1", "0,2", "1,2", "2,2");
            Program.Run(1);
            Assert.Equal("TRAVELING", Answers());
        }

        [Fact]
        public void TilesDropByTheClearedCellsBelowThem() {
            OpenLevel(2, 10);
            // These four tiles spell LAKE. A five-blank slot is left for the second word.
            Swipe("0,2", "1,2", "2,2", "2,1");
            Assert.Equal("LAKE _____", Answers());
            // Column 2 lost two cells, so its top letter falls two places to 2,2 and 2,0 is left
            // empty. Columns 0 and 1 each lost one cell, so their letters shift down by one.
            var letters = new[] { "0,1", "0,2", "1,1", "1,2", "2,2" }.Select(p => Shown("Game/Grid/" + p + "/Letter"));
            Assert.Equal(new[] { "H", "L", "I", "L", "S" }, letters);
            Assert.Null(Shown("Game/Grid/2,0/Letter"));

            // The remaining five tiles fill the last slot. Level 10 is the last level of the pack
            // here, so the next scene is PackComplete.
            Swipe("0,1", "1,1", "0,2", "1,2", "2,2");
            Assert.Equal("07_PackComplete", Scene);
        }

        [Fact]
        public void HintSkipsShownLettersWithoutCharge() {
            OpenLevel(1, 8);
            Data.HintsAvailable = 3;
            // The swipe finds UP. The two hints then reveal the letters of ON, at one hint each,
            // which takes the count from 3 to 1.
            Swipe("0,1", "1,1");
            Tap("Hint");
            Tap("Hint");
            Assert.Equal("UP ON", Answers());
            Assert.Equal(1, Data.HintsAvailable);
            // With every letter shown, a third hint changes neither the count nor the per-level
            // tally, which is keyed by the level number as a string.
            Tap("Hint");
            Assert.Equal(1, Data.HintsAvailable);
            Assert.Equal(2, Data.HintsPerLevel["8"]);
        }

        [Fact]
        public void APackWithAllItsLevelsDoneShowsTheCompleteMark() {
            Start();
            // Progress {2, 11} lies past every level of pack 1. Pack 1 is expected to show its
            // complete mark with empty level text, and pack 2 to show 0/10 without the mark.
            Data.Progress = new[] { 2, 11 };
            Tap("Play");
            Assert.Equal("Complete", Shown("Packs/Pack1/Complete"));
            Assert.Equal("", Shown("Packs/Pack1/Levels"));
            Assert.Equal("0/10", Shown("Packs/Pack2/Levels"));
            Assert.Null(Shown("Packs/Pack2/Complete"));
        }

        [Fact]
        public void AReplayedLevelGivesNoRewardAndHidesTheButton() {
            // Saved progress {1, 3} is already past level 1, so finishing level 1 counts as a
            // replay. The Share button is expected to be neither shown nor locked, and the level
            // in progress stays 3.
            OpenLevel(1, 1, new[] { 1, 3 });
            Swipe("0,0", "1,0", "0,1", "1,1");
            Assert.Equal("06_LevelComplete", Scene);
            Assert.False(Button("Share") || Locked("Share"));
            Assert.Equal(3, Data.Progress[1]);
        }

        [Fact]
        public void LevelFiveOffersAClueAndAnInterstitial() {
            OpenLevel(1, 5);
            Swipe("0,0", "1,0", "0,1", "1,1");
            // On level 5 the share button offers a clue for watching an ad. Tapping it adds a clue
            // and leaves the hint count at 0.
            Assert.Equal("Watch ad for a clue!", Shown("LevelComplete/Share/Text"));
            Tap("Share");
            Assert.Equal(1, Data.CluesAvailable);
            Assert.Equal(0, Data.HintsAvailable);

            Printed();
            // Continue is expected to print a video ad and then load a level whose top-left tile
            // is B.
            Tap("Continue");
            Assert.Contains("Ad: video", Printed());
            Assert.Equal("B", Shown("Game/Grid/0,0/Letter"));
        }

        /// <summary>
        /// A skipped ad and a failed ad each expect their own toast text. Both leave the hint count
        /// at 0 and keep Share as a button, so the reward can be tried again.
        /// </summary>
        [Theory]
        [InlineData(ShowResult.Skipped, "The ad did not finish. Nothing awarded.")]
        [InlineData(ShowResult.Failed, "Oops! Could not load advertisement.")]
        public void AnAdThatDoesNotFinishGivesNothing(ShowResult result, string toast) {
            OpenLevel(1, 1);
            Swipe("0,0", "1,0", "0,1", "1,1");
            // The result is set before the tap, so the ad that Share starts ends with this result.
            Advertisement.NextResult = result;
            Tap("Share");
            Assert.Contains("Toast: " + toast, Printed());
            Assert.Equal(0, Data.HintsAvailable);
            Assert.True(Button("Share"));
        }

        /// <summary>
        /// A stub with settable properties, so each test case can build any mix of error, cancel
        /// flag, post id and raw result.
        /// </summary>
        private class ShareResult : IShareResult {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
            public string PostId { get; set; }
        }

        /// <summary>
        /// Each case breaks one field and keeps the others valid: an error text, a cancel, an empty
        /// post id, or an empty raw result. A null result is then passed as well.
        /// </summary>
        [Theory]
        [InlineData("Error validating access token", false, "1", "{}")]
        [InlineData("Network error", false, "1", "{}")]
        [InlineData(null, true, "1", "{}")]
        [InlineData(null, false, "", "{}")]
        [InlineData(null, false, "1", "")]
        public void AShareThatFailsGivesNothing(string error, bool cancelled, string postId, string raw) {
            OpenLevel(1, 10);
            Swipe("0,0", "1,0", "0,1", "1,1");
            Find<PackCompleteManager>().ShareCallback(new ShareResult { Error = error, Cancelled = cancelled, PostId = postId, RawResult = raw });
            Find<PackCompleteManager>().ShareCallback(null);
            Assert.Equal(0, Data.HintsAvailable);
            // The share text is expected to stay unchanged, and a token error is also expected to
            // leave Facebook logged out.
            Assert.Equal("Share for 3 hints!", Shown("PackComplete/Share/Text"));
            if (error != null && error.Contains("access token")) {
                Assert.False(FB.IsLoggedIn);
            }
        }

        [Fact]
        public void AReplayedPackHidesTheShare() {
            // Progress {2, 11} is already past pack 1, so finishing its last level again still
            // reaches PackComplete. Share is hidden, and the progress is unchanged.
            OpenLevel(1, 10, new[] { 2, 11 });
            Swipe("0,0", "1,0", "0,1", "1,1");
            Assert.Equal("07_PackComplete", Scene);
            Assert.False(Button("Share") || Locked("Share"));
            Assert.Equal(new[] { 2, 11 }, Data.Progress);
        }

        [Fact]
        public void AFreeItemWaitsForItsMinutes() {
            Start();
            // A free hint set 29 minutes ago is not yet available and shows a countdown. Set 31
            // minutes ago, it is added to the count and the countdown is gone, so the wait lies
            // between those two marks.
            Data.FreeHintTime = DateTime.Now.AddMinutes(-29).ToString();
            Tap("Hints");
            Assert.Equal("0", Shown("Title/Hints/Count"));
            Assert.Matches("^00:00:5", Shown("Init/HintsDialog/Countdown/Time"));
            Tap("Close");

            Data.FreeHintTime = DateTime.Now.AddMinutes(-31).ToString();
            Tap("Hints");
            Assert.Equal("1", Shown("Title/Hints/Count"));
            Assert.Null(Shown("Init/HintsDialog/Countdown/Time"));
        }

        /// <summary>
        /// Each type is saved and loaded under a tag made from its type name, so types do not
        /// overwrite one another.
        /// </summary>
        private static T RoundTrip<T>(T value) where T : class {
            ES2.Save(value, "types?tag=" + typeof(T).Name);
            return ES2.Load<T>("types?tag=" + typeof(T).Name);
        }

        private static void AssertSameValues<T>(T expected) where T : class {
            var actual = RoundTrip(expected);
            // The loaded object must be a new instance. Only writable properties that are value
            // types or strings are compared, and name is skipped, so reference-typed properties
            // are not checked.
            Assert.NotSame(expected, actual);
            foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite && p.Name != "name" && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)))) {
                Assert.Equal(p.GetValue(expected), p.GetValue(actual));
            }
        }

        [Fact]
        public void EasySaveUserTypesComeBackEqual() {
            // Each component gets values that are not its defaults, so a field lost in the round
            // trip makes its comparison fail.
            var go = new GameObject("ui");
            var rect = go.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.1f, 0.2f);
            rect.sizeDelta = new Vector2(30, 40);
            rect.localScale = new Vector3(2, 3, 4);
            rect.rotation = new Quaternion(0, 0, 1, 0);
            rect.hasChanged = true;
            rect.hideFlags = HideFlags.DontSave;
            AssertSameValues(rect);

            var scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1080, 1920);
            scaler.matchWidthOrHeight = 0.5f;
            scaler.enabled = false;
            AssertSameValues(scaler);

            var fitter = go.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            AssertSameValues(fitter);

            var raycaster = go.AddComponent<GraphicRaycaster>();
            raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.All;
            raycaster.ignoreReversedGraphics = false;
            AssertSameValues(raycaster);

            var image = go.AddComponent<Image>();
            image.type = Image.Type.Filled;
            image.fillAmount = 0.3f;
            image.fillOrigin = 2;
            image.color = new Color(0.1f, 0.2f, 0.3f, 0.4f);
            image.maskable = false;
            AssertSameValues(image);

            var layout = go.AddComponent<LayoutElement>();
            layout.preferredWidth = 370;
            layout.flexibleHeight = 1;
            AssertSameValues(layout);

            var group = go.AddComponent<VerticalLayoutGroup>();
            group.spacing = 8;
            group.childAlignment = TextAnchor.MiddleCenter;
            group.childForceExpandWidth = false;
            AssertSameValues(group);

            // Three samples on two channels make six floats. The clip is checked by name, sample
            // count, channel count, frequency and every sample value.
            var clip = AudioClip.Create("beep", 3, 2, 44100, false);
            clip.SetData(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, 0);
            var loaded = RoundTrip(clip);
            Assert.Equal(("beep", 3, 2, 44100), (loaded.name, loaded.samples, loaded.channels, loaded.frequency));
            var samples = new float[6];
            loaded.GetData(samples, 0);
            Assert.Equal(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, samples);
        }
    }
}
