/*
 * A single persistent downloader. StartDownload runs as a coroutine and fetches the four atlas
 * bundles plus one bundle per character resource from the server's asset bundle base URL under its
 * Android folder. It saves each bundle under persistentDataPath/AssetBundles and updates
 * DownloadProgress as a fraction of the whole list. GetLocalPath builds the same file path that
 * LoadAssetFromAssetBundle later reads, so saving and loading agree on where a bundle lives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// ゲームで使うアセットバンドルをサーバーから端末にダウンロードする
public class AssetBundleLoadManager : MonoBehaviour {

	static readonly string[] atlasBundleNames = {
		"uicommonatlas.unity3d",
		"charselectatlas.unity3d",
		"tutorialatlas.unity3d",
		"gameendatlas.unity3d",
	};

	static AssetBundleLoadManager mInstance;

	private float mDownloadProgress;

	public static AssetBundleLoadManager sharedInstance
	{
		get
		{
			if( mInstance == null )
			{
				// The first instance found in the scene becomes the shared one and is reset once
				// here; Awake then destroys any other copy and keeps this one across scene loads.
				mInstance = (AssetBundleLoadManager)FindObjectOfType( typeof(AssetBundleLoadManager) );
				if( mInstance == null )
				{
					Debug.LogError( typeof(AssetBundleLoadManager) + "is nothing" );
				}
				else mInstance.InitializeInstance();
			}
			return mInstance;
		}
	}

	public void	InitializeInstance()
	{
		mDownloadProgress = 0;
	}

	public void Awake()
	{
		if (this != sharedInstance) {
			Destroy (this.gameObject);
			return;
		}
		DontDestroyOnLoad (this.gameObject);
	}

	public float DownloadProgress
	{
		get { return mDownloadProgress; }
	}

	//	端末に保存したバンドルのパス
	public static string GetLocalPath(string bundleName)
	{
		return Path.Combine(Application.persistentDataPath, "AssetBundles", bundleName);
	}

	//	アトラスとキャラクター("Name"がバンドル名)のバンドルを順にダウンロードする
	public IEnumerator StartDownload()
	{
		List<string> bundleNames = new List<string>(atlasBundleNames);
		foreach (object row in Resource00.sharedInstance.characterResources().Values) {
			bundleNames.Add(JsonUtility.Get<string>(row as IDictionary<string, object>, "Name"));
		}
		string baseURL = AppServerStatusManager.sharedInstance.getAssetBundleBaseURL() + "Android/";
		// WriteAllBytes does not create folders, so the AssetBundles folder must exist before the
		// first save.
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "AssetBundles"));

		mDownloadProgress = 0;
		// i advances only after a bundle is written, so a failed request retries the same name
		// after the dialog closes, and progress never counts a failure.
		for (int i = 0; i < bundleNames.Count; ) {
			WWW www = new WWW(baseURL + bundleNames[i]);
			yield return www;
			if (www.error != null) {
				Debug.Log(bundleNames[i] + ": " + www.error);
				// 失敗したらダイアログを出してから同じバンドルをやり直す
				UIDialogManager.sharedInstance.OpenDialog(Localize00.sharedInstance.getText("System_DownloadFailed"), Localize00.sharedInstance.getText("System_Dialog_OK"));
				while (UIDialogManager.sharedInstance.IsActive) {
					yield return null;
				}
				continue;
			}
			File.WriteAllBytes(GetLocalPath(bundleNames[i]), www.bytes);
			i++;
			// With 4 atlases and 6 characters, progress is 0.3 after the third save and exactly 1
			// after the last, which a caller can wait on; the four atlases keep the count above
			// zero.
			mDownloadProgress = (float)i / bundleNames.Count;
		}
	}
}
