/*
 * Builds every scene's objects in code. Register lists a builder for each scene name. Each builder
 * makes a root GameObject, adds the game's components, fills their fields with child objects from
 * the small helpers at the end, and joins each button's onClick to a manager method. Init's root
 * carries all the shared managers, and Packs reads DataManager.Instance, so it relies on Init's
 * objects still being loaded. Templates and sounds sit under an inactive Prefabs child, and
 * dialogs, marks and countdowns are built inactive, so only what the game turns on shows up when
 * Program lists the screen.
 */
using System;
using System.IO;
using DG.Tweening;
using EVDARIA.WordTraveler;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// Builds each scene's objects as Unity's scene files would: the game's components with their
    /// fields set and their buttons joined. No game logic lives here.
    /// </summary>
    public static class Scenes {
        public static void Register() {
            // Clearing first lets Program.Start call this again for a fresh engine without the
            // list growing. 00_Init is added first, and Start loads scene 0 right after Register.
            Engine.Scenes.Clear();
            Engine.Scenes.Add(("00_Init", Init));
            Engine.Scenes.Add(("02_Title", Title));
            Engine.Scenes.Add(("03_Packs", Packs));
            Engine.Scenes.Add(("04_Levels", Levels));
            Engine.Scenes.Add(("05_Game", Game));
            Engine.Scenes.Add(("06_LevelComplete", LevelComplete));
            Engine.Scenes.Add(("07_PackComplete", PackComplete));
        }

        private static void Init() {
            // InitManager.Awake keeps this root across scene loads, and every manager below is
            // added to this same root, so they all outlive the move to the title and later scenes.
            var root = new GameObject("Init");
            root.AddComponent<InitManager>();
            var data = root.AddComponent<DataManager>();
            data.PacksJson = Asset("Packs.json");
            data.LevelsJson = Asset("Levels.json");
            data.GameData = new GameData();
            // DialogManager.GiveFreeItem adds these minutes to the stored time. A free hint stored
            // at 10:00 comes again from 10:30, and before then the countdown is shown instead.
            data.MinutesBetweenFreeItems = 30;
            root.AddComponent<AdManager>();
            root.AddComponent<AnalyticsManager>();
            root.AddComponent<FacebookManager>();
            // BackButton reacts to the Escape key that Program.Back presses, so the back command
            // goes through this one component in every scene.
            root.AddComponent<BackButton>();
            var dialogs = root.AddComponent<DialogManager>();

            var titleBar = Child("TitleBar", root);
            dialogs.TitleAnimation = titleBar.AddComponent<DOTweenAnimation>();
            dialogs.TitleCanvasGroup = titleBar.AddComponent<CanvasGroup>();

            // Each dialog has its own Close button, and Program.Tap takes the first active button
            // of a name. Tapping Close therefore shuts the open dialog, or the earliest built one
            // if several are open.
            dialogs.SettingsDialog = Dialog("SettingsDialog", "Settings", root);
            // Sound flips GameData.SoundOn and saves at once; no label here shows whether sound is
            // on.
            Button("Sound", dialogs.SettingsDialog, dialogs.ToggleSound);
            dialogs.HintsDialog = Dialog("HintsDialog", "Hints", root);
            // The countdown is built hidden; GiveFreeItem shows it only while the next free item
            // is still to come.
            dialogs.HintsCountdown = Countdown(dialogs.HintsDialog);
            dialogs.CluesDialog = Dialog("CluesDialog", "Clues", root);
            dialogs.CluesCountdown = Countdown(dialogs.CluesDialog);
            dialogs.SyncDialog = Dialog("SyncDialog", "Sync", root);
            dialogs.HelpDialog = Dialog("HelpDialog", "Help", root);

            Child("Main Camera", root).AddComponent<Camera>();
        }

        private static void Title() {
            var root = new GameObject("Title");
            var title = root.AddComponent<TitleManager>();
            title.CurrentLocation = Text("Location", root);
            // Text returns the label, so PlayButtonText is the Text child of the Play button,
            // starting as Play; Screen prints it as Title/Play/Text.
            title.PlayButtonText = Text("Text", Button("Play", root, title.GoToPacksScene).gameObject, "Play");
            title.ContinueButton = Button("Continue", root, title.GoToGameScene);
            Button("Settings", root, title.OpenSettingsDialog);
            // The hint count label is a child of the Hints button. Screen shows it as
            // Title/Hints/Count, and it stays empty until game code sets it.
            title.HintsNumberText = Text("Count", Button("Hints", root, title.OpenHintsDialog).gameObject);
            title.CluesNumberText = Text("Count", Button("Clues", root, title.OpenCluesDialog).gameObject);
            Button("Sync", root, title.OpenSyncDialog);
            Button("Help", root, title.OpenHelp);
        }

        private static void Packs() {
            var root = new GameObject("Packs");
            root.AddComponent<PackManager>().PacksAnimation = root.AddComponent<DOTweenAnimation>();
            // One item per loaded pack, named Pack plus its id, so pack 3 is tapped as Pack3.
            // InitManager opens the title only once DataManager is ready, so the pack list exists
            // by the time this scene is built.
            foreach (var pack in DataManager.Instance.Packs) {
                var item = Child("Pack" + pack.id, root).AddComponent<PackItem>();
                item.PackId = pack.id;
                // The button sits on the item object itself, not on a child, so the item's own
                // name is what tap uses.
                item.Button = Button(item.gameObject, item.GoToLevelsScene);
                item.Fader = item.gameObject.AddComponent<CanvasGroup>();
                item.PackImage = Child("Image", item.gameObject).AddComponent<Image>();
                item.PackImage.sprite = pack.sprite;
                item.NameText = Text("Name", item.gameObject);
                item.SizeText = Text("Size", item.gameObject);
                item.LevelText = Text("Levels", item.gameObject);
                item.CompleteImage = Mark("Complete", item.gameObject);
            }
        }

        private static void Levels() {
            var root = new GameObject("Levels");
            var levels = root.AddComponent<LevelManager>();
            levels.PackImage = Child("PackImage", root).AddComponent<Image>();
            levels.PackImageAnimation = levels.PackImage.gameObject.AddComponent<DOTweenAnimation>();
            levels.LevelAnimation = root.AddComponent<DOTweenAnimation>();
            // There are always twenty items, Level1 to Level20, whatever the pack holds, each with
            // its id set to match its name.
            for (int id = 1; id <= 20; id++) {
                var item = Child("Level" + id, root).AddComponent<LevelItem>();
                item.LevelId = id;
                item.Button = Button(item.gameObject, item.GoToGameScene);
                item.Fader = item.gameObject.AddComponent<CanvasGroup>();
                item.LettersText = Text("Letters", item.gameObject);
                item.NameText = Text("Name", item.gameObject);
                item.SubText = Text("Sub", item.gameObject);
                // Mark returns the object, so GetComponent fetches the Image it added; the mark
                // stays hidden until game code turns it on.
                item.HintImage = Mark("Hint", item.gameObject).GetComponent<Image>();
                item.ClueImage = Mark("Clue", item.gameObject).GetComponent<Image>();
            }
        }

        private static void Game() {
            var root = new GameObject("Game");
            var prefabs = Child("Prefabs", root);
            // Deactivating Prefabs before adding children keeps the templates out of
            // activeInHierarchy, so Screen, Tap and Swipe never see the Tile or Answer templates.
            prefabs.SetActive(false);
            var game = root.AddComponent<GameManager>();

            game.Clue = Text("Category", root);
            game.ClueFader = game.Clue.gameObject.AddComponent<CanvasGroup>();
            game.Word = Text("Word", root);
            game.WordFader = game.Word.gameObject.AddComponent<CanvasGroup>();
            game.Root = Child("Grid", root);
            game.Spacing = new Vector2(1.1f, 1.1f);

            var tile = Child("Tile", prefabs).AddComponent<Tile>();
            tile.Dimensions = new Vector2(200, 200);
            tile.Sprite = Child("Sprite", tile.gameObject).AddComponent<SpriteRenderer>();
            tile.Letter = Child("Letter", tile.gameObject).AddComponent<TextMeshPro>();
            tile.Image = Child("Image", tile.gameObject).AddComponent<TextMeshPro>();
            // The touch sound hangs under Prefabs beside the tile, not inside it, yet the tile's
            // field points to it.
            tile.TouchSound = Child("TouchSound", prefabs).AddComponent<AudioSource>();
            game.TilePrefab = tile;

            game.AnswerGrid = Child("Answers", root).transform;
            game.AnswerLayout = game.AnswerGrid.gameObject.AddComponent<EasyLayout.EasyLayout>();
            var answer = Child("Answer", prefabs).AddComponent<Answer>();
            answer.Text = Text("Text", answer.gameObject);
            answer.LayoutElement = answer.gameObject.AddComponent<LayoutElement>();
            game.AnswerPrefab = answer;
            game.AnswerFoundSound = Child("AnswerFoundSound", prefabs).AddComponent<AudioSource>();

            game.HintsNumberText = Text("Count", Button("Hint", root, game.OpenHints).gameObject);
            game.CluesNumberText = Text("Count", Button("Clue", root, game.OpenClues).gameObject);
            Button("Refresh", root, game.OnRefresh);
            Button("Help", root, game.OpenHelp);

            // The error panel and its fixed text are built active, then the panel is hidden until
            // game code turns it on.
            game.ErrorMessage = Child("ErrorMessage", root);
            Text("Text", game.ErrorMessage, "This level could not be found.");
            game.ErrorMessage.SetActive(false);
            game.Hand = Child("Hand", root).AddComponent<CanvasGroup>();
        }

        private static void LevelComplete() {
            var root = new GameObject("LevelComplete");
            var prefabs = Child("Prefabs", root);
            prefabs.SetActive(false);
            var complete = root.AddComponent<LevelCompleteManager>();
            complete.PackImage = Child("PackImage", root).AddComponent<Image>();
            complete.PackText = Text("Pack", root);
            complete.LevelText = Text("Level", root);
            complete.LevelCompleteSound = Child("LevelCompleteSound", prefabs).AddComponent<AudioSource>();
            // The Share button's listener is OnWatchAd, so tapping Share on this screen runs
            // LevelCompleteManager.OnWatchAd. Its label and Item image start empty.
            complete.ShareButton = Button("Share", root, complete.OnWatchAd);
            complete.ShareButtonText = Text("Text", complete.ShareButton.gameObject);
            complete.ItemImage = Child("Item", complete.ShareButton.gameObject).AddComponent<Image>();
            // These sprites carry only a name, hint or clue, and no art.
            complete.HintSprite = new Sprite { name = "hint" };
            complete.ClueSprite = new Sprite { name = "clue" };
            Button("Continue", root, complete.GoBackToGame);
        }

        private static void PackComplete() {
            var root = new GameObject("PackComplete");
            var prefabs = Child("Prefabs", root);
            prefabs.SetActive(false);
            var complete = root.AddComponent<PackCompleteManager>();
            complete.Images = Child("Images", root).AddComponent<RectTransform>();
            complete.PackImageOld = Child("OldImage", complete.Images.gameObject).AddComponent<Image>();
            complete.PackImageNew = Child("NewImage", complete.Images.gameObject).AddComponent<Image>();
            complete.PackScaleAnimation = complete.Images.gameObject.AddComponent<DOTweenAnimation>();
            complete.PackTextOld = Text("OldPack", root);
            complete.PackTextNew = Text("NewPack", root);
            complete.PackCompleteText = Text("Title", root);
            complete.PackCompleteSound = Child("PackCompleteSound", prefabs).AddComponent<AudioSource>();
            // Here Share calls OnShare, unlike the level screen, whose Share calls OnWatchAd.
            complete.ShareButton = Button("Share", root, complete.OnShare);
            complete.ShareButtonText = Text("Text", complete.ShareButton.gameObject);
            Button("Continue", root, complete.GoBackToGame);
        }

        private static TextAsset Asset(string file) {
            // Reads the file from an Assets folder beside the running program. A missing file
            // makes File.ReadAllText throw, and Init fails with it.
            return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", file)));
        }

        private static GameObject Child(string name, GameObject parent) {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Text is empty by default, so Screen prints such a label as its path followed by a colon
        /// and nothing.
        /// </summary>
        private static TextMeshProUGUI Text(string name, GameObject parent, string text = "") {
            var label = Child(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static Button Button(string name, GameObject parent, UnityAction onClick) {
            return Button(Child(name, parent), onClick);
        }

        /// <summary>
        /// Pack and level items call this directly on their own object, while the named overload
        /// first makes a fresh child.
        /// </summary>
        private static Button Button(GameObject target, UnityAction onClick) {
            var button = target.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>A hidden picture; its word stands in for the art.</summary>
        private static GameObject Mark(string name, GameObject parent) {
            // Once game code turns a mark on, Screen lists it as its path and its own name, such
            // as Levels/Level1/Hint: Hint.
            var mark = Child(name, parent);
            mark.AddComponent<Image>();
            mark.AddComponent<TextMeshProUGUI>().text = name;
            mark.SetActive(false);
            return mark;
        }

        private static GameObject Dialog(string name, string title, GameObject parent) {
            var dialog = Child(name, parent);
            Text("Title", dialog, title);
            // The lambda closes over this dialog's own object, so each Close hides only its own
            // dialog.
            Button("Close", dialog, () => dialog.SetActive(false));
            dialog.SetActive(false);
            return dialog;
        }

        private static Countdown Countdown(GameObject dialog) {
            var countdown = Child("Countdown", dialog).AddComponent<Countdown>();
            countdown.timeText = Text("Time", countdown.gameObject);
            countdown.gameObject.SetActive(false);
            return countdown;
        }
    }
}
