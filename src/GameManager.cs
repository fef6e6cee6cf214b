/*
 * Runs one word-search level, from loading its data to sending the player on to the next scene.
 * Start looks up the current pack and level in DataManager, shows the clue state and the counters,
 * then starts a coroutine. That coroutine builds the answer slots, waits, builds a square grid of
 * letter tiles, refreshes the answer layout and starts the tutorial hand. Tiles forward touches
 * here: a touch starts a word, entering an adjacent tile extends it, and releasing checks it
 * against the level's words. A match sends the pressed tiles into their answer slot, drops the
 * remaining tiles down, and leaves the level once no tile is in play; _beingTouched and
 * _movingTiles gate input throughout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using EasyLayout;
using MEC;
using Gamelogic;
using Gamelogic.Grids;
using PathologicalGames;

namespace EVDARIA.WordTraveler {

  public class GameManager : Singleton<GameManager> {

    [Header("Clue")]
    public TextMeshProUGUI Clue;
    public CanvasGroup ClueFader;

    [Header("Word")]
    public TextMeshProUGUI Word;
    public CanvasGroup WordFader;

    [Header("Grid")]
    public GameObject Root;
    public Tile TilePrefab;

    [Header("Misc")]
    public float DurationUntilTilesSpawned = 0.5f;
    public Vector2 Spacing;

    [Header("Answers")]

    public Transform AnswerGrid;
    public Answer AnswerPrefab;
    public EasyLayout.EasyLayout AnswerLayout;
    public AudioSource AnswerFoundSound;

    public TextMeshProUGUI HintsNumberText;
    public TextMeshProUGUI CluesNumberText;

    public GameObject ErrorMessage;

    public CanvasGroup Hand;

    public DOTweenAnimation ButtonsAnimation;
    public DOTweenAnimation GameScreenAnimation;

    /// <summary>
    /// Marker meaning "not found" in AreNeighbors; it lies outside the grid as long as the pack
    /// size stays at or below 100.
    /// </summary>
    private readonly RectPoint _nullPoint = new RectPoint(100, 100);

    /// <summary>
    /// True from an accepted touch start until its touch end.
    /// </summary>
    private bool _beingTouched;
    /// <summary>
    /// True from a matched word until MoveTiles finishes; touches are refused while it is set.
    /// </summary>
    private bool _movingTiles;
    private IGrid<Tile, RectPoint> _grid;
    private IMap3D<RectPoint> _map;
    private Tile _lastTile;

    private Pack _pack;
    private Level _level;

    private List<Answer> _answers;
    /// <summary>
    /// Hint order as (answer index, letter index) pairs, built by SetupAnswers and consumed from
    /// the front by UseHint.
    /// </summary>
    private List<KeyValuePair<int, int>> _lettersByIndex;

    private Tween _titleFader;

    private Vector3 _handPosition;
    private Sequence _handSequence;


    /// <summary>
    /// Screen-space path of the tutorial hand, filled in Start.
    /// </summary>
    private Vector3[] _waypoints = new Vector3[4];


    /// <summary>
    /// Take care of scene loads that happen by
    /// pressing Play in editor.
    /// </summary>
    public void Awake() {
      // A disabled behaviour does not get Start, so level setup never runs without DataManager's
      // data.
      if (DataManager.Instance == null) {
        SceneManager.LoadScene(0);
        enabled = false;
      }
    }

    public void Start() {
      AdManager.Instance.HideBanner();

      _pack = DataManager.Instance.Packs.FirstOrDefault(p => p.id == DataManager.Instance.CurrentPack);
      // A missing pack or level shows the error panel and skips all setup, so no grid or answers
      // are built.
      if (_pack == null) {
        ErrorMessage.SetActive(true);
        return;
      }

      _level = DataManager.Instance.Levels.FirstOrDefault(l => l.packId == DataManager.Instance.CurrentPack && l.levelInPack == DataManager.Instance.CurrentLevel);
      if (_level == null) {
        ErrorMessage.SetActive(true);
        return;
      }

      // The clue is visible only for levels already paid for through UseClue.
      if (DataManager.Instance.GameData.LevelsWithClues.Any(l => l.Equals(_level.id))) {
        Clue.text = _level.clue;
        ClueFader.alpha = 1f;
      } else {
        Clue.text = string.Empty;
        ClueFader.alpha = 0f;
      }

      Word.text = string.Empty;
      WordFader.alpha = 0f;

      HintsNumberText.text = DataManager.Instance.GameData.HintsAvailable.ToString();
      CluesNumberText.text = DataManager.Instance.GameData.CluesAvailable.ToString();

      DialogManager.Instance.TitleAnimation.gameObject.SetActive(true);

      AnalyticsManager.Instance.StartLevel(_level.id);

      _beingTouched = false;
      _lettersByIndex = new List<KeyValuePair<int, int>>();
      _answers = new List<Answer>();

      // Corners of a 3x3 world-unit square in the order top-left, top-right, bottom-left,
      // bottom-right, so the hand traces a Z.
      _waypoints[0] = Camera.main.WorldToScreenPoint(new Vector3(-1.5f, 1.5f, 0f));
      _waypoints[1] = Camera.main.WorldToScreenPoint(new Vector3(1.5f, 1.5f, 0f));
      _waypoints[2] = Camera.main.WorldToScreenPoint(new Vector3(-1.5f, -1.5f, 0f));
      _waypoints[3] = Camera.main.WorldToScreenPoint(new Vector3(1.5f, -1.5f, 0f));

      Timing.StartUpdateCoroutine(SetupLevel());
    }


    /// <summary>
    /// Answers come first so that previously bought hints are replayed before any tiles appear. The
    /// layout update and the hand follow the grid in later steps.
    /// </summary>
    IEnumerator<float> SetupLevel() {
      SetupAnswers();

      yield return Timing.WaitForSeconds(DurationUntilTilesSpawned);

      BuildGrid();

      yield return 1f;

      AnswerLayout.UpdateLayout();

      yield return 1f;

      SetupHand();
    }


    private void BuildGrid() {
      // The grid is size by size, and its cells are 8-connected, so words may run diagonally.
      _grid = RectGrid<SpriteCell>.Rectangle(_pack.size, _pack.size).CastValues<Tile, RectPoint>();
      ((RectGrid<Tile>)_grid).SetNeighborsMainAndDiagonals();
      // Cell spacing is the tile size scaled componentwise by Spacing.
      var space = TilePrefab.Dimensions.HadamardMul(Spacing);

      var window = new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);

      // The map is reflected about X, so points with a larger Y sit lower on screen. MoveTiles
      // relies on this when it drops tiles to larger Y.
      _map = new RectMap(space)
        .ReflectAboutX()
        .WithWindow(window)
        .AlignMiddleCenter(_grid)
        .To3DXY();

      // Letters are consumed in grid enumeration order, so _level.letters needs at least size*size
      // characters; a size of 4 needs 16.
      int index = 0;
      foreach (var point in _grid) {

        var tile = Instantiate(TilePrefab);
        tile.transform.SetParent(Root.transform);
        tile.transform.localPosition = _map[point];
        tile.name = point.ToString();
        tile.Init(_level.letters[index].ToString());

        _grid[point] = tile;

        index++;
      }
      Timing.StartUpdateCoroutine(ScaleTiles());

      // Fits the whole grid on screen per pack size; a size outside 2–7 keeps the current scale.
      switch (_pack.size) {
        case 2:
          Root.transform.SetScaleXYZ(0.5f);
          break;
        case 3:
          Root.transform.SetScaleXYZ(0.3295f);
          break;
        case 4:
          Root.transform.SetScaleXYZ(0.25f);
          break;
        case 5:
          Root.transform.SetScaleXYZ(0.2f);
          break;
        case 6:
          Root.transform.SetScaleXYZ(0.168f);
          break;
        case 7:
          Root.transform.SetScaleXYZ(0.145f);
          break;
      }
    }


    private void SetupAnswers() {

      int longestAnswer = 0;
      foreach (var word in _level.words) {
        var answer = Instantiate(AnswerPrefab).Init(word, _pack.size);
        answer.transform.SetParent(AnswerGrid, false);
        _answers.Add(answer);
        if (word.Length > longestAnswer) {
          longestAnswer = word.Length;
        }
      }

      // Builds the hint order letter position first and word second, so every first letter comes
      // before any second letter. With "CAT" and "DOGS" it gives
      // (0,0),(1,0),(0,1),(1,1),(0,2),(1,2),(1,3).
      for (int i = 1; i <= longestAnswer; i++) {
        for (int j = 1; j <= _answers.Count; j++) {
          if (_answers[j - 1].Word.Length < i) {
            continue;
          }
          _lettersByIndex.Add(new KeyValuePair<int, int>(j - 1, i - 1));
        }
      }

      // Reveal used hints
      int hints = 0;
      // Replays the hints already bought for this level without charging again; a level with no
      // entry leaves hints at 0.
      DataManager.Instance.GameData.HintsPerLevel.TryGetValue(_level.id.ToString(), out hints);
      for (int i = 1; i <= hints; i++) {
        UseHint(false);
      }
    }


    /// <summary>
    /// Only level id 1 shows the hand. The loop starts after 0.5 s, ignoring time scale, and
    /// _handPosition is kept so OnTouchEnd can restart it.
    /// </summary>
    private void SetupHand() {
      Hand.transform.position = _waypoints[0];
      if (_level.id == 1) {
        Hand.gameObject.SetActive(true);
        Hand.alpha = 0f;
        _handPosition.x = Hand.transform.position.x;
        _handPosition.y = Hand.transform.position.y;
        _handPosition.z = Hand.transform.position.z;
        DOVirtual.DelayedCall(0.5f, () => {
            _handSequence = DOTween.Sequence()
              .SetLoops(-1)
              .Append(Hand.DOFade(1f, 0.2f))
              .Append(Hand.transform
                  .DOPath(
                    _waypoints,
                    2.5f,
                    PathType.Linear
                      )
                  .SetEase(Ease.Linear)
                  .SetDelay(0.2f)
                     );
        }, true);
      } else {
        Hand.gameObject.SetActive(false);
      }
    }



    /// <summary>
    /// The tutorial hand is dismissed even when the touch itself is then refused.
    /// </summary>
    public void OnTouchStart(Tile tile) {
      if (_level.id == 1) {
        Hand.DOKill();
        _handSequence.Kill();
        Hand.DOFade(0f, 0.3f);
      }

      // Refuses a new word while another touch is active or tiles are still moving.
      if (_beingTouched || _movingTiles) {
        return;
      }

      if (_titleFader != null) {
        _titleFader.Kill();
      }

      _titleFader = DialogManager.Instance.TitleCanvasGroup
        .DOFade(0f, 0.1f)
        .SetEase(Ease.Linear);

      Word.text = tile.Letter.text;
      WordFader
        .DOKill();
      WordFader
        .DOFade(1f, 0.2f)
        .SetEase(Ease.Linear);

      _beingTouched = true;

      tile.SetPressed();

      // Records the touched tile as the chain's end, which OnTouchEnter uses for the neighbour
      // check.
      foreach (var point in _grid.Where(p => _grid[p] != null && _grid[p] == tile)) {
        _lastTile = _grid[point];
        break;
      }
    }


    public void OnTouchEnd() {

      if (!_beingTouched) {
        return;
      }

      // A found word keeps new swipes out through _movingTiles until MoveTiles is done.
      _beingTouched = false;

      // Not a correct word?
      int index = _level.words.IndexOf(Word.text);
      // The word must equal an entry of _level.words exactly. Its position picks the answer slot,
      // since _answers was built in that same order.
      if (index == -1) {
        // Reverting every pressed tile also resets Tile's shared touch counter and pitch.
        foreach (var pressedTile in _grid.Values.Where(tile => tile != null && tile.State == Tile.STATE.PRESSED)) {
          pressedTile.SetNormal();
        }
        // Show hand again
        if (_level.id == 1) {
          Hand.DOKill();
          _handSequence.Kill();
          Hand.transform.position = _handPosition;
          Hand.alpha = 0f;
          _handSequence = DOTween.Sequence()
            .SetDelay(0.3f)
            .SetLoops(-1)
            .Append(Hand.DOFade(1f, 0.2f))
            .Append(Hand.transform
                .DOPath(
                  _waypoints,
                  2.5f,
                  PathType.Linear
                    )
                .SetEase(Ease.Linear)
                .SetDelay(0.2f)
                .SetLoops(-1)
                   );
        }

        // A correct word! Mark the tiles
      } else {
        if (DataManager.Instance.GameData.SoundOn) {
          PoolManager.Pools["Audio"].Spawn(AnswerFoundSound);
        }

        // Set before the coroutine starts so that no touch gets in during the first frames of
        // MoveTiles.
        _movingTiles = true;
        Timing.StartLateUpdateCoroutine(MoveTiles(index));
      }

      // On both paths the title fades back in and the word fades out.
      if (_titleFader != null) {
        _titleFader.Kill();
      }

      _titleFader = DialogManager.Instance.TitleCanvasGroup
        .DOFade(1f, 0.1f)
        .SetEase(Ease.Linear);

      WordFader
        .DOKill();
      // The text is cleared only when the fade completes, so the word stays readable while it
      // fades.
      WordFader
        .DOFade(0f, 0.2f)
        .SetEase(Ease.Linear)
        .OnComplete(() => Word.text = string.Empty);
    }


    /// <summary>
    /// Only a neighbour of the last tile, diagonals included, extends the word. With the last tile
    /// at (1,1), (2,2) is accepted and (3,1) is ignored.
    /// </summary>
    public void OnTouchEnter(Tile tile) {
      if (!_beingTouched) {
        return;
      }

      if (!AreNeighbors(tile, _lastTile)) {
        return;
      }

      tile.SetPressed();
      _lastTile = tile;

      Word.text += tile.Letter.text;
    }


    /// <summary>
    /// Finds both tiles by a linear scan that stops once both are found, then checks whether point2
    /// is among point1's main or diagonal neighbours.
    /// </summary>
    public bool AreNeighbors(Tile tile1, Tile tile2) {
      if (tile1 == null || tile2 == null) {
        return false;
      }

      var point1 = _nullPoint;
      var point2 = _nullPoint;

      foreach (var point in _grid) {
        var tile = _grid[point];
        if (tile == tile1) {
          point1 = point;
        } 
        if (tile == tile2) {
          point2 = point;
        }

        if (point1 != _nullPoint && point2 != _nullPoint) {
          break;
        }
      }

      if (point1 == _nullPoint && point2 == _nullPoint) {
        return false;
      }

      return _grid.GetNeighbors(point1).Any(point => point == point2);
    }


    public void OnRefresh() {
      // Reloading the scene restarts the level, and SetupAnswers replays the hints already bought.
      SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


    public void OpenHelp() {
      DialogManager.Instance.OpenHelpDialog();
    }


    public void OpenHints() {
      if (DataManager.Instance.GameData.HintsAvailable == 0) {
        // With no hints left, the purchase dialog opens and receives the counter text to update.
        DialogManager.Instance.OpenHintsDialog(HintsNumberText);
      } else {
        UseHint(true);
      }
    }


    public void OpenClues() {
      if (DataManager.Instance.GameData.CluesAvailable <= 0) {
        DialogManager.Instance.OpenCluesDialog(CluesNumberText);
      } else {
        UseClue();
      }
    }


    /// <summary>
    /// Pops queue entries from the front until UnhideLetter returns true. Entries whose call
    /// returns false are discarded free of charge. If the queue runs out with nothing revealed,
    /// nothing is charged. Passing false replays a hint without touching the counters or the save.
    /// </summary>
    private void UseHint(bool updateDataManager) {
      if (_lettersByIndex.Count == 0) {
        return;
      }

      bool allFull = true;
      var item = _lettersByIndex[0];
      var answer = _answers[item.Key];

      while (_lettersByIndex.Count > 0) {
        item = _lettersByIndex[0];
        answer = _answers[item.Key];
        allFull = answer.UnhideLetter(item.Value) == false;
        _lettersByIndex.RemoveAt(0);
        if (!allFull) {
          break;
        }
      }

      if (allFull) {
        return;
      }

      if (!updateDataManager) {
        return;
      }

      DataManager.Instance.GameData.HintsAvailable--;
      HintsNumberText.text = DataManager.Instance.GameData.HintsAvailable.ToString();

      int hints = 0;
      // Counts the hints used per level, keyed by the level id as a string, so a reload can replay
      // them.
      if (DataManager.Instance.GameData.HintsPerLevel.TryGetValue(_level.id.ToString(), out hints)) {
        DataManager.Instance.GameData.HintsPerLevel[_level.id.ToString()] = DataManager.Instance.GameData.HintsPerLevel[_level.id.ToString()] + 1;
      } else {
        DataManager.Instance.GameData.HintsPerLevel.Add(_level.id.ToString(), 1);
      }

      DataManager.Instance.Save();

      AnalyticsManager.Instance.UsedHint(_level.id, answer.Word);
    }


    private void UseClue() {
      // A level whose clue is already shown neither spends nor records another clue.
      if (DataManager.Instance.GameData.LevelsWithClues.Any(l => l == _level.id)) {
        return;
      }
      DataManager.Instance.GameData.CluesAvailable--;
      DataManager.Instance.GameData.LevelsWithClues.Add(_level.id);
      DataManager.Instance.Save();

      AnalyticsManager.Instance.UsedClue(_level.id);

      Clue.text = _level.clue;
      ClueFader.alpha = 1f;
      CluesNumberText.text = DataManager.Instance.GameData.CluesAvailable.ToString();
    }


    private void GoToNextLevel() {
      DialogManager.Instance.TitleAnimation.gameObject.SetActive(false);

      // Packs 1 and 2 end after level 10 and every other pack after level 20. The pack-complete
      // scene follows the last level, and the level-complete scene follows any other.
      switch (DataManager.Instance.CurrentPack) {
        case 1:
        case 2:
          if (DataManager.Instance.CurrentLevel == 10) {
            SceneManager.LoadScene("07_PackComplete");
          } else {
            SceneManager.LoadScene("06_LevelComplete");
          }
          break;
        default:
          if (DataManager.Instance.CurrentLevel == 20) {
            SceneManager.LoadScene("07_PackComplete");
          } else {
            SceneManager.LoadScene("06_LevelComplete");
          }
          break;
      }
    }


    /// <summary>
    /// Staggers the pop-in, starting each tile InitDelay after the previous one; DoInitAnimation
    /// adds its own delay on top.
    /// </summary>
    IEnumerator<float> ScaleTiles() {
      foreach (var tile in _grid.Values) {
        tile.DoInitAnimation();
        yield return Timing.WaitForSeconds(tile.InitDelay);
      }
    }


    /// <summary>
    /// Collects the pressed tiles and the cells they leave empty.
    /// </summary>
    IEnumerator<float> MoveTiles(int indexInWordsList) {
      var touchedTiles = new List<Tile>();
      var emptyPoints = new List<RectPoint>();
      foreach (var point in _grid) {
        var tile = _grid[point];
        if (tile == null || tile.State != Tile.STATE.PRESSED) {
          continue;
        }
        touchedTiles.Add(tile);
        emptyPoints.Add(point);
      }

      int letterIndexInAnswer = 0;
      // Sorting by TouchIndex fills the answer slot in swipe order, so the first tile touched
      // becomes letter 0.
      foreach (var tile in touchedTiles.OrderBy(t => t.TouchIndex)) {
        tile.MoveOffScreen(_answers[indexInWordsList], letterIndexInAnswer);
        letterIndexInAnswer++;
        yield return Timing.WaitForSeconds(tile.MoveOffScreenInterval);
      }

      // Each normal tile moves down by the number of removed cells below it in its column, meaning
      // the same X and a larger Y. With (2,3) and (2,4) removed, the tile at (2,1) moves to (2,3).
      foreach (var point in _grid.Reverse().Where(b => _grid[b].State == Tile.STATE.NORMAL)) {
        int pointsToMove = emptyPoints.Count(ep => ep.X == point.X && ep.Y > point.Y);
        if (pointsToMove == 0) {
          continue;
        }

        var tile = _grid[point];
        // The vacated cell is given TilePrefab in state OUT_OF_PLAY, so later state checks on that
        // cell see it as out of play.
        TilePrefab.State = Tile.STATE.OUT_OF_PLAY;
        _grid[point] = TilePrefab;
        RectPoint newPoint = new RectPoint(point.X, point.Y + pointsToMove);
        tile.transform
          .DOLocalMoveY(_map[newPoint].y, tile.DropDuration)
          .OnComplete(() => {
            _beingTouched = false; // Touches stay out through _movingTiles until MoveTiles ends.
          });
        tile.name = newPoint.ToString();
        _grid[newPoint] = tile;
      }

      // Input reopens only after 1.5 s, which covers the drop tweens.
      yield return Timing.WaitForSeconds(1.5f);
      _movingTiles = false;

      // The level is complete when every grid value is out of play.
      if (!_grid.Values.Any(t => t.State != Tile.STATE.OUT_OF_PLAY)) {
        GoToNextLevel();
      }
    }
  }
}
