/*
 * Options scene that keeps its UI hidden until the common atlas texture is loaded, then hides the
 * keyword button if the server disallows it and fades in. Each button handler is ignored while
 * buttonDisable is set; otherwise it plays a sound and logs an analytics event. It then opens a
 * server-provided page in the web view (only while the server status is active), opens an external
 * URL, or fades to another scene.
 */
using System.Collections;
using UnityEngine;

public class OptionScnee : SceneBase
{
    void Start()
    {
        SetUITop();
        uiRoot.SetActive(false);
        // Text is localized while the root is still inactive, before SceneStart reveals it.
        Localize00.sharedInstance.setNGUIText(uiRoot);
        StartCoroutine(SceneStart());
    }

    IEnumerator SceneStart()
    {
        yield return StartCoroutine(LoadAndSetTextureAsset("uicommonatlas.unity3d", "UICommonAtlas.png", uiRoot));
        uiRoot.SetActive(true);

        if (!AppServerStatusManager.sharedInstance.isEnableInputCodeURL())
        {
            GameObjectExtensions.FindDeep(uiRoot, "buttonKeyword", true).SetActive(false);
        }

        StartFadeIn();
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Input.GetKey stays true on every frame the key is held; the first NextSceneFadeOut
            // sets buttonDisable, so this check stops repeated transitions.
            if (buttonDisable) return;

            if (Input.GetKey(KeyCode.Escape))
            {
                NextSceneFadeOut("Title");
            }
        }
    }

    // ボタン
    public void onAgreementButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        GAManager.sharedInstance.EventButton("Option:Agreement", string.Empty, 0);

        // With an inactive server status the tap only plays the sound and logs the event.
        if (AppServerStatusManager.sharedInstance.isActive())
        {
            StartCoroutine(WebViewManager.sharedInstance.EventShowWebView(AppServerStatusManager.sharedInstance.getURLPolycy(), true, true));
        }
    }

    public void onCopyrightButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        GAManager.sharedInstance.EventButton("Option:Copyright", string.Empty, 0);

        if (AppServerStatusManager.sharedInstance.isActive())
        {
            StartCoroutine(WebViewManager.sharedInstance.EventShowWebView(AppServerStatusManager.sharedInstance.getURLCopyright(), true, true));
        }
    }

    public void onTutorialButton()
    {
        if (buttonDisable) return;

        GAManager.sharedInstance.EventButton("Option:Tutorial", string.Empty, 0);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        NextSceneFadeOut("Tutorial");
    }

    public void onInfoButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        GAManager.sharedInstance.EventButton("Option:Info", string.Empty, 0);

        if (AppServerStatusManager.sharedInstance.isActive())
        {
            StartCoroutine( WebViewManager.sharedInstance.EventShowWebView(AppServerStatusManager.sharedInstance.getWebViewURL(), true, true));
        }
    }

    public void onKeywordButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        GAManager.sharedInstance.EventButton("Option:Keyword", string.Empty, 0);
        // Opens in the system browser rather than the in-app web view.
        Application.OpenURL(AppDataManager.sharedInstance.GetKeywordURLwithOdopokeID());
    }

    public void onTitleButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_CANCEL_01);
        GAManager.sharedInstance.EventButton("Option:Title", string.Empty, 0);
        NextSceneFadeOut("Title");
    }
}
