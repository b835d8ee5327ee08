// Stand-in for the mobile plug-ins that the scripts call: native pop-ups (MobileNativeMessage,
// MobileNativeRateUs), local notifications (UM_NotificationController) and Google Play Games
// (UM_GameServiceManager). They print what a player would see; the example closes the dialogs.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
{
	static T instance;

	public static T Instance { get { return instance ??= new GameObject(typeof(T).Name).AddComponent<T>(); } }
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
	readonly Dictionary<int, string> pending = new Dictionary<int, string>();
	int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		pending[++lastId] = title + " / " + message;
		Debug.Log("Notification " + lastId + " in " + seconds + " s: " + pending[lastId]);
		return lastId;
	}

	public void CancelAllLocalNotifications()
	{
		Debug.Log("Notifications cancelled: " + pending.Count);
		pending.Clear();
	}
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	readonly List<string> achievements = new List<string>();

	public void SubmitScore(string leaderboard, long score) { scores[leaderboard] = score; }

	public void LoadLeaderboardsInfo() { Debug.Log("Game services: leaderboards loaded"); }

	public void LoadAchievementsInfo() { Debug.Log("Game services: achievements loaded"); }

	public void ShowLeaderBoardUI(string leaderboard)
	{
		scores.TryGetValue(leaderboard, out long score);
		Debug.Log("Leaderboard " + leaderboard + ": " + score);
	}

	public void UnlockAchievement(string achievement)
	{
		if (!achievements.Contains(achievement)) achievements.Add(achievement);
	}

	public void ShowAchievementsUI() { Debug.Log("Achievements: " + string.Join(", ", achievements)); }
}

public enum MNDialogResult { RATED, REMIND, DECLINED }

/// <summary>A native message; it stays open until the player closes it.</summary>
public class MobileNativeMessage
{
	/// <summary>The open messages, the newest last.</summary>
	public static readonly List<MobileNativeMessage> open = new List<MobileNativeMessage>();
	readonly string text;

	public event Action OnComplete;

	public MobileNativeMessage(string title, string message, string button = "Ok")
	{
		text = title + ": " + message + " [" + button + "]";
		open.Add(this);
		Debug.Log("Message " + text);
	}

	public void Close()
	{
		open.Remove(this);
		OnComplete?.Invoke();
	}

	public override string ToString() { return text; }
}

public class MobileNativeRateUs
{
	/// <summary>The rate dialog on screen, if any.</summary>
	public static MobileNativeRateUs open;
	readonly string text;
	string androidUrl, appleId;

	public event Action<MNDialogResult> OnComplete;

	public MobileNativeRateUs(string title, string message, string yes, string later, string no)
	{
		text = title + ": " + message + " [" + yes + " / " + later + " / " + no + "]";
	}

	public void SetAndroidAppUrl(string url) { androidUrl = url; }

	public void SetAppleId(string id) { appleId = id; }

	public void Start()
	{
		open = this;
		Debug.Log("Rate dialog " + text);
	}

	public void Answer(MNDialogResult result)
	{
		open = null;
#if UNITY_ANDROID
		if (result == MNDialogResult.RATED) Debug.Log("Opening " + androidUrl);
#else
		if (result == MNDialogResult.RATED) Debug.Log("Opening " + appleId);
#endif
		OnComplete?.Invoke(result);
	}

	public override string ToString() { return text; }
}
