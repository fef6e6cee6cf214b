/*
 * One letter tile on the grid: it shows a letter over a sprite-tag background, animates its spawn,
 * press, release and removal, and forwards touches to GameManager. Static fields are shared by all
 * tiles. They hold a sort-order counter, a touch counter that orders the letters of a swipe, a
 * pitch that rises with each pressed tile, and one audio source.
 */
using UnityEngine;
using DG.Tweening;
using Gamelogic.Grids;
using TMPro;

namespace EVDARIA.WordTraveler {
  public class Tile : SpriteCell {

    /// <summary>
    /// Rich-text sprite tags from the "tile" sprite asset: index 1 when normal, index 0 when
    /// pressed.
    /// </summary>
    private const string _normal  = "<sprite=\"tile\" index=1>";
    private const string _pressed = "<sprite=\"tile\" index=0>";

    [Header("Children")]
    public SpriteRenderer Sprite;
    public TextMeshPro Letter;
    public TextMeshPro Image;

    [Header("Colors")]
    public Color TileColor;
    public Color LetterColor;
    public Color TileColorTouched;
    public Color LetterColorTouched;

    [Header("Touch/Untouch")]
    public float TouchSize = 0.95f;
    public float TouchDuration = 0.2f;
    public Ease TouchEase = Ease.OutBack;
    public float UnTouchDuration = 0.2f;
    public Ease UnTouchEase = Ease.OutBack;
    public AudioSource TouchSound;

    [Header("Animation")]
    public float InitDuration = 0.5f;
    public float InitDelay = 0.05f;
    public Ease InitEase = Ease.OutBack;
    public float MoveOffScreenDuration = 0.2f;
    public Ease MoveOffScreenEase = Ease.InBack;
    public float MoveOffScreenInterval = 0.05f;
    public float DropDuration = 0.35f;

    [Header("Misc")]
    public STATE State;

    /// <summary>
    /// Order within the current swipe; MoveTiles sorts by it, and SetNormal sets it to -1.
    /// </summary>
    public int TouchIndex {get; private set;}

    private static AudioSource _audioSource;
    private static int _allTouchIndex = 0;
    private static int _orderInLayer = 0;
    private static float _pitch = 1f;

    public void OnApplicationQuit() {
      AndroidNativeAudio.releasePool();
    }

    public void DoInitAnimation() {
      transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
      transform
        .DOScale(1f, InitDuration)
        .SetEase(InitEase)
        .SetDelay(InitDelay);
    }

    public void Init(string letter) {
      // Sort order cycles through 1 to 99 and then wraps to 0, so the 100th tile created gets 0.
      _orderInLayer++;
      if (_orderInLayer == 100) {
        _orderInLayer = 0;
      }
      Image.sortingOrder = _orderInLayer;
      Image.text = _normal;
      Letter.sortingOrder = _orderInLayer;
      Letter.color = LetterColor;
      Letter.text = letter;

      // The first Init creates the one audio source that all tiles share.
      if (_audioSource == null) {
        _audioSource = Instantiate(TouchSound);
      }

      State = STATE.NORMAL;
    }


    public void SetPressed() {
      transform
        .DOScale(TouchSize, TouchDuration)
        .SetEase(TouchEase);

      Image.text = _pressed;
      Letter.color = LetterColorTouched;

      State = STATE.PRESSED;

      // The counter is shared, so TouchIndex rises across a swipe until any tile returns to
      // normal.
      _allTouchIndex++;
      TouchIndex = _allTouchIndex + 1;

      if (DataManager.Instance.GameData.SoundOn) {
        // Pitch rises 0.03 per press from 1.0 and reaches the 1.4 cap on the 14th press.
        _pitch += 0.03f;
        if (_pitch > 1.4) {
          _pitch = 1.4f;
        }
        _audioSource.pitch = _pitch;
        _audioSource.Play();
      }
    }


    public void SetNormal() {
      transform
        .DOScale(1f, UnTouchDuration)
        .SetEase(UnTouchEase);

      Image.text = _normal;
      Letter.color = LetterColor;

      State = STATE.NORMAL;

      _allTouchIndex = 0;
      TouchIndex = -1;

      _pitch = 1f;
    }


    public void MoveOffScreen(Answer answer, int letterIndexInAnswer) {
      // Marked out of play at once so touches ignore it; its letter appears in the answer only
      // when the shrink completes.
      State = STATE.OUT_OF_PLAY;

      transform
        .DOScale(Vector3.zero, MoveOffScreenDuration)
        .SetEase(MoveOffScreenEase)
        .OnComplete(() => answer.UnhideLetter(letterIndexInAnswer));
    }


    public void OnTouchStart() {
      // Only normal tiles can start a word, and each new word restarts the pitch at 1.0.
      if (State != STATE.NORMAL) {
        return;
      }

      _pitch = 1f;
      GameManager.Instance.OnTouchStart(this);
    }


    public void OnTouchEnd() {
      GameManager.Instance.OnTouchEnd();
    }


    public void OnTouchEnter() {
      // An already pressed tile cannot be added to the same word twice.
      if (State == STATE.PRESSED) {
        return;
      }
      GameManager.Instance.OnTouchEnter(this);
    }


    public enum STATE { PRESSED, NORMAL, READY_TO_DROP, OUT_OF_PLAY }
  }
}
