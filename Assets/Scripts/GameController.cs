/*
 * Runs one round of a rhythm dance game as a frame-driven state machine. Update refreshes the
 * score, bonus and combo-bar UI, then calls the handler for the current GameSequence, and each
 * handler moves to the next state once its condition is met. Button clicks (OnClick) and expired
 * notes (DestroySelf) add to score, combo and a running sum of squared deviations, which becomes
 * the star rating at the end. When the combo total reaches 100, a timed bonus starts: it picks a
 * bonus level, brings in two side dancers, and scales them by how fast the player taps. Coroutines
 * handle audio fade, lights, spotlights and the combo-bar cross-fade alongside the state machine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public enum GameSequence { Idle, Loading, Prepare, Enter, DanceStart, Normal, WaitingDanceEnd, DanceEnd, BonusPrepare, BonusEnter, Bonus, BonusLeave, Totalize, Evalute0, Evalute1, Evalute2, End, }

public class GameController : MonoBehaviour {
	/// <summary>
	/// Seconds of BGM playback before the main dancer switches from idle into its dance.
	/// </summary>
	public float danceStart = 7.0f;
	public float bonusMultiplier = 1.0f;
	public float bonusTime = 10.0f;
	/// <summary>
	/// Thresholds for the mean squared deviation, checked in order by GetStar; the first entry the
	/// mean reaches or exceeds gives the star count.
	/// </summary>
	public float[] starTable = new float[] { 6.25f, 4f, 2.25f, 1.00f, 0.25f, 0f };
	public int evaluteStar = 5;
	/// <summary>
	/// Lane names; a child's position in this list is its lane index in the timing-text and
	/// button-effect tables.
	/// </summary>
	public string timingTextWords0 = "red,yellow,blue";
	public string timingTextWords1 = "_bad,_good,_verygood,_excellent";
	public string buttonEffectWords0 = "red,yellow,blue";
	/// <summary>
	/// Entries starting with '^' only match at the start of a child name (see IndexOf), so "good"
	/// cannot match a name such as "verygood".
	/// </summary>
	public string buttonEffectWords1 = "^bad,^good,^verygood,^excellent,^bonustap,^bonuswait";
	public float playTime = 10.0f;
	/// <summary>
	/// The combo bar is never drawn below comboBarMin or above comboBarMax; comboTotal 0..100 is
	/// mapped linearly into that range.
	/// </summary>
	public float comboBarMin = 0.203f;
	public float comboBarMax = 0.952f;
	public string spotlightWords = "center,left,right";
	/// <summary>
	/// Row offsets into the effect tables: each rank starts a block of three entries, one per lane,
	/// so an offset plus a lane tag (0..2) picks one entry.
	/// </summary>
	enum EvalueBase { Bad = 0, Good = 3, VeryGood = 6, Excellent = 9, BounusTap = 12, BounusWait = 15, }
	/// <summary>
	/// Length of the ring buffer that records, frame by frame, whether a button was tapped during
	/// the bonus.
	/// </summary>
	private const int buttonWorkSize = 64;
	public UIRoot uiRoot;
	public GameSequence sequence;
	public UILabel labelScore;
	public UILabel labelCombo;
	public TweenPosition labelComboPosition;
	public TweenAlpha labelComboAlpha;
	public UILabel labelBonus;
	public UILabel labelBonusMultiplier;
	/// <summary>
	/// Sum of (3 - eval)^2 over every judged note during Normal; dataN counts those notes.
	/// </summary>
	public float sigmaSq = 0;
	public float dataN = 0;
	public int score = 0;
	public int combo = 0;
	/// <summary>
	/// Combo points toward the bonus, capped at 100; reaching exactly 100 in Normal starts the
	/// bonus.
	/// </summary>
	public int comboTotal = 0;
	public UISprite bonusTimeCounter;
	public UITweener bonusRage;
	[MultiTweeners]
	public UITweener bonusTimeTxtOutInOut;
	[MultiTweeners]
	public UITweener bonusTimeTxtOut;
	[MultiTweeners]
	public UITweener bonusTimeClockOutInOut;
	[MultiTweeners]
	public UITweener bonusTimeClockOut;
	[MultiTweeners]
	public UITweener headerObjInOutIn;
	[MultiTweeners]
	public UITweener headerObjOut;
	[MultiTweeners]
	public UITweener audienceObjOutInOut;
	[MultiTweeners]
	public UITweener audienceObjOut;
	public UITweener scoreTxtOut;
	public UIPlaySoundDelay bonusTimeTxtSound;
	[MultiPlaySounds]
	public UIPlaySoundDelay[] audienceObjSounds;
	public EvaluteTable evaluteTable = null;
	public ScoreTable scoreTable = null;
	public GameObject[] timingTextTable = null;
	public Transform timingTextRoot = null;
	public PlayUIEffects[] buttonEffectTable = null;
	public Transform buttonEffectRoot = null;
	public AudioSource audioSource;
	public LoadDancer dancers = null;
	public GameObject confetti = null;
	public QueueScore queueScore;
	public UIProgressBar comboBar;
	public GameObject[] spotlightTable = null;
	[SerializeField]
	public Renderers[] spotlightRenderers = null;
	public Transform spotlightRoot = null;
	public Renderer backgroundBoard;
	public UIWidget bonusUI = null;
	public AudienceData audience;
	public PercussionData percussion;
	public BonusDrawData bonusDrawData;
	public BounusSEData bounusSEData;
	public BounusData bonusData;
	public EvaluteData evaluteData;
	/// <summary>
	/// Seconds into the bonus before a screenshot is taken for a newly reached bonus level.
	/// </summary>
	public float capturedDelay = 0;
	[HideInInspector]
	public GameBonusLevel currentBonusLevel = GameBonusLevel.Normal;
	public bool isLoaded = false;
	public bool isBonusLoaded = false;
	private GameDancer[] gameDancers = null;
	private bool isDanceStart = false;
	private bool isEnd = false;
	private ParticleSystem mConfetti = null;
	private bool isStartBonusTimer = false;
	private float bonusTimer = 0;
	private GameDancer.DanceKind currentDanceKind;
	/// <summary>
	/// Ring buffer of per-frame tap flags; buttonIndex is the slot written most recently.
	/// </summary>
	private bool [] buttonWork;
	private int buttonIndex;
	private bool mButtonTouch = false;
	private float bonusNoteTimer = 0;
	private bool isCaptured = false;
	private int maxBonusLevel = 0;
	private float capturedDelayTimer = 0;
	private float waitingDanceEndTimer = 0;
	private float bgmTimer = 0;
	private bool isStartBgmTimer = false;
	public AudioSource audienceSE;
	
	protected static GameController mInstance = null;
	/// <summary>
	/// Returns the instance that Awake registered, or looks one up in the scene the first time it
	/// is read.
	/// </summary>
	public static GameController sharedInstance{
		get{
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(GameController)) as GameController;
				Debug.Log("FindObjectOfType<GameController");
			}
			return mInstance;
		}
	}
	
	/// <summary>
	/// Reading this returns whether a tap arrived since the last read and clears the flag, so each
	/// frame records at most one tap.
	/// </summary>
	private bool buttonTouch { get{
			bool b = mButtonTouch;
			mButtonTouch = false;
			return b;
		}}
	private void SetButtonTouch() {
		mButtonTouch = true;
	}
	
	/// <summary>
	/// Moves to the next slot first and wraps at 64, overwriting the oldest frame.
	/// </summary>
	private void SetButtonWork(bool flag) {
		buttonIndex = (buttonIndex+1)%buttonWorkSize;
		buttonWork[buttonIndex] = flag;
	}
	
	/// <summary>
	/// Counts the flagged frames in the buffer and scales by 30/64; for example, 16 tapped frames
	/// out of 64 give 7.5.
	/// </summary>
	private float averageButton { get{
			float s = 0;
			for (int i =0;i < buttonWorkSize;i++) {
				if (buttonWork[i]) s += 1.0f;
			}
			return s*30f/buttonWorkSize;
		}}
	
	/// <summary>
	/// Registers the singleton and allocates the tap buffer before any Start or Update runs.
	/// </summary>
	void Awake () {
		BuildInformation.Load ();
		isLoaded = false;
		mInstance = this;
		
		buttonWork = new bool[buttonWorkSize];
		Array.ForEach(buttonWork, delegate(bool x) {
			x = false;
		});
		buttonIndex = 0;
		
		CapturedInfo.CheckAndInitialize();
	}
	
	/// <summary>
	/// Resets round state and rewinds every bonus and header tween to its start, so the round opens
	/// with those UI parts at their initial pose.
	/// </summary>
	void Start () {
		sigmaSq = 0; dataN = 0;
		score = 0;
		combo = 0; comboTotal = 0;
		currentBonusLevel = GameBonusLevel.Normal;
		maxBonusLevel = 0; bgmTimer = 0; isStartBgmTimer = false;
		mConfetti = confetti.GetComponentInChildren<ParticleSystem>(); 
		DrawPercussion ();
		headerObjInOutIn.tweenFactor = 0;
		headerObjOut.tweenFactor = 0;
		bonusTimeClockOutInOut.tweenFactor = 0; bonusTimeClockOut.tweenFactor = 0;
		bonusTimeTxtOutInOut.tweenFactor = 0; bonusTimeTxtOut.tweenFactor = 0;
		audienceObjOutInOut.tweenFactor = 0; audienceObjOut.tweenFactor = 0;
		bonusRage.tweenFactor = 0;
	}
	
	/// <summary>
	/// Per frame: refresh labels, ease the combo bar, record a tap sample, advance the BGM clock,
	/// then run the current state's handler.
	/// </summary>
	void Update () {
		labelScore.text = score.ToString ( "#,##0" );
		labelBonus.text = bonusTimer.ToString ( "0" );
		labelBonusMultiplier.text = bonusMultiplier.ToString ( "x #,##0.#" );
		// For example, comboTotal 50 gives 0.5 * (0.952 - 0.203) + 0.203 = 0.5775.
		float targetComboBarValue = Mathf.Clamp01((float) comboTotal /100f) * (comboBarMax-comboBarMin)+comboBarMin;
		// Moves an eighth of the remaining gap per 1/30 second, so the bar eases toward its target
		// instead of jumping.
		float comboBarStep = (targetComboBarValue- comboBar.value)/(8.0f)*Time.deltaTime * 30.0f;
		comboBar.value += comboBarStep;
		
		SetButtonWork(buttonTouch);
		
		if (isStartBgmTimer) {
			bgmTimer += Time.deltaTime;
		}
		
		switch(sequence) {
		case GameSequence.Loading: Loading(); break;
		case GameSequence.Prepare: Prepare(); break;
		case GameSequence.Enter: Enter(); break;
		case GameSequence.DanceStart: DanceStart(); break;
		case GameSequence.Normal: Normal(); break;
		case GameSequence.WaitingDanceEnd: WaitingDanceEnd(); break;
		case GameSequence.BonusPrepare: BonusPrepare(); break;
		case GameSequence.BonusEnter: BonusEnter(); break;
		case GameSequence.Bonus: Bonus(); break;
		case GameSequence.BonusLeave: BonusLeave(); break;
		case GameSequence.DanceEnd: DanceEnd(); break;
		case GameSequence.Totalize: Totalize(); break;
		case GameSequence.Evalute0: Evalute0(); break;
		case GameSequence.Evalute1: Evalute1(); break;
		case GameSequence.Evalute2: Evalute2(); break;
		}
	}
	
	/// <summary>
	/// Takes at most one screenshot until isCaptured is cleared again; Enter and BonusPrepare clear
	/// it.
	/// </summary>
	private void Capture() {
		if (!isCaptured) {
			isCaptured = true;
			string path = CapturedInfo.newFileName;
			Application.CaptureScreenshot (path);
			Debug.Log (CapturedInfo.currentAbsolutePath);
		}
	}
	
	/// <summary>
	/// isLoaded is set outside this class; until then the game stays in Loading.
	/// </summary>
	private void Loading() {
		if (!isLoaded) { return; }
		sequence = GameSequence.Prepare;
	}
	
	/// <summary>
	/// Caches the GameDancer component of each loaded dancer slot, skipping empty ones, and only
	/// the main dancer at index 0 plays its entrance.
	/// </summary>
	private void Prepare() {
		sequence = GameSequence.Enter;
				
		gameDancers = new GameDancer[dancers.dancers.Length];
		for (int i = 0;i < gameDancers.Length;i++) {
			if (dancers.dancers[i] == null) continue;
			gameDancers[i] = dancers.dancers[i].GetComponent<GameDancer>();
		}
		gameDancers [0].Enter ();
	}
	
	/// <summary>
	/// Waits until the main dancer's animator reaches the Idle state.
	/// </summary>
	private void Enter() {
		if (!gameDancers[0].IsName ("Idle")) return;
		
		isCaptured = false;
		sequence = GameSequence.DanceStart;
	}
	
	private bool isOverPlaying() {
		if (bgmTimer >= playTime) return true;
		return false;
	}
	
	/// <summary>
	/// Runs for one frame: starts the BGM and its clock from zero, picks a dance, lets notes flow,
	/// and captures the opening screenshot.
	/// </summary>
	private void DanceStart() {
		audioSource.volume = 1;
		audioSource.Play ();
		bgmTimer = 0; isStartBgmTimer = true;
		
		DrawDance ();
		queueScore.isStart = true;
		isDanceStart = false; isEnd = false;
		sequence = GameSequence.Normal;

		Capture();
	}
	
	/// <summary>
	/// The dancer starts dancing only once, after danceStart seconds; reaching playTime takes
	/// priority over starting a bonus.
	/// </summary>
	private void Normal() {
		if (!isDanceStart && bgmTimer >= danceStart) {
			isDanceStart = true;
			gameDancers [0].Dance (currentDanceKind);
		}
		if (isOverPlaying ()) {
			// isEnd guards against starting the fade coroutine twice; it also makes StartBonus do
			// nothing afterwards.
			if (!isEnd) StartCoroutine("FadeOut", new FadeParam(0.5f, new FadeCompletion(ToDanceEnd)));
			isEnd = true;
			queueScore.isStart = false;
			waitingDanceEndTimer = 0;
			sequence = GameSequence.WaitingDanceEnd;
		} else
		if (comboTotal == 100) {
			StartBonus ();
		}
	}
	
	/// <summary>
	/// Lowers the volume linearly to zero over param.time seconds; for example, volume 1 over 0.5 s
	/// drops by 2 per second. Then it calls the completion with this controller.
	/// </summary>
	private IEnumerator FadeOut(FadeParam param) {
		float delta = audioSource.volume / param.time;
		while (audioSource.volume > 0) {
			float v = audioSource.volume;
			v = Mathf.Max (v- delta * Time.deltaTime, 0);
			audioSource.volume = v;
			yield return null;
		}
		param.completion(this);
	}
	
	private void ToDanceEnd(UnityEngine.Object sender) {
	}
	
	/// <summary>
	/// Waits 0.5 s, the same length as the fade started in Normal, before stopping the audio and
	/// playing the closing animation.
	/// </summary>
	private void WaitingDanceEnd() {
		waitingDanceEndTimer += Time.deltaTime;
		if (waitingDanceEndTimer < 0.5f) return;
		audioSource.Stop ();
		sequence = GameSequence.DanceEnd;
		gameDancers [0].DanceEnd ();
		StartCoroutine("ResetRotation");
	}
	
	/// <summary>
	/// Leaves the state only after the DanceEnd animation is playing, then slides the header and
	/// score text out.
	/// </summary>
	private void DanceEnd() {
		if (!gameDancers [0].IsName ("DanceEnd")) return;
		
		sequence = GameSequence.Totalize;
		headerObjOut.tweenFactor = 0;
		scoreTxtOut.tweenFactor = 0;
		headerObjOut.PlayForward ();
		scoreTxtOut.PlayForward ();
	}
	
	/// <summary>
	/// Waits until isBonusLoaded is set outside this class after StartBonus requests the side
	/// dancers, then caches their components again, since they may have loaded after Prepare.
	/// </summary>
	private void BonusPrepare() {
		if (!isBonusLoaded) return;
		
		for (int i = 1;i < gameDancers.Length;i++) {
			if (dancers.dancers[i] == null) continue;
			gameDancers[i] = dancers.dancers[i].GetComponent<GameDancer>();
		}
		
		// The float passed with each message is handed to the side dancer's EnterLeft or
		// EnterRight handler.
		gameDancers[1].SendMessage ("EnterLeft", 0.25f);
		gameDancers[2].SendMessage ("EnterRight", 0.75f);
		sequence = GameSequence.BonusEnter;

		bonusNoteTimer = 0;
		capturedDelayTimer = 0;
		isCaptured = false;
	}
	
	private void BonusEnter() {
		if (!gameDancers[1].IsName("Idle") || gameDancers[2].IsName("Idle")) return;
		
		sequence = GameSequence.Bonus;
		
		// Special bonuses use the Wait pose set and every other level uses Tap; the third argument
		// is true for Level3 and above.
		GameDancer.BonusPoseKind pose = (currentBonusLevel == GameBonusLevel.Special)?
			GameDancer.BonusPoseKind.Wait1 : GameDancer.BonusPoseKind.Tap1;
		gameDancers[0].BonusPose (pose, "C.", (currentBonusLevel >= GameBonusLevel.Level3));
		gameDancers[1].BonusPose (pose, "L.", (currentBonusLevel >= GameBonusLevel.Level3));
		gameDancers[2].BonusPose (pose, "R.", (currentBonusLevel >= GameBonusLevel.Level3));
		
		gameDancers [0].SetScale (1);
		gameDancers [1].SetScale (1);
		gameDancers [2].SetScale (1);
	}
	
	/// <summary>
	/// Every bonusData.interval seconds, adds one bonus scoring tick and spawns a note on each of
	/// the three dancers.
	/// </summary>
	private void CreateBonusNote() {
		bonusNoteTimer += Time.deltaTime;
		if (bonusNoteTimer < bonusData.interval) return;
		// The score gain is the multiplier for the current level times bonusBase.
		bonusNoteTimer = 0; score += (int)(scoreTable.multipliers[(int)currentBonusLevel] * scoreTable.bonusBase);
		for (int i = 0;i < 3;i++) {
			Vector3 begin = gameDancers[i].animator.GetBoneTransform(HumanBodyBones.Spine).position;
			Vector3 end = gameDancers[i].animator.GetBoneTransform(HumanBodyBones.Head).position;
			// A random point between spine and head, pushed 0.1 along z.
			float rate = UnityEngine.Random.Range(bonusData.rate.min, bonusData.rate.max);
			Vector3 pos = Vector3.Lerp(begin, end, rate);
			pos.z += 0.1f;
			GameObject newGo = GameObject.Instantiate(bonusData.prefabBonusNote, pos, Quaternion.identity) as GameObject;
			var renderers = newGo.GetComponentsInChildren<Renderer>();
			if (renderers == null || renderers.Length == 0) return;
			for (int j = 0;j < renderers.Length;j++) {
				// Only materials whose name starts with BonusNoteCopper are swapped, using the
				// material at the current level's value minus one.
				if (renderers[j].material.name.StartsWith("BonusNoteCopper")) 
					renderers[j].material = bonusData.materials[(int)currentBonusLevel-1];
			}
		}
	}
	
	/// <summary>
	/// Maps the tap rate to a dancer scale. At or below 0.25 it gives 0; up to 1 it ramps linearly
	/// (0.625 gives 0.5); up to 5 it gives 1; above that, 2.
	/// </summary>
	private float GetScale() {
		var ab = averageButton;
		if (ab <= 0.25f) return 0;
		else if (ab <= 1) return (ab - 0.25f)/0.75f;
		else if (ab <= 5) return 1;
		else return 2;
	}
	
	/// <summary>
	/// comboTotal is kept at zero throughout the bonus, so the bonus cannot re-trigger and the
	/// combo starts fresh afterwards.
	/// </summary>
	private void Bonus() {
		comboTotal = 0;
		float scale = GetScale ();
		capturedDelayTimer += Time.deltaTime;
		// Captures once the delay has passed and the current level is higher than any level
		// captured this round.
		if (capturedDelayTimer > capturedDelay && maxBonusLevel < (int)currentBonusLevel) {
			maxBonusLevel = (int)currentBonusLevel;
			Capture();
		}
		// Only dancers in, or moving into, a state tagged BDance follow the tap-driven scale; the
		// others are held at 1.
		for (int i = 0;i < gameDancers.Length;i++) {
			if (gameDancers[i].IsTag ("BDance") || gameDancers[i].IsTransitionTo ("BDance")) {
				gameDancers[i].SetScale (scale, true);	
			}
			else gameDancers[i].SetScale (1);
		}
		// Bonus notes appear only while the tap rate scale is above 0.5.
		if (scale > 0.5f) CreateBonusNote();		
		bool isOverPlaying = this.isOverPlaying ();
		// The bonus ends when its timer runs out, or, after playTime has passed, once fewer than 7
		// seconds are left.
		if (bonusTimer <= 0.0f || (bonusTimer < 7 && isOverPlaying != false)) {
			sequence = GameSequence.BonusLeave;
			currentBonusLevel = GameBonusLevel.Normal;
			bonusMultiplier = 1.0f;
			gameDancers [0].Dance (currentDanceKind);
			gameDancers [0].SetScale (1);
			gameDancers [1].LeaveLeft ();
			gameDancers [2].LeaveRight ();
			StartCoroutine("LightTurnOff", new LightParam(0.2f, 0.5f, 0));
			StartCoroutine("ComboBarTurnOn", 0.2f);
			// If the song is also over, stop the delayed audience sounds, disable the in-out
			// tweens and play the exit tweens from the start, so the header and bonus UI leave
			// together.
			if (isOverPlaying) {
				PlayOneShotDelay.isStop = true;
				audienceSE.Stop();
				headerObjInOutIn.enabled = false;
				bonusTimeClockOutInOut.enabled = false;
				bonusTimeTxtOutInOut.enabled = false;
				audienceObjOutInOut.enabled = false;
				headerObjOut.tweenFactor = 0; 
				bonusTimeClockOut.tweenFactor = 0;
				bonusTimeTxtOut.tweenFactor = 0;
				audienceObjOut.tweenFactor = 0;
				headerObjOut.PlayForward();
				bonusTimeClockOut.PlayForward();
				bonusTimeTxtOut.PlayForward();
				audienceObjOut.PlayForward();
			}
		}
		// The countdown waits until the bonus clock's entry tween is almost finished, so the
		// player sees the full time first.
		if (!isStartBonusTimer) {
			if (bonusTimeClockOutInOut.tweenActualFactor >= 0.999f) isStartBonusTimer = true;
			return;
		}
		bonusTimer -= Time.deltaTime;
		// For example, 5 s left of a 10 s bonus fills half the clock.
		bonusTimeCounter.fillAmount = bonusTimer / bonusTime;
	}
	
	/// <summary>
	/// Hides each side dancer as soon as its Leave animation has ended, and returns to Normal only
	/// once both have.
	/// </summary>
	private void BonusLeave() {
		var b1 = gameDancers[1].IsName ("Leave") && gameDancers[1].IsEnd();
		var b2 = gameDancers[2].IsName ("Leave") && gameDancers[2].IsEnd();
		
		if (b1) gameDancers [1].Hide ();
		if (b2) gameDancers [2].Hide ();
		if (b1 && b2) {
			gameDancers[0].SetScale (1);
			sequence = GameSequence.Normal;	
			queueScore.DoneNote();
		}
	}
	
	/// <summary>
	/// Lower mean squared deviation gives more stars. A run of all excellents (mean 0) matches only
	/// the last entry, giving 5; all expired notes (mean 9) give 0; all very-goods (mean 1) give 3.
	/// With no judged notes it returns 0.
	/// </summary>
	private int GetStar() {
		if (dataN <= 0) return 0;
		float sigmaSqPerN = sigmaSq / dataN;
		for (int i =0;i < starTable.Length;i++) {
			if (sigmaSqPerN >= starTable[i])  {
				return i;
			}
		}
		return 0;
	}
	
	private void Totalize() {
		sequence = GameSequence.Evalute0;

		evaluteData.gameEndScene.score = score;
		// Rounds the score up to the next thousand, then multiplies by 10; for example, 12,345
		// gives 13 * 10 = 130, and 0 gives 0.
		evaluteData.gameEndScene.seed = (score+999)/1000*10;
		evaluteData.gameEndScene.star = GetStar();
		
		evaluteData.gameEndScene.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Each Evalute state waits for the end screen to reach a given panel before it advances.
	/// </summary>
	private void Evalute0() {
		if (evaluteData.gameEndScene.ges.shownPanel == GameEndSystem.ShownPanel.Kinomi ) {
			sequence = GameSequence.Evalute1;
		}
	}
	
	private void Evalute1() {
		if (evaluteData.gameEndScene.ges.shownPanel == GameEndSystem.ShownPanel.Kinomi ) {
			sequence = GameSequence.Evalute2;
			// Below 5 stars plays the first crowd reaction; 5 stars adds confetti and the second
			// dancer evaluation.
			if (evaluteData.gameEndScene.star < 5) {
				NGUITools.PlaySound(evaluteData.audienceHum0);
				gameDancers[0].Evalute (GameDancer.EvalueKind.Evalute0);
			}
			else {
				NGUITools.PlaySound(evaluteData.audienceHum1);
				mConfetti.Play();
				gameDancers[0].Evalute (GameDancer.EvalueKind.Evalute1);
			}
		}
	}
	
	private void Evalute2(){
		if (evaluteData.gameEndScene.ges.shownPanel == GameEndSystem.ShownPanel.Banner ) {
			sequence = GameSequence.End;
		}
	}
	
	/// <summary>
	/// Turns the main dancer halfway toward facing 180 degrees each frame, then snaps once it is
	/// within 1 degree.
	/// </summary>
	private IEnumerator ResetRotation() {
		Quaternion targetRotation = Quaternion.Euler (0, 180, 0);
		var transform = gameDancers [0].animator.gameObject.transform;
		Quaternion rotation = transform.rotation;
		do {
			rotation = Quaternion.Slerp(rotation, targetRotation, 0.5f);
			transform.rotation = rotation;
			yield return null;
		} while (Quaternion.Angle(targetRotation, rotation) > 1.0f);
		transform.rotation = targetRotation;
	}
	
	/// <summary>
	/// Shows spotlight param.index with its tint alpha at 0, ramps the alpha to 1 over param.time,
	/// and finishes at exactly 1 even when time is 0.
	/// </summary>
	private IEnumerator SpotlightFadeIn(LightParam param) {
		spotlightTable[param.index].SetActive (true);
		
		var renderers = spotlightRenderers[param.index].renderers;
		Material[] mats = new Material[renderers.Length];
		Color[] colors = new Color[renderers.Length];
		
		for (int i = 0;i < mats.Length;i++) {
			// Each renderer's tint color is stored so that only alpha changes during the fade.
			mats[i] = renderers[i].material;
			colors[i] = mats[i].GetColor ("_TintColor");
			mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, 0));
		}
		spotlightTable[param.index].SetActive (true);

		if (param.time > 0) {
			float l = 0;
			float delta = 1.0f / param.time;
			while (param.time > 0) {
				param.time -= Time.deltaTime;
				l = Mathf.Min(l + delta * Time.deltaTime, 1);
				for (int i = 0;i < mats.Length;i++) {
					mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, l));
				}
				yield return null;
			}
		}
		for (int i = 0;i < mats.Length;i++) {
			mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, 1));
		}
	}

	/// <summary>
	/// Mirror of SpotlightFadeIn: alpha goes from 1 to 0 over param.time, then the spotlight object
	/// is deactivated.
	/// </summary>
	private IEnumerator SpotlightFadeOut(LightParam param) {
		spotlightTable[param.index].SetActive (true);
		
		var renderers = spotlightRenderers[param.index].renderers;
		Material[] mats = new Material[renderers.Length];
		Color[] colors = new Color[renderers.Length];
		
		for (int i = 0;i < mats.Length;i++) {
			mats[i] = renderers[i].material;
			colors[i] = mats[i].GetColor ("_TintColor");
			mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, 1));
		}

		if (param.time > 0) {
			float l = 1;
			float delta = 1.0f / param.time;
			while (param.time > 0) {
				param.time -= Time.deltaTime;
				l = Mathf.Max(l - delta * Time.deltaTime, 0);
				for (int i = 0;i < mats.Length;i++) {
					mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, l));
				}
				yield return null;
			}
		}
		for (int i = 0;i < mats.Length;i++) {
			mats[i].SetColor ("_TintColor", new Color(colors[i].r, colors[i].g, colors[i].b, 0));
		}
		spotlightTable[param.index].SetActive (false);
	}

	/// <summary>
	/// Dims the background from 1 down to param.brightness over param.time, then fades in the three
	/// spotlights one after another, 0.25 s each.
	/// </summary>
	private IEnumerator LightTurnOn (LightParam param) {
		var mat = backgroundBoard.material;		
		if (param.time > 0) {
			float br = 1;
			float delta = (1 - param.brightness)/param.time;
			while(param.time > 0) {
				param.time -= Time.deltaTime;
				br = Mathf.Max(br - delta * Time.deltaTime, param.brightness);
				mat.SetColor("_Color", new Color(br, br, br));
				yield return null;
			}
		}
		mat.SetColor("_Color", new Color(param.brightness, param.brightness, param.brightness));

		yield return StartCoroutine(SpotlightFadeIn(new LightParam (0.25f, 1.0f, 0)));
		yield return StartCoroutine(SpotlightFadeIn(new LightParam (0.25f, 1.0f, 1)));
		yield return StartCoroutine(SpotlightFadeIn(new LightParam (0.25f, 1.0f, 2)));
	}
	
	/// <summary>
	/// Advances all three spotlight fade-outs by hand in the same frames so they run in parallel,
	/// waits 0.25 s, then brightens the background from param.brightness back to white.
	/// </summary>
	private IEnumerator LightTurnOff (LightParam param) {
		var it0 = SpotlightFadeOut(new LightParam(0.25f, 1, 0));
		var it1 = SpotlightFadeOut(new LightParam(0.25f, 1, 1));
		var it2 = SpotlightFadeOut(new LightParam(0.25f, 1, 2));
		bool isRunning = false;
		do {
			isRunning = false;
			isRunning |= it0.MoveNext();
			isRunning |= it1.MoveNext();
			isRunning |= it2.MoveNext();
			yield return null;
		} while (isRunning);
		yield return new WaitForSeconds(0.25f);
		var mat = backgroundBoard.material;		
		if (param.time > 0) {
			float br = param.brightness;
			float delta = (1 - param.brightness)/param.time;
			while(param.time > 0) {
				param.time -= Time.deltaTime;
				br = Mathf.Min(br + delta * Time.deltaTime, 1);
				mat.SetColor("_Color", new Color(br, br, br));
				yield return null;
			}
		}
		mat.SetColor("_Color", Color.white);
		
	}
	
	/// <summary>
	/// Cross-fades over the given time: the combo bar goes to full alpha while the bonus UI fades
	/// out.
	/// </summary>
	IEnumerator ComboBarTurnOn (float time) {
		if (time > 0) {
			float alpha = 0;
			float delta = 1.0f/time;
			while (time > 0) {
				time -= Time.deltaTime;
				alpha = Mathf.Min(alpha+delta*Time.deltaTime, 1);
				comboBar.alpha = alpha;
				bonusUI.alpha = 1 - alpha;
				yield return null;
			}
		}
		comboBar.alpha = 1;
	}
	
	/// <summary>
	/// Reverse of ComboBarTurnOn: ends with the combo bar hidden and the bonus UI fully shown.
	/// </summary>
	IEnumerator ComboBarTurnOff (float time) {
		if (time > 0) {
			float alpha = 1;
			float delta = 1.0f/time;
			while (time > 0) {
				time -= Time.deltaTime;
				alpha = Mathf.Max(alpha-delta*Time.deltaTime, 0);
				comboBar.alpha = alpha;
				bonusUI.alpha = 1 - alpha;
				yield return null;
			}
		}
		comboBar.alpha = 0;
		bonusUI.alpha = 1;
	}
	
	/// <summary>
	/// Enters BonusPrepare unless the song has already ended: it draws the audience and bonus
	/// level, resets the bonus timer and combo, dims the lights, starts the entry tweens and
	/// sounds, and asks the dancer loader for side dancers.
	/// </summary>
	public void StartBonus() {
		if (isEnd) return;
		sequence = GameSequence.BonusPrepare;
		
		DrawAudience ();
		DrawBonus ();
		bonusMultiplier = scoreTable.multipliers [(int)currentBonusLevel];
		
		queueScore.UpdateBonusNote();
				
		isStartBonusTimer = false;
		bonusTimer = bonusTime;
		combo = 0;
		
		StartCoroutine("LightTurnOn", new LightParam(0.2f, 0.5f, 0));
		
		headerObjInOutIn.tweenFactor = 0;
		bonusTimeClockOutInOut.tweenFactor = 0;
		bonusTimeTxtOutInOut.tweenFactor = 0;
		audienceObjOutInOut.tweenFactor = 0;
		bonusRage.tweenFactor = 0;
		
		headerObjInOutIn.PlayForward();
		bonusTimeClockOutInOut.PlayForward();
		bonusTimeTxtOutInOut.PlayForward();
		audienceObjOutInOut.PlayForward();
		bonusRage.PlayForward();

		bonusTimeTxtSound.Play ();
		
		for (int i = 0;i < audienceObjSounds.Length;i++) {
			// audienceSE keeps the source returned by the last Play call; Bonus stops it if the
			// song ends during the bonus.
			audienceSE = audienceObjSounds[i].Play();
		}
		isBonusLoaded = false;
		dancers.SendMessage("SetLoadDancerSide");
	}
	
	/// <summary>
	/// One random number picks both the side sprite and the center sprite. For example, with 2 side
	/// names, 3 in group A and 2 in group B, r runs 0..9; r=7 gives side 1, then r=3 falls past
	/// group A and becomes index 0 of group B or C.
	/// </summary>
	public void DrawAudience() {
		int sideCount = audience.sideNames.Length;
		int centerGroupACount = audience.centerGroupANames.Length;
		int centerGroupBCount = audience.centerGroupBNames.Length;
		int r = UnityEngine.Random.Range(0, (sideCount) * (centerGroupACount + centerGroupBCount));
		audience.side.spriteName = audience.sideNames[r % sideCount];
		r /= sideCount;
		if (r < centerGroupACount) {
			audience.center.spriteName = audience.centerGroupANames[r];
			return;
		}
		r -= centerGroupACount;
		
		// rare is a percentage drawn between audience.rate.min and max; a roll under it uses group
		// C. Group C is indexed with the group B position, so it needs at least as many names as
		// group B.
		var rare = UnityEngine.Random.Range(audience.rate.min, audience.rate.max);
		if (UnityEngine.Random.Range(0.0f, 100.0f) < rare) {
			audience.center.spriteName = audience.centerGroupCNames[r];
		} else {
			audience.center.spriteName = audience.centerGroupBNames[r];
		}
	}
	
	/// <summary>
	/// Picks a left, center and right percussion button with one random number, like DrawAudience.
	/// The last center entry is left out of the draw unless the named character is unlocked.
	/// </summary>
	public void DrawPercussion() {
		bool isOpenedNyarth = AppDataManager.sharedInstance.isOpenedCharacter("Nyarth0000");
		int leftCount = percussion.groupL.Length;
		int centerCount = (percussion.groupC.Length) - ((isOpenedNyarth)?0:1);
		int rightCount = percussion.groupR.Length;
		// With 3 left, 2 center and 4 right, r runs 0..23; r % 3 picks left, then (r / 3) % 2
		// picks center, and r / 6 picks right.
		int r = UnityEngine.Random.Range(0, leftCount * centerCount * rightCount);
		string charKey = LoadDancer.GetCharacterKey();
		// Turns the current character key into a button name: strips a leading "AD" and all
		// digits, lowercases, capitalizes the first letter and prefixes "btn_". For example,
		// "ADfoo12" gives "btn_Foo".
		string btnKey = Regex.Replace(charKey, "^AD|[0-9]", string.Empty).ToLower();
		btnKey = "btn_" + Char.ToUpper(btnKey[0]) + btnKey.Substring(1);
		int index = Array.IndexOf<string>(percussion.groupL, btnKey);
		// A button matching the character is always chosen in its group; otherwise the random pick
		// is used.
		index = (index >= 0)? index : r % leftCount;
		percussion.left.spriteName = percussion.groupL[index];
		percussion.soundL.audioClip = percussion.clipL[index];
		r /= leftCount;
		index = Array.IndexOf<string>(percussion.groupC, btnKey);
		index = (index >= 0)? index : r % centerCount;
		percussion.center.spriteName = percussion.groupC[index];
		percussion.soundC.audioClip = percussion.clipC[index];
		r /= centerCount;
		index = Array.IndexOf<string>(percussion.groupR, btnKey);
		index = (index >= 0)? index : r;
		percussion.right.spriteName = percussion.groupR[index];
		percussion.soundR.audioClip = percussion.clipR[index];
	}
	
	/// <summary>
	/// Rolls 0..100 once and walks cumulative bands. Special applies only if the main character is
	/// in specialCenter, and Level3 only if it is not in onlyOneDancer. For example, with rates 5,
	/// 10 and 30, a listed character rolling 12 falls to 7 and gets Level3, and an unlisted one
	/// rolling 12 gets Level2.
	/// </summary>
	public void DrawBonus() {
		var rare = UnityEngine.Random.Range(0.0f, 100.0f);
		int index = Array.IndexOf<string>(bonusDrawData.specialCenter, dancers.mainCharacterKey);
		if (index >= 0) {
			if (rare < bonusDrawData.specialRate) {
				currentBonusLevel = GameBonusLevel.Special;
				return;
			}
			else {
				rare -= bonusDrawData.specialRate;
			}
		}
		index = Array.IndexOf<string>(bonusDrawData.onlyOneDancer, dancers.mainCharacterKey);
		if (index < 0) {
			if (rare < bonusDrawData.level3Rate) {
				currentBonusLevel = GameBonusLevel.Level3;
				return;
			}
			else {
				rare -= bonusDrawData.level3Rate;
			}
		}
		if (rare < bonusDrawData.level2Rate) {
			currentBonusLevel = GameBonusLevel.Level2;
		}
		else {
			currentBonusLevel = GameBonusLevel.Level1;
		}
	}
	
	public void DrawDance() {
		// The integer Range excludes its upper bound, so this picks dance kind 0, 1 or 2.
		currentDanceKind = (GameDancer.DanceKind)UnityEngine.Random.Range(0, 3);
	}
	
	private void ShowEvalute(int index) {
		var ta = timingTextTable [index].GetComponent<TweenAlpha> ();
		ta.ResetToBeginning ();
		ta.PlayForward ();
	}

	/// <summary>
	/// Shows the combo count and slides the label so its right edge tracks the digit count; for
	/// example, "12" gives x = -294 + 116 = -178.
	/// </summary>
	public void ShowCombo(int c) {
		string newStr = c.ToString ( "#,##0" );
		float px = -294 + 58 * newStr.Length;
		int oldLen = labelCombo.text.Length;
		labelCombo.text = newStr;
		labelComboPosition.to.x = px;
		if (!labelComboPosition.enabled && !labelComboAlpha.enabled) {
			labelComboPosition.tweenFactor = 0;
			labelComboPosition.PlayForward ();
		} else if (oldLen != newStr.Length) {
			var v = labelComboPosition.transform.position;
			var f = (v.x - labelComboPosition.from.x) / (px - labelComboPosition.from.x);
			labelComboPosition.tweenFactor = f;
			labelComboPosition.Sample (f, false);
			labelComboPosition.PlayForward ();
		}
		// Rewinding the alpha tween to 0 each call keeps the label visible for as long as hits
		// keep coming.
		labelComboAlpha.tweenFactor = 0;
		labelComboAlpha.Sample (0, false);
	}
	
	public void ShowButtonEffects(int index) {
		var effect = buttonEffectTable [index];
		if (effect == null) return;
		effect.ResetToBeginning();
		effect.PlayForward();
	}
	
	/// <summary>
	/// Only notes judged during Normal count toward the star rating; eval 3 adds 0, 2 adds 1, 1
	/// adds 4 and 0 adds 9.
	/// </summary>
	public void AddSigmaSq(float eval) {
		if (sequence != GameSequence.Normal) return;
		var deviation = 3-eval;
		sigmaSq += (deviation* deviation);
		dataN++;
	}
	
	/// <summary>
	/// option.tag is the lane. Its value must index queueScore.allNotes and is added to an
	/// EvalueBase offset to choose a timing text and button effect.
	/// </summary>
	public void OnClick(UnityEngine.Object sender) {
		var eb = EvalueBase.Bad;
		var option = sender as OptionTag;
		if (option == null || option.tag < 0 || queueScore.allNotes.Length <= option.tag) return;
		
		// During the bonus a click only records a tap for the tap rate and plays the bonus-tap
		// effect.
		if (sequence == GameSequence.Bonus) {
			SetButtonTouch();
			ShowButtonEffects((int)EvalueBase.BounusTap + option.tag);
			return;
		}
		if (sequence != GameSequence.Normal) return;
		
		if (queueScore.allNotes[option.tag].Count <= 0) {
			ShowButtonEffects(((int)eb) + option.tag);
			return;
		}
		var firstNote = queueScore.allNotes [option.tag].First.Value;
		// Distance between the lane's oldest note and its hit position. Beyond outOfRange the note
		// is left alone; beyond goodOfRange it is destroyed but judged bad and the combo resets.
		var range = Mathf.Abs (firstNote.position - firstNote.offsetPosition);
		if (range > evaluteTable.outOfRange) {
			ShowButtonEffects ((int)eb + option.tag);
			return;
		}
		firstNote.SendMessage ("DestroyNote");
		if (range > evaluteTable.goodOfRange) {
			combo = 0;
			ShowEvalute (((int)eb) + option.tag);
			ShowButtonEffects (((int)eb) + option.tag);
			AddSigmaSq (1);
			return;
		}
		// The multiplier comes from the bonus level stored on the clicked button, not from
		// currentBonusLevel.
		var multiplier = scoreTable.multipliers [(int)option.bonusLevel];
		if (range > evaluteTable.veryGoodOfRange) {
			eb = EvalueBase.Good;
			score += (int)(scoreTable.good * multiplier);
			AddSigmaSq (1);
		} else if (range > evaluteTable.excellentOfRange) {
			score += (int)(scoreTable.veryGood * multiplier);
			eb = EvalueBase.VeryGood;
			AddSigmaSq (2);
		} else {
			score += (int)(scoreTable.excellent * multiplier);
			eb = EvalueBase.Excellent;
			AddSigmaSq (3);
		}
		
		// The first hit in a chain adds nothing and each later hit adds one less than the chain
		// length. Five hits in a row add 0+1+2+3+4 = 10, and the 15th hit brings 91 to the 100
		// cap.
		combo++;
		var increaseCombo = ((combo <= 0) ? 0 : combo-1);
		comboTotal = Mathf.Min(comboTotal+increaseCombo, 100);
		if (increaseCombo > 0) ShowCombo (increaseCombo);
		ShowEvalute (((int)eb) + option.tag);
		ShowButtonEffects (((int)eb) + option.tag);
		if (comboTotal == 100) NGUITools.PlaySound (bounusSEData.comboFull);
	}

	/// <summary>
	/// Called for a note that was not hit in time: resets the combo, shows the bad text for that
	/// lane and records eval 0.
	/// </summary>
	public void DestroySelf(UnityEngine.Object sender) {
		var option = sender as OptionTag;
		if (option == null || option.tag < 0 || queueScore.allNotes.Length <= option.tag) return;
		
		var eb = EvalueBase.Bad;
		combo = 0;
		ShowEvalute (((int)eb) + option.tag);
		AddSigmaSq (0);
		return;
	}
	
	/// <summary>
	/// Returns the first entry that matches, so list order decides ties. A '^' entry must be a
	/// prefix of word; any other entry may appear anywhere in it. It returns -1 if nothing matches.
	/// </summary>
	public int IndexOf(string [] list, string word) {
		for (int i = 0;i < list.Length;i++) {
			if (list[i][0] == '^') {
				if (word.IndexOf(list[i].Substring(1)) == 0) return i;
			} else {
				if (word.Contains(list[i])) return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Builds the lane-by-rank table from a two-level hierarchy: each child of the root names a
	/// lane, and each grandchild names a rank. For example, child "Blue" (lane 2) with grandchild
	/// "x_good" (rank 1) lands at 2 + 1 * 3 = 5, the Good offset plus lane 2.
	/// </summary>
	public void SetTimingText() {
		var ws0 = timingTextWords0.ToLower().Split (',');
		var ws1 = timingTextWords1.ToLower().Split (',');
		timingTextTable = new GameObject[ws0.Length*ws1.Length];
		
		for (int i =0;i < timingTextRoot.childCount;i++) {
			var c = timingTextRoot.GetChild(i);
			int j = IndexOf (ws0, c.name.ToLower());
			if (j < 0) continue;
			for (int k = 0;k < c.childCount;k++) {
				var c2 = c.GetChild(k);
				int l = IndexOf (ws1, c2.name.ToLower());
				if (l < 0) continue;
				timingTextTable[j+l*ws0.Length] = c2.gameObject;
			}
		}
	}
	
	/// <summary>
	/// Same layout as SetTimingText, with six ranks, so the slots line up with EvalueBase including
	/// the two bonus rows.
	/// </summary>
	public void SetButtonEffect() {
		var ws0 = buttonEffectWords0.ToLower().Split (',');
		var ws1 = buttonEffectWords1.ToLower().Split (',');
		buttonEffectTable = new PlayUIEffects[ws0.Length*ws1.Length];
		
		for (int i =0;i < buttonEffectRoot.childCount;i++) {
			var c = buttonEffectRoot.GetChild(i);
			int j = IndexOf (ws0, c.name.ToLower());
			if (j < 0) continue;
			for (int k = 0;k < c.childCount;k++) {
				var c2 = c.GetChild(k);
				int l = IndexOf (ws1, c2.name.ToLower());
				if (l < 0) continue;
				buttonEffectTable[j+l*ws0.Length] = c2.gameObject.GetComponent<PlayUIEffects>();
			}
		}
	}
	
	/// <summary>
	/// Each spotlight is switched on briefly while its renderers are collected, because
	/// GetComponentsInChildren without arguments skips inactive objects; it is then switched off
	/// until a fade shows it.
	/// </summary>
	public void SetSpotlight() {
		var ws = spotlightWords.ToLower().Split (',');
		spotlightTable = new GameObject[ws.Length];
		spotlightRenderers = new Renderers[ws.Length];
		
		for (int i =0;i < spotlightRoot.childCount;i++) {
			var c = spotlightRoot.GetChild(i);
			int j = IndexOf (ws, c.name.ToLower());
			if (j < 0) continue;
			spotlightTable[j] = c.gameObject;
			c.gameObject.SetActive(true);
			spotlightRenderers[j] = new Renderers();
			spotlightRenderers[j].renderers = c.GetComponentsInChildren<Renderer>();
			c.gameObject.SetActive(false);
		}
	}
}
