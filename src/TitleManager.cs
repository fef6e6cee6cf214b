/*
 * Controls the title scene. Awake returns to the first scene when DataManager is missing and
 * attaches a rating prompt; Start fills in current location and hint and clue counts and shows
 * Continue only after progress has moved past the very first level. Play goes to pack selection,
 * Continue jumps straight into the saved level, and the dialog buttons delegate to DialogManager.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace EVDARIA.WordTraveler
{
	public class TitleManager : Singleton<TitleManager>
	{
		public Button ContinueButton;

		public TMPro.TextMeshProUGUI PlayButtonText;
		public TMPro.TextMeshProUGUI CurrentLocation;
		public TMPro.TextMeshProUGUI HintsNumberText;
		public TMPro.TextMeshProUGUI CluesNumberText;

		public void Awake()
		{
			if (DataManager.Instance == null)
			{
				SceneManager.LoadScene(0);
				enabled = false;
			}

			gameObject.AddComponent<RateMyApp>();
		}

		// Use this for initialization
		void Start()
		{
			AdManager.Instance.HideBanner();

			// Progress values are used as 1-based positions in the Packs and Levels lists, so both
			// lists must be ordered by id starting at 1.
			CurrentLocation.text = "Current Location:\n" +
			                       DataManager.Instance.Packs[DataManager.Instance.GameData.Progress[0] - 1].name + " - " +
			                       DataManager.Instance.Levels[DataManager.Instance.GameData.Progress[1] - 1].levelInPack;
			HintsNumberText.text = DataManager.Instance.GameData.HintsAvailable.ToString();
			CluesNumberText.text = DataManager.Instance.GameData.CluesAvailable.ToString();

			DialogManager.Instance.TitleAnimation.DOPlayBackwards();

			// Progress of pack 1 and level 1 means nothing has been played yet.
			if (DataManager.Instance.GameData.Progress[0] == 1 && DataManager.Instance.GameData.Progress[1] == 1)  // Level 1-1
			{
				ContinueButton.gameObject.SetActive(false);
			}
			else
			{
				ContinueButton.gameObject.SetActive(true);
			}
		}

		public void GoToPacksScene()
		{
			// PressedContinue records which route led to the game scene.
			BackButton.Instance.PressedContinue = false;
			DOVirtual.DelayedCall(0.5f, (() =>
			{
				SceneManager.LoadScene("03_Packs");
			}));
		}

		public void GoToGameScene()
		{
			BackButton.Instance.PressedContinue = true;
			// The saved global level id is turned into its number within the pack, which is what
			// the game scene reads; First throws if no level has that id.
			DataManager.Instance.CurrentPack = DataManager.Instance.GameData.Progress[0];
			DataManager.Instance.CurrentLevel = DataManager.Instance.Levels
				.First(l => l.id == DataManager.Instance.GameData.Progress[1]).levelInPack;

			DOVirtual.DelayedCall(0.5f, (() =>
			{
				DialogManager.Instance.TitleAnimation.DOPlayForward();
				SceneManager.LoadScene("05_Game");
			}));
		}

		public void OpenSettingsDialog()
		{
			DialogManager.Instance.OpenSettingsDialog();
		}

		public void OpenHintsDialog()
		{
			DialogManager.Instance.OpenHintsDialog(HintsNumberText);
		}

		public void OpenCluesDialog()
		{
			DialogManager.Instance.OpenCluesDialog(CluesNumberText);
		}

		public void OpenSyncDialog()
		{
			DialogManager.Instance.OpenSyncDialog();
		}

		public void OpenHelp()
		{
			DialogManager.Instance.OpenHelpDialog();
		}

		private void LoginUser()
		{
			if (UnityEngine.Social.localUser.authenticated)
			{
				return;
			}

			// On success the counts are redrawn, since they may change after sign-in; a refusal is
			// saved under a PlayerPrefs key.
			UnityEngine.Social.localUser.Authenticate((bool success) =>
			{
				if (success)
				{
					NPBinding.UI.ShowToast("Welcome " + UnityEngine.Social.localUser.userName, eToastMessageLength.LONG);

					HintsNumberText.text = DataManager.Instance.GameData.HintsAvailable.ToString();
					CluesNumberText.text = DataManager.Instance.GameData.CluesAvailable.ToString();
				}
				else
				{
					PlayerPrefs.SetInt("REFUSED_SIGN_IN", 1);
				}
			});
		}
	}
}
