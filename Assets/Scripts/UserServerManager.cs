/*
 * A persistent scene component that registers this device with the user server to get a user id
 * and token, and that fetches that user's item list. Start copies the device id and any saved id
 * from AppDataManager. StartPostUserID acts only once and sends a request only when no id was
 * saved. PostUserID repeats the POST until a response arrives without an error, then writes the id
 * back to AppDataManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class UserServerManager : MonoBehaviour {

  private static UserServerManager mInstance;

  private string deviceID;
  private string odopokeID;
  private string auth_token;

  private bool isGetOdopokeID;
  private bool doStartPostUserID;
  
  private static string USER_ID = "user_id";
  private static string AUTH_TOKEN = "auth_token";

  IList itemList;

  private enum Status {
    STATUS_TRY,
    STATUS_GET,
  };

  // シングルトンのインスタンスを取得
  public static UserServerManager sharedInstance {
    get {
      if(mInstance == null) {
        mInstance = (UserServerManager)FindObjectOfType(typeof(UserServerManager));
        if (mInstance == null) {
          Debug.LogError(typeof(UserServerManager) + "is nothing");
        }
        else mInstance.InitializeInstance();
      }
      return mInstance;
    }
  }
  
  // 初期化
  public void InitializeInstance() {
  }

  public void Awake () {
    // The same single-instance rule as sharedInstance: duplicates destroy themselves, and the kept
    // instance persists across scenes.
    if (this != sharedInstance) {
      Destroy(this.gameObject);
      return;
    } 
    DontDestroyOnLoad(this.gameObject);  
  }

  public string OdopokeID {
    get {
      return this.odopokeID;
    }
  }

  public IList ItemList{
    get {
      return this.itemList;
    }
  }

	// Use this for initialization
	void Start () {
    this.deviceID = AppDataManager.sharedInstance.deviceID;
    this.odopokeID = AppDataManager.sharedInstance.OdopokeID;
	}
	
  public void StartPostUserID()
  {
    // After the first call, every later call returns immediately.
    if (this.doStartPostUserID == true) {
      return;
    }

    this.doStartPostUserID = true;
    Debug.Log ("===================== StartPostUserID =============================");
    // With a saved id, the flag is set at once and no request is made, so auth_token is left
    // unset.
    if (this.odopokeID == null) {
      StartCoroutine (PostUserID());
    } else {
      this.isGetOdopokeID = true;
    }
  }

  public IEnumerator PostUserID()
  {
    string url = AppServerStatusManager.sharedInstance.getUserServerURL() + "/api/v1/users/";
    Debug.Log ("===== PostUserID =====" + url);
    WWWForm form = new WWWForm();
    form.AddField("uuid", this.deviceID);
    form.AddField("platform", "android");

    // Loops until a request succeeds. A failed request is logged and the same form is sent again
    // right away.
    while (this.isGetOdopokeID == false) {
      WWW www = new WWW(url, form);
      yield return www;
      
      if (www.error == null) {
        IDictionary<string, object> dict = Json.Deserialize( www.text ) as IDictionary<string, object>;
        this.odopokeID = JsonUtility.Get<string> (dict, USER_ID);
        this.auth_token = JsonUtility.Get<string> (dict, AUTH_TOKEN);
        AppDataManager.sharedInstance.OdopokeID = this.odopokeID;

        // Any response without a transport error counts as success, whatever its body contains.
        this.isGetOdopokeID = true;
      } else {
        Debug.Log (www.error);
      }
      
    }
  }

  public IEnumerator GetItemList()
  {
    // odopokeID is placed in the path, so this must run after an id is known.
    string url = AppServerStatusManager.sharedInstance.getUserServerURL() + "/api/v1/users/" + this.odopokeID + "/items/";
    Debug.Log ("===== PostUserID =====" + url);
    WWW www = new WWW(url);
    yield return www;
    
    if (www.error == null) {
      Debug.Log (www.text);
      IDictionary<string, object> dict = Json.Deserialize( www.text ) as IDictionary<string, object>;
      // On error itemList keeps its previous value; ItemList returns null until the first success.
      this.itemList = JsonUtility.Get<IList> (dict, "items");
    } else {
      Debug.Log (www.error);
    }
  }

  // Update is called once per frame
	void Update () {
	}
}
