/*
 * A scene-placed component, kept across scene loads, that shows a one-button NGUI message dialog
 * under "UI Root". It reuses a dialog object found by name, or else creates one from the prefab
 * loaded in Start. OpenDialog fills in the label and the button art and sets IsActive. The button
 * handler hides the dialog and clears IsActive, so callers such as WebViewManager can poll
 * IsActive to wait until the dialog is dismissed.
 */
using UnityEngine;
using MiniJSON;

public class UIDialogManager : MonoBehaviour {

  private static UIDialogManager mInstance;

  private bool isActive;

  private GameObject dialog;
  private GameObject uiDialog;
  
  public UIDialogManager() {}
  
  public static UIDialogManager sharedInstance {
    get {
      if(mInstance == null) {
        // Finds an instance already placed in a scene; if none exists, this logs an error and the
        // getter returns null.
        mInstance = (UIDialogManager)FindObjectOfType(typeof(UIDialogManager));
        if (mInstance == null) {
          Debug.LogError(typeof(UIDialogManager) + "is nothing");
        }
        else mInstance.InitializeInstance();
      }
      return mInstance;
    }
  }
  
  public void InitializeInstance() {
  }
  
  public void Awake () {
    // sharedInstance resolves to the first instance found. Any other copy destroys its own
    // GameObject, and the kept copy survives scene loads.
    if (this != sharedInstance) {
      Destroy(this.gameObject);
      return;
    } 
    DontDestroyOnLoad(this.gameObject);  
  }

  public bool IsActive {
    get {
      return this.isActive;
    }
  }

	// Use this for initialization
	void Start () {
    // OpenDialog needs this prefab whenever no UIDialog object exists yet, so it must be called
    // after Start.
    this.dialog = Resources.Load<GameObject>("Prefabs/UI/UICommonDialog");
    this.isActive = false;
	}

  public void OpenDialog(string msg, string buttonMsg) {

    Debug.Log ("openURL " + msg + ":" + buttonMsg);
    
    GameObject uiroot = GameObject.Find("UI Root");
    // Searching by name lets repeated opens reuse a single dialog object.
    this.uiDialog = uiroot.FindDeep ("UIDialog");
    
    if (this.uiDialog == null) {
      this.uiDialog = NGUITools.AddChild (uiroot, this.dialog);
      this.uiDialog.name = "UIDialog";
    } 
    
    this.uiDialog.SetActive (true);

    GameObject buttonDialog = this.uiDialog.FindDeep ("ButtonDialog");
    UIButton button = buttonDialog.GetComponent<UIButton>();
    UISprite buttonDeco = buttonDialog.GetComponent<UISprite>();
    // Only the exact text "OK" picks the OK art; any other text shows the close art. buttonMsg
    // only chooses the sprite and is never displayed.
    if (buttonMsg == "OK") {
      buttonDeco.spriteName = "btn_ok@2x";
    } else {
      buttonDeco.spriteName = "btn_close@2x";
    }
    if (button) {
      EventDelegate.Add (button.onClick, onDialogButton);
    }
    
    GameObject mainLabel = this.uiDialog.FindDeep ("Dialog_Main_Label");
    UILabel text = mainLabel.GetComponent<UILabel>();
    text.text = msg;
   
    this.isActive = true;

  }

  void onDialogButton()
  {
    CommonSoundManager.PlaySe (SoundDefine.SYS_DECIDE_01, -1);
    // Hides the dialog that was opened most recently.
    this.uiDialog.SetActive (false);
    this.isActive = false;
  }
 
	// Update is called once per frame
	void Update () {
	}

}
