/*
 * Runs the end-of-game results screen. StartGameEndSystem stores the score, the nuts earned and
 * the star rating, then starts Appear. Appear saves the results, fills in the labels, and fades in
 * the score, nuts and banner panels one after another, waiting for a touch between them. SetButton
 * picks which banners qualify, stacks them and wires their buttons. Each bonus handler runs a
 * coroutine that adds nuts, shows a dialog, saves and calls ReplaceButton to rebuild the stack.
 * The status field, read through getStatus and isActive, goes HIDE → APPEAR → WAIT, and Disappear
 * takes it through WAIT_END back to HIDE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEndSystem : SceneBase {
    /// <summary>
    /// Lifecycle: HIDE until StartGameEndSystem, APPEAR while the panels fade in, and WAIT once the
    /// banners are up, which is the only state where the Android back key acts. WAIT_END covers
    /// Disappear's one-second fade, and then it returns to HIDE.
    /// </summary>
    public enum Status {
        STATUS_HIDE,
        STATUS_APPEAR,
        STATUS_WAIT,
		STATUS_WAIT_END,
    };
    public enum ShownPanel {
        None,
        Score,
        Kinomi,
        Banner,
    };
    /// <summary>
    /// Changes only after each panel's one-second fade-in delay in Appear. StartGameEndSystem
    /// resets it to None.
    /// </summary>
    [HideInInspector]
    public ShownPanel shownPanel  = ShownPanel.None;

    private GameObject gameEndUITop;
    private GameObject uiSnsPhoto;

    /// <summary>
    /// Holds the banners currently shown, in the order SetButton registered them, and that order
    /// decides their vertical stacking. A new list is made on every SetButton call.
    /// </summary>
    private ArrayList buttonArray;

    private Status status;
    private uint score;
    private uint addNuts;
    private uint evaluation;
    private bool isHighscore;

    /// <summary>
    /// The nuts bonus granted by the review, movie and get-nuts flows, and the number shown in the
    /// present dialog.
    /// </summary>
    private int buttonAddNutsNum = 250;
    /// <summary>
    /// An inclusive range of opened odemashi characters for offering the review banner: with 5
    /// opened it shows, with 3 or 7 it does not.
    /// </summary>
    private static int REVIEW_NEED_OPENPOKEMONNUM_MIN = 4;
    private static int REVIEW_NEED_OPENPOKEMONNUM_MAX = 6;
    private UISprite spGetPokemon, spGetNuts ;
    /// <summary>
    /// True while the present or new-character dialog is open. onDialogButton clears it, and the
    /// event coroutines poll it each frame.
    /// </summary>
    private bool isShowDialogButton;

    // ゲームエンドシステムの初期化
    private void Start() {
		status = Status.STATUS_HIDE;
        isShowDialogButton = false;
        isWaitingResume = false;
        buttonAddNutsDone = false;

        // Reuses an active UITopGameEnd already in the scene if one exists; otherwise it
        // instantiates the prefab under UI Root.
        gameEndUITop = GameObject.Find("UITopGameEnd");
        if (gameEndUITop == null) {
            GameObject prefabUITop = (GameObject)Resources.Load("Prefabs/UI/UITopGameEnd");
            gameEndUITop = NGUITools.AddChild(GameObject.Find("UI Root"), prefabUITop);
        }
		// 初期段階では非表示にする
		gameEndUITop.FindDeep("Score_Panel").GetComponent<UIPanel>().alpha = 0;
		gameEndUITop.FindDeep("Banner_Panel").GetComponent<UIPanel>().alpha = 0;

        spGetPokemon = gameEndUITop.FindDeep("PokeGet_Sprite").GetComponent<UISprite>();
        spGetNuts = gameEndUITop.FindDeep("Present_Sprite").GetComponent<UISprite>();
        // Both reward dialogs start hidden. eventGetNuts and eventGetPokemon show them, and
        // onDialogButton hides them again.
        spGetNuts.gameObject.SetActive(false);
        spGetPokemon.gameObject.SetActive(false);
        // 各ラベルをローカライズする
        Localize00.sharedInstance.setNGUIText(gameEndUITop);

        // The atlas texture loads in a coroutine, and Start does not wait for it to finish.
        StartCoroutine(SetTexture());
    }

    private IEnumerator SetTexture() {
        yield return StartCoroutine(LoadAndSetTextureAsset("gameendatlas.unity3d", "GameEndAtlas.png", gameEndUITop));
    }

    //戻るボタンで強制的にゲーム終了
    void Update() {
        // Handled only on Android and only in STATUS_WAIT, so the back key cannot skip the appear
        // sequence. It is also ignored while buttonDisable is set by a button action in progress.
        if (Application.platform == RuntimePlatform.Android) {
            if (getStatus() == Status.STATUS_WAIT) {
                if (buttonDisable) return;
                if( Input.GetKey(KeyCode.Escape) ){
                    NextSceneFadeOut ("Title", true);
                }
            }
        }
    }

    // 表示演出
    private IEnumerator Appear() {
		// Data is updated and saved before any panel appears, so the new totals are stored even if
		// the player leaves during the animation.
		status = Status.STATUS_APPEAR;
		// アプリデータを更新する
        updateAppData();
        // 画面の表示を設定する
        setAppDataUI();
		// Scoreを表示させる

		gameEndUITop.FindDeep("Score_Panel", false).GetComponent<TweenAlpha>().PlayForward();
		// The one-second wait lets the TweenAlpha fade finish before shownPanel changes and a
		// touch is accepted.
		yield return new WaitForSeconds(1.0f);
        shownPanel = ShownPanel.Score;
        // 画面をタッチしたら次に行く
		yield return StartCoroutine(WaitTouchScreen());

        // Scoreをフェードアウト
		gameEndUITop.FindDeep("Score_Panel", false).GetComponent<TweenAlpha>().PlayReverse();
        // Kinomiを表示する
		gameEndUITop.FindDeep("Kinomi_Panel", false).GetComponent<TweenAlpha>().PlayForward();
		yield return new WaitForSeconds(1.0f);
        shownPanel = ShownPanel.Kinomi;
        // 画面をタッチしたら次に行く
		yield return StartCoroutine(WaitTouchScreen());

        // Kinomiをフェードアウト
        SetButton();
		// SetButton has already run when this cross-fade starts, so the banners are chosen,
		// positioned and wired by the time Banner_Panel becomes visible.
		gameEndUITop.FindDeep("Kinomi_Panel", false).GetComponent<TweenAlpha>().PlayReverse();
        // Bannerを表示させる
		gameEndUITop.FindDeep("Banner_Panel", false).GetComponent<TweenAlpha>().PlayForward();
		yield return new WaitForSeconds(1.0f);
        // Status becomes WAIT only after the banner fade delay, and that is what enables the
        // Android back key in Update.
        shownPanel = ShownPanel.Banner;
		// ステータスを進める
		status = Status.STATUS_WAIT;

        yield break;
    }

    // 退下演出
    private IEnumerator Disappear () {

        // ステータスを進める
		status = Status.STATUS_WAIT_END;
        // Bannerをフェードアウトさせる
        gameEndUITop.FindDeep("Banner_Panel", false).GetComponent<TweenAlpha>().PlayReverse();

        // After the banner fade-out, status drops to HIDE and isActive returns false.
        yield return new WaitForSeconds(1.0f);
        // ステータスを進める
        status = Status.STATUS_HIDE;
        yield break;
    }

    // アプリデータを更新する
    private void updateAppData() {
        // The comparison is strict, so a score that ties the stored high score does not replace
        // it.
        if (AppDataManager.sharedInstance.Highscore < score) {
            isHighscore = true;
            AppDataManager.sharedInstance.Highscore= score;
        }

        AppDataManager.sharedInstance.Nuts += addNuts;
        // Clamps the total to GameDefine.NUTS_MAX before saving; updateNutsNum clamps the bonus
        // paths that add buttonAddNutsNum later.
        if (AppDataManager.sharedInstance.Nuts > GameDefine.NUTS_MAX) {
            AppDataManager.sharedInstance.Nuts = GameDefine.NUTS_MAX;
        }

        AppDataManager.sharedInstance.SaveData();
    }

    private bool CheckParcent (int par) {
        int r = UnityEngine.Random.Range(0, 100);
        return r < par;
    }

    private bool isDispLotteryButton() {
        return AppDataManager.sharedInstance.isEnableAddCharacterLottery();
    }

    private bool isDispKeywordButton() {
        return AppServerStatusManager.sharedInstance.isEnableInputCodeURL();
    }

	private bool isDispMovieButton () {
        // The movie banner shows only while the server status is active and the saved
        // WatchedMovieID differs from the current one. Once eventOnMovieButton stores the current
        // ID, the banner stays hidden until the server reports a different movie.
        if (AppServerStatusManager.sharedInstance.isActive() == false) return false;

		// 既に見たものを判定
		if (AppDataManager.sharedInstance.WatchedMovieID != AppServerStatusManager.sharedInstance.getNowMovieID()) return true;

		return false;
	}

	private bool isDispEvaluationButton () {
		// IsReviewed is set by eventOnReviewButton, so after a successful review this banner never
		// appears again.
		if (AppDataManager.sharedInstance.IsReviewed) return false;

		// オデマシポケモンが4未満
		if (AppDataManager.sharedInstance.GetOpenedOdemashiCharacterNum() < REVIEW_NEED_OPENPOKEMONNUM_MIN) return false;

		//オデマシポケモンが6より多い場合は表示しない
		if (AppDataManager.sharedInstance.GetOpenedOdemashiCharacterNum() > REVIEW_NEED_OPENPOKEMONNUM_MAX) return false;

		return true;
	}

	private bool isDispShopButton () {

		return false;
	}

    private bool isDispGetNutsButton() {
        if (buttonAddNutsDone) return false;
        return true;
    }

    /// <summary>
    /// When isDisp is true, appends the banner to buttonArray for layout, adds callbk to its
    /// button's onClick and returns true. Otherwise it moves the banner to x = 2000 and returns
    /// false. If the banner object is missing, it does neither.
    /// </summary>
    private bool SetEndSystemButton(string bannername, string btnname, EventDelegate.Callback callbk, bool isDisp) {
        GameObject banner = gameEndUITop.FindDeep(bannername, false);
        if (banner) {
            if (isDisp) {
                buttonArray.Add(banner);
                UIButton buttonObject = gameEndUITop.FindDeep(btnname, false).GetComponent<UIButton>();
                if (buttonObject) {
                    Debug.Log("set button event");
                    EventDelegate.Add(buttonObject.onClick, callbk);
                }
                return true;
            } else {
                // The banner is moved rather than deactivated. SetButton repositions only banners
                // in buttonArray, so a banner hidden on a rebuild stays at this position.
                banner.transform.localPosition = new Vector3(2000, 0);
            }
        }
        return false;
    }

    private void SetOnClickEvent( string btnname, EventDelegate.Callback callbk) {
        UIButton buttonObject = gameEndUITop.FindDeep(btnname, false).GetComponent<UIButton>();
        if (buttonObject) {
            EventDelegate.Add(buttonObject.onClick, callbk );
        }
    }

    /// <summary>
    /// Shows the lottery banner when a lottery is available. Otherwise it shows how many more nuts
    /// are needed, unless every odemashi character is already open.
    /// </summary>
    private void SetButtonNeedNuts() {
        GameObject banner = gameEndUITop.FindDeep("bannerLottery", true);
        GameObject untilSprite = gameEndUITop.FindDeep("until_Sprite", true);

        if (isDispLotteryButton()) {
            banner.SetActive(true);
            untilSprite.SetActive(false);
            SetOnClickEvent("buttonLottery", onLotteryButton );
        } else {
            banner.SetActive(false);
            // 全て開放済みか？
            if ( AppDataManager.sharedInstance.isAllOdemashiCharacterOpened()) {
                untilSprite.SetActive(false);
            } else {
                untilSprite.SetActive(true);
                // Needed total minus current nuts. For example, a requirement of 1000 with 750
                // held formats the label with 250.
                uint untilNum = AppDataManager.sharedInstance.getNeedNutsNum() -
                                    AppDataManager.sharedInstance.Nuts;
                string strUntilNum = string.Format(Localize00.sharedInstance.getText("GameEnd_UntilNum_Label"), untilNum);
                SetNGUILabelText("GameEnd_UntilNum_Label", strUntilNum);
            }
        }
    }

	/// <summary>
	/// Runs first from Appear and again through ReplaceButton after each bonus. The fresh
	/// buttonArray makes the stack reflect the current conditions each time.
	/// </summary>
	private void SetButton()
	{
        SetButtonNeedNuts();

		buttonArray = new ArrayList();
        SetEndSystemButton("bannerKeyword", "buttonKeyword", onKeywordButton, isDispKeywordButton());
        SetEndSystemButton("bannerMovie", "buttonMovie", onMovieButton, isDispMovieButton());
        SetEndSystemButton("bannerEvaluation", "buttonEvaluation", onEvaluationButton, isDispEvaluationButton());
        SetEndSystemButton("bannerShop", "buttonShop", onShopButton, isDispShopButton());
        // Replay is always shown. The GetNuts banner is always passed false, which places it at x
        // = 2000.
        SetEndSystemButton("bannerReplay", "buttonReplay", onReplayButton, true);

        SetEndSystemButton("bannerGetNuts", "buttonGetNuts", onGetNutsButton, false);


		int initY = (buttonArray.Count-1)*50;
        initY = 0;
		int i = 0;
		// Stacks from y = 0 downward in steps of 110. With Keyword, Movie, Evaluation and Replay
		// shown, the positions are 0, -110, -220 and -330. After a review hides Evaluation, Replay
		// moves to -220.
		foreach (GameObject banner in buttonArray) {
			banner.transform.localPosition = new Vector3(0, initY + i*-110 );
			i++;
		}

        SetOnClickEvent("buttonPhoto", onPhotoButton);
        SetOnClickEvent("buttonTitle", onTitleButton);
	}

    /// <summary>
    /// The score uses "{0:#,0}" grouping, so 12345 becomes "12,345". The earned nuts show as "+
    /// 30". The total is written, and saved, by updateNutsNum.
    /// </summary>
    private void setAppDataUI() {

        UILabel	scoreLabel = gameEndUITop.FindDeep("GameEnd_ScoreNum_Label", false).GetComponent<UILabel>();
		scoreLabel.text = string.Format ("{0:#,0}", this.score);

        UILabel	kinomiLabel = gameEndUITop.FindDeep("GameEnd_KinomiNum_Label", false).GetComponent<UILabel>();
        kinomiLabel.text = "+ " + this.addNuts.ToString();
        updateNutsNum();

        Debug.Log("evalualiton = " + evaluation);
        // Index i runs from 0 to 5 inclusive, and a star is active when i < evaluation. An
        // evaluation of 3 shows star_Stripe_0 to star_Stripe_2 and hides 3 to 5. Missing star
        // objects are skipped.
        for (int i = 0; i <= 5; i++) {
            string objname = "star_Stripe_" + i;
            GameObject star = gameEndUITop.FindDeep(objname, true);
            if (star) {
                if (i < evaluation) {
                    star.SetActive(true);
                } else {
                    star.SetActive(false);
                }
            }
        }

        // evaluation indexes this table directly, so it must be 0 to 5. An evaluation of 0 gives
        // "Eva_star1@2x", 2 gives "Eva_star2@2x" and 5 gives "Eva_star5@2x".
        int [] tblscorespritenum = {1, 2, 2, 3, 4, 5};
        UISprite spriteScore = gameEndUITop.FindDeep("Evaluation_txt_Stripe", true).GetComponent<UISprite>();
        string spriteScoreName = "Eva_star" + tblscorespritenum[evaluation] + "@2x";
        spriteScore.spriteName = spriteScoreName;
    }

    /// <summary>
    /// Closes both dialogs and clears isShowDialogButton, which ends the wait loop in whichever
    /// event coroutine opened a dialog.
    /// </summary>
    public void onDialogButton() {
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        spGetNuts.gameObject.SetActive(false);
        spGetPokemon.gameObject.SetActive(false);
        isShowDialogButton = false;
    }
    /// <summary>
    /// Opens the present dialog showing buttonAddNutsNum, then waits frame by frame until it is
    /// closed and re-enables all buttons. Callers have already added the nuts, and they save
    /// afterwards through updateNutsNum.
    /// </summary>
    IEnumerator eventGetNuts() {
        isShowDialogButton = true;
        string strNutsNum;
        strNutsNum = string.Format("{0}", buttonAddNutsNum);
        spGetNuts.gameObject.SetActive(true);
        SetNGUILabelText("GameEnd_PresentNum_Label", strNutsNum);
        SetOnClickEvent("PresentOKBtn_Sprite", onDialogButton );
        while (true) {
            yield return null;
            if (!isShowDialogButton) {
                SetAllButtonDisable(false);
                break;
            }
        }
    }
    /// <summary>
    /// Same wait-and-re-enable pattern as eventGetNuts, used when the keyword flow grants an extra
    /// character.
    /// </summary>
    IEnumerator eventGetPokemon() {
        isShowDialogButton = true;
        spGetPokemon.gameObject.SetActive(true);
        SetOnClickEvent("PokeGetOKBtn_Sprite", onDialogButton );
        while (true) {
            yield return null;
            if (!isShowDialogButton) {
                SetAllButtonDisable(false);
                break;
            }
        }
    }

    /// <summary>
    /// Leaves for the Lottery scene. Buttons stay disabled while the scene fades out.
    /// </summary>
    public void onLotteryButton() {
        if (buttonDisable) return;
        SetAllButtonDisable(true);
        CommonSoundManager.PlaySe(SoundDefine.HOOPA);

        GAManager.sharedInstance.EventButton ("GameEnd:Odemashi");
        NextSceneFadeOut ("Lottery", true);
    }

    /// <summary>
    /// Opens the keyword page externally and waits until the app resumes. It then refreshes the
    /// item list from the server and, if that unlocks an extra character, shows the new-character
    /// dialog before rebuilding the banners.
    /// </summary>
    IEnumerator eventOnKetwordButton() {
        Application.OpenURL(AppDataManager.sharedInstance.GetKeywordURLwithOdopokeID());
        // OnApplicationPause(false) clears this flag when the app returns to the foreground, which
        // releases WaitResumeCoroutine.
        isWaitingResume = true;
        yield return StartCoroutine(WaitResumeCoroutine());
        yield return StartCoroutine(UserServerManager.sharedInstance.GetItemList());
        // When a character is added, eventGetPokemon re-enables the buttons itself. Otherwise it
        // is done here directly.
        if (AppDataManager.sharedInstance.AddExtraCharacter()) {
            yield return StartCoroutine(eventGetPokemon());
        } else {
            SetAllButtonDisable(false);
            yield return null;
        }
        ReplaceButton();
    }

    public void onKeywordButton() {
        if (buttonDisable) return;
        SetAllButtonDisable (true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

        GAManager.sharedInstance.EventButton ("GameEnd:Keyword");
        StartCoroutine(eventOnKetwordButton());
    }

    IEnumerator eventOnReviewButton() {

        string reviewURL = AppServerStatusManager.sharedInstance.getReviewURL();
        // The review URL is requested first. It is opened externally, and the reward given, only
        // if that request has no error.
        WWW w3 = new WWW (reviewURL);
        yield return w3;
        if (w3.error != null) {
            string err_msg = Localize00.sharedInstance.getText("System_WebViewFailed");
            string button_msg = Localize00.sharedInstance.getText("System_Dialog_Close");
            UIDialogManager.sharedInstance.OpenDialog(err_msg, button_msg);
            // Buttons stay disabled until the error dialog is closed.
            while(UIDialogManager.sharedInstance.IsActive) {
                yield return null;
            }
            SetAllButtonDisable (false);
        } else {
		    Application.OpenURL (reviewURL);
		    // Setting IsReviewed makes isDispEvaluationButton false, so the ReplaceButton call
		    // below drops the review banner.
		    AppDataManager.sharedInstance.IsReviewed = true;
            AppDataManager.sharedInstance.Nuts += (uint)buttonAddNutsNum;
            yield return StartCoroutine(eventGetNuts());
		    updateNutsNum ();
            ReplaceButton();
            SetAllButtonDisable (false);
        }
    }

    public void onEvaluationButton() {
        if (buttonDisable) return;
        SetAllButtonDisable (true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

        GAManager.sharedInstance.EventButton ("GameEnd:Review");
        StartCoroutine(eventOnReviewButton());
    }

    IEnumerator eventOnMovieButton() {

        // On success, stores the current movie ID, which hides the movie banner, and grants the
        // nuts bonus. Buttons are re-enabled and the banners rebuilt whether or not the web view
        // opened.
        yield return StartCoroutine(WebViewManager.sharedInstance.EventShowWebView(AppServerStatusManager.sharedInstance.getURLMovieWebView(), true, false ));
        if (WebViewManager.sharedInstance.isWebViewOpenSuccessed() ) {
            AppDataManager.sharedInstance.WatchedMovieID = AppServerStatusManager.sharedInstance.getNowMovieID();
            AppDataManager.sharedInstance.Nuts += (uint)buttonAddNutsNum;
            yield return StartCoroutine(eventGetNuts());
        }
        SetAllButtonDisable (false);
        updateNutsNum ();
        ReplaceButton ();
    }

	public void onMovieButton()
	{
        if (buttonDisable) return;
        SetAllButtonDisable (true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

        GAManager.sharedInstance.EventButton ("GameEnd:Movie");
        StartCoroutine(eventOnMovieButton());
	}

	public void onShopButton()
	{

	}

    public void onReplayButton()
    {
        if (buttonDisable) return;
        SetAllButtonDisable(true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

        // Disappear starts and the Game scene loads immediately through NextScene rather than the
        // fade-out variant.
        EndGameEndSystem();
        GAManager.sharedInstance.EventButton ("GameEnd:Replay");
        NextScene("Game", true);
    }

    IEnumerator eventOnGetNutsButton() {
        // The claim is recorded before the nuts are added and the dialog is shown.
        buttonAddNutsDone = true;
        AppDataManager.sharedInstance.Nuts += (uint)buttonAddNutsNum;
        yield return StartCoroutine(eventGetNuts());
        updateNutsNum ();
        ReplaceButton ();
    }

    public void onGetNutsButton()
    {
        if (buttonDisable) return;
        SetAllButtonDisable (true);
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);
        StartCoroutine(eventOnGetNutsButton());
    }

    IEnumerator eventPhotoButton() {
        string path = CapturedInfo.currentAbsolutePath;
        // With no captured image path, it returns before any sound or preview.
        if (string.IsNullOrEmpty(path)) yield break;
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

		if (uiSnsPhoto == null) {
			GameObject prefabSNSPhoto = Resources.Load ("Prefabs/UI/UISNSPhoto") as GameObject;
			uiSnsPhoto = NGUITools.AddChild (GameObject.Find ("UI Root"), prefabSNSPhoto);
		}
		uiSnsPhoto.SetActive (true);
		UITexture phototan = uiSnsPhoto.FindDeep ("photo_Texture").GetComponent<UITexture> ();
		byte[] image = System.IO.File.ReadAllBytes (path);
		// LoadImage resizes this 0×0 texture to the image's dimensions.
		Texture2D createdTex = new Texture2D (0, 0);
		createdTex.LoadImage (image);
		phototan.mainTexture = createdTex;
		yield return new WaitForSeconds (0.5f);

		yield return StartCoroutine(WaitTouchScreen());
		uiSnsPhoto.SetActive (false);
		// Textures created in code are not freed by garbage collection. It is destroyed once the
		// preview closes, before the file path is shared.
		Destroy (createdTex);
        SocialManager.sharedInstance.Share(string.Empty, string.Empty, path);
        yield return null;
    }
	/// <summary>
	/// Unlike the other handlers, it does not disable the other buttons while the photo preview
	/// runs.
	/// </summary>
	public void onPhotoButton()
	{
        if (buttonDisable) return;
        GAManager.sharedInstance.EventButton ("GameEnd:Photo");
        StartCoroutine(eventPhotoButton());
	}

	public void onTitleButton()
	{
        if (buttonDisable) return;
        GAManager.sharedInstance.EventButton ("GameEnd:Title");
        CommonSoundManager.PlaySe(SoundDefine.SYS_DECIDE_01);

        NextSceneFadeOut ("Title", true);
    }

	/// <summary>
	/// Clamps the total, writes the same grouped figure to both total labels, and saves. Called
	/// from setAppDataUI and after every bonus grant.
	/// </summary>
	private void updateNutsNum () {
		if (AppDataManager.sharedInstance.Nuts > GameDefine.NUTS_MAX) {
			AppDataManager.sharedInstance.Nuts = GameDefine.NUTS_MAX;
		}
		UILabel nutsLabel01 = gameEndUITop.FindDeep("GameEnd_KinomiTotalNum00_Label", true).GetComponent<UILabel>();
		UILabel nutsLabel02 = gameEndUITop.FindDeep("GameEnd_KinomiTotalNum01_Label", true).GetComponent<UILabel>();
		nutsLabel01.text = string.Format ("{0:#,0}", AppDataManager.sharedInstance.Nuts);
		nutsLabel02.text = string.Format ("{0:#,0}", AppDataManager.sharedInstance.Nuts);
		AppDataManager.sharedInstance.SaveData();
	}

    /// <summary>
    /// Searches the whole scene by name with GameObject.Find, which finds only active objects, not
    /// just the end screen. If the object has no UILabel, it falls back to the first one among its
    /// children, and it logs when either lookup fails.
    /// </summary>
    private void SetNGUILabelText(string labelName, string str) {
        GameObject label_go = GameObject.Find(labelName);
        UILabel label = null;
        if (label_go) {
            label = label_go.GetComponent<UILabel>();
            if (label == null) {
                label = label_go.GetComponentInChildren<UILabel>();
            }
            if (label != null) {
                label.text = str;
            } else {
                Debug.Log("label not found");
            }
        } else {
            Debug.Log("GameObject not found");
        }
    }

    private void SetNGUILabelLocalize00(string labelName, string key) {
        string str = Localize00.sharedInstance.getText(key);
        if (str != null) {
            SetNGUILabelText(labelName, str);
        } else {
            Debug.Log("str not found");
        }
    }


	public Status getStatus () {
		return this.status;
	}

    /// <summary>
    /// The entry point for the screen. Appear relies on gameEndUITop, which Start sets up.
    /// </summary>
    public void StartGameEndSystem(uint score, uint addNuts, uint evaluation) {
        this.score = score;
		this.addNuts = addNuts;
        this.evaluation = evaluation;

        this.shownPanel = ShownPanel.None;
        GAManager.sharedInstance.EventParam ("StartGameEnd");
        StartCoroutine (Appear ());
    }

	public void EndGameEndSystem () {
		StartCoroutine (Disappear ());
	}

	public void ReplaceButton () {
		SetButton();
	}

	public bool isActive () {
		return (status != Status.STATUS_HIDE);
    }

    /// <summary>
    /// Set before leaving for an external browser. WaitResumeCoroutine polls it each frame.
    /// </summary>
    bool isWaitingResume;
    IEnumerator WaitResumeCoroutine() {
        while(isWaitingResume) yield return null;
    }

    bool buttonAddNutsDone;


    /// <summary>
    /// pauseStatus is false when the app resumes, and that releases the keyword flow waiting in
    /// WaitResumeCoroutine.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            Debug.Log ("applicationWillResignActive or onPause");
        } else{
            Debug.Log ("applicationDidBecomeActive or onResume");

            isWaitingResume = false;
        }
    }

}
