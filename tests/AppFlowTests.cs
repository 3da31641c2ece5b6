// The boot, the servers, the menu scenes, the web view, the dialogs and the save data, one test each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The helpers of AppFlowTests and AppRulesTests: scenes entered and driven as the player does.
public abstract class AppHost : Host
{
	/// <summary>
	/// Read through sharedInstance on every use instead of being stored, so each use sees whichever
	/// instance is there at that moment, including after Relaunch.
	/// </summary>
	protected static AppDataManager App { get { return AppDataManager.sharedInstance; } }

	// Loads a scene and runs its Start, then frames until the object named is shown.
	protected static void Enter(string scene, string shown)
	{
		Player.LoadScene(scene);
		Player.Step();
		// The wait is capped at 20 seconds of frames, and if the object is not shown by then the
		// assertion fails the test.
		Assert.True(RunUntil(() => Shown(shown), 20f));
		// One more frame after it first shows, so the caller acts from the frame after the object
		// appeared.
		Player.Step();
	}

	// Runs frames with a touch on each until the condition holds.
	protected static bool TouchUntil(Func<bool> done, float seconds = 20f)
	{
		// The condition is tested before each touch, so a condition that already holds returns
		// with no touch at all. Every touch lands on the same point, (360, 640).
		return RunUntil(() => { if (done()) return true; Player.Touch(new Vector2(360, 640)); return false; }, seconds);
	}

	/// <summary>
	/// Checks current for null first, so with no web view open it gives false instead of throwing.
	/// </summary>
	protected static bool WebViewShown() { return UniWebView.current != null && UniWebView.current.isShowing; }

	protected static IDictionary<string, object> Char(string key) { return Resource00.sharedInstance.getResourceDictionary("Character Resource", key); }

	// Whether a sound source of CommonSoundManager was handed that clip (and, for a looping one, still plays it).
	protected static bool Played(string clip, bool playing = false)
	{
		// Compares clip names, not clip objects, and skips sources with no clip. If there is no
		// object named CommonSoundManager, the call throws instead of returning false.
		return GameObject.Find("CommonSoundManager").GetComponents<AudioSource>().Any(a => a.clip != null && a.clip.name == clip && (a.isPlaying || !playing));
	}

	// Runs a coroutine on the manager and says when it has ended.
	protected static Func<bool> Start(MonoBehaviour on, IEnumerator routine)
	{
		// The flag lives in a closure shared by the end callback and the returned function, so
		// RunUntil(done) can poll it frame by frame.
		bool done = false;
		on.StartCoroutine(Then(on, routine, () => done = true));
		return () => done;
	}

	/// <summary>
	/// Yielding the coroutine that StartCoroutine returns holds Then until routine has finished, so
	/// end runs only after that, and a routine that never ends never sets the flag.
	/// </summary>
	static IEnumerator Then(MonoBehaviour on, IEnumerator routine, Action end) { yield return on.StartCoroutine(routine); end(); }

	// A scene with just the UI root the managers put their views under.
	protected static void UiRoot()
	{
		new GameObject("UI Root");
		Initializer.Initialize();
		Player.Step();
	}


	// A returning player's save (first play done, these characters open, the first one chosen), then a new launch.
	protected void Returning(params string[] opened)
	{
		// opened needs at least one key, since opened[0] becomes the chosen character and an empty
		// array throws IndexOutOfRangeException.
		foreach (string key in opened) App.AddOpenedCharacter(key);
		App.CharacterKey = opened[0];
		App.IsDoneFirstPlay = true;
		// Saved before Relaunch so that the new launch reads these values back.
		App.SaveData();
		Relaunch();
		Boot();
	}
}

public class AppFlowTests : AppHost
{
	[Fact]
	public void BootStopsAtServiceClosed()
	{
		Player.LoadScene("Main");
		// Three rounds. Each click hides the notice at once, and after a second of frames the next
		// round must find it shown again, so dismissing it never lets the boot go on.
		for (int ok = 0; ok < 3; ok++)
		{
			Assert.True(RunUntil(() => Shown("Dialog_Main_Label")));
			Assert.Equal("このサービスは終了しました", Text("Dialog_Main_Label"));
			GameObject.Find("ButtonDialog").SendMessage("OnClick");
			Assert.False(Shown("Dialog_Main_Label"));
			Player.Run(1f);
		}
		// After the last round the notice is back, no progress bar has appeared and the scene is
		// still Main.
		Assert.True(Shown("Dialog_Main_Label"));
		Assert.False(Shown("Progress Bar"));
		Assert.Equal("Main", Application.loadedLevelName);
		// No request path contains /AssetBundles/, so no bundle download was started.
		Assert.DoesNotContain(server.Requests, r => r.Contains("/AssetBundles/"));
	}

	[Fact]
	public void ServerSettings()
	{
		Boot();
		AppServerStatusManager st = AppServerStatusManager.sharedInstance;
		// Every URL read back below is built on server.BaseUrl.
		Assert.Contains("GET /documents/Android_1.0.0/AppData_Android.json", server.Requests);
		Assert.Equal(server.BaseUrl, st.getUserServerURL());
		Assert.Equal(server.BaseUrl + "/pages/info.html", st.getWebViewURL());
		Assert.Equal(server.BaseUrl + "/AssetBundles/", st.getAssetBundleBaseURL());
		Assert.True(st.isEnableInputCodeURL());
		// With the server offline, a fresh LoadServerStatus run must end in isFailed.
		server.Offline = true;
		st.StartCoroutine(st.LoadServerStatus());
		Assert.True(RunUntil(st.isFailed));
		// A web page where the settings JSON should be fails the same way.
		server.Offline = false;
		// Points the settings URL at an HTML page the server does serve, so the request itself
		// succeeds and only the body is wrong.
		AppDefine.urlAppDataJson = server.BaseUrl + "/pages/info.html?";
		st.StartCoroutine(st.LoadServerStatus());
		Assert.True(RunUntil(st.isFailed));
	}

	[Fact]
	public void UserRegistrationAndItems()
	{
		Initializer.Initialize();
		// Initialize alone leads to registration, and the first ID the server gives is "1".
		Assert.True(RunUntil(() => App.OdopokeID != null));
		Assert.Equal("1", App.OdopokeID);
		// After half a second more there is still a single registration POST, so the ID is
		// requested only once.
		Player.Run(0.5f);
		Assert.Single(server.Requests, "POST /api/v1/users/");
		server.GrantItem(1, 101);
		UserServerManager us = UserServerManager.sharedInstance;
		us.StartCoroutine(us.GetItemList());
		Assert.True(RunUntil(() => us.ItemList != null));
		// The item list is fetched first, and the item granted above is what opens Nyarth0000
		// here.
		Assert.True(App.AddExtraCharacter());
		Assert.True(App.isOpenedCharacter("Nyarth0000"));
		// After a relaunch and a new boot, the ID and the opened character are kept and there is
		// still one registration POST, so a saved user is not registered again.
		Relaunch();
		Boot();
		Player.Run(0.5f);
		Assert.Equal("1", App.OdopokeID);
		Assert.True(App.isOpenedCharacter("Nyarth0000"));
		Assert.Single(server.Requests, "POST /api/v1/users/");
	}

	[Fact]
	public void Title()
	{
		Download();
		Returning("Pikachu0000");
		server.GrantItem(1, 101);
		Player.LoadScene("Title");
		// The info page opens over the title first, and none of the menu buttons shows while it is
		// up.
		Assert.True(RunUntil(() => WebViewShown()));
		Assert.Equal(server.BaseUrl + "/pages/info.html", UniWebView.current.url);
		Assert.False(Shown("buttonStart") || Shown("buttonLottery") || Shown("buttonOption"));
		Click("ButtonClose");
		// Closing the page brings up the notice for the character the granted item opens, and the
		// lottery button stays hidden for this returning player.
		Assert.True(RunUntil(() => Shown("PokeGet_Sprite")));
		Assert.True(App.isOpenedCharacter("Nyarth0000"));
		Assert.True(Shown("buttonStart") && Shown("buttonOption") && !Shown("buttonLottery"));
		// ID "1" is shown padded to nine digits in groups of three, so 1 becomes 000,000,001.
		Assert.Equal("ID:000,000,001", Text("Title_OdopokeID_Label"));
		Assert.Equal("Ver.1.0.0", Text("Title_Version_Label"));
		Click("PokeGetOKBtn_Sprite");
		Assert.False(Shown("PokeGet_Sprite"));
		// Escape and then one frame bring up the quit question. Answering false keeps the app on
		// the title, so Start can still be pressed.
		Player.PressKey(KeyCode.Escape);
		Player.Step();
		Assert.Equal("アプリを終了しますか？", DialogManager.Instance.current.message);
		DialogManager.Instance.Answer(false);
		Click("buttonStart");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Select"));
	}

	[Fact]
	public void Lottery()
	{
		// Seeds UnityEngine.Random so that the lottery draws the same character on every run.
		UnityEngine.Random.InitState(5);
		Enter("Lottery", "Lottery_JoinPokemon_Label");
		LotteryScene lottery = UnityEngine.Object.FindObjectOfType<LotteryScene>();
		string key = App.CharacterKey;
		// The drawn character opens by "start_nuts" and is the only opened one.
		Assert.Equal("start_nuts", Resource00Utility.GetPokemonOpenType(Char(key)));
		Assert.Equal(new[] { key }, App.openedCharacterKey);
		Assert.Equal(Resource00Utility.GetPokemonName(Char(key)) + "がなかまになった！", Text("Lottery_JoinPokemon_Label"));
		Assert.True(lottery.hoopaCall.activeSelf && lottery.lotteryPokemon.activeSelf);
		Assert.Equal(Vector3.one, lottery.lotteryPokemon.transform.localScale);
		Assert.True(Played(Resource00Utility.GetPokemonVoice(Char(key))));
		// Touching through the lottery leads on to Tutorial.
		Assert.True(TouchUntil(() => Application.loadedLevelName == "Tutorial"));
	}

	[Fact]
	public void Tutorial()
	{
		Download();
		string key = App.AddFirstCharacter();
		Enter("Tutorial", "Page1_Sprite");
		// For pages 2 to 5, touching goes on until each page shows, and by then the page before it
		// must be hidden.
		for (int i = 2; i <= 5; i++)
		{
			Assert.True(TouchUntil(() => Shown("Page" + i + "_Sprite")));
			Assert.False(Shown("Page" + (i - 1) + "_Sprite"));
		}
		// First play is recorded only on reaching Game, not when the last page shows. At that
		// point the character key is also saved and the New Character list is empty.
		Assert.Equal(0, PlayerPrefs.GetInt("isDoneFirstPlay"));
		Assert.True(TouchUntil(() => Application.loadedLevelName == "Game"));
		Assert.Equal(1, PlayerPrefs.GetInt("isDoneFirstPlay"));
		Assert.Equal(key, PlayerPrefs.GetString("Character Key"));
		Assert.Empty(PlayerPrefsX.GetIntArray("New Character"));
	}

	[Fact]
	public void CharacterSelect()
	{
		Download();
		Returning("Pikachu0000", "Gekogashira0000");
		Enter("Select", "buttonStart");
		// Only the banners of opened characters show, and Nyarth0000 was not opened here.
		Assert.True(Shown("banner_pikachu") && Shown("banner_gekogashira") && !Shown("banner_nyarth"));
		// A drag of -300 on x moves the choice from the first character to Gekogashira0000, which
		// Start then picks.
		GameObject.Find("poke_Scroll View").SendMessage("OnDrag", new Vector2(-300, 0));
		Click("buttonStart");
		Assert.Equal("Gekogashira0000", App.CharacterKey);
		// Starting with a character clears its new flag and plays its voice.
		Assert.False(App.isNewCharacter("Gekogashira0000"));
		Assert.True(Played("gekogashira"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "Game"));
	}

	[Fact]
	public void Options()
	{
		Download();
		Enter("Option", "buttonKeyword");
		Assert.Equal("利用規約", Text("Option_Agreement_Label"));
		Assert.Equal("タイトルへ", Text("Option_Title_Label"));
		// Each button opens its own page under /pages/ in the web view, and closing the page
		// leaves current null.
		foreach (var (button, page) in new[] { ("buttonAgreement", "policy"), ("buttonCopyright", "copyright"), ("buttonInfo", "info") })
		{
			Click(button);
			Assert.True(RunUntil(() => WebViewShown()));
			Assert.Equal(server.BaseUrl + "/pages/" + page + ".html", UniWebView.current.url);
			Click("ButtonClose");
			Assert.Null(UniWebView.current);
		}
		Click("buttonKeyword");
		// The keyword page goes out through Player.OpenedUrls, not the web view, with the
		// registered ID 1 as user_id.
		Assert.Equal(server.BaseUrl + "/pages/keyword.html?user_id=1", Player.OpenedUrls.Last());
		Click("buttonTutorial");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Tutorial"));
		Enter("Option", "buttonTitle");
		Click("buttonTitle");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Title"));
	}

	[Fact]
	public void WebView()
	{
		UiRoot();
		WebViewManager wm = WebViewManager.sharedInstance;
		// For a page the server does not have, an error dialog shows and no web view is left. The
		// routine ends only once the dialog is clicked.
		Func<bool> done = Start(wm, wm.EventShowWebView(server.BaseUrl + "/pages/none.html", true, true));
		Assert.True(RunUntil(() => Shown("Dialog_Main_Label")));
		Assert.Equal("ページを開けませんでした", Text("Dialog_Main_Label"));
		Assert.Null(UniWebView.current);
		Click("ButtonDialog");
		Assert.True(RunUntil(done));

		CommonSoundManager.PlayBgm("bgm_01");
		// Music is playing and the screen height is set before the next call, since the checks
		// below look at both.
		Screen.height = 1920;
		done = Start(wm, wm.EventShowWebView(server.BaseUrl + "/pages/info.html", false, true));
		Assert.True(RunUntil(() => UniWebView.current != null));
		// UIConnecting shows while the page loads and is gone once the web view is showing, and
		// the BGM is stopped meanwhile.
		Assert.True(Shown("UIConnecting"));
		Assert.True(RunUntil(() => UniWebView.current.isShowing));
		Assert.False(Shown("UIConnecting"));
		Assert.True(Shown("UIWebViewUI") && !Played("bgm_01", true));
		Assert.Equal(162, UniWebView.current.insets.top);
		// A url= message opens that address outside the web view. A close message ends the
		// routine, hides the view and brings the BGM back.
		UniWebView.current.ReceiveMessage("uniwebview://url=http://127.0.0.1/page");
		Assert.Equal("http://127.0.0.1/page", Player.OpenedUrls.Last());
		UniWebView.current.ReceiveMessage("uniwebview://close");
		Assert.True(RunUntil(done));
		Assert.False(wm.isWebViewActive() || Shown("UIWebViewUI"));
		Assert.True(Played("bgm_01", true));

		// A request to close the web view must be accepted and must leave no current web view.
		done = Start(wm, wm.EventShowWebView(server.BaseUrl + "/pages/info.html", true, false));
		Assert.True(RunUntil(() => WebViewShown()));
		Assert.True(UniWebView.current.RequestClose());
		Assert.True(RunUntil(done));
		Assert.Null(UniWebView.current);
	}

	[Fact]
	public void Dialogs()
	{
		UiRoot();
		UIDialogManager ui = UIDialogManager.sharedInstance;
		// The button label picks the sprite: "OK" gives btn_ok@2x and "Close" gives btn_close@2x.
		ui.OpenDialog("message", "OK");
		GameObject dialog = GameObject.Find("UIDialog");
		Assert.True(ui.IsActive);
		Assert.Equal("message", Text("Dialog_Main_Label"));
		Assert.Equal("btn_ok@2x", GameObject.Find("ButtonDialog").GetComponent<UISprite>().spriteName);
		Click("ButtonDialog");
		Assert.False(ui.IsActive || Shown("UIDialog"));
		ui.OpenDialog("again", "Close");
		// A second dialog reuses the same UIDialog object.
		Assert.Same(dialog, GameObject.Find("UIDialog"));
		Assert.Equal("btn_close@2x", GameObject.Find("ButtonDialog").GetComponent<UISprite>().spriteName);

		AppDialogManager app = AppDialogManager.sharedInstance;
		bool? answer = null;
		// The select dialog carries the buttons はい and いいえ, and answering false hands false to the
		// callback.
		app.ShowSelectDialog("title", "quit?", b => answer = b);
		Assert.True(app.IsActive);
		Assert.Equal("title", DialogManager.Instance.current.title);
		Assert.Equal(new[] { "はい", "いいえ" }, DialogManager.Instance.current.buttons);
		DialogManager.Instance.Answer(false);
		Assert.False(answer);
		app.ShowSubmitDialogSetButton("sent", "送信", b => answer = b);
		Assert.Equal(new[] { "送信" }, DialogManager.Instance.current.buttons);
		DialogManager.Instance.Answer(true);
		Assert.True(answer);
		// A submit dialog with a null callback still gets the 閉じる button and stays active until
		// DoColseDialog closes it.
		app.ShowSubmitDialog("done", null);
		Assert.Equal(new[] { "閉じる" }, DialogManager.Instance.current.buttons);
		Assert.True(app.IsActive);
		app.DoColseDialog();
		Assert.False(app.IsActive);
	}

	[Fact]
	public void SaveData()
	{
		// A fresh save starts with forest0000 open and no characters.
		Assert.Equal(new[] { "forest0000" }, App.openedStageSongKey);
		Assert.Empty(App.openedCharacterKey);
		App.AddOpenedCharacter("Sonans0000");
		App.AddOpenedCharacter("Pikachu0000");
		// useCharacter clears the new flag of Sonans0000, so after the reload only Pikachu0000 is
		// in newCharacterArray.
		App.useCharacter("Sonans0000");
		App.CharacterKey = "Sonans0000";
		// 3000000000 is above int.MaxValue (2147483647), so this checks that the high score
		// survives the reload as an unsigned value.
		App.Highscore = 3000000000u;
		App.Nuts = 1234;
		App.IsReviewed = true;
		App.WatchedMovieID = 2;
		App.OdopokeID = "7";
		App.SaveData();
		Relaunch();
		// The opened keys come back as Pikachu0000 then Sonans0000, the reverse of the order in
		// which they were added.
		Assert.Equal(new[] { "Pikachu0000", "Sonans0000" }, App.openedCharacterKey);
		Assert.Equal(new[] { "Pikachu0000" }, App.newCharacterArray);
		Assert.Equal(new[] { "forest0000" }, App.openedStageSongKey);
		Assert.Equal(("Sonans0000", "forest0000", 3000000000u, 1234u), (App.CharacterKey, App.StageSongKey, App.Highscore, App.Nuts));
		Assert.True(App.IsReviewed && App.IsDoneFirstPlay);
		Assert.Equal((2, "7"), (App.WatchedMovieID, App.OdopokeID));
		// ResetGame after Initialize empties the opened characters again.
		Initializer.Initialize();
		App.ResetGame();
		Assert.Empty(App.openedCharacterKey);
	}
}
