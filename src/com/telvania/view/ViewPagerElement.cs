using UnityEngine;
using UnityEngine.UI;

namespace com.telvania.view {
	/// <summary>
	/// One page: a picture, hidden when there is none, and a label, read as a localization key
	/// when localize is set.
	/// </summary>
	public class ViewPagerElement : MonoBehaviour {
		[SerializeField] private Image image;
		[SerializeField] private Text label;

		public void SetView(Sprite sprite, string key, bool localize) {
			image.sprite = sprite;
			image.gameObject.SetActive(sprite != null);
			label.text = localize ? key.GetLocalizedText() : key;
		}
	}
}
