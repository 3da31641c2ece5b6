/*
 * Loads character prefabs from asset bundles, keyed by character key, and instantiates them as
 * children. First comes one centre dancer for the main character; later, two side dancers are
 * chosen by the current bonus level. Start loads the prefab table, then sends SetLoadDancer, which
 * clears all children and creates the centre. SetLoadDancerSide later replaces only the sides, so
 * it needs the centre pass to have filled mDancers and dancersWork first. Each pass places and
 * skips its own slots and then sets a loaded flag on GameController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LoadDancer : MonoBehaviour
{
    /// <summary>
    /// Prefab per slot: slot 0 is the main character, slots 1 and 2 are the sides.
    /// </summary>
    protected GameObject[] mDancers = null;
    public string mainCharacterKey;
    /// <summary>
    /// Maps character key to loaded prefab. It holds only keys whose prefab actually loaded.
    /// </summary>
    protected Hashtable dancersHash;
    /// <summary>
    /// Instantiated objects, slot for slot with mDancers. A slot is null where nothing is placed.
    /// </summary>
    protected GameObject[] dancersWork;
    /// <summary>
    /// x is the spacing within a row; y scales the distance between rows in PlaceDancers.
    /// </summary>
    public Vector2 space = Vector2.one;
    public LoadAssetFromAssetBundle loadAssetFromAssetBundle;

    protected static LoadDancer mInstance = null;
    public static LoadDancer sharedInstance
    {
        // Use sharedInstance where the order of execution is not settled.
        get { return mInstance; }
    }

    public GameObject[] dancers
    {
        get { return dancersWork; }
    }

    /// <summary>
    /// Falls back to a fixed default key, with a warning, when the stored key is null or empty.
    /// </summary>
    public static string GetCharacterKey()
    {
        string characterKey = AppDataManager.sharedInstance.CharacterKey;
        if(string.IsNullOrEmpty(characterKey)){
            Debug.LogWarning("string.IsNullOrEmpty(characterKey) == true");
            characterKey = "Gekogashira0000";
        }
        return characterKey;
    }

    void Awake()
    {
        mInstance = this;

        // Stays null until CreateChildrenCenter sets it from GetCharacterKey.
        mainCharacterKey = null;

        if(GameController.sharedInstance == null){ return; }
        GameController.sharedInstance.dancers = this;
    }

    void Start()
    {
        LoadDancers();

        // SendMessage calls the method on every component of this GameObject, so other scripts
        // here that define SetLoadDancer run as well.
        this.SendMessage("SetLoadDancer");
    }

    void SetLoadDancer()
    {
        this.SendMessage("SetLoadDancerSub");
    }

    void SetLoadDancerSide()
    {
        this.SendMessage("SetLoadDancerSideSub");
    }

    void SetLoadDancerSub()
    {
        this.DestroyChildren();
        Resources.UnloadUnusedAssets();  // After Destroy
        // If the main prefab is missing, this returns early and isLoaded is left as it was.
        if (!this.CreateChildrenCenter()){ return; }
        // Only slot 0 is placed and prepared; the side slots are null at this point.
        this.PlaceDancers(0, 1);
        this.PrepareDancers(0, 1);
        
        GameController.sharedInstance.isLoaded = true;
    }

    void SetLoadDancerSideSub()
    {
        // Works on dancersWork as left by the centre pass; slot 0 is kept.
        this.DestroyChildrenSide();
        Resources.UnloadUnusedAssets();  // After Destroy
        if (!this.CreateChildrenSide()) { return; }
        this.PlaceDancers(1, 2);
        this.PrepareDancers(1, 2);

        GameController.sharedInstance.isBonusLoaded = true;
    }


    void LoadDancers()
    {
        dancersHash = new Hashtable();

        this.UpdateDancers();
    }

    void UpdateDancers()
    {
        // Starts from every character key in the resource table, then removes three specific keys
        // unless AppDataManager reports them as opened.
        IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
        List<string> keys = Enumerable.ToList(characterResources.Keys);

        bool isOpenedNyarth = AppDataManager.sharedInstance.isOpenedCharacter("Nyarth0000");
        bool isOpenedHoopa = AppDataManager.sharedInstance.isOpenedCharacter("Hoopa0000");
        bool isOpenedADPikachu = AppDataManager.sharedInstance.isOpenedCharacter("ADPikachu0000");
        if(!isOpenedNyarth){ keys.Remove("Nyarth0000"); }
        if(!isOpenedHoopa){ keys.Remove("Hoopa0000"); }
        if(!isOpenedADPikachu){ keys.Remove("ADPikachu0000"); }
        Debug.Log(isOpenedNyarth + ", " + isOpenedHoopa + ", " + isOpenedADPikachu);

        foreach(string characterKey in keys)
        {
            // Keys already in the table are kept, so repeated calls only add prefabs that are new.
            if(!dancersHash.Contains(characterKey))
            {
                IDictionary<string, object> characterInfoRow = characterResources[characterKey] as IDictionary<string, object>;
                string name = JsonUtility.Get<string>(characterInfoRow, "Name");
                ResultLoadAsset<GameObject> resultLoadAssetGameObject = new ResultLoadAsset<GameObject>();
                // The prefab path is built from the row's Name value. A failed load leaves asset
                // null, and that key is skipped.
                loadAssetFromAssetBundle.LoadAsset<GameObject>(resultLoadAssetGameObject, "Prefabs/Characters/prefab_" + name + ".prefab", name, characterKey);
                if(resultLoadAssetGameObject.asset == null){ continue; }
                dancersHash.Add(characterKey, resultLoadAssetGameObject.asset);
            }
        }
    }

    void DestroyChildren()
    {
        dancersWork = null;

        // Each child with an Animator has its controller cleared and is destroyed. DetachChildren
        // then unparents every remaining child right away, since Destroy only takes effect at the
        // end of the frame.
        Animator[] children = transform.GetComponentsInChildren<Animator>();
        for(int i = 0; i < children.Length; ++i)
        {
            children[i].runtimeAnimatorController = null;
            Destroy(children[i].gameObject);
        }
        transform.DetachChildren();
    }
    void DestroyChildrenSide()
    {
        // Starts at 1 so the centre dancer survives. Each side is unparented before its deferred
        // Destroy, and its slot is cleared.
        for (int i = 1; i < dancersWork.Length; ++i)
        {
            if(dancersWork[i] == null){ continue; }
            dancersWork[i].transform.parent = null;
            Destroy (dancersWork[i]);
            dancersWork[i] = null;
        }
    }
    bool CreateChildrenCenter()
    {
        this.mainCharacterKey = GetCharacterKey();
        GameObject mainPrefab = dancersHash[mainCharacterKey] as GameObject;
        // A key missing from the Hashtable reads as null, which ends up here.
        if (mainPrefab == null) { return false; }

        // Three slots: one centre and two sides.
        int count = 3;
        mDancers = new GameObject[count];

        mDancers[0] = dancersHash[mainCharacterKey] as GameObject;

        dancersWork = new GameObject[count];

        GameObject instantiate = Instantiate(mDancers[0]);
        instantiate.transform.parent = transform;

        SADanceBaseModifier modifier = instantiate.GetComponent<SADanceBaseModifier>();
        // Every newly instantiated dancer starts with isHidden set on its SADanceBaseModifier.
        modifier.isHidden = true;

        GameDancer gameDancer = instantiate.GetComponent<GameDancer>();
        // The centre dancer gets the main character's entry sound, or null when none is
        // configured.
        gameDancer.enterSE = this.GetAudioClip();

        dancersWork[0] = instantiate;

        dancersWork[1] = null;
        dancersWork[2] = null;

        return true;
    }
    /// <summary>
    /// Reads the Name and Enter SE values for mainCharacterKey and loads the .wav from the Sound/SE
    /// path in that character's bundle. Returns null if the table, the row or either value is
    /// missing.
    /// </summary>
    AudioClip GetAudioClip()
    {
        IDictionary<string, object> characterResources = Resource00.sharedInstance.characterResources();
        if(characterResources == null){ return null; }

        IDictionary<string, object> characterInfoRow = characterResources[this.mainCharacterKey] as IDictionary<string, object>;
        if(characterInfoRow == null){ return null; }
        string characterName = (string)JsonUtility.GetProperty(characterInfoRow, "Name");
        string seName = (string)JsonUtility.GetProperty(characterInfoRow, "Enter SE");
        if(string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(seName)){ return null; }

        ResultLoadAsset<AudioClip> resultLoadAsset = new ResultLoadAsset<AudioClip>();
        loadAssetFromAssetBundle.LoadAsset<AudioClip>(resultLoadAsset, "Sound/SE/" + seName + ".wav", characterName, this.mainCharacterKey);
        return resultLoadAsset.asset;
    }

    /// <summary>
    /// Chooses side prefabs, then instantiates one per side slot under this transform. It always
    /// returns true.
    /// </summary>
    bool CreateChildrenSide()
    {
        this.AssignDancers(this.mainCharacterKey);
        this.ResetValue();
        for (int i = 1; i < mDancers.Length; ++i)
        {
            GameObject instantiate = Instantiate(mDancers[i]);
            instantiate.transform.parent = transform;

            SADanceBaseModifier modifier = instantiate.GetComponent<SADanceBaseModifier>();
            modifier.isHidden = true;
            
            dancersWork[i] = instantiate;
        }
        return true;
    }
    /// <summary>
    /// Removes and returns a random element, so repeated draws from one list never repeat an entry.
    /// The integer Random.Range excludes its upper bound, so every index is valid.
    /// </summary>
    public static object DrawDancer(ArrayList remainderList)
    {
        if(remainderList.Count == 0){ return null; }  // 一人も居ないので規定dancer指定でも別処理必要
        int index = Random.Range(0, remainderList.Count);
        object obj = remainderList[index];
        remainderList.RemoveAt(index);
        return obj;
    }
    /// <summary>
    /// Fills mDancers[1..] according to GameController's currentBonusLevel. The pool holds prefabs
    /// of every loaded character except the main one, and mDancers[0] must already be set.
    /// </summary>
    void AssignDancers(string mainKey)
    {
        ArrayList list = new ArrayList();
        foreach (DictionaryEntry entry in dancersHash)
        {
            string characterKey = entry.Key as string;
            if(characterKey == mainKey){ continue; }
            list.Add(entry.Value);
        }
        int indexMain = System.Array.IndexOf(GameController.sharedInstance.bonusDrawData.specialCenter, mainKey); // mainと対でない時は-1
        switch (GameController.sharedInstance.currentBonusLevel)
        {
            case GameBonusLevel.Level1:
            default:
            {
                GameObject characterPrefab;

                // まず、リストから特定ダンサの組み合わせを除外する
                // GameController.sharedInstance.bonusDrawData.specialCenterに入っていたら、50%でペアになる specialSidesにぶちこむ

                // もしmainがspecialCenterなら片方のサイドを除外する
                if (indexMain >= 0)
                {
                	// Random.Range(0, 100) yields 0–99, so this is an even choice between the two
                	// partners.
                	int indexSide = (Random.Range(0,100) < 50) ? 0 : 1;
                    characterPrefab = dancersHash[GameController.sharedInstance.bonusDrawData.specialSide[indexMain][indexSide]] as GameObject;
                    // Only the chosen partner leaves the pool, so the other one can still be
                    // drawn. A partner with no loaded prefab is null here and changes nothing.
                    if(list.Contains(characterPrefab)){
                        list.Remove(characterPrefab);
                    }
                }

                for (int i = 1; i < mDancers.Length; ++i)
                {
                    characterPrefab = DrawDancer(list) as GameObject;
                    // When the pool runs dry, the side repeats the main character.
                    if(characterPrefab == null){ characterPrefab = mDancers[0]; }
                    mDancers[i] = characterPrefab;
                }
                break;
            }
            case GameBonusLevel.Level2:
            {
                // 初めにonlyOneDancerを除外する
                for (int i = 0; i < GameController.sharedInstance.bonusDrawData.onlyOneDancer.Length; ++i)
                {
                    // Every onlyOneDancer prefab leaves the pool before the single draw.
                    GameObject characterPrefab = dancersHash[GameController.sharedInstance.bonusDrawData.onlyOneDancer[i]] as GameObject;
                    if(list.Contains(characterPrefab)){
                        list.Remove(characterPrefab);
                    }
                }

                // 次にそれ以外からランダムに一人選び、サイド全員に入れる
                GameObject characterPrefabA = DrawDancer(list) as GameObject;

                for (int i = 1; i < mDancers.Length; ++i)
                {
                    // Both sides get the same drawn prefab, or the main character if nothing could
                    // be drawn.
                    if(characterPrefabA == null){ characterPrefabA = mDancers[0]; }
                    mDancers[i] = characterPrefabA;
                }
                break;
            }
            case GameBonusLevel.Level3:
            {
                // キャラはどんな子がきてもOK サイド共に同じ子が選ばれる
                for (int i = 1; i < mDancers.Length; ++i)
                {
                    // Both sides copy the main character.
                    mDancers[i] = mDancers[0];
                }
                break;
            }
            case GameBonusLevel.Special:
            {
                // A main key not found in specialCenter (-1) is clamped to row 0, so this level
                // always uses some specialSide row. Side i takes column i − 1.
                indexMain = Mathf.Clamp(indexMain, 0, GameController.sharedInstance.bonusDrawData.specialCenter.Length - 1);
                for (int i = 1; i < mDancers.Length; ++i)
                {
                    // 常にspecialSidesを入れる
                    GameObject characterPrefab = dancersHash[GameController.sharedInstance.bonusDrawData.specialSide[indexMain][i - 1]] as GameObject;
                    if(characterPrefab == null){ characterPrefab = mDancers[0]; }
                    mDancers[i] = characterPrefab;
                }
                break;
            }
        }
    }

    void ResetValue()
    {
        // insert base dancer every time
        List<GameObject> list = new List<GameObject>();
        list.Add(mDancers[0]);
        for (int i = 1; i < mDancers.Length; ++i){
            if(list.Contains(mDancers[i])){ continue; }
            list.Add(mDancers[1]);
        }
    }

    /// <summary>
    /// Lays slots out in a triangular grid: row r holds r slots, and rows are space.y·√3/2 apart in
    /// z. With space (1, 1), slot 0 goes to (0, 0), slot 1 to (−0.5, 0.866) and slot 2 to (0.5,
    /// 0.866) in x/z. Only slots in [start, start + count) are moved, but every slot advances the
    /// running position, so each slot keeps its place.
    /// </summary>
    protected void PlaceDancers(int start, int count)
    {
        Vector3 pos = Vector3.zero;
        int row = 1;
        int prow = 0;
        for (int i = 0; i < dancersWork.Length; i++)
        {
            if(dancersWork[i] != null && i >= start && i - start < count){
                dancersWork[i].transform.position = pos;
            }
            
            pos.x += space.x;
            prow++;
            if (prow >= row)
            {
                pos.z = space.y * Mathf.Sqrt(3) * 0.5f * row;
                pos.x = -space.x * 0.5f * row;
                
                row++;
                prow = 0;
            }
        }
    }

    /// <summary>
    /// Sends Skip to each placed object in the slot range; objects with no receiver are ignored.
    /// </summary>
    protected void PrepareDancers(int start, int count)
    {
        for (int i = 0; i < dancersWork.Length; i++)
        {
            if(dancersWork[i] != null && i >= start && i - start < count){
                dancersWork[i].SendMessage("Skip", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
