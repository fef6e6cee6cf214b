/*
 * Shows a word as a row of circle sprites in a TextMeshPro label and reveals it letter by letter
 * or all at once. Init must run first: it stores the word, fills the label with one hidden marker
 * per letter, sets the layout width and picks a scale. UnhideLetter and UnhideWord then rewrite
 * that same label text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EVDARIA.WordTraveler
{
	public class Answer : MonoBehaviour
	{
		private const string _hiddenLetter = "<sprite=\"Circle\" index=0>";

		public TextMeshProUGUI Text;
		public string Word;
		public LayoutElement LayoutElement;
		public float ExtraWidth = 70;
		public float WidthPerLetter = 60;

		public void Start()
		{

		}

		public Answer Init(string word, int size)
		{
			Word = word;

			HideAnswer();

			// For a five-letter word this gives 70 + 5 × 60 = 370.
			LayoutElement.preferredWidth = ExtraWidth + Word.Length * WidthPerLetter;

			Vector3 scale = Vector3.one;
			// Any size outside 2 to 7 keeps scale one.
			switch (size)
			{
				case 2:
				case 3:
				case 4:
					scale = Vector3.one * .85f;
					break;
				case 5:
					scale = Vector3.one * .65f;
					break;
				case 6:
					scale = Vector3.one * .63f;
					break;
				case 7:
					scale = Vector3.one * .58f;
					break;
			}

			transform.localScale = scale;

			return this;
		}

		private void HideAnswer()
		{
			Text.text = string.Empty;
			for (int i = 0; i < Word.Length; i++)
			{
				Text.text += _hiddenLetter;
			}
		}

		public bool UnhideLetter(int index)
		{
			// Letters must be revealed left to right: only the first remaining marker can be
			// replaced, so any other index returns false and leaves the text unchanged.
			int firstIndex = Text.text.IndexOf(_hiddenLetter, StringComparison.Ordinal);
			if (firstIndex != index)
			{
				return false;

			}

			Text.text = Utilities.ReplaceFirstOccurrance(Text.text, _hiddenLetter, Word[index].ToString());
			return true;
		}

		public void UnhideWord()
		{
			Text.text = Word;
		}
	}
}
