/*
 * Game over dialog that colors the text fields at index 1 and 2 yellow and shows the matching
 * trophy for a personal or overall best.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

namespace com.telvania.view {
	public class GameOverDialog : DialogView {

		public Image playerTrophy;
		public Image worldTrophy;

		/// <summary>
		/// Returns this for chaining; needs at least three text fields.
		/// </summary>
		public GameOverDialog SetTextFormat (bool isPlayerBest, bool isBestAll) {
			textFields[1].color = isPlayerBest ? Color.yellow : Color.white;
			textFields[2].color = isBestAll ? Color.yellow : Color.white;

			playerTrophy.gameObject.SetActive (isPlayerBest);
			worldTrophy.gameObject.SetActive (isBestAll);

			return this;
		}
	}
}
