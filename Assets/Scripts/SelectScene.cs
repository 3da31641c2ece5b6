/*
 * Character select scene whose UI stays hidden until the character-select atlas is loaded onto the
 * top object, and then fades in. Start stores the selected banner's key as the current character,
 * plays that character's voice and goes to the game, while the Title button and the Android back
 * key fade back to Title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectScene : SceneBase
{
    void Start()
    {
        SetUITop();
        uiRoot.SetActive(false);
        StartCoroutine(SceneStart());
    }

    IEnumerator SceneStart()
    {
        yield return StartCoroutine(LoadAndSetTextureAsset("charselectatlas.unity3d", "CharSelectAtlas.png", uiTop));
        uiRoot.SetActive(true);
        StartFadeIn();
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (buttonDisable) return;
         
            if (Input.GetKey(KeyCode.Escape))
            {
                NextSceneFadeOut("Title");
            }
        }
    }

    public void onStartButton()
    {
        if (buttonDisable) return;

        // Disabled first, so a second tap during the voice and the scene change is ignored.
        SetAllButtonDisable(true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_START_01);
        ScrollBanner scrollBanner = GameObject.Find("poke_Scroll View").GetComponent<ScrollBanner>();
        SelectCell activeBanner = scrollBanner.getSelectedBanner().GetComponent<SelectCell>();

        // Without a SelectCell on the banner, the previously stored CharacterKey is kept and used
        // below.
        if (activeBanner != null)
        {
            AppDataManager.sharedInstance.CharacterKey = activeBanner.key;
            AppDataManager.sharedInstance.useCharacter(AppDataManager.sharedInstance.CharacterKey);
        }

        IDictionary<string, object> charlist = Resource00.sharedInstance.characterResources();
        // The key must exist in the character resources, or the dictionary indexer throws.
        IDictionary<string, object> characterEntry = charlist[AppDataManager.sharedInstance.CharacterKey] as IDictionary<string, object>;
        CommonSoundManager.PlaySe(Resource00Utility.GetDaldedorVoice(characterEntry));

        GAManager.sharedInstance.EventButton("Select:Start", AppDataManager.sharedInstance.CharacterKey, 0);
        // Stops the BGM and then loads Game, recording Select in the back history.
        NextSceneGame();
    }

    public void onTitleButton()
    {
        if (buttonDisable) return; 

        CommonSoundManager.PlaySe(SoundDefine.SYS_CANCEL_01);
        GAManager.sharedInstance.EventButton("Select:Title", string.Empty, 0);
        NextSceneFadeOut("Title");
    }

    void OnGUI()
    {
        DebugDrawTexture();
    }
}
