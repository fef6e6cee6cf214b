/*
 * Controls the pack selection scene: returns to the first scene without DataManager, shows the
 * banner, plays the title animation forward and loads the levels scene after a delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EVDARIA.WordTraveler
{
	public class PackManager : Singleton<PackManager>
	{
		public DOTweenAnimation PacksAnimation;

		public void Awake()
		{
			if (DataManager.Instance == null)
			{
				SceneManager.LoadScene(0);
				enabled = false;
			}
		}

		public void Start()
		{
			AdManager.Instance.ShowBanner();

			DialogManager.Instance.TitleAnimation.DOPlayForward();
		}

		public void GoToLevelsScene()
		{
			// The short delay leaves time for button feedback before the scene changes.
			DOVirtual.DelayedCall(.2f, (() =>
			{
				SceneManager.LoadScene("04_Levels");
			}));
		}
	}
}
