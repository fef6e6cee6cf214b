/*
 * Builds one button in the level list of the current pack. Start finds the level by pack and
 * in-pack number, lays its letters out as a square grid sized by the pack, marks hints and clues,
 * and locks levels beyond saved progress. Clicking the button stores the in-pack number and hands
 * scene loading to LevelManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EVDARIA.WordTraveler
{
	[Serializable]
	public class Level
	{
		public int id;
		public int packId;
		public string letters;
		/// <summary>
		/// Level and Pack are plain serializable records held in DataManager lists.
		/// </summary>
		public List<string> words = new List<string>();
		public int levelInPack;
		public string clue;
		public int points;
	}

	public class LevelItem : MonoBehaviour
	{
		public TextMeshProUGUI LettersText;

		public TextMeshProUGUI NameText;
		public TextMeshProUGUI SubText;
		public Button Button;
		public int LevelId;
		public CanvasGroup Fader;
		public Image ClueImage;
		public Image HintImage;
		
		private Level _level;
		private static Pack _pack;

		private void Start()
		{
			// Matching uses levelInPack, not the global id, so LevelId is the number within the
			// pack; items with no match remove themselves.
			_level = DataManager.Instance.Levels.FirstOrDefault(l =>
				l.packId == DataManager.Instance.CurrentPack && l.levelInPack == LevelId);
			if (_level == null)
			{
				Destroy(gameObject);
				return;
			}
			
			// The pack is cached in a static field shared by every item and only looked up again
			// when the current pack changes.
			if (_pack == null || _pack.id != DataManager.Instance.CurrentPack)
			{
				_pack = DataManager.Instance.Packs.FirstOrDefault(p => p.id == DataManager.Instance.CurrentPack);
			}

			if (_pack == null)
			{
				Destroy(gameObject);
				return;
			}

			// Letters are wrapped in a monospace tag and split into rows of pack size; with size 3
			// and nine letters this gives three rows of three, each ending in a line break.
			LettersText.text = "<mspace=.1>";
			int letterCount = 0;
			
			foreach (char letter in _level.letters)
			{
				LettersText.text += letter;
				letterCount++;

				if (letterCount == _pack.size)
				{
					letterCount = 0;
					LettersText.text += "\n";
				}
			}

			LettersText.text += "</mspace>";

			LettersText.color = new Color32(60, 40, 86, 255);

			switch (_pack.size)
			{
				case 2:
					LettersText.characterSpacing = 100;
					break;
				case 3:
					LettersText.characterSpacing = 129;
					break;
				case 4:
					LettersText.characterSpacing = 136;
					break;
				case 5:
					LettersText.characterSpacing = 148;
					break;
				case 6:
					LettersText.characterSpacing = 162;
					break;
				case 7:
					LettersText.characterSpacing = 170;
					break;
			} 

			NameText.text = "Level " + _level.levelInPack;
				
			int hintsForLevel = 0;
			// When the level id has no entry, TryGetValue leaves the count at zero and the hint
			// icon stays as it is.
			DataManager.Instance.GameData.HintsPerLevel.TryGetValue(_level.id.ToString(), out hintsForLevel);
			if (hintsForLevel > 0)
			{
				HintImage.gameObject.SetActive(true);
			}
			
			if (DataManager.Instance.GameData.LevelsWithClues.Any(i => i == _level.id))
			{
				ClueImage.gameObject.SetActive(true);
			}

			// Progress[1] is compared with global level ids, so every level with a higher id is
			// dimmed and disabled.
			if (_level.id > DataManager.Instance.GameData.Progress[1])
			{
				Button.interactable = false;
				Fader.alpha = .5f;
			}
			else
			{
				Button.interactable = true;
				Fader.alpha = 1f;
			}
		}

		public void GoToGameScene()
		{
			DataManager.Instance.CurrentLevel = LevelId;
			LevelManager.Instance.GoToGameScene();
		}
	}
}
