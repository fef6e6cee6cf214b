/*
 * Builds one button in the pack list. Start finds its pack by id, shows name and grid size, and
 * compares the pack with saved progress to lock it or show how many of its levels are done.
 * Clicking stores the pack id in DataManager and lets PackManager load the levels scene.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EVDARIA.WordTraveler
{
	[Serializable]
	public class Pack
	{
		public int id;
		public string name;
		public int size;
		public int points;
		public Sprite sprite;
	}

	public class PackItem : MonoBehaviour
	{
		public Image PackImage;
		public TextMeshProUGUI NameText;
		public TextMeshProUGUI SizeText;
		public TextMeshProUGUI LevelText;
		public Button Button;
		public int PackId;
		public CanvasGroup Fader;
		public GameObject CompleteImage;
		
		private Pack _pack;

		public void Start()
		{
			_pack = DataManager.Instance.Packs.FirstOrDefault(p => p.id == PackId);
			if (_pack == null)
			{
				Destroy(gameObject);
				return;
			}
			
			// A copy of this item's sprite is kept on the shared Pack so the levels scene can show
			// it.
			_pack.sprite = Instantiate(PackImage.sprite);
			NameText.text = _pack.name;
			SizeText.text = _pack.size + "x" + _pack.size;

			
			// Progress[0] is the highest unlocked pack id; later packs get no level count.
			if (_pack.id > DataManager.Instance.GameData.Progress[0])
			{
				Button.interactable = false;
				Fader.alpha = .5f;
				CompleteImage.SetActive(false);
				LevelText.text = string.Empty;
			}
			else
			{
				Button.interactable = true;
				Fader.alpha = 1f;

				// Levels of this pack whose global id is below Progress[1] count as completed.
				int completedLevels = DataManager.Instance.Levels.Where(l => l.packId == _pack.id)
					.Count(level => level.id < DataManager.Instance.GameData.Progress[1]);
				int levelsPerPack = 10;
				// Packs 1 and 2 hold 10 levels and all others 20; reaching that number swaps the
				// count for the complete badge.
				if (_pack.id == 1 || _pack.id == 2)
				{
					levelsPerPack = 10;
				}
				else
				{
					levelsPerPack = 20;
				}
				
				if (completedLevels == levelsPerPack)
				{
					CompleteImage.SetActive(true);
					LevelText.text = string.Empty;
				}
				else
				{
					CompleteImage.SetActive(false);
					LevelText.text = completedLevels + "/" + levelsPerPack;
				}
			}
		}

		public void GoToLevelsScene()
		{
			DataManager.Instance.CurrentPack = PackId;
			PackManager.Instance.GoToLevelsScene();
		}
	}
}
