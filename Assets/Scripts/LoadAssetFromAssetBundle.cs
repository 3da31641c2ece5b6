/*
 * Loads one asset synchronously from a bundle file that AssetBundleLoadManager saved at its local
 * path. The result goes into a ResultLoadAsset holder, whose asset stays null when the file, the
 * bundle or the asset is missing.
 */
using UnityEngine;
using System.IO;

public class ResultLoadAsset<T> where T : Object {
	public T asset;
}

// ダウンロード済みのアセットバンドルからアセットを同期で読み込む
public class LoadAssetFromAssetBundle : MonoBehaviour {

	public void LoadAsset<T>(ResultLoadAsset<T> result, string assetPath, string bundleName, string characterKey) where T : Object {
		// Cleared first so that a caller reusing one holder never sees the previous asset after a
		// failed load.
		result.asset = null;
		string path = AssetBundleLoadManager.GetLocalPath(bundleName);
		if (!File.Exists(path)) {
			Debug.LogWarning(characterKey + ": " + bundleName + " is not downloaded");
			return;
		}
		AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
		if (assetBundle == null) { return; }
		result.asset = assetBundle.LoadAsset<T>(assetPath);
		if (result.asset == null) {
			Debug.LogWarning(characterKey + ": " + assetPath + " is not in " + bundleName);
		}
		// 読み込んだアセットは残してバンドルだけ閉じる
		assetBundle.Unload(false);
	}
}
