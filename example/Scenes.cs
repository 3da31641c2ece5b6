// The start: one builder per scene the game loads by name, making what that scene's scripts look up, as the Unity scene holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Maps each scene name given to Player.LoadScene to the builder that creates that scene's
	/// objects. Credit, Shop and webMovie share one shape: their script plus a back button.
	/// </summary>
	public static void RegisterAll()
	{
		Player.RegisterScene("Main", Boot);
		Player.RegisterScene("Title", Title);
		Player.RegisterScene("Lottery", Lottery);
		Player.RegisterScene("Tutorial", Tutorial);
		Player.RegisterScene("Option", Option);
		Player.RegisterScene("Select", Select);
		Player.RegisterScene("Game", Game);
		Player.RegisterScene("Credit", () => Back(Script<CreditScene>()));
		Player.RegisterScene("Shop", () => Back(Script<ShopScene>()));
		Player.RegisterScene("webMovie", () => Back(Script<webMovieScene>()));
	}

	// ---- small makers ----
	public static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		// Creates a named object and parents it with SetParent(..., false), so its local values
		// are kept. The listed component types are added in order, and a null parent leaves the
		// object at the root.
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// A new child object with one component, returned as that component.
	/// </summary>
	static T Add<T>(string name, GameObject parent) where T : Component { return Obj(name, parent).AddComponent<T>(); }

	/// <summary>
	/// Deactivates and returns the object, so a creation can be wrapped inline.
	/// </summary>
	static GameObject Off(GameObject go) { go.SetActive(false); return go; }

	/// <summary>
	/// A root-level object named after the script's type: Script&lt;TitleScene&gt;() makes an
	/// object called TitleScene.
	/// </summary>
	static T Script<T>() where T : Component { return Add<T>(typeof(T).Name, null); }

	// "UI Root" with its "UITop"; returns UITop.
	static GameObject Root() { return Obj("UITop", Obj("UI Root", null, typeof(UIRoot), typeof(UIPanel))); }

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel l = Add<UILabel>(name, parent);
		// The text defaults to empty; a scene script or Localize00.setNGUIText can fill it in
		// later by the label's object name.
		l.text = text;
		return l;
	}

	static UISprite Sprite(string name, GameObject parent, UIAtlas atlas, string sprite)
	{
		UISprite s = Add<UISprite>(name, parent);
		s.atlas = atlas;
		s.spriteName = sprite;
		return s;
	}

	static UIButton Button(string name, GameObject parent, UIAtlas atlas, EventDelegate.Callback click, string sprite = null)
	{
		// Without an explicit sprite, the name after the six-character button prefix gives the
		// sprite: buttonStart becomes btn_start@2x. A name without that prefix needs an explicit
		// sprite, as PokeGetOKBtn_Sprite has. A null click leaves onClick empty.
		UIButton b = Sprite(name, parent, atlas, sprite ?? "btn_" + name.Substring(6).ToLower() + "@2x").gameObject.AddComponent<UIButton>();
		if (click != null) EventDelegate.Add(b.onClick, click);
		return b;
	}

	// An NGUI atlas: an asset outside the scene whose material is named after the atlas texture.
	static UIAtlas Atlas(string texture)
	{
		// The atlas object is inactive, so neither GameObject.Find nor the dump sees it; only the
		// sprites that reference it use it.
		UIAtlas a = Off(Obj(texture, null)).AddComponent<UIAtlas>();
		a.spriteMaterial = Mat(texture);
		return a;
	}

	public static Material Mat(string name)
	{
		// Activator is called with nonPublic true, which also reaches a non-public parameterless
		// constructor.
		Material m = (Material)Activator.CreateInstance(typeof(Material), true);
		m.name = name;
		return m;
	}

	/// <summary>
	/// Paths are relative to Resources/Sound, such as SE/ followed by a clip name.
	/// </summary>
	static AudioClip Clip(string path) { return Resources.Load<AudioClip>("Sound/" + path); }

	static T Tween<T>(GameObject go, float duration) where T : UITweener
	{
		T t = go.AddComponent<T>();
		t.duration = duration;
		// Tweens are added disabled, so nothing animates until scene code plays them.
		t.enabled = false;
		return t;
	}

	static TweenAlpha Fade(GameObject go, float from, float to, float duration = 0.5f)
	{
		// A disabled alpha tween from one value to another, lasting half a second unless a
		// duration is given.
		TweenAlpha t = Tween<TweenAlpha>(go, duration);
		t.from = from;
		t.to = to;
		return t;
	}

	// ---- scenes ----
	static void Boot()
	{
		// The boot scene: the progress bar and the two labels are created under UITop before
		// MainScene is added.
		GameObject top = Root();
		Obj("Progress Bar", top, typeof(UIProgressBar));
		Label("MainScene_percentage_Label", top);
		Label("MainScene_txt_Label", top);
		Script<MainScene>();
	}

	static void Title()
	{
		GameObject top = Root();
		UIAtlas atlas = Atlas("UICommonAtlas");
		TitleScene s = Script<TitleScene>();
		// First_Panel and the PokeGet popup start inactive, while the three main buttons call
		// TitleScene's handlers.
		Off(Obj("First_Panel", top, typeof(UIPanel)));
		GameObject get = Off(Sprite("PokeGet_Sprite", top, atlas, "pokeget_bg@2x").gameObject);
		// The popup's OK button gets no click callback here.
		Button("PokeGetOKBtn_Sprite", get, atlas, null, "btn_ok@2x");
		Button("buttonStart", top, atlas, s.onStartButton);
		Button("buttonLottery", top, atlas, s.onLotteryButton);
		Button("buttonOption", top, atlas, s.onOptionButton);
		Label("Title_OdopokeID_Label", top);
		Label("Title_Version_Label", top);
	}

	static void Lottery()
	{
		GameObject top = Root();
		LotteryScene s = Script<LotteryScene>();
		// The animated objects sit at the scene root, outside UI Root; only the joined-character
		// label is placed under UITop.
		s.hoopa = Obj("Hoopa", null, typeof(Animator));
		s.ring = Obj("Ring", null, typeof(Animator));
		s.zaru = Obj("Zaru", null, typeof(Animator));
		s.hoopaCall = Obj("HoopaCall", null);
		s.lblPokemon = Label("Lottery_JoinPokemon_Label", top);
	}

	static void Tutorial()
	{
		GameObject top = Root();
		UIAtlas atlas = Atlas("TutorialAtlas");
		TutorialScnee s = Script<TutorialScnee>();
		// Builds Page1_Sprite to Page5_Sprite with sprites tutorial_01@2x to tutorial_05@2x; the
		// fixed 0 before the number gives two digits only while the page number stays below 10.
		GameObject[] pages = Enumerable.Range(1, 5).Select(i => Sprite("Page" + i + "_Sprite", top, atlas, "tutorial_0" + i + "@2x").gameObject).ToArray();
		s.Page1_obj = pages[0]; s.Page2_obj = pages[1]; s.Page3_obj = pages[2]; s.Page4_obj = pages[3]; s.Page5_obj = pages[4];
		// This back button is named buttonOption, so it takes btn_back@2x explicitly and calls
		// onOptionButton.
		Button("buttonOption", top, atlas, s.onOptionButton, "btn_back@2x");
	}

	static void Option()
	{
		GameObject top = Root();
		UIAtlas atlas = Atlas("UICommonAtlas");
		OptionScnee s = Script<OptionScnee>();
		// Each pair makes a button and a child label: Agreement gives buttonAgreement with
		// btn_agreement@2x and Option_Agreement_Label.
		var buttons = new (string, EventDelegate.Callback)[] {
			("Agreement", s.onAgreementButton), ("Copyright", s.onCopyrightButton), ("Info", s.onInfoButton),
			("Keyword", s.onKeywordButton), ("Tutorial", s.onTutorialButton), ("Title", s.onTitleButton) };
		foreach (var (name, click) in buttons)
			Label("Option_" + name + "_Label", Button("button" + name, top, atlas, click).gameObject);
	}

	static void Select()
	{
		GameObject top = Root();
		UIAtlas atlas = Atlas("CharSelectAtlas");
		SelectScene s = Script<SelectScene>();
		GameObject view = Obj("poke_Scroll View", top, typeof(UIPanel), typeof(ScrollBanner));
		// One banner per character resource, named and sprited from its Name field and keyed by
		// the resource's dictionary key; ScrollBanner later keeps only the opened characters'
		// banners active.
		foreach (var entry in Resource00.sharedInstance.characterResources())
		{
			string name = JsonUtility.Get<string>(entry.Value as IDictionary<string, object>, "Name");
			Sprite("banner_" + name, view, atlas, "banner_" + name + "@2x").gameObject.AddComponent<SelectCell>().key = entry.Key;
		}
		Button("buttonStart", top, atlas, s.onStartButton);
		Button("buttonTitle", top, atlas, s.onTitleButton);
	}

	/// <summary>
	/// Uppercases only the first character, so red becomes Red; an empty string throws on s[0].
	/// </summary>
	static string Cap(string s) { return char.ToUpper(s[0]) + s.Substring(1); }

	// The rhythm game: GameController's Inspector values, the lanes, notes, effects and lights it is
	// handed, the dancers' loader, and the result objects it activates at the end.
	static void Game()
	{
		GameObject root = Obj("UI Root", null, typeof(UIRoot), typeof(UIPanel));
		UIAtlas atlas = Atlas("GameAtlas");
		GameObject prefabs = Off(Obj("Prefabs", null));
		GameController gc = Script<GameController>();
		gc.uiRoot = root.GetComponent<UIRoot>();
		// The game starts in the Loading sequence with a play time of 20.
		gc.sequence = GameSequence.Loading;
		gc.playTime = 20;
		gc.evaluteTable = new EvaluteTable();
		gc.scoreTable = new ScoreTable();
		gc.bonusDrawData = new BonusDrawData();
		gc.audioSource = gc.gameObject.AddComponent<AudioSource>();
		gc.audioSource.clip = Clip("BGM/" + SoundDefine.BGM_01);
		gc.bounusSEData = new BounusSEData { comboFull = Clip("SE/" + SoundDefine.GAME_FULL_01), bonusStart = Clip("SE/" + SoundDefine.GAME_BONUS_01), audienceHum = Clip("SE/" + SoundDefine.GAME_GAYA_01) };

		GameObject header = Obj("Header_Panel", root, typeof(UIPanel));
		// The header carries two alpha tweens: one holds alpha at 1, and one fades from 1 to 0.
		gc.headerObjInOutIn = Fade(header, 1, 1);
		gc.headerObjOut = Fade(header, 1, 0);
		gc.labelScore = Label("Score_Label", header, "0");
		gc.scoreTxtOut = Fade(gc.labelScore.gameObject, 1, 0);
		gc.comboBar = Add<UIProgressBar>("ComboBar", header);
		Sprite("ComboBar_Sprite", gc.comboBar.gameObject, atlas, "combo_bar@2x");
		gc.labelCombo = Label("Combo_Label", root);
		gc.labelComboPosition = Tween<TweenPosition>(gc.labelCombo.gameObject, 0.2f);
		// The combo label slides from x -294 to -236 at height 300 over 0.2 seconds.
		gc.labelComboPosition.from = new Vector3(-294, 300, 0);
		gc.labelComboPosition.to = new Vector3(-236, 300, 0);
		gc.labelComboAlpha = Fade(gc.labelCombo.gameObject, 1, 0);

		gc.bonusUI = Add<UIWidget>("Bonus_Widget", root);
		GameObject bonus = gc.bonusUI.gameObject;
		gc.labelBonus = Label("BonusTime_Label", bonus);
		gc.labelBonusMultiplier = Label("BonusMultiplier_Label", bonus);
		GameObject clock = Sprite("BonusClock_Sprite", bonus, atlas, "bonus_clock@2x").gameObject;
		// The clock and the bonus text each get a fade-in and a separate fade-out tween on the
		// same object.
		gc.bonusTimeClockOutInOut = Fade(clock, 0, 1);
		gc.bonusTimeClockOut = Fade(clock, 1, 0);
		gc.bonusTimeCounter = Sprite("BonusTimeCounter_Sprite", clock, atlas, "bonus_counter@2x");
		GameObject txt = Sprite("BonusTime_txt_Sprite", bonus, atlas, "bonus_time_txt@2x").gameObject;
		gc.bonusTimeTxtOutInOut = Fade(txt, 0, 1);
		gc.bonusTimeTxtOut = Fade(txt, 1, 0);
		// The bonus text plays the bonus-start clip through UIPlaySoundDelay with no delay, and
		// the audience hum waits half a second.
		gc.bonusTimeTxtSound = txt.AddComponent<UIPlaySoundDelay>();
		gc.bonusTimeTxtSound.audioClip = gc.bounusSEData.bonusStart;
		gc.bonusRage = Fade(Sprite("BonusRage_Sprite", bonus, atlas, "bonus_rage@2x").gameObject, 0, 1);

		GameObject aud = Obj("Audience", root, typeof(UIWidget));
		gc.audienceObjOutInOut = Fade(aud, 0, 1);
		gc.audienceObjOut = Fade(aud, 1, 0);
		UIPlaySoundDelay hum = aud.AddComponent<UIPlaySoundDelay>();
		hum.audioClip = gc.bounusSEData.audienceHum;
		hum.delay = 0.5f;
		gc.audienceObjSounds = new[] { hum };
		// The two audience sprites start without a sprite name, and the name lists for the side
		// and for the three centre groups go along with them.
		gc.audience = new AudienceData {
			side = Sprite("audience_side_Sprite", aud, atlas, null), sideNames = new[] { "audience_side01@2x", "audience_side02@2x" },
			center = Sprite("audience_center_Sprite", aud, atlas, null), centerGroupANames = new[] { "audience_center01@2x", "audience_center02@2x" },
			centerGroupBNames = new[] { "audience_center03@2x" }, centerGroupCNames = new[] { "audience_center03_rare@2x" } };

		// Per lane: timing texts, button effects, the note's anchor and prefab, and the lane button (a
		// percussion pad with its sound and OptionTag).
		string[] lanes = { "red", "yellow", "blue" };
		GameObject timing = Obj("TimingText", root), effects = Obj("ButtonEffect", root), notes = Obj("Notes", root);
		var pads = new UISprite[3];
		var sounds = new UIPlaySound[3];
		var notePrefabs = new NoteObject[3];
		for (int i = 0; i < 3; i++)
		{
			string lane = lanes[i];
			GameObject t = Obj(lane, timing), e = Obj(lane, effects);
			// Four grade sprites per lane, each fading from 1 to 0: for the red lane,
			// red_excellent shows txt_excellent@2x.
			foreach (string g in new[] { "bad", "good", "verygood", "excellent" })
				Fade(Sprite(lane + "_" + g, t, atlas, "txt_" + g + "@2x").gameObject, 1, 0);
			// The effect names are GameController's buttonEffectWords1 with every ^ removed, split
			// on commas. Each name becomes the sprite effect_<lane>_<name>@2x with a fade and a
			// PlayUIEffects that plays it.
			foreach (string g in gc.buttonEffectWords1.Replace("^", "").Split(','))
				Fade(Sprite(g, e, atlas, "effect_" + lane + "_" + g + "@2x").gameObject, 1, 0).gameObject.AddComponent<PlayUIEffects>();
			UIWidget anchor = Add<UIWidget>("Lane_" + lane, root);
			// Lanes lie 200 apart at height -400: red at x -200, yellow at 0, blue at 200.
			anchor.transform.localPosition = new Vector3((i - 1) * 200, -400, 0);
			// The note templates live under the inactive Prefabs object, so their NoteController
			// never updates. Each template carries its lane tag for the copies made from it.
			UISprite note = Sprite("Note_" + lane, prefabs, atlas, "Note_" + lane + "@2x");
			note.gameObject.AddComponent<OptionTag>().tag = i;
			note.gameObject.AddComponent<NoteController>();
			notePrefabs[i] = new NoteObject { prefab = note.gameObject, anchor = anchor.transform };
			// The pads are named buttonRed, buttonYellow and buttonBlue, and their OptionTag
			// passes taps to GameController.OnClick with the lane number.
			pads[i] = Sprite("button" + Cap(lane), root, atlas, null);
			pads[i].gameObject.AddComponent<OptionTag>().tag = i;
			sounds[i] = pads[i].gameObject.AddComponent<UIPlaySound>();
		}
		// Hidden until played: the bonus view's parts, the audience, timing texts and effects.
		foreach (UIWidget w in new[] { clock, txt, aud, gc.bonusRage.gameObject, timing, effects }.SelectMany(o => o.GetComponentsInChildren<UIWidget>())) w.alpha = 0;
		gc.timingTextRoot = timing.transform;
		// Each root is assigned just before the Set call for it.
		gc.SetTimingText();
		gc.buttonEffectRoot = effects.transform;
		gc.SetButtonEffect();
		string[] l = { "pikachu", "gekogashira", "luchabull", "hoopa" }, c = { "harimaron", "maaiika", "nyarth" }, r = { "sonans", "tairenar", "yancham" };
		// Each name in a group gives a pad name, btn_ plus the capitalised name, and a clip loaded
		// from SE/ plus the name; l goes to the left pad, c to the centre and r to the right.
		Func<string[], string[]> btn = n => n.Select(x => "btn_" + Cap(x)).ToArray();
		Func<string[], AudioClip[]> clips = n => n.Select(x => Clip("SE/" + x)).ToArray();
		gc.percussion = new PercussionData {
			left = pads[0], center = pads[1], right = pads[2], soundL = sounds[0], soundC = sounds[1], soundR = sounds[2],
			groupL = btn(l), groupC = btn(c), groupR = btn(r), clipL = clips(l), clipC = clips(c), clipR = clips(r) };

		// Score data: a note every half second from the first second, the lanes in turn.
		QueueScore qs = gc.queueScore = Script<QueueScore>();
		qs.notePrefabs = notePrefabs;
		qs.noteParent = notes.transform;
		// Entry i has frame 60 + 30i and lane i mod 3: entry 0 is red at frame 60, entry 1 yellow
		// at 90, entry 29 blue at 930. At 60 frames per second that spans 1 to 15.5 seconds.
		qs.queueDataScores = new[] { new QueueDataScores { queueDataScore = Enumerable.Range(0, 30).Select(i =>
			new QueueDataScore { frame = 60 + 30 * i, red = i % 3 == 0, yellow = i % 3 == 1, blue = i % 3 == 2 }).ToArray() } };

		LoadDancer dancers = gc.dancers = Script<LoadDancer>();
		// The dancer loader gets its own LoadAssetFromAssetBundle, which reads the bundles saved
		// by the download.
		dancers.loadAssetFromAssetBundle = dancers.gameObject.AddComponent<LoadAssetFromAssetBundle>();
		gc.confetti = Obj("Confetti", null, typeof(ParticleSystem));
		GameObject lights = Obj("Spotlights", null);
		// One spotlight_<word> object for each comma-separated word of spotlightWords, each with a
		// Light child whose Renderer uses the Spotlight material.
		foreach (string w in gc.spotlightWords.Split(','))
			Obj("Light", Obj("spotlight_" + w, lights), typeof(Renderer)).GetComponent<Renderer>().sharedMaterial = Mat("Spotlight");
		gc.spotlightRoot = lights.transform;
		gc.SetSpotlight();
		gc.backgroundBoard = Obj("BackgroundBoard", null, typeof(Renderer)).GetComponent<Renderer>();
		gc.backgroundBoard.sharedMaterial = Mat("BackgroundBoard");
		// The bonus note template sits under the inactive Prefabs object with the copper material,
		// and the four materials are listed from copper to rainbow.
		GameObject bonusNote = Obj("BonusNote", prefabs, typeof(Renderer));
		bonusNote.GetComponent<Renderer>().sharedMaterial = Mat("BonusNoteCopper");
		gc.bonusData = new BounusData { prefabBonusNote = bonusNote,
			materials = new[] { "BonusNoteCopper", "BonusNoteSilver", "BonusNoteGold", "BonusNoteRainbow" }.Select(Mat).ToArray() };

		// The results: GameEndSystem runs from the start (its view hidden); GameEndScene waits inactive.
		GameEndSystem ges = Script<GameEndSystem>();
		// GameEndScene is created inactive and linked to GameEndSystem; EvaluteData hands it to
		// GameController together with two audience hum clips.
		GameEndScene end = Off(Obj("GameEndScene", null)).AddComponent<GameEndScene>();
		end.ges = ges;
		gc.evaluteData = new EvaluteData { audienceHum0 = Clip("SE/" + SoundDefine.GAME_GAYA_02), audienceHum1 = Clip("SE/" + SoundDefine.GAME_GAYA_03), gameEndScene = end };
	}

	static void Back(SceneBase s)
	{
		// A fresh UI root with one back button that calls the scene script's onBackButton; the
		// name buttonBack gives the sprite btn_back@2x.
		Button("buttonBack", Root(), Atlas("UICommonAtlas"), s.onBackButton);
	}
}
