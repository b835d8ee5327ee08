/*
 * Runs a four-choice quiz. It builds a shuffled question order from three difficulty text assets
 * and saves that order and the player's progress as ES2 tags under one filename. It shows the
 * question, answer, hint and end pages through the Navigation component. Start loads or creates
 * the save and shows the first question; AnswerClick scores a choice and saves;
 * CorrectButtonHandler moves on or ends the pass; PostEndGame starts a second pass with smaller
 * rewards. Coins and points are static, so every instance shares them; linePtr indexes lineList
 * and is saved along with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// May be left unassigned; AnswerClick checks it for null before asking for an interstitial.
    /// </summary>
    public AdToAppAdvertisments adToApp;

    /// <summary>
    /// Each asset holds one question per line, with fields separated by ';': type, question text,
    /// correct answer, then three wrong answers. NextQuestion reads indexes 0 to 5, so a line with
    /// fewer fields throws.
    /// </summary>
    public TextAsset easyQuestions;
    public TextAsset mediumQuestions;
    public TextAsset hardQuestions;

    /// <summary>
    /// Every tenth wrong answer (the 10th, 20th, and so on) triggers an interstitial in
    /// AnswerClick.
    /// </summary>
    const int WrongAnswerCountToShowAd = 10;

    public Text questionText;
    public Button[] answerButtons;

    /// <summary>
    /// Matched by exact text against the clicked button's label; the hint methods find the buttons
    /// to hide by matching the wrong answers the same way.
    /// </summary>
    private string correctAnswer;
    private string wrongAnswer1;
    private string wrongAnswer2;
    private string wrongAnswer3;

    /// <summary>
    /// The shuffled play order, saved one tag per line; linePtr is the current index in it, and
    /// linePtr equal to lineList.Count means the pass is finished.
    /// </summary>
    private List<string> lineList;
    private string[] cells;
    public int linePtr;
    private Navigation nav;

//SOUNDS
    public AudioSource audio;
    public AudioClip rightAnswerSound;
    public AudioClip wrongAnswerSound;


//QUESTION BACKGROUNDS
    public Image questionBackgroundImage;
    private Sprite[] randomBackgrounds;

//USER COINS SYSTEM
    private bool hintUsed;
    /// <summary>
    /// The starting balance until a save is loaded; ClearAllProgress resets to the same amount.
    /// </summary>
    public static ObscuredInt coins = 10000;
    public static ObscuredInt points;
		public Text gameCoinText, levelText;
		public AudioClip cashPurchaseClip;


    /// <summary>
    /// The first pass pays rightAnswerCoins and 40 points per correct answer; once PostEndGame sets
    /// gameCompleted, the second pass pays secondWalkthrouthAnswerCoins and 20 points.
    /// </summary>
    public int rightAnswerCoins = 50;
    public int secondWalkthrouthAnswerCoins = 25;

    private bool gameCompleted = false;
		public Text correctPageCoinsText, correctPagePointsText, menuPageCupPointsText;

    /// <summary>
    /// Delay given to the local notification scheduled for each new question; a correct answer
    /// cancels all pending notifications.
    /// </summary>
    public int pushDelayTime;

	//FILENAME OF GAME SAVED
		public string filename = "save.dat";
		/// <summary>
		/// Default number of launches that still show the motivation page; the remaining count is
		/// saved under its own tag and drops by one per launch.
		/// </summary>
		private int motivationTimes = 3;

    public Button hintRemove1, hintRemove2;
    public bool leaderboards_enabled;

    MobileNativeRateUs rateUsPopup;
    private string rateUrlAndroid = "https://play.google.com/store/apps/details?id=com.pellevan.spilberg";
    private string rateUrlIos = "http://itunes.apple.com/app/id1114548477";
    /// <summary>
    /// Set by the remind choice of the rating dialog; while true, the dialog comes back whenever
    /// linePtr+1 is a multiple of 50.
    /// </summary>
    private bool rateDelayed = false;

    /// <summary>
    /// This tag marks a save that already got the one-time bonus. SaveProgress writes it on every
    /// save, so a newly created game never gets the bonus later.
    /// </summary>
    private string downloadedBefore10kUPString = "downloadedBefore10kUP";
    public int downloadedBefore10kUPCoins = 9000;

    private string answeresUpdatedString = "answeresUpdated";

    private int wrongAnswerCount = 0;

    private string[] currentAnswers;
    private bool answeresUpdated;


  /// <summary>
  /// Runs as a coroutine so page activation can wait for the end of the frame. With no save, it
  /// builds and stores a new list. An existing save without the extra bool tag gets its list
  /// rebuilt once. A finished pass jumps straight to the complete page.
  /// </summary>
  IEnumerator Start () {
      rateUsPopup = new MobileNativeRateUs("Нравится игра?", "Поставь нам оценку в магазине", "Да", "Позже", "Не хочу");
      rateUsPopup.SetAndroidAppUrl(rateUrlAndroid);
      rateUsPopup.SetAppleId(rateUrlIos);
      rateUsPopup.OnComplete += OnRatePopUpClose;

      nav = GetComponent<Navigation>();
      lineList = new List<string>();

      randomBackgrounds = Resources.LoadAll<Sprite>("RandomBackgrounds");
      if (randomBackgrounds == null){
          Debug.Log("Error res loading");
      }
      SetRandomBackground();

        bool gameLoaded = LoadGame();

			if (!gameLoaded){
				Debug.Log("Игра не загружена. Создаем новую");
				lineList.Clear();
				InitList();
				SaveList();
				SaveProgress();
				ES2.Save<bool>(true, filename+"?tag=bugfix15_09_2016_17_00");

			}
			else {
        // Rebuilding replaces the loaded list but keeps the loaded linePtr, so play continues at
        // the same index in a newly shuffled order.
        if (!ES2.Exists(filename+"?tag=bugfix15_09_2016_17_00")){
          ES2.Save<bool>(true, filename+"?tag=bugfix15_09_2016_17_00");
          lineList.Clear();
          InitList();
          SaveList();
        }

				Debug.Log("Игра загружена");

				if (CheckEndGame()){
						nav.questionsPage.SetActive(false);
						nav.completePage.SetActive(true);
						yield break;
				}
			}
			UpdateCoins();
			UpdatePoints();
			levelText.text = (linePtr+1) + " из " + lineList.Count;

			if (ES2.Exists(filename+"?tag=MotivationTimes")){
				 motivationTimes = ES2.Load<int>(filename+"?tag=MotivationTimes");
			}
			// Example: with the default 3 and no stored value, the first three launches show the
			// page and store 2, 1 and 0.
			if (motivationTimes>0){
					 yield return new WaitForEndOfFrame();
					 nav.motivationPage.SetActive(true);
					 motivationTimes--;
					 ES2.Save<int>(motivationTimes, filename + "?tag=MotivationTimes");
			}
			yield return new WaitForEndOfFrame();
			nav.welcomePage.SetActive(true);

		print("Game completed: " + gameCompleted);

			NextQuestion();

  }

	private void InitTestList(){
  	string[] lines = easyQuestions.text.Split(new string[]{System.Environment.NewLine},System.StringSplitOptions.RemoveEmptyEntries);

  	string[] linesTest = new string[]{lines[0],lines[1],lines[2],lines[3],lines[4]};

  	lineList.AddRange(linesTest);
  }

	/// <summary>
	/// Shuffles each difficulty separately, then interleaves them as two easy, one medium and one
	/// hard per round until all three run out. Example with 5 easy, 2 medium and 1 hard: round one
	/// adds E E M H, round two E E M, round three E, giving E E M H E E M E.
	/// </summary>
	private void InitList(){
		string [] easyLines = easyQuestions.text.Split(new string []{System.Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries);
		string [] mediumLines = mediumQuestions.text.Split(new string []{System.Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries);
		string [] hardLines = hardQuestions.text.Split(new string[]{System.Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries);

		//randomize each arr
		RandomizeArray(ref easyLines);
		RandomizeArray(ref mediumLines);
		RandomizeArray(ref hardLines);

		//Creating stacks based on each arrays
		Stack<string> easyStack = new Stack<string>(easyLines);
		Stack<string> mediumStack = new Stack<string>(mediumLines);
		Stack<string> hardStack = new Stack<string>(hardLines);

		//Adding to the list
		while(easyStack.Count != 0 || mediumStack.Count != 0 || hardStack.Count !=0){
				if (easyStack.Count > 0) {
						lineList.Add(easyStack.Pop());
				}
				// Checked again because the first pop may have emptied the easy stack.
				if (easyStack.Count > 0) {
						lineList.Add(easyStack.Pop());
				}
					if (mediumStack.Count > 0) {
						lineList.Add(mediumStack.Pop());
					}
					if (hardStack.Count > 0){
						lineList.Add(hardStack.Pop());
					}
			}

  }

	/// <summary>
	/// In-place Fisher–Yates shuffle; Random.Range with int arguments excludes the upper bound, so
	/// j lies in 0..i. An empty array skips the loop.
	/// </summary>
	void RandomizeArray(ref string[] arr){
			for (int i = arr.Length -1; i >= 0; i--){
					int j = Random.Range(0, i + 1); //случайный индекс
					string tmp = arr[i];
					arr[i] = arr[j];
					arr[j] = tmp;
			}
	}

  /// <summary>
  /// Fills the answer fields from the current line and writes the four answers to the buttons in
  /// shuffled order; currentAnswers keeps that order for ShowAnswersAgain.
  /// </summary>
  void NextQuestion(bool random = true){

			if (!random) {
				cells = lineList [15].Split (new char[]{ ';' });
			} else {
				cells = lineList [linePtr].Split (new char[]{ ';' });
			}
			levelText.text = (linePtr+1) + " из " + lineList.Count;

    string qType = cells[0];
    correctAnswer = cells[2];
    wrongAnswer1 = cells[3];
    wrongAnswer2 = cells[4];
    wrongAnswer3 = cells[5];

    questionText.text = cells[1];

    SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(cells[1], "Правильный ответ: " + cells[2], pushDelayTime);

    currentAnswers = new string[]{cells[2], cells[3], cells[4], cells[5]};

    RandomizeArray(ref currentAnswers);

    //shuffle answers in buttons
    answerButtons[0].GetComponentInChildren<Text>().text = currentAnswers[0];
    answerButtons[1].GetComponentInChildren<Text>().text = currentAnswers[1];
    answerButtons[2].GetComponentInChildren<Text>().text = currentAnswers[2];
    answerButtons[3].GetComponentInChildren<Text>().text = currentAnswers[3];

  }

    void ShowAnswersAgain(){

        answerButtons[0].GetComponentInChildren<Text>().text = currentAnswers[0];
        answerButtons[1].GetComponentInChildren<Text>().text = currentAnswers[1];
        answerButtons[2].GetComponentInChildren<Text>().text = currentAnswers[2];
        answerButtons[3].GetComponentInChildren<Text>().text = currentAnswers[3];
    }

  public void AnswerClick(GameObject button){
    // Zero or fewer coins blocks answering altogether; the 100-coin penalty below is not clamped,
    // so a wrong answer can take the balance negative.
    if(coins <= 0) {
        NotEnoughCoins();
        return;
    }
      if (button.GetComponentInChildren<Text>().text == correctAnswer) {
        //correct answer
        Debug.Log("correct!");
				audio.PlayOneShot(rightAnswerSound);

        nav.correctPage.SetActive(true);
        if (!gameCompleted) {
            points += 40;
            coins += rightAnswerCoins;
        }
        else {
            points += 20;
            coins += secondWalkthrouthAnswerCoins;
        }
        SA_Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();
        linePtr++;
        // linePtr has already been incremented, so on the first pass the rate dialog opens after
        // the 20th correct answer. When postponed, it also opens after the 49th, 99th and so on,
        // where linePtr+1 reaches 50, 100.
        if (linePtr==20||(((linePtr+1)% 50 == 0) && rateDelayed)){
            rateUsPopup.Start();
        }
      } else {
          Debug.Log("wrong answer");
          audio.PlayOneShot(wrongAnswerSound);
          nav.wrongPage.SetActive(true);
          coins -= 100;
          wrongAnswerCount++;
          // The count lives only as long as this object and is not saved, so the ad cadence
          // restarts on each launch.
          if ((wrongAnswerCount % WrongAnswerCountToShowAd == 0) && (adToApp != null)) {
              adToApp.ShowInterstitial();
          }
        }
      UpdateCoins();
      UpdatePoints();
      // Progress is saved after every click, but the list itself is saved only when it is rebuilt.
      SaveProgress();
    }

    /// <summary>
    /// Resets hint state and button visibility before the end check, so the next question starts
    /// with all four buttons active.
    /// </summary>
    public void CorrectButtonHandler(){
				nav.correctPage.SetActive(false);
        SetRandomBackground();
        hintUsed = false;
				ActivateAnswerButtons();
        if (CheckEndGame()){
            nav.questionsPage.SetActive(false);
            nav.completePage.SetActive(true);
            return;
        }
        NextQuestion();
    }

    bool CheckEndGame(){
        if (linePtr >= lineList.Count){
            Debug.Log("Конец игры");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the second pass: gameCompleted switches rewards to the smaller amounts, and a fresh
    /// shuffle is saved with linePtr back at 0.
    /// </summary>
    public void PostEndGame(){
        gameCompleted = true;
        linePtr = 0;
        lineList.Clear();
        InitList();
        SaveList();
        SaveProgress();
			UpdateCoins();
      UpdatePoints();
        NextQuestion();
    }

    public void WrongButtonHandler(){
        if (!hintUsed) {
            ShowAnswersAgain();
        }
        nav.wrongPage.SetActive(false);
    }



    void SetRandomBackground() {
        questionBackgroundImage.sprite = randomBackgrounds[Random.Range(0, randomBackgrounds.Length)];
    }

    /// <summary>
    /// Hides the button labelled wrongAnswer1 and charges 100 coins; only a balance above zero is
    /// required, so the balance can go negative.
    /// </summary>
    public void RemoveOneWrong(){
        if(coins <= 0) {
            nav.hintPage.SetActive(false);
            NotEnoughCoins();
            return;
        }
        for(int i=0;i<answerButtons.Length;i++){
            if(answerButtons[i].GetComponentInChildren<Text>().text == wrongAnswer1){
                answerButtons[i].interactable = false;
                answerButtons[i].GetComponentInChildren<Text>().enabled = false;
            }
        }
        nav.hintPage.SetActive(false);
        hintUsed = true;
        coins -= 100;
			UpdateCoins();
        SaveProgress();
        hintRemove1.interactable = false;
    }

    /// <summary>
    /// Same as RemoveOneWrong for wrongAnswer2 and wrongAnswer3 at 175 coins; each hint button
    /// stays disabled until ActivateAnswerButtons runs for the next question.
    /// </summary>
    public void RemoveTwoWrong(){
        if(coins <= 0) {
            nav.hintPage.SetActive(false);
            NotEnoughCoins();
            return;
        }
        for(int i=0;i<answerButtons.Length;i++){
                if(answerButtons[i].GetComponentInChildren<Text>().text == wrongAnswer2){
                    answerButtons[i].interactable = false;
                    answerButtons[i].GetComponentInChildren<Text>().enabled = false;
            }

                if(answerButtons[i].GetComponentInChildren<Text>().text == wrongAnswer3){
                    answerButtons[i].interactable = false;
                    answerButtons[i].GetComponentInChildren<Text>().enabled = false;

                }
        }
        nav.hintPage.SetActive(false);
        hintUsed = true;
        coins -= 175;
			UpdateCoins();
        SaveProgress();
        hintRemove2.interactable = false;
    }

	private void ActivateAnswerButtons(){
			for(int i=0;i<answerButtons.Length;i++){
				answerButtons[i].interactable = true;
				answerButtons[i].GetComponentInChildren<Text>().enabled = true;
			}
      hintRemove1.interactable = true;
      hintRemove2.interactable = true;
	}

	public void UpdateCoins(){
			gameCoinText.text = coins.ToString();
      if(!gameCompleted) {
          correctPageCoinsText.text = "+"+rightAnswerCoins;
      }
      else {
          correctPageCoinsText.text = "+" + secondWalkthrouthAnswerCoins;
      }
	}

  public void UpdatePoints() {
      menuPageCupPointsText.text = points.ToString();
      if (!gameCompleted) {
          correctPagePointsText.text = "+40";
      }
      else {
          correctPagePointsText.text = "+20";
      }
      // Each points update submits the whole current total to the LeaderCup board.
      if (leaderboards_enabled) {
      SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("LeaderCup", points);
      }
  }

    public void OnApplicationQuit() {
        SaveProgress();

    }

    /// <summary>
    /// shop only selects the dialog text; both paths add the coins, play the sound and save at
    /// once. LoadGame also calls this for the one-time bonus, and the SaveProgress inside writes
    /// the bonus tag.
    /// </summary>
    public void AddCoins(int count, bool shop=false){
      coins+=count;
      audio.PlayOneShot(cashPurchaseClip);

		if(!shop) {
			MobileNativeMessage msg = new MobileNativeMessage("Награда!","Вы получили "+count+" монет");
		}
		if(shop) {
			MobileNativeMessage msg = new MobileNativeMessage("Покупка удалась","Вы купили "+count+" монет");
		}
		gameCoinText.text = coins.ToString();
		SaveProgress();
    }

    public void NotEnoughCoins(){
        MobileNativeMessage msg = new MobileNativeMessage("Ошибка","Недостаточно монет","Купить монеты");
        msg.OnComplete += NotEnoughCoinsButtonHandler;
    }

    public void NotEnoughCoinsButtonHandler(){
      nav.buyCoinsPage.SetActive(true);
    }

 /// <summary>
 /// Only the remind choice keeps the periodic prompt on; rating turns it off, and declining leaves
 /// rateDelayed as it was.
 /// </summary>
 void OnRatePopUpClose (MNDialogResult result) {
        switch(result) {
        case MNDialogResult.RATED:
         Debug.Log ("Rate Option picked");
         MobileNativeMessage msg = new MobileNativeMessage("Спасибо за оценку", "Удачной игры!");
         rateDelayed = false;
         break;
        case MNDialogResult.REMIND:
         Debug.Log ("Remind Option picked");
         rateDelayed = true;
         break;
        case MNDialogResult.DECLINED:
         Debug.Log ("Declined Option picked");
         break;
        }
   }

	/// <summary>
	/// Returns false only when the save file is missing. Otherwise it restores progress, then reads
	/// lineList back from its count and per-line tags. A save without the bonus tag first gets the
	/// bonus and a rebuilt, saved list, which the reload right after picks up.
	/// </summary>
	public bool LoadGame(){

			if (ES2.Exists (filename)) {
					Debug.Log("Файл существует");
					linePtr = ES2.Load<int>(filename + "?tag=LinePointer");
					coins = ES2.Load<int>(filename + "?tag=Coins");
					points = ES2.Load<int>(filename + "?tag=Points");
					gameCompleted = ES2.Load<bool>(filename+"?tag=GameCompleted");

          //Начисление 10000 для пользователей, скачавших игру до обновления с установкой 10 000 монет каждому
          if (!ES2.Exists(filename + "?tag=" + downloadedBefore10kUPString)) {
              //если не существует тега downloadedBefore10kUPString, то есть пользователь скачал старую версию игры
              AddCoins(downloadedBefore10kUPCoins);
            ES2.Save<bool>(true, filename+"?tag=" + downloadedBefore10kUPString);
            print(downloadedBefore10kUPCoins + " added for download before 10k start coins fix");
            //упс прошлый сейв затрут поэтому в случае обновления тупо кидаем массив заново
            lineList.Clear();
            InitList();
            SaveList();
        }

					lineList.Clear();
					int linesCount = ES2.Load<int>(filename + "?tag=LinesCount");
					for (int i = 0; i < linesCount; i++) {
							lineList.Add(ES2.Load<string>(filename + "?tag=line" + i));
					}
					return true;
			}
			return false;
	}

	/// <summary>
	/// Writes the count first, then one tag per line; loading trusts that count, so lines left over
	/// from a longer earlier list are never read.
	/// </summary>
	public void SaveList() {
			int linesCount = lineList.Count;
			ES2.Save<int>(linesCount, filename + "?tag=LinesCount");
			for (int i = 0; i < linesCount; i++) {
					ES2.Save<string>(lineList[i], filename + "?tag=line" + i);
			}

	}

	/// <summary>
	/// The obscured coin and point values are converted to plain ints for storage.
	/// </summary>
	public void SaveProgress() {
			ES2.Save<int>(linePtr, filename + "?tag=LinePointer");
			ES2.Save<int>(coins, filename + "?tag=Coins");
			ES2.Save<int>(points, filename + "?tag=Points");
			ES2.Save<bool>(gameCompleted, filename + "?tag=GameCompleted");
      ES2.Save<bool>(true, filename + "?tag=" + downloadedBefore10kUPString);
	}

	/// <summary>
	/// Deletes the stored tags and the file, then resets the static balance to 10000 and points to
	/// 0; linePtr and lineList in memory keep their values.
	/// </summary>
	public void ClearAllProgress() {
			ES2.Delete("?tag=Coins");
			ES2.Delete("?tag=Points");
			ES2.Delete(filename + "?tag=MotivationTimes");
			ES2.Delete(filename + "?tag=GameCompleted");
			ES2.Delete(filename + "?tag=LinePointer");
      ES2.Delete(filename + "?tag=LinesCount");
			ES2.Delete(filename + "?tag=" + downloadedBefore10kUPString);
			for (int i = 0; i < lineList.Count; i++) {
			 		ES2.Delete(filename + "?tag=line" + i);
			}
			ES2.Delete(filename);
      ES2.DeleteDefaultFolder();
			coins = 10000;
			points = 0;
	}

}
