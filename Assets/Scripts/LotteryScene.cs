/*
 * Plays the scene where a character is granted. SceneStart picks the first-play tutorial or the
 * normal odemashi. SetGetPokemon chooses the character, instantiates its model tiny and hidden,
 * and prepares its name label and voice. The event coroutine plays the intro animations, then
 * eventPokeAppear sets the status that makes FixedUpdate grow the model to full size. After a
 * touch, the scene moves to Tutorial or Title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LotteryScene : SceneBase
{
	public GameObject hoopa;
	public GameObject ring;
	public GameObject zaru;
	public GameObject hoopaCall;
    public GameObject lotteryPokemon;
    public Transform lotteryPokemonHips;

    /// <summary>
    /// modelBaseScale is the character's own scale. lotteryScale is the 0.001-to-1 growth factor,
    /// and the model's scale is their product.
    /// </summary>
    private float modelBaseScale;
    private float lotteryScale;
    private string voiceSE;

    public int pokeno;

	/// <summary>
	/// WAIT_BUTTON is set at start and EVENT_ODEMASHI covers the intro animation. EVENT_POKEAPPEAR
	/// is the only state in which FixedUpdate grows the model. WAIT is the wait for a touch, and
	/// WAIT_END is the exit.
	/// </summary>
	enum Status {
		STATUS_WAIT_BUTTON,
		STATUS_EVENT_ODEMASHI,
		STATUS_EVENT_POKEAPPEAR,
		STATUS_WAIT,
		STATUS_WAIT_END,
	};
	private Status status;

    public bool isFirstEvent;

    public UILabel lblPokemon;

    /// <summary>
    /// Declared with new, so it hides SceneBase's Start rather than overriding it.
    /// </summary>
    new void Start() {
        SetUITop(null);
        StartCoroutine(SceneStart());
    }

    IEnumerator SceneStart() {
		status = Status.STATUS_WAIT_BUTTON;
        isFirstEvent = (AppDataManager.sharedInstance.IsDoneFirstPlay == false);
        hoopaCall.SetActive (false);
        // The coroutine runs synchronously up to its final yield, so the model, label and voice
        // are ready before the event coroutine starts.
        StartCoroutine(SetGetPokemon(isFirstEvent));
        StartFadeIn();
        yield return null;
        // The event starts one frame after the fade-in begins.
        if (isFirstEvent) {
            StartCoroutine(eventTutorial());
        } else {
            StartCoroutine(eventOdemashi());
        }
    }

    /// <summary>
    /// On first play, grants the fixed first character and stores it as CharacterKey. Otherwise it
    /// grants a random character. The prefab is found by the model name from the resource
    /// dictionary, instantiated at the origin and turned 180° about Y. Its Hips bone is kept for
    /// positioning.
    /// </summary>
    IEnumerator SetGetPokemon(bool isFirst) {
        string addCharKey;
        if (isFirst) {
            addCharKey = AppDataManager.sharedInstance.AddFirstCharacter();
            AppDataManager.sharedInstance.CharacterKey = addCharKey;
        } else {
            addCharKey = AppDataManager.sharedInstance.AddOpenedCharacterRandom();
        }
        IDictionary<string, object> dicChar = Resource00.sharedInstance.getResourceDictionary("Character Resource", addCharKey);

        string strPrefab = "Prefabs/odemashi/prefab_odemashi_" + Resource00Utility.GetPokemonModelName(dicChar);
        Debug.Log("prefabname = " + strPrefab);
        GameObject pokemon = Resources.Load(strPrefab) as GameObject;
        lotteryPokemon = UnityEngine.Object.Instantiate (pokemon, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
        lotteryPokemon.transform.localRotation = Quaternion.Euler(0, 180, 0);
        lotteryPokemonHips = lotteryPokemon.FindDeep("Hips", false).transform; 
        // スケールを取得
        modelBaseScale = Resource00Utility.GetPokemonModelScale(dicChar);

        //ポケモンの演出
        lotteryScale = 0.001f;
        // Growth starts from 0.001 of the character's own scale, so the model begins nearly
        // invisible.
        float scale = lotteryScale * modelBaseScale;
        lotteryPokemon.transform.localScale = new Vector3(scale, scale, scale);
        lotteryPokemon.SetActive(false);

        // テキスト表示
        lblPokemon.text = string.Format( Localize00.sharedInstance.getText("Lottery_JoinPokemon"), Resource00Utility.GetPokemonName(dicChar));
        lblPokemon.gameObject.SetActive(false);

        voiceSE = Resource00Utility.GetPokemonVoice(dicChar);

        yield return null;
    }


    // ポケモンの出演演出
    void FixedUpdate() {
        if (status == Status.STATUS_EVENT_POKEAPPEAR) {
            // lotteryScale grows by 0.3 per fixed step: 0.301, 0.601, 0.901, then 1.201, which
            // clamps to 1 and plays the landing sound once.
            if (lotteryScale < 1) {
                lotteryScale += 0.3f;
                if (lotteryScale >= 1) {
                    lotteryScale = 1;
                    CommonSoundManager.PlaySe(SoundDefine.ODEMASHI_LAND_01, (int)CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_LAND_01);
                }
                float scale = lotteryScale * modelBaseScale;
                lotteryPokemon.transform.localScale = new Vector3(scale, scale, scale);
                Vector3 pos = lotteryPokemonHips.localPosition;
                float diff = 1 - lotteryScale;
                // The offset is the Hips position with x and z negated, scaled by 1 −
                // lotteryScale. It shrinks to zero as the model reaches full size; at 0.601 it is
                // 0.399 of the Hips position.
                lotteryPokemon.transform.localPosition = new Vector3(-pos.x*diff, pos.y*diff, -pos.z*diff);
            }
        }
    }

    void Update () {
    }

    /// <summary>
    /// Shows the model and switches the status so growth begins. One second later it shows the name
    /// and plays the jingle, crowd and voice on separate channels, then waits three more seconds.
    /// </summary>
    IEnumerator eventPokeAppear() {
        lotteryPokemon.SetActive(true);
        lotteryPokemon.transform.localPosition = new Vector3(-20, 0, 0);
        status = Status.STATUS_EVENT_POKEAPPEAR;
        yield return new WaitForSeconds(1.0f);
        lblPokemon.gameObject.SetActive(true);
        CommonSoundManager.PlaySe(SoundDefine.ODEMASHI_JINGLE_01, (int)CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_JINGLE_01);
        CommonSoundManager.PlaySe(SoundDefine.GAME_GAYA_01, (int)CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_GAYA_01);
        CommonSoundManager.PlaySe(voiceSE, (int)CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_POKEMON_VOICE);
        yield return new WaitForSeconds(1.0f);
        yield return new WaitForSeconds(2.0f);
    }

    /// <summary>
    /// The first-play path has no basket and uses an 8-second intro, then 1 second before the
    /// appearance, about 4 seconds for it, and a touch. It then goes to the Tutorial scene.
    /// </summary>
    IEnumerator eventTutorial() {
		hoopa.SetActive (true);
		zaru.SetActive (false);
		ring.SetActive (true);
		hoopaCall.SetActive (false);

		//再生(非同期)
		hoopa.GetComponent<Animator> ().Play ("tutorial");
		ring.GetComponent<Animator> ().Play ("tutorial");
        CommonSoundManager.PlaySe(SoundDefine.HOOPA_ODEMASHI01_TUTORIAL, -1);

        status = Status.STATUS_EVENT_ODEMASHI;
        yield return new WaitForSeconds(8.0f);
        hoopaCall.SetActive (true);

		//ポケモンの出演演出
        CommonSoundManager.PlaySe(SoundDefine.ODEMASHI_EFFECT, (int) CommonSoundManager.ODEMASHI_SE_CH.LOTTERY_EFFECT);
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(eventPokeAppear());
        status = Status.STATUS_WAIT;

        yield return StartCoroutine(WaitTouchScreen());
        status = Status.STATUS_WAIT_END;

        //チュートリアル画面にいく
        NextSceneFadeOut ("Tutorial", true);
        yield break;
    }

    /// <summary>
    /// The normal path plays BGM and the basket animation with a 10-second intro. It stops its
    /// sound channels before going to Title.
    /// </summary>
    IEnumerator eventOdemashi() {
        CommonSoundManager.PlayBgm(SoundDefine.BGM_01);
        hoopa.SetActive (true);
        zaru.SetActive (true);
        ring.SetActive (true);
        hoopaCall.SetActive (false);

        //再生(非同期)
        hoopa.GetComponent<Animator> ().Play ("odemashi");
        zaru.GetComponent<Animator> ().Play ("odemashi");
        ring.GetComponent<Animator> ().Play ("odemashi");
        CommonSoundManager.PlaySe(SoundDefine.HOOPA_ODEMASHI01, -1);

        status = Status.STATUS_EVENT_ODEMASHI;
        yield return new WaitForSeconds(10.0f);
        hoopaCall.SetActive (true);

        //ポケモンの出演演出
        CommonSoundManager.PlaySe(SoundDefine.ODEMASHI_EFFECT, (int) CommonSoundManager.ODEMASHI_SE_CH.LOTTERY_EFFECT);
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(eventPokeAppear());
        status = Status.STATUS_WAIT;

        yield return StartCoroutine(WaitTouchScreen());
        status = Status.STATUS_WAIT_END;

        // The channels used by this event are stopped before the scene fades out.
        CommonSoundManager.StopSe((int) CommonSoundManager.ODEMASHI_SE_CH.HOOPA_ODEMASHI);
        CommonSoundManager.StopSe((int) CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_JINGLE_01);
        CommonSoundManager.StopSe((int) CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_GAYA_01);
        CommonSoundManager.StopSe((int) CommonSoundManager.ODEMASHI_SE_CH.ODEMASHI_POKEMON_VOICE);
        CommonSoundManager.StopSe((int) CommonSoundManager.ODEMASHI_SE_CH.LOTTERY_EFFECT);

        //タイトル画面にいく
        NextSceneFadeOut ("Title", true);
        yield break;
    }

    /// <summary>
    /// If hoopa is set and named "Hoopa", replays the event for the current play state; otherwise
    /// it fades out to Title.
    /// </summary>
    public void onStartButton() {
        Debug.Log("Start Lottery");
        if ((hoopa != null) && (hoopa.name == "Hoopa")) {
            if (isFirstEvent) {
                StartCoroutine(eventTutorial());
            } else {
                StartCoroutine(eventOdemashi());
            }
        } else {
            NextSceneFadeOut ("Title", true);
        }
    }
    /// <summary>
    /// Drawn only when debug data is enabled. It marks first play done and reloads the Lottery
    /// scene for another grant while unopened characters remain.
    /// </summary>
    void OnGUI() {
        if (!AppDataManager.sharedInstance.debugData.isDebug) return;
        if (GUI.Button(new Rect(10, Screen.height - 50, Screen.width - 20, 40), "Next Odemashi")) {
            AppDataManager.sharedInstance.IsDoneFirstPlay = true;
            if (!AppDataManager.sharedInstance.isAllOdemashiCharacterOpened()) {
                NextScene("Lottery", true);
            }
        }
    }
}
