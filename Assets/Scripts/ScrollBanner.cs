using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays the SelectCell banners of opened characters in a row, space apart, with the selected
/// character in the centre; dragging slides the row, held between its first and last banner.
/// </summary>
public class ScrollBanner : MonoBehaviour {
	public float space = 300;
	private List<SelectCell> mBanners = new List<SelectCell> ();
	private float mOffset = 0;

	void Start () {
		var cells = GetComponentsInChildren<SelectCell> (true);
		foreach (string key in AppDataManager.sharedInstance.openedCharacterKey) {
			foreach (var cell in cells) {
				if (cell.key == key) mBanners.Add (cell);
			}
		}
		foreach (var cell in cells) cell.gameObject.SetActive (mBanners.Contains (cell));
		int index = mBanners.FindIndex (c => c.key == AppDataManager.sharedInstance.CharacterKey);
		mOffset = -space * Mathf.Max (index, 0);
		Layout ();
	}

	void OnDrag (Vector2 delta) {
		mOffset = Mathf.Clamp (mOffset + delta.x, -space * Mathf.Max (mBanners.Count - 1, 0), 0);
		Layout ();
	}

	void Layout () {
		for (int i = 0; i < mBanners.Count; i++) {
			var t = mBanners[i].transform;
			t.localPosition = new Vector3 (mOffset + space * i, t.localPosition.y, t.localPosition.z);
		}
	}

	public GameObject getSelectedBanner () {
		if (mBanners.Count == 0) return null;
		int index = Mathf.Clamp (Mathf.RoundToInt (-mOffset / space), 0, mBanners.Count - 1);
		return mBanners[index].gameObject;
	}
}
