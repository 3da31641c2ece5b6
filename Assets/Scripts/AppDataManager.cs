/*
 * Keeps the player's saved progress and the in-memory views built from it. AppSaveData mirrors
 * each value to PlayerPrefs under fixed keys, storing unlocked characters and stages as integer
 * IDs. AppDataManager is a singleton loaded as a ScriptableObject asset from Resources, and holds
 * them as key dictionaries plus key arrays in resource-table order. On first access it either
 * starts fresh data or loads saved IDs and maps them to keys through Resource00's character and
 * stage tables. SaveData maps keys back to IDs and writes everything. Unlock methods add keys,
 * then rebuild the arrays and usually save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable so Unity stores an instance inside the AppDataManager asset, which is why savedata
/// is non-null without being constructed in code.
/// </summary>
[System.Serializable]
public class AppSaveData
{
	public uint highscore;
	public uint nuts;
	public string characterKey;
	public string stageSongKey;
	/// <summary>
	/// Unlocked characters are held as resource IDs, not keys; AppDataManager.LoadData and SaveData
	/// translate between the two.
	/// </summary>
	public int[] openedCharacterArray;
	public int[] newCharacterArray;
	public int[] openedStageSongArray;
	public bool isReviewed;
	public int watchedMovieID;

    public bool isDoneFirstPlay;
	public bool isAppInitialized;

	public string auth_token;
	public string odopokeID;

	public AppSaveData()
	{
	}

	/// <summary>
	/// Resets every field in memory only; nothing is written until Save runs.
	/// </summary>
	public void Initialize()
	{
		highscore = 0;
		nuts = 0;
		characterKey = null;
		stageSongKey = null;
		openedCharacterArray = null;
		newCharacterArray = null;
		openedStageSongArray = null;
		isReviewed = false;
		watchedMovieID = 0;
	 isDoneFirstPlay = false;
		isAppInitialized = false;
		auth_token = null;
		odopokeID = null;
	}

	//	ロードして読み込み
	public void Load()
	{
		// Missing keys read back as PlayerPrefs defaults, so a loaded 0 cannot be told apart from
		// an explicitly saved 0.
		highscore = (uint)PlayerPrefs.GetInt( "Score" );
		nuts = (uint)PlayerPrefs.GetInt( "Nuts" );
		characterKey = PlayerPrefs.GetString( "Character Key" );
		stageSongKey = PlayerPrefs.GetString( "StageSong Key" );
		openedCharacterArray = PlayerPrefsX.GetIntArray( "Opened Character" );
		newCharacterArray = PlayerPrefsX.GetIntArray( "New Character" );
		openedStageSongArray = PlayerPrefsX.GetIntArray( "Opened StageSong" );
		// Booleans are stored as ints, and only 1 reads as true, matching the 0/1 that Save
		// writes.
		isReviewed = PlayerPrefs.GetInt( "isReviewed" ) == 1;
		watchedMovieID = PlayerPrefs.GetInt( "Movie Watch Num" );
		isDoneFirstPlay = PlayerPrefs.GetInt( "isDoneFirstPlay" ) == 1;
		isAppInitialized = PlayerPrefs.GetInt( "isAppInitialized" ) == 1;
		auth_token = PlayerPrefs.GetString( "Auth Token" );
		odopokeID = PlayerPrefs.GetString( "OdopokeID" );

	}

	//	セーブ
	public void Save()
	{
		// Every save marks the first play as done whatever the field held before, so the flag
		// written below is always 1.
		isDoneFirstPlay = true;
		// The uint goes through a cast to int, so large values round-trip: 3000000000 is written
		// as -1294967296, and Load casts it back to 3000000000.
		PlayerPrefs.SetInt( "Score", (int)highscore );
		PlayerPrefs.SetInt( "Nuts", (int)nuts );
		PlayerPrefs.SetString( "Character Key", characterKey );
		PlayerPrefs.SetString( "StageSong Key", stageSongKey );
		PlayerPrefsX.SetIntArray( "Opened Character", openedCharacterArray );
		PlayerPrefsX.SetIntArray( "New Character", newCharacterArray );
		PlayerPrefsX.SetIntArray( "Opened StageSong", openedStageSongArray );
		PlayerPrefs.SetInt( "isReviewed", (isReviewed == false) ? 0:1 );
		PlayerPrefs.SetInt( "Movie Watch Num", watchedMovieID );
		PlayerPrefs.SetInt( "isDoneFirstPlay", (isDoneFirstPlay == false) ? 0:1);
		PlayerPrefs.SetInt( "isAppInitialized", isAppInitialized ? 1:0 );
		PlayerPrefs.SetString( "Auth Token", auth_token);
		PlayerPrefs.SetString( "OdopokeID", odopokeID);
		// Flushes all the Set calls above to storage in one go.
		PlayerPrefs.Save();
	}
}

public class AppDataManager : ScriptableObject
{
	static AppDataManager	mInstance;

	public DebugData	debugData;

	public AppSaveData	savedata;

	public string		deviceID;
	public string[]		openedCharacterKey;
	public string[]		openedStageSongKey;

	/// <summary>
	/// Kept only in memory: it is reset to 0 by each InitializeInstance and never passed to
	/// PlayerPrefs.
	/// </summary>
	int					webViewWatchCount;

	/// <summary>
	/// Each opened key maps to itself, so only the keys matter; both paths create a Dictionary, so
	/// Add throws on a duplicate key.
	/// </summary>
	public IDictionary<string, object>		openedCharacter;
	public IDictionary<string, object>		openedStageSong;
	/// <summary>
	/// Keys that are unlocked but not yet used: AddOpenedCharacter appends to it and useCharacter
	/// removes from it.
	/// </summary>
	public IList<string>					newCharacterArray;

	public System.DateTime 					startTime;

	/// <summary>
	/// Nut cost indexed by the number of opened nut-type characters; it is filled in
	/// InitializeInstance.
	/// </summary>
	uint[]									needNutsTable;

	#region Properties
	public static AppDataManager sharedInstance
	{
		get
		{
			if( mInstance == null )  CreateInstance();
			return mInstance;
		}
	}

	public static AppDataManager CreateInstance()
	{
		if( mInstance == null )
		{
			// The asset supplies the serialized debugData and savedata, and InitializeInstance
			// then fills the runtime fields.
			mInstance = UnityEngine.Resources.Load( "_Settings/AppDataManager", typeof(AppDataManager) ) as AppDataManager;
			mInstance.InitializeInstance();
		}
		return mInstance;
	}
	
	public void	InitializeInstance()
	{
		// Only SaveData writes the "Initialized" flag, so an install that never saved, or one
		// cleared by ResetGame, takes the fresh-data path.
		if( PlayerPrefs.GetInt( "Initialized", 0 ) == 0 )
		{
			FirstPlayData();
		}
		else
		{
			LoadData();
		}
		// Rebuilt after either path so the selection arrays match the dictionaries that were just
		// loaded or created.
		UpdateOpenedCharacterKey();
		UpdateOpenedStageSongKey();
		
		debugData.Reset();

		deviceID = SystemInfo.deviceUniqueIdentifier;
		startTime = System.DateTime.Now;

		webViewWatchCount = 0;

		// Example: with 2 nut-type characters opened, getNeedNutsNum reads index 2 and asks for
		// 1200 nuts.
		needNutsTable = new uint[]
		{
			0, 500, 1200, 2200, 3300, 4500, 6500, 8000, 99999
		};
	}

	/// <summary>
	/// Wipes the save fields, starts empty collections and opens only the starting stage; no
	/// character is opened here, because AddFirstCharacter does that separately.
	/// </summary>
	void FirstPlayData()
	{
		savedata.Initialize();
		openedCharacter = new Dictionary<string, object>();
		openedStageSong = new Dictionary<string, object>();
		newCharacterArray = new List<string>();

		AddFirstStageSong();
		UpdateOpenedCharacterKey();
		UpdateOpenedStageSongKey();
	}
	
	public void	LoadData()
	{
		savedata.Load();

		// Saved IDs are matched by scanning the resource table. IDs with no matching resource are
		// dropped, and the dictionary order follows the table, not the save.
		openedCharacter = new Dictionary<string, object>();
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			// The unboxing cast needs the resource's "ID" to be a boxed long; a boxed int would
			// throw InvalidCastException.
			long resourceID = (long)res["ID"];
			foreach( int saveID in savedata.openedCharacterArray )
			{
				if( resourceID == saveID )
				{
					openedCharacter.Add( charKey, charKey );
					break;
				}
			}
		}

		newCharacterArray = new List<string>();
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			long resourceID = (long)res["ID"];
			foreach( int saveID in savedata.newCharacterArray )
			{
				if( resourceID == saveID )
				{
					newCharacterArray.Add( charKey );
					break;
				}
			}
		}
		
		openedStageSong = new Dictionary<string, object>();
		IDictionary<string, object> stageResources = Resource00.sharedInstance.stageResources();
		foreach( string stageKey in stageResources.Keys )
		{
			IDictionary<string, object>	res = stageResources[stageKey] as IDictionary<string, object>;
			long resourceID = (long)res["ID"];
			foreach( int saveID in savedata.openedStageSongArray )
			{
				if( resourceID == saveID )
				{
					openedStageSong.Add( stageKey, stageKey );
					break;
				}
			}
		}
	}
	
	public void	SaveData()
	{
		// Reverse of LoadData: each opened key is looked up in the resource table to get its ID,
		// and the long is narrowed to int to fit the stored arrays.
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		savedata.openedCharacterArray = new int[openedCharacter.Count];
		int i = 0;
		foreach( string charKey in openedCharacter.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			long resourceID = (long)res["ID"];
			savedata.openedCharacterArray[i] = (int)resourceID;
			++i;
		}

		savedata.newCharacterArray = new int[newCharacterArray.Count];
		i = 0;
		foreach( string charKey in newCharacterArray )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			long resourceID = (long)res["ID"];
			savedata.newCharacterArray[i] = (int)resourceID;
			++i;
		}
		
		i = 0;
		IDictionary<string, object> stageResources = Resource00.sharedInstance.stageResources();
		savedata.openedStageSongArray = new int[openedStageSong.Count];
		foreach( string stageKey in openedStageSong.Keys )
		{
			IDictionary<string, object>	res = stageResources[stageKey] as IDictionary<string, object>;
			long resourceID = (long)res["ID"];
			savedata.openedStageSongArray[i] = (int)resourceID;
			++i;
		}

		// Set before the save's flush, so the flag is written to disk together with the data.
		PlayerPrefs.SetInt( "Initialized", 1 );

		savedata.Save();
	}

	/// <summary>
	/// These properties read and write savedata directly, and changes persist only once SaveData
	/// runs.
	/// </summary>
	public	uint	Highscore	{ get { return savedata.highscore; } set { savedata.highscore = value; } }
	public	uint	Nuts		{ get { return savedata.nuts; } set { savedata.nuts = value; } }
	public	string	CharacterKey	{ get { return savedata.characterKey; } set { savedata.characterKey = value; } }
	public	string	StageSongKey	{ get { return savedata.stageSongKey; } set { savedata.stageSongKey = value; } }

	public	int		WebViewWatchCount	{ get { return webViewWatchCount; } set { webViewWatchCount = value; } }
	public	bool	IsReviewed			{ get { return savedata.isReviewed; } set { savedata.isReviewed = value; } }
	public	int		WatchedMovieID		{ get { return savedata.watchedMovieID; } set { savedata.watchedMovieID = value; } }

	public	string	Auth_Token		{ get { return savedata.auth_token; } set { savedata.auth_token = value; } }
	public	string	OdopokeID		{ get { return savedata.odopokeID; } set { savedata.odopokeID = value; } }

    public bool IsDoneFirstPlay { get { return savedata.isDoneFirstPlay; } set { savedata.isDoneFirstPlay = value; } }
	#endregion
	
	
	//ショップが開いているか判定
	public bool	isShopOpen()	{ return false; }

	//----------------------------
	//	おでましナット登場関連
	//----------------------------
	public uint	getNeedNutsNum()
	{
		// Counts only opened characters whose open type is start_nuts or nuts, so extra characters
		// never raise the price.
		int openedCount = GetOpenedOdemashiCharacterNum();
		Debug.Log( "NeedNuts = " + needNutsTable[openedCount] + "," + openedCount);
		return needNutsTable[openedCount];
	}

	public bool	isEnableOpenCharacterFromNuts()
	{
		// Example: holding 1500 nuts with one such character opened compares against 500 and
		// returns true.
		return Nuts >= getNeedNutsNum();
	}

	//	全てのおでましキャラクターが解放済みならtrue
	public bool	isAllOdemashiCharacterOpened()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );
			
			// Only nut-type characters count, so this can return true while extra characters are
			// still locked.
			if( openType == "start_nuts" || openType == "nuts" )
			{
				if( isOpenedCharacter( charKey ) == false )
				{
					return false;
				}
			}
		}
		return true;
	}

	//----------------------------
	//	使用中のキャラ＆BGM関連
	//----------------------------
	public IDictionary<string, object>	getSelectedCharacterDic()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		return characterResources[CharacterKey] as IDictionary<string, object>;
	}

	public int	getSelectedCharacterIndex()
	{
		// Searches the opened-key array, whose order follows the resource table; a key that is not
		// found gives 0, the same as the first entry.
		for( int i = 0; i < openedCharacterKey.Length; ++i )
		{
			if( openedCharacterKey[i] == CharacterKey )
			{
				return i;
			}
		}
		return 0;
	}

	public IDictionary<string, object>	getSelectedStageSongDic()
	{
		IDictionary<string, object> stageResources = Resource00.sharedInstance.stageResources();
		return stageResources[StageSongKey] as IDictionary<string, object>;
	}

	public int	getSelectedStageSongIndex()
	{
		for( int i = 0; i < openedStageSongKey.Length; ++i )
		{
			if( openedStageSongKey[i] == StageSongKey )
			{
				return i;
			}
		}
		return 0;
	}

	//----------------------------
	//	キャラ解放関連
	//----------------------------
	public int	GetOpenedCharacterNum()
	{
		return openedCharacter.Count;
	}

	//	おでましキャラだけの集計
	public int	GetOpenedOdemashiCharacterNum()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		int count = 0;
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );
			
			if( openType == "start_nuts" || openType == "nuts" )
			{
				if( isOpenedCharacter( charKey ) == true )
				{
					++count;
				}
			}
		}
		return count;
	}

	public bool	isOpenedCharacter( string charKey )
	{
		// Linear scan over the opened keys, called inside loops over the whole resource table in
		// several methods.
		foreach( string key in openedCharacter.Keys )
		{
			if( key == charKey )
			{
				return true;
			}
		}
		return false;
	}

	//	キャラクターの解放
	public void AddOpenedCharacter( string charKey )
	{
		Debug.Log( "add character " + charKey );
		// Add throws if the key is already opened, which is why callers check isOpenedCharacter
		// first. The key is also flagged as new. openedCharacterKey is left unchanged, so callers
		// run UpdateOpenedCharacterKey afterwards.
		openedCharacter.Add( charKey, charKey );
		newCharacterArray.Add( charKey );
	}


	void UpdateOpenedCharacterKey()
	{
		// Sized from the dictionary count and filled in resource-table order, so for a given table
		// the index used by selection screens stays stable.
		openedCharacterKey = new string[openedCharacter.Count];
		int i = 0;
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		foreach( string charKey in characterResources.Keys )
		{
			if( isOpenedCharacter( charKey ) )
			{
				openedCharacterKey[i++] = charKey;
			}
		}
	}
	
	public bool	isNewCharacter( string charKey )
	{
		foreach( string key in newCharacterArray )
		{
			if( key == charKey )
			{
				return true;
			}
		}
		return false;
	}
	
	public void	useCharacter( string charKey )
	{
		foreach( string key in newCharacterArray )
		{
			if( key == charKey )
			{
				// Removing inside foreach is followed at once by break, so the enumerator is never
				// advanced over the changed list.
				newCharacterArray.Remove(key);
				break;
			}
		}
	}

	public bool	isEnableAddCharacterLottery()
	{
		// The lottery needs three things: some nut-type character still closed, enough nuts for
		// the current price, and a closed nut-type candidate to draw from.
		if( isAllOdemashiCharacterOpened() == true )
		{
			return false;
		}
		if( isEnableOpenCharacterFromNuts() == false )
		{
			return false;
		}
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		foreach( string charKey in characterResources.Keys )
		{
			if( isOpenedCharacter( charKey ) ) continue;

			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );

			if( openType == "start_nuts" || openType == "nuts" )
			{
				return true;
			}
		}
		return false;
	}

	//	初回起動時おでましキャラを開放する
	public string	AddFirstCharacter()
	{
		// Opening the first character clears the nut balance.
		Nuts = 0;
		
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		IDictionary<string, object> tmpCharDic = new Dictionary<string, object>();
		int maxProbability = 0;
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );
			
			if( openType == "start_nuts" )
			{
				// Weights become cumulative upper bounds. Example: weights 3, 5 and 2 store bounds
				// 2, 7 and 9, with maxProbability 10.
				int tmp = Resource00Utility.GetPokemonProbabilityFirstOpen( res );
				maxProbability += tmp;
				tmpCharDic.Add( charKey, maxProbability - 1 );
			}
		}
		{
			// Random.Range with ints excludes the upper value, so rand falls in
			// 0..maxProbability-1. Walking the entries in enumeration order, the first bound at or
			// above rand wins, so rand 4 picks the entry with bound 7.
			int rand = Random.Range( 0, maxProbability );
			string targetChar = null;
			foreach( string key in tmpCharDic.Keys )
			{
				targetChar = key;
				Debug.Log( key );
				int tgt = (int)tmpCharDic[key];
				Debug.Log( "rand = " + rand + " tgt = " + tgt );

				if( rand <= tgt )
				{	//	乱数からキャラクターの決定
					break;
				}
			}
			AddOpenedCharacter( targetChar );
			UpdateOpenedCharacterKey();
			// The drawn character also becomes the selected one.
			CharacterKey = targetChar;
			return targetChar;
		}
	}

	//	乱数による解放キャラクターの決定
	public string AddOpenedCharacterRandom()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		List<string> cKeyList = new List<string>();
		foreach( string charKey in characterResources.Keys )
		{
			if( isOpenedCharacter( charKey ) ) continue;
			
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );
			
			if( openType == "start_nuts" || openType == "nuts" )
			{
				cKeyList.Add( charKey );
			}
		}
		string[] cKeyArray = cKeyList.ToArray();
		{
			// Uniform draw among closed nut-type characters: no weights are used, unlike the
			// first-character draw, and the result is saved at once.
			int rand = Random.Range( 0, cKeyArray.Length );
			string charKey = cKeyArray[rand];
			AddOpenedCharacter( charKey );
			UpdateOpenedCharacterKey();
			this.SaveData();
			return charKey;
		}
	}

	//	サーバーから追加ポケモンを解放する
	public bool AddExtraCharacter()
	{
		bool isSave = false;
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		// Items come from UserServerManager; a null list means nothing is opened.
		IList itemList = UserServerManager.sharedInstance.ItemList;
		if( itemList == null )
		{
			return false;
		}
		foreach( IDictionary<string, object> dic in itemList )
		{
			long itemid = (long)dic["id"];
			foreach( string charKey in characterResources.Keys )
			{
				// Checked for every item, so an item repeated in the list skips the key it already
				// opened instead of making Add throw.
				if( isOpenedCharacter(charKey) ) continue;

				IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
				string openType = Resource00Utility.GetPokemonOpenType( res );
				
				if( openType == "extra" )
				{
					long extraID = (long)res["Extra ID"];
					if( itemid == extraID )
					{
						AddOpenedCharacter( charKey );
						isSave = true;
					}
				}
			}
		}
		// The key array and the save are refreshed once after all items, and only when something
		// was opened.
		if( isSave == true )
		{
			UpdateOpenedCharacterKey();
			SaveData();
		}
		return isSave;
	}

	//	追加ポケモンを全て解放している時trueを返す
	public bool	isAllExtraPokemonOpened()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		foreach( string charKey in characterResources.Keys )
		{
			IDictionary<string, object>	res = characterResources[charKey] as IDictionary<string, object>;
			string openType = Resource00Utility.GetPokemonOpenType( res );
			// Also returns true when the table has no extra characters.
			if( openType == "extra" && isOpenedCharacter(charKey) == false )
			{
				return false;
			}
		}
		return true;
	}


	//	ステージ解放状況の確認
	public int	GetOpenedStageSongNum()
	{
		return openedStageSong.Count;
	}
	
	public void AddOpenedStageSong( string stageKey )
	{
		Debug.Log( "add character " + stageKey );
		// Same duplicate rule as characters: Add throws on a stage that is already opened, and
		// openedStageSongKey is not rebuilt here.
		openedStageSong.Add( stageKey, stageKey );
	}

	public bool	isOpenedStageSong( string stageKey )
	{
		foreach( string key in openedStageSong.Keys )
		{
			if( key == stageKey )
			{
				return true;
			}
		}
		return false;
	}
	void UpdateOpenedStageSongKey()
	{
		openedStageSongKey = new string[openedStageSong.Count];
		int i = 0;
		IDictionary<string, object> stageResources = Resource00.sharedInstance.stageResources();
		foreach( string stageKey in stageResources.Keys )
		{
			if( isOpenedStageSong( stageKey ) )
			{
				openedStageSongKey[i++] = stageKey;
			}
		}
	}


	public void AddFirstStageSong()
	{
		// The starting stage is both opened and selected, so getSelectedStageSongDic has a key
		// right after fresh data.
		string id = "forest0000";
		openedStageSong.Add( id, id );
		StageSongKey = id;
	}

	public string GetKeywordURLwithOdopokeID()
	{
		// The base URL comes from the loaded server JSON, so this needs AppServerStatusManager to
		// have finished loading.
		return AppServerStatusManager.sharedInstance.getInputCodeURL() + "?user_id=" + sharedInstance.OdopokeID;
	}

	/* debug */
	public void	AddAllCharacter()
	{
		IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
		List<string> cKeyList = new List<string>();
		foreach( string charKey in characterResources.Keys )
		{
			if( isOpenedCharacter( charKey ) ) continue;
			
			// Opens every closed character regardless of open type, then rebuilds the keys and
			// saves.
			AddOpenedCharacter( charKey );
		}
		UpdateOpenedCharacterKey();
		this.SaveData();
	}

	public void	SetGameAfterFirstPlay()
	{
		// Order matters here. FirstPlayData clears everything, AddFirstCharacter then works on the
		// fresh collections, and SaveData writes the result together with the "Initialized" flag.
		FirstPlayData();
		AddFirstCharacter();
		IsDoneFirstPlay = true;
		OdopokeID = UserServerManager.sharedInstance.OdopokeID;

		this.SaveData();
	}

	public void ResetGame()
	{
		// Wipes every PlayerPrefs key, including "Initialized", then resets memory. Nothing is
		// saved here, so a restart takes the fresh-data path until SaveData runs.
		PlayerPrefs.DeleteAll ();
		FirstPlayData();
		OdopokeID = UserServerManager.sharedInstance.OdopokeID;
	}
}
