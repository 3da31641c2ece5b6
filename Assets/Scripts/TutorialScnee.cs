/*
 * Tutorial scene that shows five pages in turn, each advanced by a touch after a one-second wait.
 * Whether this is the first run is read before the atlas loads. The first run marks first play
 * done, saves and starts the game, while later runs return to Option. The back stack is cleared on
 * both paths, and on Android the back key is ignored during the first run.
 */
using System.Collections;
using UnityEngine;

public class TutorialScnee : SceneBase
{
    /// <summary>
    /// Page1 stays as set in the scene at start; SceneStart hides the other four.
    /// </summary>
    public GameObject Page1_obj;
    public GameObject Page2_obj;
    public GameObject Page3_obj;
    public GameObject Page4_obj;
    public GameObject Page5_obj;
    bool isFirstEvent;

    void Start()
    {
        SetUITop();

        uiRoot.SetActive(false);
        StartCoroutine(SceneStart());
    }

    IEnumerator SceneStart()
    {

        // Cached so Update can block the back key for the whole first run, even after the flag is
        // set at its end.
        isFirstEvent = !AppDataManager.sharedInstance.IsDoneFirstPlay;
        yield return StartCoroutine(LoadAndSetTextureAsset("tutorialatlas.unity3d", "TutorialAtlas.png", uiTop));
        uiRoot.SetActive(true);

        Page2_obj.SetActive(false);
        Page3_obj.SetActive(false);
        Page4_obj.SetActive(false);
        Page5_obj.SetActive(false);
        StartFadeIn();

        if (isFirstEvent)
        {
            ResetBackButton();
            StartCoroutine(eventFirstTutorial());
        }
        else
        {
            ResetBackButton();
            StartCoroutine(eventTutorial());
        }
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (isFirstEvent) return;
            if (buttonDisable) return;
        
            if (Input.GetKey(KeyCode.Escape))
            {
                NextSceneFadeOut("Option");
            }
        }
    }

    IEnumerator eventFirstTutorial()
    {
        // Each one-second wait keeps the touch that turned a page from also counting for the next
        // one, unless it is held longer than that.
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page1_obj.SetActive(false);
        Page2_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page2_obj.SetActive(false);
        Page3_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page3_obj.SetActive(false);
        Page4_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page4_obj.SetActive(false);
        Page5_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());

        // Registers the current CharacterKey as used, marks first play done and saves before the
        // game loads.
        AppDataManager.sharedInstance.useCharacter(AppDataManager.sharedInstance.CharacterKey);
        AppDataManager.sharedInstance.IsDoneFirstPlay = true;
        AppDataManager.sharedInstance.SaveData();

        // Stops BGM and loads Game, recording Tutorial in the back history.
        NextSceneGame();
    }

    IEnumerator eventTutorial()
    {
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page1_obj.SetActive(false);
        Page2_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        
        yield return StartCoroutine(WaitTouchScreen());
        Page2_obj.SetActive(false);
        Page3_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page3_obj.SetActive(false);
        Page4_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());
        Page4_obj.SetActive(false);
        Page5_obj.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(WaitTouchScreen());

        // Later runs return to Option, whose tutorial button leads here.
        NextSceneFadeOut("Option");
    }

    public void onOptionButton()
    {
        if (buttonDisable) return;

        CommonSoundManager.PlaySe(SoundDefine.SYS_CANCEL_01);
        NextSceneFadeOut("Option");
    }

    void OnGUI()
    {
        DebugDrawTexture();
    }
}
