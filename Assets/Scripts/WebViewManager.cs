/*
 * A persistent scene component that opens a URL in a UniWebView overlay with an NGUI close bar
 * above it, and can pause the BGM while it is open. EventShowWebView first fetches the URL with
 * WWW to check that it is reachable. On an error it can show a dialog through UIDialogManager and
 * wait for it to close. On success it opens the web view and waits while isActive is true. Load
 * completion shows the bar and the view. Each way of closing — the close button, a "close" message
 * from the page, or the web view's own close request — clears isActive, which ends the waiting
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiniJSON;

public class WebViewManager : MonoBehaviour {
  
  public WebViewManager ()
  {
  }

  private static WebViewManager mInstance;
  
  /// <summary>
  /// The top inset at a 1280-pixel screen height, scaled in InsetsForScreenOreitation.
  /// </summary>
  private int UIBaseHeight = 108;//720x1280
  
  private UniWebView _webView;
  
  private bool isActive;
  private bool isOpenSuccessed;
  private bool doStopSound;

  private GameObject prefab_ui;
  private GameObject prefab_indicator;
  
  private GameObject uiWebViewUI;
  private GameObject uiIndicator;

  public static WebViewManager sharedInstance {
    get {
      if(mInstance == null) {
        mInstance = (WebViewManager)FindObjectOfType(typeof(WebViewManager));
        if (mInstance == null) {
          Debug.LogError(typeof(WebViewManager) + "is nothing");
        }
        else mInstance.InitializeInstance();
      }
      return mInstance;
    }
  }
  
  public void InitializeInstance()
  {
    this.isActive = false;
    this.isOpenSuccessed = false;
  }

  public void Awake () {
    if (this != sharedInstance) {
      Destroy(this.gameObject);
      return;
    }
    DontDestroyOnLoad(this.gameObject);
  }

	// Use this for initialization
	void Start () {
    this.prefab_ui = Resources.Load<GameObject>("Prefabs/UI/UIWebViewUI");
    this.prefab_indicator = Resources.Load<GameObject>("Prefabs/UI/UIConnecting");
    this.uiWebViewUI = null;
	}

  public bool isWebViewActive()
  {
    return this.isActive;
  }

  public bool isWebViewOpenSuccessed()
  {
    return this.isOpenSuccessed;
  }

  public IEnumerator EventShowWebView (string openurl, bool openDialog, bool stopSound)
  {
    this.doStopSound = stopSound;
    // Cleared on every call and set only by a successful load, so callers can read
    // isWebViewOpenSuccessed after the coroutine ends.
    this.isOpenSuccessed = false;

    // This probe downloads the page once; the web view then loads it again.
    WWW w3 = new WWW (openurl);
    yield return w3;
    if (w3.error != null) {
      Debug.Log (w3.error);
      // ネットエラー
      if (openDialog == true) {
        string errMsg = Localize00.sharedInstance.getText("System_WebViewFailed");
        string buttonMsg = Localize00.sharedInstance.getText("System_Dialog_Close");
        UIDialogManager.sharedInstance.OpenDialog(errMsg, buttonMsg);
        
        // The dialog's button clears IsActive, which ends this wait.
        while(UIDialogManager.sharedInstance.IsActive) {
          yield return null;
        }
      }
    } else {
      // OK
      openWebView(openurl);

      if (openDialog == false) {
        // The indicator stays up until OnLoadComplete or OnWebViewShouldClose hides it.
        this.ShowIndicator();
        yield return new WaitForSeconds(0.5f);
      }

      // Ends when any close path or a failed load clears isActive.
      while (this.isWebViewActive() == true) {
        yield return null;
      }
    }
  }

  public void openWebView (string openurl) {
    _webView = GetComponent<UniWebView>();
    
    // Handlers are attached only to a newly added component, which matches the removals in the
    // close paths.
    if (_webView == null) {
      _webView = gameObject.AddComponent<UniWebView>();
      _webView.OnReceivedMessage += OnReceivedMessage;
      _webView.OnLoadComplete += OnLoadComplete;
      _webView.OnWebViewShouldClose += OnWebViewShouldClose;
      _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
      
      _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
    }
    _webView.url = openurl;
    _webView.Load();
    // Set before loading finishes; a failed load clears it in OnLoadComplete.
    this.isActive = true;
  }

  public void closeWebView () {
    this.CloseWebViewUI();
    // Uses _webView directly, so a web view must be open.
    _webView.Hide();
    
    _webView.OnReceivedMessage -= OnReceivedMessage;
    _webView.OnLoadComplete -= OnLoadComplete;
    _webView.OnWebViewShouldClose -= OnWebViewShouldClose;
    _webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
    
    _webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
    
    // Destroy is deferred to the end of the frame in Unity, so the same ordering in
    // OnReceivedMessage can still unsubscribe afterwards.
    Destroy(_webView);
    _webView = null;
    this.isActive = false;
  }

  public void OpenWebViewUI () {

    GameObject uiroot = GameObject.Find("UI Root");
    this.uiWebViewUI = uiroot.FindDeep ("UIWebViewUI");
    
    if (this.uiWebViewUI == null) {
      this.uiWebViewUI = NGUITools.AddChild (uiroot, this.prefab_ui);
      this.uiWebViewUI.name = "UIWebViewUI";
    }
    
    this.uiWebViewUI.SetActive (true);
    
    GameObject buttonClose = this.uiWebViewUI.FindDeep ("ButtonClose");
    UIButton close = buttonClose.GetComponent<UIButton>();
    if (close) {
      EventDelegate.Add (close.onClick, onCloseButton);
    }
  }
  
  public void CloseWebViewUI() {
    if (this.uiWebViewUI != null) {
      this.uiWebViewUI.SetActive(false);
    }
    // doStopSound comes from the most recent EventShowWebView call, and BGM is resumed whenever it
    // is set.
    if (this.doStopSound == true) {
      CommonSoundManager.ResumeBgm ();
    }
  }
  
  private void ShowIndicator() {
    GameObject uiroot = GameObject.Find("UI Root");
    this.uiIndicator = uiroot.FindDeep ("UIConnecting");
    
    if (this.uiIndicator == null) {
      this.uiIndicator = NGUITools.AddChild (uiroot, this.prefab_indicator);
      this.uiIndicator.name = "UIConnecting";
    }
    
    this.uiIndicator.SetActive (true);
  }

  private void CloseIndicator() {
    if (this.uiIndicator != null) {
      this.uiIndicator.SetActive (false);
    }
  }
  
  void onCloseButton()
  {
    CommonSoundManager.PlaySe (SoundDefine.SYS_CANCEL_01, -1);
    GAManager.sharedInstance.EventButton ("WebView:Close", "", 0);
    closeWebView();
  }
  
  void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
    if (success) {
      this.OpenWebViewUI();
      if (this.doStopSound == true) {
        // This pause pairs with the resume in CloseWebViewUI.
        CommonSoundManager.PauseBgm ();
      }
      webView.Show();
      this.isOpenSuccessed = true;
      this.CloseIndicator();
      
    } else {
      this.CloseIndicator();
      Debug.Log("Something wrong in webview loading: " + errorMessage);
      // The view is never shown; clearing isActive lets EventShowWebView finish.
      this.isActive = false;
    }
  }
  
  void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
    Debug.Log ("Received a message from native");
    Debug.Log (message.rawMessage);
    
    if (string.Equals(message.path, "close")) {
      this.CloseWebViewUI();
      webView.Hide();
      
      Destroy(webView);
      
      webView.OnReceivedMessage -= OnReceivedMessage;
      webView.OnLoadComplete -= OnLoadComplete;
      webView.OnWebViewShouldClose -= OnWebViewShouldClose;
      webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
      
      webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
      
      _webView = null;
      this.isActive = false;
    } else if (Regex.IsMatch(message.path, "url")) {
      string url = message.rawMessage;
      url = Regex.Replace(url, "uniwebview://url=", "");
      Application.OpenURL(url);
    }
  }
  
  public void ShowAlertInWebview(float time, bool first) {
    if (first) {
      // The float is written with the invariant culture's '.', and nothing runs when first is
      // false.
      _webView.EvaluatingJavaScript("sample(" + time.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
    }
  }
  
  void OnEvalJavaScriptFinished(UniWebView webView, string result) {
    Debug.Log ("js result: " + result);
  }
  
  bool OnWebViewShouldClose(UniWebView webView) {
    this.CloseIndicator();
    this.CloseWebViewUI();
    // Only the current view clears state and is allowed to close; any other web view gets false.
    if (webView == _webView) {
      _webView = null;
      this.isActive = false;
      return true;
    }
    return false;
  }
  
  UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView,
                                                 UniWebViewOrientation orientation) {
    // Uses integer math. For example, a 1920-pixel height gives 108*1920/1280 = 162, while screens
    // shorter than 1280 keep 108. Both orientations use the same top-only inset.
    int height = (UIBaseHeight*Screen.height)/1280;
    if (height < UIBaseHeight) {
      height =  UIBaseHeight;
    }
    if (orientation == UniWebViewOrientation.Portrait) {
      return new UniWebViewEdgeInsets(height, 0, 0, 0);
    } else {
      return new UniWebViewEdgeInsets(height, 0, 0, 0);
    }
  }
}
