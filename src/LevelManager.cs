/*
 * Controls the level selection scene. It returns to the first scene if DataManager is absent,
 * otherwise shows the current pack's image and the banner ad, and loads the game scene after a
 * short delay when a level is chosen.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EVDARIA.WordTraveler
{
	public class LevelManager : Singleton<LevelManager>
	{
		public Image PackImage;
		public DOTweenAnimation PackImageAnimation;
		public DOTweenAnimation LevelAnimation;

		public void Awake()
		{
			if (DataManager.Instance == null)
			{
				SceneManager.LoadScene(0);
				// Disabling the component stops Start from running against missing data.
				enabled = false;
			}
		}
		
		public void Start()
		{
			Pack currentPack =
				DataManager.Instance.Packs.FirstOrDefault(p => p.id == DataManager.Instance.CurrentPack);
			if (currentPack == null)
			{
				return;
			}

			// This sprite is the copy PackItem stores on the pack.
			PackImage.sprite = currentPack.sprite;
			
			AdManager.Instance.ShowBanner();
		}

		public void GoToGameScene()
		{
			DOVirtual.DelayedCall(.5f, (() =>
			{
				SceneManager.LoadScene("05_Game");
			}));
		}
	}
}
