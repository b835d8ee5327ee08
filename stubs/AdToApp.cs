// Stand-in for the AdToApp SDK: the started ad types are available while the phone is online;
// showing one prints it and raises the callbacks that the real SDK would. No banner is ever shown.
using System;
using UnityEngine;

namespace AdToApp
{
	public enum AdToAppLogLevel { AdToAppLogLevelError }

	public class AdToAppSDKDelegate : MonoBehaviour
	{
		public Action<string, string> OnInterstitialStarted, OnInterstitialClosed, OnInterstitialFailedToAppear,
			OnInterstitialClicked, OnFirstInterstitialLoad;
		public Action<string, string, string> OnRewardedCompleted;
		public Action OnBannerLoad, OnBannerClicked;
		public Action<string> OnBannerFailedToLoad;

		public static AdToAppSDKDelegate CreateInstance(MonoBehaviour owner)
		{
			return owner.gameObject.AddComponent<AdToAppSDKDelegate>();
		}
	}

	public static class AdToAppBinding
	{
		const string Provider = "AdToApp";
		static AdToAppSDKDelegate callbacks;
		static string startedTypes = "";

		public static void setLogLevel(AdToAppLogLevel level) { }

		public static void setCallbacks(AdToAppSDKDelegate sdkDelegate) { callbacks = sdkDelegate; }

		/// <summary>adTypes names the types together, as "ImageRewarded".</summary>
		public static void start(string adTypes, string key) { startedTypes = adTypes; }

		public static bool hasInterstitial(string adType)
		{
			return startedTypes.Contains(adType) && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void showInterstitial(string adType)
		{
			if (!hasInterstitial(adType)) {
				callbacks.OnInterstitialFailedToAppear(adType, Provider);
				return;
			}
			callbacks.OnInterstitialStarted(adType, Provider);
			Debug.Log("AdToApp ad: " + adType);
			if (adType == "Rewarded") callbacks.OnRewardedCompleted(Provider, "", "");
			callbacks.OnInterstitialClosed(adType, Provider);
		}
	}
}
