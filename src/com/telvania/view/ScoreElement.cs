/*
 * One leaderboard row: Show fills rank, name, score, flag and background color, and ResizeElements
 * widens the rank box for long ranks and shifts the name to its right.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania.view {
	[Serializable]
	public class ScoreElement : MonoBehaviour {

		[SerializeField] private Text rank;
		[SerializeField] private Text name;
		[SerializeField] private Text score;
		[SerializeField] private Image flag;
		[SerializeField] private Image background;

		public void Show (string rank, Sprite flag, string name, string score, Color elementColor) {
			this.rank.text = rank;
			this.name.text = name;
			this.score.text = score;
			this.flag.sprite = flag;
			this.background.color = elementColor;
			// A missing flag is made fully transparent rather than deactivated.
			if (flag == null) {
				this.flag.color = Color.clear;
			} else {
				this.flag.color = Color.white;
			}
		}

		public void ResizeElements () {
			float initialRankWidth = 40f;
			// About 17 units per character with a 40 minimum: a 4-character rank is 68 wide, so
			// the name starts at 68 + 32 + 40 = 140.
			float resizedRankWidth = Mathf.Max(rank.text.Length * 17, initialRankWidth);
			float widthDifference = resizedRankWidth - initialRankWidth;

			rank.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, resizedRankWidth);
			name.GetComponent<RectTransform>().offsetMin = new Vector2((resizedRankWidth + 32 + 40), 0);
		}
	}
}
