/*
 * Asks the UM_GameServiceManager singleton to load leaderboard and achievement info when the
 * component starts, then exposes methods that open the "LeaderCup" leaderboard UI or unlock one of
 * seven ranked achievements.
 */
using UnityEngine;

	public class Leaderbords : MonoBehaviour {


	// Use this for initialization
	void Start () {

			UM_GameServiceManager.Instance.LoadLeaderboardsInfo ();
			UM_GameServiceManager.Instance.LoadAchievementsInfo ();
	}

		public void ShowLeaderboards(){
			UM_GameServiceManager.Instance.ShowLeaderBoardUI ("LeaderCup");
			Debug.Log ("Show Leaderboards");
		}

		public void UnlockAchievement(int num){
			// Numbers 1 to 7 each unlock one achievement ID; any other number unlocks nothing, but
			// the achievements UI still opens and the number is still logged.
			switch (num){
			case 1:
				UM_GameServiceManager.Instance.UnlockAchievement ("Novice");
				break;
			case 2:
			UM_GameServiceManager.Instance.UnlockAchievement ("Amateur");
				break;
			case 3:
				UM_GameServiceManager.Instance.UnlockAchievement ("Specialist");
				break;
			case 4:
				UM_GameServiceManager.Instance.UnlockAchievement ("Expert");
				break;
			case 5:
				UM_GameServiceManager.Instance.UnlockAchievement ("Professional");
				break;
			case 6:
				UM_GameServiceManager.Instance.UnlockAchievement ("Authority");
				break;
			case 7:
				UM_GameServiceManager.Instance.UnlockAchievement ("Professor");
				break;
			}
			UM_GameServiceManager.Instance.ShowAchievementsUI ();
			Debug.Log ("Unlock Achievement " + num);
		}
	}
