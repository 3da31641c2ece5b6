/*
 * Title scene that loads the common atlas, clears the back stack and takes one of two paths. The
 * first-play path shows an intro panel, waits for a tap and leaves only the lottery button. The
 * normal path shows the start or lottery button, a web view on every third visit, BGM, an item
 * list fetch and possibly an extra-character dialog. isEventFinished holds back the Android back
 * key until either path ends. The dialog coroutine polls isShowDialogButton, which onDialogButton
 * clears, and the start button picks the next scene from the number of opened characters.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TitleScene : SceneBase
{
    /// <summary>
    /// Both panel fields are assigned in Start by deep search under the UI root, replacing any
    /// inspector value.
    /// </summary>
    public GameObject uiFirstPanel;
    public GameObject uiGetDaldedor;
    /// <summary>
    /// True while the extra-character dialog is open; onDialogButton clears it.
    /// </summary>
    bool isShowDialogButton;
    /// <summary>
    /// False until the startup path ends; while false, the Android back dialog is blocked.
    /// </summary>
    bool isEventFinished;

    void Start()
    {
        SetUITop();
        isEventFinished = false;
        uiFirstPanel = GameObjectExtensions.FindDeep(uiRoot, "First_Panel", true);
        uiGetDaldedor = GameObjectExtensions.FindDeep(uiRoot, "PokeGet_Sprite", true);

        StartCoroutine(SceneStart());
        // SceneStart is already suspended at the texture load's first frame wait, so the root is
        // hidden here before SceneStart shows it again.
        uiRoot.SetActive(false);
    }

    IEnumerator SceneStart()
    {
        yield return StartCoroutine(LoadAndSetTextureAsset("uicommonatlas.unity3d", "UICommonAtlas.png", uiRoot));
        uiRoot.SetActive(true);

        // Title is the root of navigation, so earlier history is discarded.
        ResetBackButton();
        StartFadeIn();

        if (!AppDataManager.sharedInstance.IsDoneFirstPlay)
        {
            Debug.Log("TitleScene FirstPlay");
            yield return StartCoroutine(eventFirstPlay());
        }
        else
        {
            Debug.Log("TitleScene NomalPlay");
            yield return StartCoroutine(StartTitle());
        }
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (!isEventFinished) return;
            if (buttonDisable) return;

            // GetKeyDown fires once per press, so a held key opens only one quit dialog.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AppDialogManager.sharedInstance.ShowSelectDialog(Localize00.sharedInstance.getText("System_Android_BackButton"), (bool success) =>
                {
                    if (success)
                    {
                        Application.Quit();
                    }
                });
            }
        }
    }

    private IEnumerator EventShowWebView()
    {
        yield return StartCoroutine(WebViewManager.sharedInstance.EventShowWebView(AppServerStatusManager.sharedInstance.getWebViewURL(), false, true));
    }

    private void SetTitleUI()
    {
        uiFirstPanel.SetActive(false);

        // With the lottery disabled or no opened characters the start button is kept; otherwise
        // the lottery button replaces it.
        if (!AppDataManager.sharedInstance.isEnableAddCharacterLottery() || AppDataManager.sharedInstance.GetOpenedCharacterNum() == 0)
        {
            GameObject obj = GameObject.Find("buttonLottery");
            obj.SetActive(false);
        }
        else
        {
            GameObject obj = GameObject.Find("buttonStart");
            obj.SetActive(false);
        }

        UILabel lblodopoke = GameObjectExtensions.FindDeep(uiTop, "Title_OdopokeID_Label", true).GetComponent<UILabel>();
        UILabel lblversion = GameObjectExtensions.FindDeep(uiTop, "Title_Version_Label", true).GetComponent<UILabel>();
        if (AppDataManager.sharedInstance.OdopokeID != null)
        {
            // The ID must parse as an int; the format pads to nine digits with group separators,
            // so 1234567 becomes "ID:001,234,567".
            int odopokeValue = int.Parse(AppDataManager.sharedInstance.OdopokeID);
            lblodopoke.text = "ID:" + string.Format("{0:000,000,000}", odopokeValue);
        }
        else
        {
            lblodopoke.text = string.Format(string.Empty);
        }

        lblversion.text = "Ver." + AppSystemUtlity.getAppVersion();
    }

    IEnumerator StartTitle()
    {
        DateTime today = DateTime.Today;
        int todayValue = today.Month * 100 + today.Day;

        SetTitleUI();

        // A count of 0 means this visit shows the web view, with all three buttons hidden until it
        // closes.
        if (AppDataManager.sharedInstance.WebViewWatchCount == 0)
        {
            GameObjectExtensions.FindDeep(uiRoot, "buttonLottery", true).SetActive(false);
            GameObjectExtensions.FindDeep(uiRoot, "buttonStart", true).SetActive(false);
            GameObjectExtensions.FindDeep(uiRoot, "buttonOption", true).SetActive(false);

            yield return StartCoroutine(EventShowWebView());

            // Restores the same start-or-lottery choice SetTitleUI made.
            if (!AppDataManager.sharedInstance.isEnableAddCharacterLottery() || AppDataManager.sharedInstance.GetOpenedCharacterNum() == 0)
            {
                GameObjectExtensions.FindDeep(uiRoot, "buttonStart", true).SetActive(true);
            }
            else
            {
                GameObjectExtensions.FindDeep(uiRoot, "buttonLottery", true).SetActive(true);
            }

            GameObjectExtensions.FindDeep(uiRoot, "buttonOption", true).SetActive(true);
        }

        // Cycles 0, 1, 2, 0: from 2 it becomes (2 + 1) % 3 = 0, so the web view appears on every
        // third normal title visit.
        AppDataManager.sharedInstance.WebViewWatchCount = (AppDataManager.sharedInstance.WebViewWatchCount + 1) % 3;

        CommonSoundManager.PlayBgm(SoundDefine.BGM_01);

        yield return StartCoroutine(UserServerManager.sharedInstance.GetItemList());

        // A true result shows the get dialog and waits until it is dismissed.
        if (AppDataManager.sharedInstance.AddExtraCharacter())
        {
            yield return StartCoroutine(eventGetDaldedor());
        }

        isEventFinished = true;
    }

    IEnumerator eventFirstPlay()
    {
        uiFirstPanel.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(WaitTouchScreen());
        FadeManager.sharedInstance.StartFadeOut(0.25f);
        // Waits out the 0.25 fade, so the panel and buttons change while the screen is faded.
        yield return new WaitForSeconds(0.25f);
        uiFirstPanel.SetActive(false);

        // First play leaves only the lottery button, with start and option hidden.
        GameObjectExtensions.FindDeep(uiRoot, "buttonLottery", true).SetActive(true);
        GameObjectExtensions.FindDeep(uiRoot, "buttonStart", true).SetActive(false);
        GameObjectExtensions.FindDeep(uiRoot, "buttonOption", true).SetActive(false);

        FadeManager.sharedInstance.StartFadeIn(0.25f);
        yield return new WaitForSeconds(0.25f);
        UILabel lblodopoke = GameObjectExtensions.FindDeep(uiTop, "Title_OdopokeID_Label", true).GetComponent<UILabel>();
        UILabel lblversion = GameObjectExtensions.FindDeep(uiTop, "Title_Version_Label", true).GetComponent<UILabel>();

        lblversion.text = "Ver." + AppSystemUtlity.getAppVersion();
        if (AppDataManager.sharedInstance.OdopokeID != null)
        {
            int odopokeValue = int.Parse(AppDataManager.sharedInstance.OdopokeID);
            lblodopoke.text = "ID:" + string.Format("{0:000,000,000}", odopokeValue);
        }
        else
        {
            lblodopoke.text = string.Format(string.Empty);
        }

        CommonSoundManager.PlayBgm(SoundDefine.BGM_01);
        isEventFinished = true;
    }

    void SetOnClickEvent(string btnname, EventDelegate.Callback callbk)
    {
        // The callback is added only when the found object has a UIButton.
        UIButton pButton = GameObjectExtensions.FindDeep(uiRoot, btnname, true).GetComponent<UIButton>();
        if (pButton)
        {
            EventDelegate.Add(pButton.onClick, callbk);
        }
    }

    public void onDialogButton()
    {
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        uiGetDaldedor.SetActive(false);
        isShowDialogButton = false;
    }


    IEnumerator eventGetDaldedor()
    {
        isShowDialogButton = true;
        uiGetDaldedor.SetActive(true);

        // Pressing that OK button calls onDialogButton, whose cleared flag ends the loop below.
        SetOnClickEvent("PokeGetOKBtn_Sprite", onDialogButton);
        while (true)
        {
            yield return null;
     
            if (!isShowDialogButton)
            {
                break;
            }
        }
    }

    public void onStartButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_START_01);

        // With fewer than two opened characters there is nothing to choose: 0 or 1 goes straight
        // to Game, and 2 or more to Select.
        if (AppDataManager.sharedInstance.GetOpenedCharacterNum() < 2)
        {
            GAManager.sharedInstance.EventButton("Title:Start", "Game", 0);
            NextSceneGame();
        }
        else
        {
            GAManager.sharedInstance.EventButton("Title:Start", "Select", 0);
            NextSceneFadeOut("Select");
        }
    }

    public void onLotteryButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.HOOPA);

        GAManager.sharedInstance.EventButton("Title:Odemashi", string.Empty, 0);
        NextSceneFadeOut("Lottery");
    }

    public void onOptionButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        GAManager.sharedInstance.EventButton("Title:Option", string.Empty, 0);
        NextSceneFadeOut("Option");
    }

    private void DebugMovie()
    {
        // Shows the web view immediately, outside the WebViewWatchCount cycle.
        StartCoroutine(EventShowWebView());
    }

    void OnGUI()
    {
    }
}
