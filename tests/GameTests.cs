/*
 * Drives the example's Scene under xUnit, the way the console does. Each test builds scenes over
 * an empty save folder, sends the same typed lines, and checks the screen text, the captured
 * console output and the values saved through ES2. A question is found by matching the shown
 * question text against every line of the three question files. Cell 1 of a semicolon-separated
 * line is the question, cell 2 the correct answer, and cells 3 to 5 the wrong ones.
 */
using UnityEngine;
using Xunit;

// The scripts keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test is a fresh install: the scene built by the example, a save folder of its own.</summary>
public class GameTests : IDisposable
{
	/// <summary>Every question line, with the initial of its file (e, m or h).</summary>
	static readonly Dictionary<string, char> Lines = new[] { "easy", "medium", "hard" }
		.SelectMany(file => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Questions", file + ".txt")).Select(line => (line, file[0])))
		.ToDictionary(pair => pair.line, pair => pair.Item2);
	/// <summary>
	/// Each test gets its own folder as persistentDataPath, so it starts with no save. Dispose
	/// deletes the folder.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// Debug.Log writes to Console, so after Console.SetOut this writer collects everything the
	/// game prints.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public GameTests()
	{
		Application.persistentDataPath = folder;
		// The tests are online unless a test says otherwise, so ad results do not depend on the
		// machine's network.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// These statics outlive a scene, so they are reset to the balance the assertions count
		// from.
		GameManager.coins = 10000;
		GameManager.points = 0;
		Console.SetOut(output);
	}

	public void Dispose()
	{
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	static Scene Launch()
	{
		Scene scene = new Scene();
		scene.Launch();
		return scene;
	}

	string Printed()
	{
		string printed = output.ToString();
		// Clearing the buffer makes each call return only what was printed since the previous
		// call.
		output.GetStringBuilder().Clear();
		return printed;
	}

	/// <summary>
	/// Reads the question order the game saved: LinesCount, then line0 up to line(LinesCount-1).
	/// </summary>
	static string[] SavedList() { return Enumerable.Range(0, ES2.Load<int>("save.dat?tag=LinesCount")).Select(i => ES2.Load<string>("save.dat?tag=line" + i)).ToArray(); }

	/// <summary>
	/// Single throws if the shown question matches no line or more than one.
	/// </summary>
	static string[] Cells(Scene scene) { return Lines.Keys.Select(line => line.Split(';')).Single(cells => cells[1] == scene.game.questionText.text); }

	/// <summary>The answer button that shows the current question's cell: 2 is the correct answer, 3 to 5 the wrong ones.</summary>
	static string ButtonOf(Scene scene, int cell)
	{
		return scene.game.answerButtons.Single(button => button.GetComponentInChildren<UnityEngine.UI.Text>().text == Cells(scene)[cell]).gameObject.name;
	}

	/// <summary>
	/// Clicks by button name, as a typed command would. Cell 2 is the correct answer, and wrongCell
	/// picks one of cells 3 to 5.
	/// </summary>
	static void Answer(Scene scene, bool right, int wrongCell = 3) { scene.Frame("GameManager.AnswerClick " + ButtonOf(scene, right ? 2 : wrongCell)); }

	[Fact]
	public void NewGameBuildsRoundsOfTwoEasyOneMediumOneHardAndAsksTheFirst()
	{
		Scene scene = Launch();
		string[] list = SavedList();
		// ToDictionary throws on a line repeated across files. Equal sorted lists therefore mean
		// every question is used exactly once.
		Assert.Equal(Lines.Keys.Order(), list.Order());
		// Twenty questions in five rounds of two easy, one medium and one hard give "eemh"
		// repeated 5 times.
		Assert.Equal(string.Concat(Enumerable.Repeat("eemh", 5)), string.Concat(list.Select(line => Lines[line])));
		string[] cells = Cells(scene);
		Assert.Equal(list[0].Split(';')[1], cells[1]);
		Assert.Equal(cells.Skip(2).Order(), scene.game.answerButtons.Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).Order());
		string screen = scene.Screen();
		Assert.Contains("pages: motivationPage, welcomePage, questionsPage\n", screen);
		Assert.Contains("level 1 из 20 | coins 10000 | points 0", screen);
		Assert.Contains("in 3600 s: " + cells[1] + " / Правильный ответ: " + cells[2], Printed());
	}

	[Fact]
	public void MotivationPageShowsOnTheFirstThreeStartsOnly()
	{
		// All four launches share one folder, so the saved start count goes up each time.
		for (int start = 1; start <= 4; start++) Assert.Equal(start <= 3, Launch().nav.motivationPage.activeSelf);
	}

	[Fact]
	public void ContinueKeepsTheListAndProgressRebuildsAnUntaggedListOnceAndOpensAFinishedGame()
	{
		Scene scene = Launch();
		Answer(scene, true);
		scene.Frame("GameManager.CorrectButtonHandler");
		string[] first = SavedList();
		// Zeroing the statics in memory shows that the 10050 coins and 40 points on the next
		// launch come from the save.
		GameManager.coins = 0;
		GameManager.points = 0;
		Assert.Contains("level 2 из 20 | coins 10050 | points 40", Launch().Screen());
		Assert.Equal(first, SavedList());
		// Without this tag the next launch rebuilds the list once. The launch after that keeps the
		// rebuilt list.
		ES2.Delete("save.dat?tag=bugfix15_09_2016_17_00");
		Launch();
		string[] rebuilt = SavedList();
		Assert.NotEqual(first, rebuilt);
		Launch();
		Assert.Equal(rebuilt, SavedList());

		// A pointer of 20 is past the last of the 20 questions, so the game opens as finished.
		ES2.Save<int>(20, "save.dat?tag=LinePointer");
		Assert.Contains("pages: completePage\n", Launch().Screen());
	}

	[Fact]
	public void OldVersionSaveGetsTheBonusOnce()
	{
		Launch();
		// Without this tag the save is treated as older, and 10000 + 9000 = 19000 coins. The
		// second launch pays nothing more.
		ES2.Delete("save.dat?tag=downloadedBefore10kUP");
		string screen = Launch().Screen();
		Assert.Contains("coins 19000", screen);
		Assert.Contains("dialog: Награда!: Вы получили 9000 монет", screen);
		screen = Launch().Screen();
		Assert.Contains("coins 19000", screen);
		Assert.DoesNotContain("Награда!", screen);
	}

	[Fact]
	public void CorrectAnswerScoresCancelsTheNotificationAndReachesTheLeaderboard()
	{
		Scene scene = Launch();
		Assert.Contains("leaderboards loaded", Printed());
		Answer(scene, true);
		string screen = scene.Screen(), printed = Printed();
		Assert.Contains("correctPage", screen);
		// A correct answer adds 50 coins and 40 points.
		Assert.Contains("coins 10050 | points 40", screen);
		Assert.Contains("Sound: rightAnswerSound", printed);
		Assert.Contains("Notifications cancelled", printed);
		Assert.Equal(10050, ES2.Load<int>("save.dat?tag=Coins"));
		scene.Frame("Leaderbords.ShowLeaderboards");
		Assert.Contains("Leaderboard LeaderCup: 40", Printed());
	}

	[Fact]
	public void WrongAnswerCostsCoinsAndEveryTenthShowsTheAudienceNetworkAd()
	{
		Scene scene = Launch();
		Printed();
		Answer(scene, false);
		string screen = scene.Screen(), printed = Printed();
		Assert.Contains("wrongPage", screen);
		// A wrong answer takes 100 coins, and 10000 becomes 9900.
		Assert.Contains("coins 9900 | points 0", screen);
		Assert.Contains("Sound: wrongAnswerSound", printed);
		Assert.DoesNotContain("Notifications cancelled", printed);
		Assert.Equal(9900, ES2.Load<int>("save.dat?tag=Coins"));
		for (int wrong = 2; wrong <= 9; wrong++) Answer(scene, false);
		Assert.DoesNotContain("Audience Network ad", Printed());
		Answer(scene, false);
		Assert.Contains("Audience Network ad", Printed());
	}

	[Fact]
	public void InterstitialFallsBackToAdToAppWhenNoAudienceNetworkAdLoaded()
	{
		// Offline at launch, the Audience Network ad fails to load. Back online, AdToApp reports
		// the Image type available.
		Application.internetReachability = NetworkReachability.NotReachable;
		Scene scene = Launch();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		for (int wrong = 1; wrong <= 10; wrong++) Answer(scene, false);
		string printed = Printed();
		Assert.Contains("AdToApp ad: Image", printed);
		Assert.DoesNotContain("Audience Network ad", printed);
	}

	[Fact]
	public void AtZeroCoinsAnswersAndHintsAreRefusedAndTheDialogLeadsToTheShop()
	{
		Scene scene = Launch();
		GameManager.coins = 0;
		scene.Frame("Navigation.ActivatePage hintPage");
		scene.Frame("GameManager.RemoveOneWrong");
		scene.Frame("GameManager.RemoveTwoWrong");
		Answer(scene, true);
		string screen = scene.Screen();
		Assert.Equal(0, (int)GameManager.coins);
		Assert.DoesNotContain("hidden", screen);
		Assert.DoesNotContain("correctPage", screen);
		Assert.DoesNotContain("hintPage", screen);
		// Three messages stay open. "ok" closes only the newest, and its handler opens
		// buyCoinsPage.
		Assert.Equal(3, MobileNativeMessage.open.Count);
		Assert.Contains("dialog: Ошибка: Недостаточно монет [Купить монеты]", screen);
		scene.Frame("ok");
		Assert.Contains("buyCoinsPage", scene.Screen());
	}

	[Fact]
	public void HintsHideWrongAnswersUntilTheNextQuestion()
	{
		Scene scene = Launch();
		string[] cells = Cells(scene);
		string one = ButtonOf(scene, 3), two = ButtonOf(scene, 4), three = ButtonOf(scene, 5);
		scene.Frame("GameManager.RemoveOneWrong");
		Assert.Contains($"{one}: {cells[3]} (hidden) (disabled)", scene.Screen());
		Answer(scene, false, 4);
		scene.Frame("GameManager.WrongButtonHandler");
		string screen = scene.Screen();
		Assert.DoesNotContain("wrongPage", screen);
		Assert.Contains($"{one}: {cells[3]} (hidden) (disabled)", screen);
		Assert.Contains("hints: hintRemove1 off, hintRemove2 on", screen);

		scene.Frame("GameManager.RemoveTwoWrong");
		screen = scene.Screen();
		Assert.Contains($"{two}: {cells[4]} (hidden) (disabled)", screen);
		Assert.Contains($"{three}: {cells[5]} (hidden) (disabled)", screen);
		// After one wrong answer (100 coins, as above), both hints together cost 10000 - 100 -
		// 9625 = 275.
		Assert.Contains("coins 9625", screen);
		Assert.Contains("hints: hintRemove1 off, hintRemove2 off", screen);

		Answer(scene, true);
		scene.Frame("GameManager.CorrectButtonHandler");
		screen = scene.Screen();
		Assert.DoesNotContain("(hidden)", screen);
		Assert.DoesNotContain("(disabled)", screen);
		Assert.Contains("hints: hintRemove1 on, hintRemove2 on", screen);
	}

	[Fact]
	public void PlayingThroughAsksForARatingCompletesAndStartsTheSecondWalkthrough()
	{
		Scene scene = Launch();
		for (int answer = 1; answer <= 20; answer++) {
			string question = scene.game.questionText.text;
			Answer(scene, true);
			// The rate dialog appears only on the twentieth correct answer.
			Assert.Equal(answer == 20, MobileNativeRateUs.open != null);
			scene.Frame("GameManager.CorrectButtonHandler");
			if (answer < 20) Assert.NotEqual(question, scene.game.questionText.text);
		}
		scene.Frame("RATED");
		string screen = scene.Screen();
		Assert.Contains("completePage", screen);
		Assert.DoesNotContain("questionsPage", screen);
		Assert.Contains("dialog: Спасибо за оценку", screen);

		scene.Frame("GameManager.PostEndGame");
		Answer(scene, true);
		screen = scene.Screen();
		// 10000 + 20 × 50 + 25 = 11025 coins and 20 × 40 + 20 = 820 points. The second walkthrough
		// pays 25 and 20 per correct answer, and the fresh launch keeps that rate.
		Assert.Contains("level 1 из 20 | coins 11025 | points 820", screen);
		Assert.Contains("correct page: +25 coins, +20 points", screen);
		Assert.Contains("correct page: +25 coins, +20 points", Launch().Screen());
	}

	[Fact]
	public void RatePopupReturnsAfterRemindAt49And99Only()
	{
		Scene scene = Launch();
		// Setting the pointer puts the next answer at a chosen question number. From 47 the first
		// answer brings no dialog and the second does. After RATED, no further dialog comes.
		scene.game.linePtr = 19;
		Answer(scene, true);
		scene.Frame("REMIND");
		scene.game.linePtr = 47;
		Answer(scene, true);
		Assert.Null(MobileNativeRateUs.open);
		Answer(scene, true);
		Assert.NotNull(MobileNativeRateUs.open);
		scene.Frame("DECLINED");
		scene.game.linePtr = 98;
		Answer(scene, true);
		Assert.NotNull(MobileNativeRateUs.open);
		scene.Frame("RATED");
		scene.game.linePtr = 148;
		Answer(scene, true);
		Assert.Null(MobileNativeRateUs.open);
	}

	[Fact]
	public void RewardedVideoPaysThroughTheDispatcherAndNeedsTheInternet()
	{
		Scene scene = Launch();
		// Called directly, the reward waits in the dispatcher queue. It is paid only when Update
		// runs the queue.
		scene.game.adToApp.ShowRewardedInterstitial();
		Assert.Equal(10000, (int)GameManager.coins);
		scene.Send("Update");
		string screen = scene.Screen();
		Assert.Contains("coins 10060", screen);
		Assert.Contains("dialog: Награда!: Вы получили 60 монет", screen);

		Application.internetReachability = NetworkReachability.NotReachable;
		scene.Frame("AdToAppAdvertisments.ShowRewardedInterstitial");
		Assert.Contains("dialog: Нет интернет-соединения", scene.Screen());
		Assert.Equal(10060, (int)GameManager.coins);
	}

	[Fact]
	public void FacebookActivatesAtAwakeAndWhenTheAppResumes()
	{
		// Only Awake is sent, to check that it alone activates Facebook.
		Scene scene = new Scene();
		scene.Send("Awake");
		Assert.Contains("Facebook: app activated", Printed());
		scene.Send("Start");
		scene.Frame("AdToAppAdvertisments.OnApplicationPause true");
		Assert.DoesNotContain("Facebook", Printed());
		scene.Frame("AdToAppAdvertisments.OnApplicationPause false");
		Assert.Contains("Facebook: app activated", Printed());
	}

	[Fact]
	public void AchievementsUnlockNoviceToProfessor()
	{
		Scene scene = Launch();
		for (int num = 1; num <= 7; num++) scene.Frame("Leaderbords.UnlockAchievement " + num);
		Assert.Contains("Achievements: Novice, Amateur, Specialist, Expert, Professional, Authority, Professor", Printed());
	}

	[Fact]
	public void ChangedCoinsBringTheWarningAndClosingItQuits()
	{
		Scene scene = Launch();
		// ObscuredInt is a struct. Setting fakeValue on the boxed copy and storing that box back
		// makes the decoy differ from the decoded value, so the next read reports to the detector.
		System.Reflection.FieldInfo field = typeof(GameManager).GetField("coins");
		object coins = field.GetValue(null);
		coins.GetType().GetField("fakeValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(coins, 99999);
		field.SetValue(null, coins);
		scene.Frame("GameManager.UpdateCoins");
		Assert.Contains("dialog: Внимание: Обнаружена попытка взлома игры. [Выход]", scene.Screen());
		Assert.False(scene.quit);
		// Closing the warning quits. The scene's quit flag shows Application.Quit reached it.
		scene.Frame("ok");
		Assert.True(scene.quit);
	}

	[Fact]
	public void NavigationShowsPagesAndTheBackButtonQuitsAndSaves()
	{
		Scene scene = Launch();
		scene.Frame("Navigation.GotoPage helpUsPage");
		Assert.Contains("pages: helpUsPage\n", scene.Screen());
		scene.Frame("Navigation.ActivatePage hintPage");
		Assert.Contains("pages: helpUsPage, hintPage\n", scene.Screen());
		GameManager.coins = 1234;
		// The Escape key quits, and the quit saves the current coins, 1234.
		scene.Frame("key Escape");
		Assert.True(scene.quit);
		Assert.Equal(1234, ES2.Load<int>("save.dat?tag=Coins"));
	}

	[Fact]
	public void ClearAllProgressMakesTheNextStartNew()
	{
		Scene scene = Launch();
		Answer(scene, true);
		scene.Frame("GameManager.ClearAllProgress");
		// The whole save folder is removed, so the next launch starts a new game.
		Assert.False(Directory.Exists(folder));
		Assert.Contains("level 1 из 20", Launch().Screen());
	}

	[Fact]
	public void ShopPurchaseAddsCoinsAndSaves()
	{
		Scene scene = Launch();
		// With true, AddCoins shows the purchase message and saves the new balance.
		scene.game.AddCoins(500, true);
		Assert.Contains("dialog: Покупка удалась: Вы купили 500 монет", scene.Screen());
		Assert.Equal(10500, ES2.Load<int>("save.dat?tag=Coins"));
	}
}
