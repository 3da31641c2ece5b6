/*
 * Base class for every scene component here. Awake runs Initializer before any Start, and SetUITop
 * caches the UI root and top objects. The scene-change methods push the current scene name onto a
 * static stack that onBackButton pops, and they set buttonDisable, which subclass handlers check
 * so further taps are ignored; the next scene's new instance starts with it false.
 * LoadAndSetTextureAsset loads an atlas texture from an asset bundle and assigns it to the
 * matching UI material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneBase : MonoBehaviour
{
    protected GameObject uiRoot;
    protected GameObject uiTop;
    public Texture texAssetBundle;
    protected bool buttonDisable = false;

    /// <summary>
    /// Static, so the history survives scene loads and is shared by all scenes; Title and Tutorial
    /// clear it.
    /// </summary>
    protected static Stack<string> stackBackButton = new Stack<string>();

    void Awake()
    {
        Initializer.Initialize();
    }

    void Start()
    {
    }


    void Update()
    {
    }

    public void SetUITop(string str = null)
    {
        uiRoot = GameObject.Find("UI Root");
        if (str == null)
        {
            str = "UITop";
        }

        uiTop = GameObject.Find(str);
    }

    public void SetUITopNGUIText(string uitopLabel)
    {
        GameObject uitop = GameObject.Find("UITop");
        GameObject title = GameObject.Find(uitopLabel);
        if (title)
        {
            Localize00.sharedInstance.setNGUIText(title);
        }
    }

    public void ResetBackButton()
    {
        stackBackButton.Clear();
    }

    /// <summary>
    /// Unlike NextScene, this records no history, leaves buttons enabled and does not fade.
    /// </summary>
    public static void DoNextScene(string scene)
    {
        GAManager.sharedInstance.ChangeScene(scene);

        Application.LoadLevel(scene);
    }

    public void NextScene(string scene, bool disableButton = true)
    {
        Debug.Log("scene move" + Application.loadedLevelName + " -> " + scene);
        stackBackButton.Push(Application.loadedLevelName);
        SetAllButtonDisable(true);
        GAManager.sharedInstance.ChangeScene(scene);
        if (FadeManager.sharedInstance)
        {
            FadeManager.sharedInstance.LoadLevel(scene, 0.25f);
        }
        else
        {
            Application.LoadLevel(scene);
        }
    }

    /// <summary>
    /// Same steps as NextScene, but asks FadeManager for LoadLevelFadeOut; both fall back to a
    /// direct load when no FadeManager instance exists.
    /// </summary>
    public void NextSceneFadeOut(string scene, bool disableButton = true)
    {
        Debug.Log("scene move" + Application.loadedLevelName + " -> " + scene);
        stackBackButton.Push(Application.loadedLevelName);
        SetAllButtonDisable(true);
        GAManager.sharedInstance.ChangeScene(scene);

        if (FadeManager.sharedInstance)
        {
            FadeManager.sharedInstance.LoadLevelFadeOut(scene, 0.25f);
        }
        else
        {
            Application.LoadLevel(scene);
        }
    }

    public void StartFadeIn()
    {
        FadeManager.sharedInstance.StartFadeIn(0.25f);
    }

    public void NextSceneGame()
    {
        CommonSoundManager.StopBgm();
        NextScene("Game");
    }


    // ボタン
    public void onBackButton()
    {
        if (buttonDisable) return;

        SetAllButtonDisable(true);
        // Pop throws on an empty stack, so the back button is only valid after at least one
        // NextScene or NextSceneFadeOut since the last ResetBackButton.
        string sceneStr = stackBackButton.Pop();
        Debug.Log(sceneStr);

        if (FadeManager.sharedInstance)
        {
            FadeManager.sharedInstance.LoadLevel(sceneStr, 0.25f);
        }
        else
        {
            Application.LoadLevel(sceneStr);
        }
    }

    public static bool isTouchScreen()
    {
        // Any finger on screen counts, including one still held from an earlier tap.
        return Input.touchCount != 0;
    }

    public void SetAllButtonDisable(bool active)
    {
        buttonDisable = active;
    }

    // 画面タッチ待ち
    public IEnumerator WaitTouchScreen()
    {
        while (true)
        {
            // Yielding before the check means a touch is never counted in the frame the wait
            // starts.
            yield return null;

            if (isTouchScreen())
            {
                CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
                break;
            }
        }
    }

    public static void SetTextureUIMaterial(Texture tex, GameObject go)
    {
        UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
        // Stops at the first sprite whose atlas material name equals the texture name, so only
        // that one atlas material receives the texture.
        foreach (UISprite sprite in sprites)
        {
            UIAtlas atlas = sprite.atlas;
            if (atlas) 
            {
                if (atlas.spriteMaterial.name == tex.name)
                {
                    Debug.Log("SetMaterialTexture " + atlas.spriteMaterial.name + ":" + tex.name);
                    atlas.spriteMaterial.mainTexture = tex;
                    break;
                }
            }
        }
    }

    public IEnumerator LoadAndSetTextureAsset(string assetBundleName, string assetName, GameObject go)
    {        
        while (true)
        {
            yield return null;

            // Polls once a frame, starting one frame later, until the load manager component is
            // active and enabled.
            if (AssetBundleLoadManager.sharedInstance.isActiveAndEnabled)
            {
                break;
            }
        }

        Debug.Log("Start to load " + assetName + " at frame " + Time.frameCount);
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Texture2D));
        // With no request the coroutine ends without assigning a texture, and callers still go on
        // to show their UI.
        if (request == null)
            yield break;
        yield return StartCoroutine(request);

        Texture tex = request.GetAsset<Texture2D>();
        Debug.Log(assetName + ((tex != null) ? " is" : " isn't") + " loaded successfully at frame " + Time.frameCount);

        if (go != null)
        {
            SetTextureUIMaterial(tex, go);
        }

        AssetBundleManager.UnloadAssetBundle(assetBundleName);
    }

    protected void DebugDrawTexture()
    {
        if (texAssetBundle != null)
        {
            // Integer halves: a 1080x1920 screen gives a 540x960 rectangle at the top left.
            GUI.DrawTexture(new Rect(0, 0, Screen.width / 2, Screen.height / 2), texAssetBundle);
        }
    }
}
