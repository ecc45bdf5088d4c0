/*
 * Keeps the pages handed to InsertPage under content and shows one at a time. StartFromPos clamps
 * the position, activates only that page and enables each arrow only if a page lies that way.
 * Pages must be inserted before Init shows the first one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania.view {
	/// <summary>
	/// Shows one of its pages at a time; the arrows page through them.
	/// </summary>
	public class ViewPager : MonoBehaviour {
		[SerializeField] private Transform content;
		[SerializeField] private Button previousArrow;
		[SerializeField] private Button nextArrow;

		private List<GameObject> pages = new List<GameObject>();

		public int currentPosition { get; private set; }

		public void InsertPage<T>(T page) where T : Component {
			page.transform.SetParent(content, false);
			pages.Add(page.gameObject);
		}

		public void Init() {
			StartFromPos(0);
		}

		public void StartFromPos(int position) {
			// With three pages, 5 clamps to 2 and -1 clamps to 0.
			currentPosition = Mathf.Clamp(position, 0, pages.Count - 1);
			for (int i = 0; i < pages.Count; i++) {
				pages[i].SetActive(i == currentPosition);
			}
			previousArrow.interactable = currentPosition > 0;
			nextArrow.interactable = currentPosition < pages.Count - 1;
		}

		public void OnClickNext() {
			StartFromPos(currentPosition + 1);
		}

		public void OnClickPrevious() {
			StartFromPos(currentPosition - 1);
		}
	}
}
