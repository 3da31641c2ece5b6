// The rhythm game and its results: played through the Game scene's lane buttons and touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Host
{
	/// <summary>
	/// Lane button names indexed by lane: 0 red, 1 yellow, 2 blue. These are the same indices as
	/// queueScore.allNotes, so Pads[i] is the button that taps the front note of Note(gc, i).
	/// </summary>
	static readonly string[] Pads = { "buttonRed", "buttonYellow", "buttonBlue" };

	// The boot's steps, with or without its download of the bundles, then the Game scene.
	static GameController Game(bool bundles)
	{
		// Tests that need the dancers, bonus notes or screenshots pass true. The grading and draw
		// tests pass false and drive the controller's fields and sequence directly.
		if (bundles) Download(); else Boot();
		// The scene gets one frame after loading, so its objects exist before the shared
		// controller is read and returned.
		Player.LoadScene("Game");
		Player.Step();
		return GameController.sharedInstance;
	}

	/// <summary>
	/// One touch plus one frame. The results screen uses it to move from panel to panel.
	/// </summary>
	static void Touch() { Player.Touch(new Vector2(360, 640)); Player.Step(); }

	// The results as Totalize starts them (score, nuts as seed, stars), stepped by touch to the banners.
	static GameEndSystem Results(GameController gc, int score, int nuts, int star, bool toBanners = true)
	{
		// Playing a round is skipped entirely. The end scene's fields are written before it is
		// activated, so the results screen starts from these values.
		gc.sequence = GameSequence.End;
		GameEndScene end = gc.evaluteData.gameEndScene;
		end.score = score; end.seed = nuts; end.star = star;
		end.gameObject.SetActive(true);
		GameEndSystem ges = end.ges;
		// Each panel waits for a touch, so the sequence is: Score, touch, Kinomi, touch, then the
		// banner wait state. With toBanners false it stops on the Score panel, which lets
		// ResultsScreen check that panel's labels and timing.
		Assert.True(RunUntil(() => ges.shownPanel == GameEndSystem.ShownPanel.Score));
		if (!toBanners) return ges;
		Touch();
		Assert.True(RunUntil(() => ges.shownPanel == GameEndSystem.ShownPanel.Kinomi));
		Touch();
		Assert.True(RunUntil(() => ges.getStatus() == GameEndSystem.Status.STATUS_WAIT));
		return ges;
	}

	// Shown banners stack down from y 0 by 110 in this order; hidden ones are pushed off to x 2000.
	static void Banners(string shown)
	{
		// Slots follow the order of the argument, not the loop's order.
		// Banners("Keyword,Movie,Replay") expects Keyword at 0,0, Movie at 0,-110, Replay at
		// 0,-220, and Evaluation, Shop and GetNuts at 2000,0. Prefixing the banner name makes a
		// failure say which banner is out of place.
		string[] s = shown.Split(',');
		foreach (string b in new[] { "Keyword", "Movie", "Evaluation", "Shop", "Replay", "GetNuts" })
		{
			Vector3 p = GameObject.Find("banner" + b).transform.localPosition;
			int i = Array.IndexOf(s, b);
			Assert.Equal(b + (i < 0 ? " 2000,0" : " 0," + -110 * i), b + " " + p.x + "," + p.y);
		}
	}

	/// <summary>
	/// The old controller compares equal to null once Unity has destroyed it. Waiting for that as
	/// well as the level name ensures the old scene is gone and not merely that a name changed.
	/// </summary>
	static void Scene(string name, GameController old) { Assert.True(RunUntil(() => old == null && Application.loadedLevelName == name)); }

	/// <summary>
	/// Gives the front note of a lane, which is the earliest one queued, or null when the lane is
	/// empty.
	/// </summary>
	static NoteController Note(GameController gc, int lane) { var l = gc.queueScore.allNotes[lane]; return l.Count > 0 ? l.First.Value : null; }

	[Fact]
	public void RhythmGame()
	{
		GameController gc = Game(true);
		// A level3 rate of 100 makes the full combo bar draw Level3 for this main character, and
		// Level3 is what gives the x 5 checked below.
		gc.bonusDrawData.level3Rate = 100;
		Assert.True(RunUntil(() => gc.sequence == GameSequence.Normal));
		// The default main dancer and its enter sound and red pad sprite all follow the
		// gekogashira character.
		Transform main = GameObject.Find("LoadDancer").transform.GetChild(0);
		Assert.Equal("prefab_gekogashira(Clone)", main.name);
		Assert.Equal("gekogashira_land01", main.GetComponent<GameDancer>().enterSE.name);
		Assert.Equal("btn_Gekogashira", GameObject.Find("buttonRed").GetComponent<UISprite>().spriteName);
		// Red notes tapped on the line, yellow a little early, blue early; 15 in a row fill the combo bar.
		float[] early = { 25, 50, 100 };
		Assert.True(RunUntil(() => {
			for (int i = 0; i < 3; i++)
			{
				NoteController n = Note(gc, i);
				if (n != null && Math.Abs(n.position - n.offsetPosition) <= early[i]) GameObject.Find(Pads[i]).SendMessage("OnClick");
			}
			// The loop ends when the full bar takes play out of Normal, or after 15 seconds.
			return gc.sequence != GameSequence.Normal;
		}, 15));
		// Five notes per lane: 600 + 500 + 250 = 1350.
		Assert.Equal(5 * 120 + 5 * 100 + 5 * 50, gc.score);
		// The label shows one less than the chain. A chain of 15 reads 14, just as the grading
		// test's chain of 5 reads 4.
		Assert.Equal("14", Text("Combo_Label"));
		Assert.True(GameObject.Find("blue_good").GetComponent<TweenAlpha>().enabled);
		Assert.Equal(GameBonusLevel.Level3, gc.currentBonusLevel);
		Assert.True(RunUntil(() => gc.sequence == GameSequence.Bonus));
		Player.Step();
		Assert.Equal("x 5", Text("BonusMultiplier_Label"));
		Assert.Equal(3, GameObject.Find("LoadDancer").transform.childCount);
		Assert.True(Shown("spotlight_center"));
		Assert.Contains(GameObject.Find("audience_side_Sprite").GetComponent<UISprite>().spriteName, gc.audience.sideNames);
		// Fast taps during the bonus launch bonus notes worth 100 x5 each half second.
		int before = gc.score;
		// A tap every third frame over 45 frames gives 15 taps. Only some of them land, because
		// bonus notes are launched each half second.
		for (int f = 0; f < 45; f++) { if (f % 3 == 0) Click("buttonRed"); else Player.Step(); }
		Assert.True(gc.score > before);
		Assert.True(GameObject.Find("bonustap").GetComponent<TweenAlpha>().enabled);
		// Each bonus note is worth 100 x 5 = 500, so the gain must be a whole multiple of 500.
		Assert.Equal(0, (gc.score - before) % 500);
		Assert.Equal("BonusNoteGold", GameObject.Find("BonusNote(Clone)").GetComponent<Renderer>().sharedMaterial.name);
		Assert.True(int.Parse(Text("BonusTime_Label")) < 10);
		// The ten-second bonus timer runs out within this 30-second wait, and the game moves on to
		// evaluation.
		Assert.True(RunUntil(() => gc.sequence == GameSequence.Evalute0, 30));
		GameEndScene end = gc.evaluteData.gameEndScene;
		Assert.True(end.gameObject.activeSelf);
		Assert.Equal(gc.score, end.score);
		Assert.Equal(3, end.star);
		// The game writes two screenshots into the save folder during play. The photo test shares
		// the first of them.
		Assert.True(File.Exists(Path.Combine(data, "CF00000001.png")) && File.Exists(Path.Combine(data, "CF00000002.png")));
	}

	[Theory]
	[InlineData(0f, 0, 120, "excellent", 0)]
	[InlineData(25f, 0, 120, "excellent", 0)]
	[InlineData(-25.5f, 0, 100, "verygood", 1)]
	[InlineData(50f, 2, 250, "verygood", 1)]
	[InlineData(50.5f, 0, 50, "good", 4)]
	[InlineData(-100f, 4, 500, "good", 4)]
	[InlineData(100.5f, 3, 0, "bad", 4)]
	[InlineData(200f, 0, 0, "bad", 4)]
	[InlineData(-200.5f, 1, 0, "miss", 9)]
	public void TapGrading_RangesAndMultiplier(float off, int level, int points, string grade, float dev)
	{
		GameController gc = Game(false);
		// Normal is set directly because grades and deviations count only in normal play. combo 4
		// and comboTotal 10 are known starting values, so each tap's change can be measured.
		gc.sequence = GameSequence.Normal;
		gc.combo = 4; gc.comboTotal = 10;
		gc.currentBonusLevel = (GameBonusLevel)level;
		// Queues a single red note, spawned at whatever the current bonus level is.
		gc.queueScore.Perform(new QueueDataScore { red = true }, null);
		// The multiplier is the tapped tag's level (the lane button's; a note gets the level it was spawned at), not the current one.
		GameObject.Find("buttonRed").GetComponent<OptionTag>().bonusLevel = gc.currentBonusLevel;
		gc.currentBonusLevel = GameBonusLevel.Normal;
		NoteController n = Note(gc, 0);
		// A Normal note uses the plain red sprite. Bonus levels index bonusNoteNames at level - 1.
		Assert.Equal(level == 0 ? "Note_red@2x" : gc.queueScore.bonusNoteNames[level - 1], n.GetComponent<UISprite>().spriteName);
		// Grading works on the distance from the line. Up to 25 is excellent (120), up to 50
		// verygood (100), up to 100 good (50), up to 200 bad (0), and beyond that a miss. Points
		// are scaled by the tag's level: for example, 50 at level 2 is verygood, 100 x 2.5 = 250.
		n.position = n.offsetPosition + off;
		// A tap past the out-of-range limit takes nothing; the note then falls past the line as a miss.
		Click("buttonRed");
		bool hit = points > 0;
		Assert.Equal(points, gc.score);
		// A hit grows the chain from 4 to 5 and adds the chain length less one (4) to comboTotal,
		// giving 14. A bad or miss resets the chain to 0, blanks the label and leaves comboTotal
		// at 10.
		Assert.Equal(hit ? 5 : 0, gc.combo);
		Assert.Equal(hit ? 14 : 10, gc.comboTotal);
		Assert.Equal(hit ? "4" : "", Text("Combo_Label"));
		Assert.Empty(gc.queueScore.allNotes[0]);
		// A miss flashes the bad sprite. Exactly one of the four grade tweens runs for the tap.
		string shown = grade == "miss" ? "bad" : grade;
		foreach (string g in new[] { "bad", "good", "verygood", "excellent" })
			Assert.Equal(g == shown, GameObject.Find("red_" + g).GetComponent<TweenAlpha>().enabled);
		// The squared deviation recorded per grade is 0 for excellent, 1 for verygood, 4 for good
		// and bad, and 9 for a miss, with one sample counted.
		Assert.Equal(dev, gc.sigmaSq);
		Assert.Equal(1, gc.dataN);
	}

	[Fact]
	public void ComboBar_ChainFillsItAndAFullBarStartsTheBonus()
	{
		GameController gc = Game(true);
		// Level2 is drawn by setting level3 to 0 and level2 to 100, and its multiplier is 2.5.
		gc.bonusDrawData.level3Rate = 0; gc.bonusDrawData.level2Rate = 100;
		Assert.True(RunUntil(() => gc.sequence == GameSequence.Normal));
		// The score queue is stopped so that only the notes queued by Perform here reach the
		// lanes.
		gc.queueScore.isStart = false;
		for (int c = 1; c <= 15; c++)
		{
			// The fifteenth entry also queues a red note. Starting the bonus must clear it, which
			// the empty red lane checks below.
			if (c == 15) gc.queueScore.Perform(new QueueDataScore { red = true, yellow = true }, null);
			else gc.queueScore.Perform(new QueueDataScore { yellow = true }, null);
			Note(gc, 1).position = 0;
			Click("buttonYellow");
			// Each tap of a chain adds the chain length less one, up to 100.
			Assert.Equal(Math.Min(c * (c - 1) / 2, 100), gc.comboTotal);
			// At a comboTotal of 91 the bar is not yet full, so play stays in Normal even after
			// three more seconds.
			if (c != 14) continue;
			Player.Run(3);
			Assert.Equal(GameSequence.Normal, gc.sequence);
			Assert.Equal(0.203f + 0.91f * 0.749f, gc.comboBar.value, 0.002f);
		}
		// The full bar starts the bonus: level drawn, its multiplier, lanes cleared, chain reset, timer full.
		Assert.Equal(GameSequence.BonusPrepare, gc.sequence);
		Assert.Equal(GameBonusLevel.Level2, gc.currentBonusLevel);
		Assert.Equal(2.5f, gc.bonusMultiplier);
		Assert.Empty(gc.queueScore.allNotes[0]);
		Assert.Equal(0, gc.combo);
		// The bonus labels fill in on the next frame.
		Player.Step();
		Assert.Equal("10", Text("BonusTime_Label"));
		Assert.Equal("x 2.5", Text("BonusMultiplier_Label"));
		Assert.True(gc.isBonusLoaded);
	}

	[Theory]
	[InlineData("", 0)]
	[InlineData("3333", 5)]
	[InlineData("33332", 5)]
	[InlineData("3332", 4)]
	[InlineData("2", 3)]
	[InlineData("3303", 2)]
	[InlineData("33033", 3)]
	[InlineData("12", 2)]
	[InlineData("1", 1)]
	[InlineData("00000223", 1)]
	[InlineData("00000123", 0)]
	public void StarRating_FromMeanSquaredDeviation(string grades, int stars)
	{
		GameController gc = Game(false);
		gc.sequence = GameSequence.Normal;
		// Each character's digit is passed to AddSigmaSq as a number while play is Normal.
		foreach (char g in grades) gc.AddSigmaSq(g - '0');
		// Grades outside normal play (a bonus) do not count.
		gc.sequence = GameSequence.Bonus;
		gc.AddSigmaSq(0);
		gc.score = 1234;
		// Totalize works out the stars from these samples, then sets the nuts and opens the end
		// scene on the next frame.
		gc.sequence = GameSequence.Totalize;
		Player.Step();
		GameEndScene end = gc.evaluteData.gameEndScene;
		Assert.Equal(stars, end.star);
		// With a score of 1234 the nuts come out at 20 in every case, so they do not depend on the
		// grades.
		Assert.Equal(20, end.seed);
		Assert.True(end.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("Pikachu0000", 100, 0, 0, "Special")]
	[InlineData("Gekogashira0000", 100, 0, 0, "Level1")]
	[InlineData("Gekogashira0000", 0, 100, 0, "Level3")]
	[InlineData("Hoopa0000", 0, 100, 0, "Level1")]
	[InlineData("ADPikachu0000", 0, 100, 100, "Level2")]
	[InlineData("Pikachu0000", 50, 50, 0, "Level3,Special")]
	[InlineData("Gekogashira0000", 30, 30, 40, "Level1,Level2,Level3")]
	public void BonusLevelDraw_TiersShareOneRoll(string key, float special, float level3, float level2, string levels)
	{
		GameController gc = Game(false);
		gc.dancers.mainCharacterKey = key;
		gc.bonusDrawData.specialRate = special; gc.bonusDrawData.level3Rate = level3; gc.bonusDrawData.level2Rate = level2;
		// A fixed seed makes the 100 draws repeatable. The result is the sorted set of distinct
		// levels drawn.
		UnityEngine.Random.InitState(9);
		var seen = new SortedSet<string>();
		// The same rates give different levels for different main characters. A special rate of
		// 100 draws Special for Pikachu0000 but Level1 for Gekogashira0000, and a level3 rate of
		// 100 draws Level1 for Hoopa0000.
		for (int i = 0; i < 100; i++) { gc.DrawBonus(); seen.Add(gc.currentBonusLevel.ToString()); }
		Assert.Equal(levels, string.Join(",", seen));
	}

	[Theory]
	[InlineData(0f, "audience_center03@2x")]
	[InlineData(100f, "audience_center03_rare@2x")]
	public void AudienceDraw_SideAndCentreFromOneRollWithRareSwap(float rare, string third)
	{
		GameController gc = Game(false);
		// A rate range whose minimum and maximum are equal pins the rare chance at 0 or 100.
		gc.audience.rate = new MinMaxValue(rare, rare);
		UnityEngine.Random.InitState(3);
		var seen = new HashSet<string>();
		for (int i = 0; i < 200; i++) { gc.DrawAudience(); seen.Add(gc.audience.side.spriteName + "|" + gc.audience.center.spriteName); }
		// Every side sprite paired with every group A centre, plus the third centre, must appear,
		// and nothing else may. With a rare rate of 100 the third centre is always the rare
		// sprite.
		var all = from s in gc.audience.sideNames from c in gc.audience.centerGroupANames.Append(third) select s + "|" + c;
		Assert.True(seen.SetEquals(all));
	}

	[Theory]
	[InlineData("Gekogashira0000", false, "btn_Gekogashira", "btn_Harimaron,btn_Maaiika", "btn_Sonans,btn_Tairenar,btn_Yancham")]
	[InlineData("ADPikachu0000", true, "btn_Pikachu", "btn_Harimaron,btn_Maaiika,btn_Nyarth", "btn_Sonans,btn_Tairenar,btn_Yancham")]
	[InlineData("Yancham0000", true, "btn_Gekogashira,btn_Hoopa,btn_Luchabull,btn_Pikachu", "btn_Harimaron,btn_Maaiika,btn_Nyarth", "btn_Yancham")]
	public void PercussionDraw_CharactersPadAndLockedNyarth(string key, bool nyarth, string left, string centre, string right)
	{
		GameController gc = Game(false);
		AppDataManager.sharedInstance.CharacterKey = key;
		// Nyarth's pad joins the centre group only once Nyarth0000 is opened.
		if (nyarth) AppDataManager.sharedInstance.AddOpenedCharacter("Nyarth0000");
		PercussionData p = gc.percussion;
		var seen = new[] { new SortedSet<string>(), new SortedSet<string>(), new SortedSet<string>() };
		UnityEngine.Random.InitState(5);
		for (int i = 0; i < 200; i++)
		{
			gc.DrawPercussion();
			seen[0].Add(p.left.spriteName); seen[1].Add(p.center.spriteName); seen[2].Add(p.right.spriteName);
			// Each pad plays the sound that goes with its sprite.
			Assert.Same(p.clipL[Array.IndexOf(p.groupL, p.left.spriteName)], p.soundL.audioClip);
			Assert.Same(p.clipC[Array.IndexOf(p.groupC, p.center.spriteName)], p.soundC.audioClip);
			Assert.Same(p.clipR[Array.IndexOf(p.groupR, p.right.spriteName)], p.soundR.audioClip);
		}
		// When the main character has a pad in a group, only that pad shows on that side, as the
		// cases show for Gekogashira, Pikachu and Yancham.
		Assert.Equal(new[] { left, centre, right }, seen.Select(x => string.Join(",", x)));
	}

	[Fact]
	public void QueueScore_OneEntryAFrameLatestFirst_DoneNoteSkipsPassedEntries()
	{
		GameController gc = Game(false);
		QueueScore qs = gc.queueScore;
		gc.sequence = GameSequence.Normal;
		qs.isStart = true;
		// Entries at frames 60 (red), 90 (yellow), 120 (blue) are all due at once.
		qs.frame = 125;
		foreach (string counts in new[] { "001", "011", "111", "111" })
		{
			Player.Step();
			Assert.Equal(counts, string.Concat(qs.allNotes.Select(l => l.Count)));
		}
		// Entries at 150 and 180 have passed; the one at exactly 210 (blue) still comes.
		qs.frame = 210;
		qs.DoneNote();
		Player.Step();
		Player.Step();
		Assert.Equal("112", string.Concat(qs.allNotes.Select(l => l.Count)));
	}

	[Fact]
	public void ResultsScreen()
	{
		GameController gc = Game(false);
		AppDataManager a = AppDataManager.sharedInstance;
		// Open(1) opens only the first character, so reaching the next character takes nuts.
		a.Highscore = 1000; a.Nuts = 400; Open(1);
		GameEndSystem ges = Results(gc, 1234, 30, 3, false);
		// 1234 beats the highscore of 1000, so it is saved. The nuts are added on the Score panel
		// already: 400 + 30 = 430.
		Assert.Equal("1,234", Text("GameEnd_ScoreNum_Label"));
		Assert.Equal("0,1,2", string.Join(",", Enumerable.Range(0, 5).Where(i => GameObject.Find("star_Stripe_" + i) != null)));
		Assert.Equal("Eva_star3@2x", GameObject.Find("Evaluation_txt_Stripe").GetComponent<UISprite>().spriteName);
		Assert.Equal(1234, PlayerPrefs.GetInt("Score"));
		Assert.Equal(430, PlayerPrefs.GetInt("Nuts"));
		// Panels do not advance on their own. Two seconds later the same panel is still shown
		// until a touch.
		Player.Run(2);
		Assert.Equal(GameEndSystem.ShownPanel.Score, ges.shownPanel);
		Touch();
		Assert.True(RunUntil(() => ges.shownPanel == GameEndSystem.ShownPanel.Kinomi));
		Assert.Equal("+ 30", Text("GameEnd_KinomiNum_Label"));
		Assert.Equal("430", Text("GameEnd_KinomiTotalNum00_Label"));
		Player.Run(2);
		Assert.Equal(GameEndSystem.ShownPanel.Kinomi, ges.shownPanel);
		Touch();
		Assert.True(RunUntil(() => ges.shownPanel == GameEndSystem.ShownPanel.Banner));
		Assert.Equal(1f, GameObject.Find("Banner_Panel").GetComponent<UIPanel>().alpha);
		// 500 nuts buy the second character: 70 still needed.
		Assert.Null(GameObject.Find("bannerLottery"));
		Assert.Equal("あと70コ", Text("GameEnd_UntilNum_Label"));
		// With only one character open and no review or movie done, the Evaluation banner stays
		// hidden.
		Banners("Keyword,Movie,Replay");
		Click("buttonTitle");
		Scene("Title", gc);
	}

	[Theory]
	[InlineData(1, 480u, 30, 0, false, 1, null, "Keyword,Replay", 510)]
	[InlineData(4, 99990u, 20, 5, false, 0, null, "Keyword,Movie,Evaluation,Replay", 99999)]
	[InlineData(6, 0u, 0, 1, false, 0, "6500", "Keyword,Movie,Evaluation,Replay", 0)]
	[InlineData(5, 0u, 0, 2, true, 0, "4500", "Keyword,Movie,Replay", 0)]
	[InlineData(7, 0u, 0, 4, false, 0, "8000", "Keyword,Movie,Replay", 0)]
	[InlineData(8, 0u, 0, 0, false, 0, "", "Keyword,Movie,Replay", 0)]
	public void Results_BannerRulesStarsAndNutsClamp(int opened, uint nuts, int add, int star, bool reviewed, int watched, string until, string banners, int total)
	{
		GameController gc = Game(false);
		AppDataManager a = AppDataManager.sharedInstance;
		Open(opened);
		a.Nuts = nuts; a.Highscore = 5000; a.IsReviewed = reviewed; a.WatchedMovieID = watched;
		Results(gc, 100, add, star);
		// A score of 100 is below the highscore of 5000, so the saved score is unchanged.
		Assert.Equal(5000, PlayerPrefs.GetInt("Score"));
		// Totals add normally, for example 480 + 30 = 510, but are capped at 99999, as in 99990 +
		// 20.
		Assert.Equal(total, PlayerPrefs.GetInt("Nuts"));
		Assert.Equal(total.ToString("#,0"), Text("GameEnd_KinomiTotalNum01_Label"));
		Assert.Equal(star, Enumerable.Range(0, 5).Count(i => GameObject.Find("star_Stripe_" + i) != null));
		// The evaluation sprite by star count is: 0 → 1, 1 → 2, 2 → 2, 3 → 3, 4 → 4, 5 → 5.
		Assert.Equal("Eva_star" + new[] { 1, 2, 2, 3, 4, 5 }[star] + "@2x", GameObject.Find("Evaluation_txt_Stripe").GetComponent<UISprite>().spriteName);
		// Enough nuts show the lottery; otherwise the nuts still needed, unless every character is open.
		Assert.Equal(until == null, Shown("bannerLottery"));
		Assert.Equal(!string.IsNullOrEmpty(until), Shown("until_Sprite"));
		if (!string.IsNullOrEmpty(until)) Assert.Equal("あと" + until + "コ", Text("GameEnd_UntilNum_Label"));
		// In these cases the Movie banner drops once WatchedMovieID is 1, and Evaluation drops
		// once the player has reviewed.
		Banners(banners);
	}

	[Theory]
	[InlineData("buttonReplay", "Game")]
	[InlineData("buttonTitle", "Title")]
	[InlineData("buttonLottery", "Lottery")]
	public void Results_SceneButtons(string button, string scene)
	{
		GameController gc = Game(false);
		Results(gc, 10, 0, 1);
		Click(button);
		Scene(scene, gc);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Results_ReviewRewardsOnceOpened_OrShowsTheError(bool offline)
	{
		GameController gc = Game(false);
		// Four opened characters with no review make the Evaluation banner show.
		Open(4);
		Results(gc, 10, 0, 1);
		AppDataManager a = AppDataManager.sharedInstance;
		string url = AppServerStatusManager.sharedInstance.getReviewURL();
		// Offline makes the server calls fail, so the dialog appears, no nuts are given, no URL
		// opens and the banner stays.
		server.Offline = offline;
		Click("buttonEvaluation");
		if (offline)
		{
			Assert.True(RunUntil(() => Shown("UIDialog")));
			Click("ButtonDialog");
			Banners("Keyword,Movie,Evaluation,Replay");
		}
		else
		{
			// Online, the review page opens and a present of 250 nuts must be accepted, after
			// which the Evaluation banner is gone.
			Assert.True(RunUntil(() => Shown("Present_Sprite")));
			Assert.Equal("250", Text("GameEnd_PresentNum_Label"));
			Click("PresentOKBtn_Sprite");
			Player.Step();
			Assert.Null(GameObject.Find("Present_Sprite"));
			Banners("Keyword,Movie,Replay");
		}
		Assert.Equal(offline ? 0 : 250, PlayerPrefs.GetInt("Nuts"));
		Assert.Equal(!offline, a.IsReviewed);
		Assert.Equal(!offline, Player.OpenedUrls.Contains(url));
		// Offline is switched back before leaving so that the scene change runs with the server
		// reachable.
		server.Offline = false;
		Click("buttonTitle");
		Scene("Title", gc);
	}

	[Fact]
	public void Results_MovieRewardsAfterTheMovieIsShown()
	{
		GameController gc = Game(false);
		Results(gc, 10, 0, 1);
		Click("buttonMovie");
		Assert.True(RunUntil(() => UniWebView.current != null && Shown("UIWebViewUI")));
		// The web view opens the movie URL from the server settings. The reward comes only after
		// it is closed.
		Assert.Equal(AppServerStatusManager.sharedInstance.getURLMovieWebView(), UniWebView.current.url);
		UniWebView.current.RequestClose();
		Assert.True(RunUntil(() => Shown("Present_Sprite")));
		Click("PresentOKBtn_Sprite");
		// Accepting the present records movie 1 as watched and adds 250 nuts, so the Movie banner
		// drops.
		Assert.Equal(1, AppDataManager.sharedInstance.WatchedMovieID);
		Assert.Equal(250, PlayerPrefs.GetInt("Nuts"));
		Banners("Keyword,Replay");
	}

	[Fact]
	public void Results_KeywordOpensTheCodePageAndUnlocksTheGrantedExtra()
	{
		GameController gc = Game(false);
		string id = UserServerManager.sharedInstance.OdopokeID;
		Results(gc, 10, 0, 1);
		Click("buttonKeyword");
		// The code page gets the player's ID as a user_id query parameter.
		Assert.Equal(AppServerStatusManager.sharedInstance.getInputCodeURL() + "?user_id=" + id, Player.OpenedUrls.Last());
		server.GrantItem(long.Parse(id), 101);
		// The item list is read only once the player comes back from the browser.
		Player.Run(1);
		Assert.DoesNotContain("GET /api/v1/users/" + id + "/items/", server.Requests);
		// A pause followed by a resume is how a return from the browser arrives.
		Player.SetPause(true);
		Player.SetPause(false);
		Assert.True(RunUntil(() => Shown("PokeGet_Sprite")));
		// Item 101 unlocks Nyarth0000 and shows the character banner, which closes on its OK
		// button.
		Assert.True(AppDataManager.sharedInstance.isOpenedCharacter("Nyarth0000"));
		Click("PokeGetOKBtn_Sprite");
		Player.Step();
		Assert.Null(GameObject.Find("PokeGet_Sprite"));
	}

	[Fact]
	public void Results_PhotoSharesTheGamesScreenshot()
	{
		GameController gc = Game(true);
		// The screenshot files are only written once play has reached Normal, so the test waits
		// for that first.
		Assert.True(RunUntil(() => gc.sequence == GameSequence.Normal));
		Results(gc, 10, 0, 1);
		Click("buttonPhoto");
		Assert.NotNull(GameObject.Find("photo_Texture").GetComponent<UITexture>().mainTexture);
		// The photo accepts a touch only after a short delay, so the test runs past it before
		// touching to close.
		Player.Run(0.6f);
		Touch();
		Player.Step();
		Assert.Null(GameObject.Find("photo_Texture"));
		// The share call's third argument is the path of the first screenshot in the save folder.
		Assert.Equal(Path.Combine(data, "CF00000001.png"), SocialConnector.shared.Last()[2]);
	}
}
