// Stand-in for the Facebook Audience Network SDK (AudienceNetwork.InterstitialAd): an ad loads
// whenever the phone is online, and showing it prints it.
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public class InterstitialAd
	{
		readonly string placementId;
		public Action InterstitialAdDidLoad, InterstitialAdWillLogImpression, InterstitialAdDidClick;
		public Action<string> InterstitialAdDidFailWithError;

		public InterstitialAd(string placementId) { this.placementId = placementId; }

		public void Register(GameObject gameObject) { }

		public void LoadAd()
		{
			if (Application.internetReachability != NetworkReachability.NotReachable) InterstitialAdDidLoad();
			else InterstitialAdDidFailWithError("No internet connection");
		}

		public void Show()
		{
			Debug.Log("Audience Network ad (" + placementId + ")");
			InterstitialAdWillLogImpression();
		}

		public void Dispose() { }
	}
}
