/*
 * Plays the word game end to end through the Play helpers, one test per job: loading saves, the
 * title, packs and levels screens, swiping words, hints, clues, refresh and help, level and pack
 * completion rewards, dialogs, the back key, saving on quit, and banners with analytics. Each test
 * starts from a fresh save folder, sets GameData fields directly to reach a state, then taps,
 * swipes or presses back and checks the scene name, the text screen, GameData or printed output.
 * Printed() empties its buffer on each call, so a later Contains check only sees output printed
 * since the previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EVDARIA.WordTraveler;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    /// <summary>One test a job of the game, played through the scenes.</summary>
    public class JobTests : Play {
        [Fact]
        public void StartLoadsTheDataAndOpensTheTitle() {
            // The save entries are written before Start so the load reads them; the assertions
            // expect a negative clue count to load as 0 and the hints entry to yield two available
            // hints.
            ES2.Save(true, Key + "InitRunComplete");
            ES2.Save(-2, Key + "CluesAvailable");
            ES2.Save(new Dictionary<string, int> { { "a", 1 }, { "b", 0 }, { "c", 1 } }, Key + "Hints");
            Start();

            Assert.Equal("02_Title", Scene);
            // The loaded data holds two packs and twenty levels in all, which the other tests
            // build on.
            Assert.Equal(2, DataManager.Instance.Packs.Count);
            Assert.Equal(20, DataManager.Instance.Levels.Count);
            Assert.Equal(0, Data.CluesAvailable);
            Assert.Equal(2, Data.HintsAvailable);
            // Progress holds the pack and then a level id, as OpenLevel sets it; {1, 1} is the
            // expected start.
            Assert.Equal(new[] { 1, 1 }, Data.Progress);
        }

        [Fact]
        public void TitleShowsTheLocationAndCountsAndContinuesOnlyAfterTheFirstLevel() {
            Start();
            Assert.Equal("Current Location: Lisbon - 1", Shown("Title/Location"));
            Assert.Equal("0", Shown("Title/Hints/Count"));
            // A fresh save has no Continue button; the title offers it only once progress moves
            // past level 1.
            Assert.False(Button("Continue"));
            Tap("Play");
            Assert.Equal("03_Packs", Scene);

            // These changes reach the title only through Restart, which quits, saving them, and
            // loads again.
            Data.Progress = new[] { 1, 3 };
            Data.CluesAvailable = 4;
            Restart();
            Assert.Equal("Current Location: Lisbon - 3", Shown("Title/Location"));
            Assert.Equal("4", Shown("Title/Clues/Count"));
            Tap("Continue");
            Assert.Equal("05_Game", Scene);
            // Continue opens the level that Progress names, id 3 here, whose top-left tile is B.
            Assert.Equal("B", Shown("Game/Grid/0,0/Letter"));
        }

        [Fact]
        public void PacksShowTheirStateAndOpenTheirLevels() {
            Start();
            Tap("Play");
            Assert.Equal("Lisbon", Shown("Packs/Pack1/Name"));
            Assert.Equal("3x3", Shown("Packs/Pack2/Size"));
            Assert.Equal("0/10", Shown("Packs/Pack1/Levels"));
            // Pack2 is locked while Progress is in pack 1, and its PackItem fader is dimmed to
            // half alpha.
            Assert.True(Locked("Pack2"));
            Assert.Equal(0.5f, Engine.Objects.SelectMany(o => o.GetComponents<PackItem>()).Single(p => p.PackId == 2).Fader.alpha);

            Tap("Pack1");
            Assert.Equal("04_Levels", Scene);
            Assert.Equal(1, DataManager.Instance.CurrentPack);
        }

        [Fact]
        public void LevelsShowTheirGridMarksAndLocks() {
            Start();
            Data.Progress = new[] { 1, 2 };
            // HintsPerLevel is keyed by the level id as a string; a level with an entry gets the
            // Hint mark, and a level in LevelsWithClues gets the Clue mark.
            Data.HintsPerLevel["2"] = 1;
            Data.LevelsWithClues.Add(1);
            Tap("Play");
            Tap("Pack1");

            Assert.Equal("SO UP", Shown("Levels/Level1/Letters"));
            Assert.Equal("Level 2", Shown("Levels/Level2/Name"));
            Assert.Equal("Clue", Shown("Levels/Level1/Clue"));
            Assert.Null(Shown("Levels/Level1/Hint"));
            Assert.Equal("Hint", Shown("Levels/Level2/Hint"));
            // With Progress at level 2, level 3 is locked; pack 1 lists only its ten levels, so
            // there is no Level11 row.
            Assert.True(Locked("Level3"));
            Assert.Null(Shown("Levels/Level11/Name"));

            Tap("Level2");
            Assert.Equal("05_Game", Scene);
            Assert.Equal("F", Shown("Game/Grid/0,0/Letter"));
        }

        [Fact]
        public void PlaySpellsWordsDropsTilesAndCompletesTheLevel() {
            OpenLevel(2, 2);
            Assert.Equal("___ ___ ___", Answers());

            // Program is called directly so play advances only 0.5 instead of the 3 the Swipe
            // helper runs, leaving the freed tiles still falling.
            Program.Swipe("0,1", "1,1", "2,1");
            Program.Run(0.5f);
            // M, A and P are still dropping: this swipe is ignored.
            Swipe("0,1", "1,1", "2,1");
            Assert.Equal("SEA ___ ___", Answers());
            // Once SEA is cleared, M drops into the tile at 0,1.
            Assert.Equal("M", Shown("Game/Grid/0,1/Letter"));

            // This path spells no answer, so neither the answers nor the grid change.
            Swipe("0,1", "1,1", "1,2");
            Assert.Equal("SEA ___ ___", Answers());
            Assert.Equal("M", Shown("Game/Grid/0,1/Letter"));

            Swipe("0,1", "1,1", "2,1");
            Assert.Equal("SEA MAP ___", Answers());
            Swipe("0,2", "1,2", "2,2");
            // Solving the last word leaves the game for the level-complete scene.
            Assert.Equal("06_LevelComplete", Scene);
        }

        [Fact]
        public void HintRevealsTheNextLetterAndIsReplayedFreeOnReload() {
            OpenLevel(2, 2);
            // With no hints left, Hint opens the hints dialog; the count is 1 after closing it
            // because the dialog hands out a free hint, as DialogsSwitchSoundAndHandOutFreeItems
            // also checks.
            Tap("Hint");
            Assert.Equal("Hints", Shown("Init/HintsDialog/Title"));
            Tap("Close");
            Assert.Equal("1", Shown("Game/Hint/Count"));

            Data.HintsAvailable = 2;
            Tap("Hint");
            Tap("Hint");
            // Two hints reveal one letter each, here in two different words, and their count is
            // recorded under the level id.
            Assert.Equal("S__ M__ ___", Answers());
            Assert.Equal(0, Data.HintsAvailable);
            Assert.Equal(2, Data.HintsPerLevel["12"]);

            // Refresh reloads the level and replays the recorded hints without spending any, so
            // the count stays 0.
            Tap("Refresh");
            Assert.Equal("S__ M__ ___", Answers());
            Assert.Equal("0", Shown("Game/Hint/Count"));
        }

        [Fact]
        public void ClueShowsTheCategoryOnceChargedOrOpensTheCluesDialog() {
            OpenLevel(1, 1);
            Data.CluesAvailable = 2;
            // Two taps cost only one clue: the category shows and the count drops from 2 to 1.
            Tap("Clue");
            Tap("Clue");
            Assert.Equal("Food", Shown("Game/Category"));
            Assert.Equal(1, Data.CluesAvailable);
            Assert.Equal("1", Shown("Game/Clue/Count"));

            // With no clues and a free clue time of now, Clue opens the clues dialog instead.
            Data.CluesAvailable = 0;
            Data.FreeClueTime = DateTime.Now.ToString();
            Tap("Clue");
            Assert.Equal("Clues", Shown("Init/CluesDialog/Title"));
        }

        [Fact]
        public void RefreshReloadsTheLevelAndHelpOpensItsDialog() {
            OpenLevel(1, 4);
            // A partial answer stays until Refresh reloads the level with every answer blank.
            Swipe("0,0", "1,0");
            Assert.Equal("GO __", Answers());
            Tap("Refresh");
            Assert.Equal("05_Game", Scene);
            Assert.Equal("__ __", Answers());
            Tap("Help");
            Assert.Equal("Help", Shown("Init/HelpDialog/Title"));
        }

        [Fact]
        public void LevelCompleteUnlocksTheNextLevelAndRewardsTheAd() {
            OpenLevel(1, 1);
            // These four tiles spell SOUP, the level's only word, so one swipe completes it.
            Swipe("0,0", "1,0", "0,1", "1,1");
            Assert.Equal("Lisbon", Shown("LevelComplete/Pack"));
            Assert.Equal("Level 1 Complete!", Shown("LevelComplete/Level"));
            // Completing level 1 moves Progress to level 2; the Printed call here also clears the
            // buffer for the checks below.
            Assert.Equal(2, Data.Progress[1]);
            Assert.Equal("Watch ad for a hint!", Shown("LevelComplete/Share/Text"));
            Assert.Contains("Analytics: LevelCompleted levelId=1", Printed());

            // Share plays a rewarded ad; the Play constructor makes ads report Finished, so one
            // hint is granted and Share locks against a second reward.
            Tap("Share");
            Assert.Equal(1, Data.HintsAvailable);
            Assert.Contains("+1 Hint!", Printed());
            Assert.True(Locked("Share"));

            Tap("Continue");
            Assert.Equal("05_Game", Scene);
            Assert.Equal("F", Shown("Game/Grid/0,0/Letter"));
            // Continuing from a level complete prints no video ad, unlike continuing from a pack
            // complete.
            Assert.DoesNotContain("Ad: video", Printed());
        }

        [Fact]
        public void PackCompleteUnlocksTheNextPackAndRewardsTheShare() {
            OpenLevel(1, 10);
            Swipe("0,0", "1,0", "0,1", "1,1");
            // Level 10 is the last of pack 1, so completing it opens the pack-complete scene and
            // moves Progress to pack 2, level 11.
            Assert.Equal("07_PackComplete", Scene);
            Assert.Equal("Lisbon", Shown("PackComplete/OldPack"));
            Assert.Equal("Kyoto", Shown("PackComplete/NewPack"));
            Assert.Equal(new[] { 2, 11 }, Data.Progress);
            Assert.Equal("Share for 3 hints!", Shown("PackComplete/Share/Text"));

            // Sharing the pack completion grants three hints once and logs a share event.
            Tap("Share");
            Assert.Equal(3, Data.HintsAvailable);
            Assert.True(Locked("Share"));
            Assert.Contains("Analytics: FBShare source=SharePack", Printed());

            Tap("Continue");
            // Continue shows a video ad, then opens the level Progress now names.
            Assert.Contains("Ad: video", Printed());
            Assert.Equal("T", Shown("Game/Grid/0,0/Letter"));
        }

        [Fact]
        public void DialogsSwitchSoundAndHandOutFreeItems() {
            Start();
            Tap("Settings");
            // Sound switches off in the settings dialog and stays off after the Restart below.
            Tap("Sound");
            Assert.False(Data.SoundOn);
            Tap("Close");

            // The first open of the hints dialog grants a free hint; the second grants none and
            // shows a countdown, which the pattern accepts for any time from 00:29:50 to 00:29:59.
            Tap("Hints");
            Assert.Equal("1", Shown("Title/Hints/Count"));
            Tap("Close");
            Tap("Hints");
            Assert.Equal("1", Shown("Title/Hints/Count"));
            Assert.Matches("^00:29:5", Shown("Init/HintsDialog/Countdown/Time"));
            Tap("Close");

            // The clues dialog likewise hands out one free clue.
            Tap("Clues");
            Assert.Equal("1", Shown("Title/Clues/Count"));
            Tap("Close");
            Tap("Sync");
            Assert.Equal("Sync", Shown("Init/SyncDialog/Title"));
            Tap("Close");
            Tap("Help");
            Assert.Equal("Help", Shown("Init/HelpDialog/Title"));

            // The free hint and the sound setting survive a restart.
            Restart();
            Assert.Equal(1, Data.HintsAvailable);
            Assert.False(Data.SoundOn);
        }

        [Fact]
        public void BackKeyLeavesEachScreen() {
            OpenLevel(1, 1);
            // Back walks from the game to levels, to packs, then to the title.
            Back();
            Assert.Equal("04_Levels", Scene);
            Back();
            Assert.Equal("03_Packs", Scene);
            // Progress past level 1 is set before reaching the title so that Continue is offered
            // there.
            Data.Progress = new[] { 1, 2 };
            Back();
            Assert.Equal("02_Title", Scene);

            Tap("Continue");
            // From a game opened by Continue, Back returns straight to the title, and Back on the
            // title quits.
            Back();
            Assert.Equal("02_Title", Scene);
            Back();
            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void QuitSavesAndTheNextStartLoadsTheProgress() {
            OpenLevel(1, 1);
            // These clues, the hint earned by Share and Progress at level 2 are all expected back
            // after the restart.
            Data.CluesAvailable = 5;
            Swipe("0,0", "1,0", "0,1", "1,1");
            Tap("Share");
            Restart();

            Assert.Equal("Current Location: Lisbon - 2", Shown("Title/Location"));
            Assert.True(Button("Continue"));
            Assert.Equal("1", Shown("Title/Hints/Count"));
            Assert.Equal("5", Shown("Title/Clues/Count"));
        }

        [Fact]
        public void BannersShowOnPacksAndLevelsAndAnalyticsFollowPlay() {
            OpenLevel(1, 1);
            // The banner is hidden during play, shows on the levels and packs screens, and hides
            // again on the title.
            Assert.False(UnityEngine.Advertisements.Advertisement.Banner.isShowing);
            Data.HintsAvailable = 1;
            Data.CluesAvailable = 1;
            Tap("Hint");
            Tap("Clue");
            Back();
            Assert.True(UnityEngine.Advertisements.Advertisement.Banner.isShowing);
            Back();
            Assert.True(UnityEngine.Advertisements.Advertisement.Banner.isShowing);
            Back();
            Assert.False(UnityEngine.Advertisements.Advertisement.Banner.isShowing);

            // Printed was not called earlier in this test, so the buffer holds everything since
            // the constructor, including the StartLevel event.
            var printed = Printed();
            Assert.Contains("Analytics: StartLevel levelId=1", printed);
            Assert.Contains("Analytics: UsedHint levelId=1, word=SOUP", printed);
            Assert.Contains("Analytics: UsedClue levelId=1", printed);
        }
    }
}
