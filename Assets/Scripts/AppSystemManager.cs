/*
 * Keeps one AppSystemManager alive across scene loads. sharedInstance finds the scene's instance
 * on first use. Awake destroys the GameObject of any other copy and marks the survivor with
 * DontDestroyOnLoad, and Update polls the Escape key on Android.
 */
using UnityEngine;


//アプリ全体の設定を一元化するシングルトンクラス

public class AppSystemManager : MonoBehaviour {
	
	static AppSystemManager mInstance;

	#region Properties
	public static AppSystemManager sharedInstance
	{
		get
		{
			if( mInstance == null )
			{
				mInstance = (AppSystemManager)FindObjectOfType( typeof(AppSystemManager) );
				if( mInstance == null )
				{
					Debug.LogError( typeof(AppSystemManager) + "is nothing" );
				}
				else mInstance.InitializeInstance();
			}
			return mInstance;
		}
	}
	
	public void	InitializeInstance()
	{
	}

	public void Awake()
	{
		if (this != sharedInstance) {
			Destroy (this.gameObject);
			return;
		}
		DontDestroyOnLoad (this.gameObject);
	}

	#endregion

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKey( KeyCode.Escape ) )
			{
			}
		}
	}
}
