/*
 * On first access, loads the Data/Localize00 JSON from Resources into a key-to-text dictionary and
 * then serves lookups from it; setNGUIText applies these texts to the UILabels under a root.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class Localize00
{
	private static Localize00 mInstance;

	private IDictionary<string, object> mTexts;

	public static Localize00 sharedInstance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localize00();
				TextAsset json = Resources.Load("Data/Localize00") as TextAsset;
				mInstance.mTexts = Json.Deserialize(json.text) as IDictionary<string, object>;
			}
			return mInstance;
		}
	}

	// 未登録のキーはnull
	public string getText(string key)
	{
		return JsonUtility.GetProperty(mTexts, key) as string;
	}

	// オブジェクト名がキーのラベルを全て置き換える（非アクティブも含む）
	public void setNGUIText(GameObject root)
	{
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
		{
			string text = getText(label.gameObject.name);
			// A label whose object name has no string entry keeps its current text.
			if (text != null) label.text = text;
		}
	}
}
