// The rules behind the boot and the menus: server settings, unlocks and nuts, the first draw, save data, title, lottery and tutorial branches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AppRulesTests : AppHost
{
	/// <summary>
	/// Each row stores one server setting, starts the status check and expects it to end active
	/// only for a valid value: NowMovieID 0 passes, while -1, a missing NowMovieID or any missing
	/// URL entry fails.
	/// </summary>
	[Theory]
	[InlineData("NowMovieID", 0L, true)]
	[InlineData("NowMovieID", -1L, false)]
	[InlineData("NowMovieID", null, false)]
	[InlineData("URL Policy", null, false)]
	[InlineData("URL UserServer", null, false)]
	[InlineData("URL InputCode", null, false)]
	public void ServerSettings_AllNeededKeysValidateOrFail(string key, object value, bool active)
	{
		// Set before Initialize so that the status check Initialize starts sees it.
		server.SetSetting(key, value);
		Initializer.Initialize();
		AppServerStatusManager st = AppServerStatusManager.sharedInstance;
		Assert.True(RunUntil(() => !st.isChecking()));
		Assert.Equal(active, st.isActive());
		// The extra 0.3 s gives a follow-up request time to go out, so the last assertion shows
		// that the users POST is sent after an active status and not after a failed one.
		Player.Run(0.3f);
		Assert.Equal(active, server.Requests.Contains("POST /api/v1/users/"));
	}

	[Fact]
	public void ServerSettings_NoNetwork_FailsAfterSixtyFramesWithoutRequest()
	{
		// Without reachability the check must fail on time rather than hang. At 30 frames a
		// second, 59/30 s is one frame short of sixty, so it is still checking; it must then fail
		// within 0.2 s more without sending any request.
		Application.internetReachability = NetworkReachability.NotReachable;
		Initializer.Initialize();
		AppServerStatusManager st = AppServerStatusManager.sharedInstance;
		Player.Run(59 / 30f);
		Assert.True(st.isChecking());
		Assert.True(RunUntil(st.isFailed, 0.2f));
		Assert.Empty(server.Requests);
	}

	[Fact]
	public void Options_KeywordButtonHiddenUnlessInputCodeOpen()
	{
		// With Open InputCode at 0, the Option screen reached through its title button leaves the
		// keyword button hidden.
		server.SetSetting("Open InputCode", 0L);
		Download();
		Enter("Option", "buttonTitle");
		Assert.False(Shown("buttonKeyword"));
	}

	[Theory]
	[InlineData(0, 0u, 0u, true)]
	[InlineData(1, 499u, 500u, false)]
	[InlineData(1, 500u, 500u, true)]
	[InlineData(3, 2200u, 2200u, true)]
	[InlineData(7, 7999u, 8000u, false)]
	[InlineData(8, 99999u, 99999u, false)]
	public void Unlock_NeededNutsAndLottery(int opened, uint nuts, uint need, bool lottery)
	{
		// Rows read as (opened, nuts, need, lottery). One opened needs 500, three 2200, seven
		// 8000, none 0 and all eight 99999. The lottery is open only when nuts reach the need and
		// a locked character remains, so both 499 of 500 and a full set disable it.
		Open(opened);
		// Nyarth0000 is opened on top in every row, yet the expected need and the all-opened check
		// still count only the Odemashi characters.
		App.AddOpenedCharacter("Nyarth0000");
		App.Nuts = nuts;
		Assert.Equal(need, App.getNeedNutsNum());
		Assert.Equal(lottery, App.isEnableAddCharacterLottery());
		Assert.Equal(opened == 8, App.isAllOdemashiCharacterOpened());
		if (!lottery) return;
		// Seeding with the row makes the pick repeatable. The pick must be one of the Odemashi
		// characters past the opened ones, must cost no nuts and must land in the saved Opened
		// Character IDs.
		UnityEngine.Random.InitState(opened);
		string added = App.AddOpenedCharacterRandom();
		Assert.Contains(added, Odemashi.Skip(opened));
		Assert.Equal(nuts, App.Nuts);
		Assert.Contains((int)(long)Char(added)["ID"], PlayerPrefsX.GetIntArray("Opened Character"));
	}

	[Fact]
	public void Unlock_ExtraCharactersOnlyFromTheirItemsOnce()
	{
		Boot();
		Assert.True(RunUntil(() => App.OdopokeID != null));
		// Before any item is granted there is nothing to add.
		Assert.False(App.AddExtraCharacter());
		// Four grants, with 101 twice and 999 among them, yield exactly two extra characters with
		// IDs 9 and 11, so a repeated item does not add twice.
		foreach (int item in new[] { 101, 101, 103, 999 }) server.GrantItem(1, item);
		UserServerManager us = UserServerManager.sharedInstance;
		us.StartCoroutine(us.GetItemList());
		Assert.True(RunUntil(() => us.ItemList != null));
		Assert.True(App.AddExtraCharacter());
		Assert.Equal(new[] { "Nyarth0000", "ADPikachu0000" }, App.openedCharacterKey);
		Assert.Equal(new[] { 9, 11 }, PlayerPrefsX.GetIntArray("Opened Character"));
		Assert.False(App.isAllExtraPokemonOpened());
		// A second call finds both already opened and returns false, and the extras do not count
		// as Odemashi characters.
		Assert.False(App.AddExtraCharacter());
		Assert.Equal(0, App.GetOpenedOdemashiCharacterNum());
	}

	// Weights 40/30/30: the roll 0..99 picks Pikachu up to 39, Gekogashira up to 69, then Harimaron.
	[Theory]
	[InlineData(0, "Pikachu0000")]
	[InlineData(39, "Pikachu0000")]
	[InlineData(40, "Gekogashira0000")]
	[InlineData(69, "Gekogashira0000")]
	[InlineData(70, "Harimaron0000")]
	[InlineData(99, "Harimaron0000")]
	public void FirstCharacter_WeightedDraw(int roll, string expected)
	{
		// The first draw spends all 300 nuts, as the last assertion expects 0.
		App.Nuts = 300;
		int seed = 0;
		// Searches for a seed whose first Range(0, 100) gives the row's roll, then reseeds so
		// AddFirstCharacter's first draw is that roll; for example, roll 40 must give
		// Gekogashira0000.
		for (; ; seed++)
		{
			UnityEngine.Random.InitState(seed);
			if (UnityEngine.Random.Range(0, 100) == roll) break;
		}
		UnityEngine.Random.InitState(seed);
		Assert.Equal(expected, App.AddFirstCharacter());
		Assert.Equal(expected, App.CharacterKey);
		Assert.Equal(new[] { expected }, App.openedCharacterKey);
		Assert.True(App.isNewCharacter(expected));
		Assert.Equal(0u, App.Nuts);
	}

	[Fact]
	public void SaveData_OnlyAfterInitializedAndOnlyKnownIds()
	{
		PlayerPrefs.SetInt("Score", 50);
		PlayerPrefsX.SetIntArray("Opened Character", new[] { 1, 42 });
		PlayerPrefsX.SetIntArray("New Character", new[] { 42 });
		PlayerPrefs.Save();
		// Without the Initialized flag, the stored score and characters are ignored on launch.
		Relaunch();
		Assert.Equal(0u, App.Highscore);
		Assert.Empty(App.openedCharacterKey);
		PlayerPrefs.SetInt("Initialized", 1);
		PlayerPrefs.Save();
		// Once Initialized is set they load: ID 1 maps to Pikachu0000, the unknown ID 42 is
		// dropped from both the opened and the new lists, and SaveData then writes back only ID 1.
		Relaunch();
		Assert.Equal(50u, App.Highscore);
		Assert.Equal(new[] { "Pikachu0000" }, App.openedCharacterKey);
		Assert.Empty(App.newCharacterArray);
		App.SaveData();
		Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("Opened Character"));
	}

	[Fact]
	public void Title_FirstPlay_IntroThenLotteryOnly()
	{
		Download();
		Enter("Title", "First_Panel");
		// Taps until the first-play panel closes, then waits for the version label to be filled in
		// before checking the buttons.
		Assert.True(TouchUntil(() => !Shown("First_Panel")));
		Assert.True(RunUntil(() => Text("Title_Version_Label") != ""));
		// A first play offers only the lottery, shows the user ID as nine digits grouped by commas
		// and opens no web view.
		Assert.True(Shown("buttonLottery") && !Shown("buttonStart") && !Shown("buttonOption"));
		Assert.Equal("ID:000,000,001", Text("Title_OdopokeID_Label"));
		Assert.Null(UniWebView.current);
		Click("buttonLottery");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Lottery"));
	}

	// Enters Title; with the web view (the first of three visits) it closes it once shown.
	static void Visit(bool webView)
	{
		// Loads Title and advances one frame before waiting for either the option button or the
		// web view.
		Player.LoadScene("Title");
		Player.Step();
		Assert.True(RunUntil(() => Shown("buttonOption") || WebViewShown()));
		Assert.Equal(webView, UniWebView.current != null);
		// The title buttons are only awaited after the web view is closed.
		if (webView) UniWebView.current.RequestClose();
		Assert.True(RunUntil(() => Shown("buttonOption")));
	}

	[Fact]
	public void Title_WebViewEveryThirdVisit_StartOrLottery()
	{
		// The web view shows on the first and fourth visits only. With Pikachu0000 opened, 500
		// nuts offer the lottery; at 499 the start button replaces it and leads to Game.
		Download();
		App.Nuts = 500;
		Returning("Pikachu0000");
		Visit(true);
		Assert.True(Shown("buttonLottery") && !Shown("buttonStart"));
		Visit(false);
		Visit(false);
		Visit(true);
		App.Nuts = 499;
		Visit(false);
		Assert.True(Shown("buttonStart") && !Shown("buttonLottery"));
		Click("buttonStart");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Game"));
	}

	[Fact]
	public void Lottery_LaterPlay_RandomLockedCharacterSavedThenTitle()
	{
		Download();
		App.Nuts = 500;
		Returning("Pikachu0000");
		// A fixed seed makes the lottery's pick repeatable. Exactly one new key must appear, the
		// chosen character stays Pikachu0000 and two IDs are saved.
		UnityEngine.Random.InitState(3);
		Enter("Lottery", "Lottery_JoinPokemon_Label");
		string added = App.openedCharacterKey.Single(k => k != "Pikachu0000");
		Assert.Contains(added, Odemashi);
		Assert.Equal("Pikachu0000", App.CharacterKey);
		Assert.Equal(2, PlayerPrefsX.GetIntArray("Opened Character").Length);
		// The label is the new character's name followed by a fixed suffix.
		Assert.Equal(Resource00Utility.GetPokemonName(Char(added)) + "がなかまになった！", Text("Lottery_JoinPokemon_Label"));
		Assert.True(TouchUntil(() => Application.loadedLevelName == "Title"));
	}

	[Fact]
	public void Tutorial_Replay_BackToOption()
	{
		Download();
		Returning("Pikachu0000");
		// Replaying the tutorial from a returning save pages through to Page5 and then returns to
		// Option rather than Title, keeping the chosen character.
		Enter("Tutorial", "Page1_Sprite");
		Assert.True(TouchUntil(() => Shown("Page5_Sprite")));
		Assert.True(TouchUntil(() => Application.loadedLevelName == "Option"));
		Assert.Equal("Pikachu0000", App.CharacterKey);
	}
}
