/*
 * Downloads the app's server settings JSON once at startup and exposes its values. A single
 * instance survives scene loads. Start runs LoadServerStatus, which waits for connectivity,
 * fetches the file, parses it with MiniJSON and checks the required keys, moving status from
 * STATUS_WAIT to STATUS_ACTIVE or STATUS_FAILED. Only a successful check triggers the user-ID post
 * on UserServerManager. The getters read mRootJson, so they give meaningful results only once
 * isActive is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

public class AppServerStatusManager : MonoBehaviour {
	
	enum Status {
		STATUS_NONE,
		STATUS_WAIT,
		STATUS_ACTIVE,
		STATUS_FAILED,
	};
	
	public IDictionary<string, object> mRootJson;
	public IDictionary<string, object> mRootEntry;
    
	static AppServerStatusManager mInstance;

	private Status	status;

	#region Properties
	public static AppServerStatusManager sharedInstance
	{
		get
		{
			if( mInstance == null )
			{
				mInstance = (AppServerStatusManager)FindObjectOfType( typeof(AppServerStatusManager) );
				if( mInstance == null )
				{
					Debug.LogError( typeof(AppServerStatusManager) + "is nothing" );
				}
				else mInstance.InitializeInstance();
			}
			return mInstance;
		}
	}
	
	public void	InitializeInstance()
	{
		status = Status.STATUS_NONE;
	}

	public void Awake()
	{
		// sharedInstance returns the first instance found in the scene; any other copy destroys
		// its GameObject here, so only one survives.
		if (this != sharedInstance) {
			Destroy (this.gameObject);
			return;
		}
		DontDestroyOnLoad (this.gameObject);
	}

	#endregion

	//	jsonファイル名を取得
	public string GetJsonFileName()
	{
		// Example: an app version of 1.2 gives the base URL followed by
		// /Android_1.2/AppData_Android.json.
		return AppDefine.urlAppDataJson + "/Android_" + AppSystemUtlity.getAppVersion() + "/AppData_Android.json";
	}

	//	サーバーからステータスのロード
	public IEnumerator LoadServerStatus()
	{
		status = Status.STATUS_WAIT;

		//	ネット接続待ち
		int count = 0;
		while( Application.internetReachability == NetworkReachability.NotReachable )
		{
			yield return null;
			// count is checked after each frame yield, so the wait gives up after 61 frames
			// without a connection.
			if( count++ == 60 )
			{
				//	接続失敗
				status = Status.STATUS_FAILED;
				yield break;
			}
		}

		//	json取得
		string jsonPath = GetJsonFileName();
		using( WWW www = new WWW( jsonPath ) )
		{
			yield return www;

			// Any WWW error marks the load as failed and leaves mRootJson as it was before.
			if( www.error != null )
			{
				Debug.Log( "AppServer Failed:" + www.error );
				status = Status.STATUS_FAILED;
				yield break;
			}
			string strJson = www.text;
			// Text that is not a JSON object leaves mRootJson null, which fails like invalid data.
			mRootJson = Json.Deserialize( strJson ) as IDictionary<string, object>;

			if( mRootJson != null && this.CheckServerDataValid() == true )
			{
				status = Status.STATUS_ACTIVE;

				UserServerManager.sharedInstance.StartPostUserID();
			}
			else
			{
				status = Status.STATUS_FAILED;
			}
		}
	}

	/// <summary>
	/// Every listed getter must return a value for the data to count as valid, and the first
	/// missing one ends the check.
	/// </summary>
	bool CheckServerDataValid()
	{
		if( getWebViewURL() == null ) return false;
		if( getAppStoreURL() == null ) return false;
		if( getInputCodeURL() == null ) return false;
		// A missing "NowMovieID" reads as -1.
		if( getNowMovieID() < 0 ) return false;
		if( getReviewURL() == null ) return false;
		if( getWebViewURL() == null ) return false;
		if( getURLCopyright() == null ) return false;
		if( getURLMovieWebView() == null ) return false;
		if( getUserServerURL() == null) return false;
		if( getURLPolycy() == null ) return false;

		return true;
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine( LoadServerStatus() );
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Retry()
	{
	}
	
	//---------------------
	//	サーバー値の取得
	//---------------------

	public IDictionary<string, object> getServerJson()
	{
		return mRootJson;
	}

	public object getKeyValue( string key )
	{
		// Requires mRootJson to be non-null, so call this only after a parse has produced an
		// object.
		if( mRootJson.ContainsKey( key ) )
		{
			return mRootJson[key];
		}
		return null;
	}

	/// <summary>
	/// True while status is STATUS_NONE or STATUS_WAIT, that is, before the load has finished
	/// either way.
	/// </summary>
	public bool	isChecking() { return !isActive() && !isFailed();	}
	public bool	isActive()	 { return status == Status.STATUS_ACTIVE;	}
	public bool	isFailed()	 { return status == Status.STATUS_FAILED;	}

	// ---------------------
	// 各データごとにメソッドを用意
	// ---------------------
	public bool isEnableInputCodeURL()
	{
		// The unboxing cast needs the key to be present as an integer; only the value 1 enables
		// the input-code URL.
		long value = (long)getKeyValue( "Open InputCode" );
		if( value == 1 )
		{
			return true;
		}
		return false;
	}
	
	public int getNowMovieID()
	{
		long value = (long)( getKeyValue( "NowMovieID" ) ?? -1L );
		return (int)value;
	}
	//	引き継ぎサイト
	public string getWebViewURL()
	{
		return (string)getKeyValue( "URL WebView" );
	}
	//	コピーライト
	public string getURLCopyright()
	{
		return (string)getKeyValue( "URL Copyright" );
	}
	//	プライバシーポリシー
	public string getURLPolycy()
	{
		return (string)getKeyValue( "URL Policy" );
	}
	//	ムービー解放
	public string getURLMovieWebView()
	{
		return (string)getKeyValue( "URL Movie Webview" ); 
	}
	//	AppStore
	public string getAppStoreURL()
	{
		return (string)getKeyValue( "URL AppStore" );
	}
	//	レビュー
	public string getReviewURL()
	{
		return (string)getKeyValue( "URL Review" );
	}
	
	public string getUserServerURL()
	{
		return JsonUtility.Get<string>( mRootJson, "URL UserServer" );
	}
	
	public string getInputCodeURL()
	{
		return JsonUtility.Get<string>( mRootJson, "URL InputCode" );
	}

	public string getAssetBundleBaseURL()
	{
		return JsonUtility.Get<string>( mRootJson, "URL AssetBundles" );
	}
	
	public T GetAppServerValue<T>( string key ) where T : class
	{
		return JsonUtility.Get<T>( mRootJson, key );
	}
}
