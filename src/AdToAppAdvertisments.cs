using UnityEngine;
using AdToApp;
using AudienceNetwork;
using Facebook.Unity;

public class AdToAppAdvertisments : MonoBehaviour {
		private GameManager gm;
    private static bool isInitialized = false;
		private InterstitialAd interstitialAd;
		private bool isFBLoaded = false;
		private bool isRewardedCompleted = false;

		public int coinsForRewarded = 60;

    void Awake () {
				gm = GetComponent<GameManager>();
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            FB.Init(() => {
                FB.ActivateApp();
            });
        }
    }

		private void initFB() {
			if (interstitialAd != null) {
					interstitialAd.Dispose();
			}
			interstitialAd = new InterstitialAd("YOUR_AUDIENCE_NETWORK_PLACEMENT_ID");
			interstitialAd.Register(this.gameObject);

			interstitialAd.InterstitialAdDidLoad = delegate () {
					Debug.Log("Interstitial ad loaded.");
					isFBLoaded = true;
			};

			interstitialAd.InterstitialAdDidFailWithError = delegate (string error) {
					Debug.Log("Interstitial ad failed to load with error: " + error);
			};

			interstitialAd.InterstitialAdWillLogImpression = delegate () {
					Debug.Log("Interstitial ad logged impression.");
			};

			interstitialAd.InterstitialAdDidClick = delegate () {
					Debug.Log("Interstitial ad clicked.");
			};

			interstitialAd.LoadAd();
		}

	  void Start () {
      initFB();

      AdToAppBinding.setLogLevel(AdToAppLogLevel.AdToAppLogLevelError);

      AdToAppSDKDelegate adToAppCallback = AdToAppSDKDelegate.CreateInstance(this);

      adToAppCallback.OnInterstitialStarted += (string adType, string provider) => {
          Debug.Log(string.Format("OnInterstitialStarted: type {0}, provider: {1}", adType, provider));
      };

      adToAppCallback.OnInterstitialClosed += (string adType, string provider) => {
          Debug.Log(string.Format("OnInterstitialClosed: type {0}, provider: {1}", adType, provider));
          if (isRewardedCompleted) {
							isRewardedCompleted = false;
							UnityMainThreadDispatcher.Instance().Enqueue(() => {
									gm.AddCoins(coinsForRewarded);
							});
					}
      };

      adToAppCallback.OnInterstitialFailedToAppear += (string adType, string provider) => {
          Debug.Log(string.Format("OnInterstitialFailedToAppear: type {0}, provider: {1}", adType, provider));
          MobileNativeMessage msg = new MobileNativeMessage("Нет награды","Не удалось показать видео");
      };

      adToAppCallback.OnInterstitialClicked += (string adType, string provider) => {
          Debug.Log(string.Format("OnInterstitialClicked: type {0}, provider: {1}", adType, provider));
      };

      adToAppCallback.OnFirstInterstitialLoad += (string adType, string provider) => {
          Debug.Log(string.Format("onFirstInterstitialLoad: type {0}, provider: {1}", adType, provider));
      };

      adToAppCallback.OnRewardedCompleted += (string adProvider, string currencyName, string currencyValue) => {
          Debug.Log(string.Format("OnRewardedCompleted: adProvider {0}, currencyName: {1}, currencyValue: {2}", adProvider, currencyName, currencyValue));
					isRewardedCompleted = true;
      };

      adToAppCallback.OnBannerLoad += () => {
          Debug.Log("OnBannerLoad");
      };

      adToAppCallback.OnBannerFailedToLoad += (string error) => {
          Debug.Log("OnBannerFailedToLoad " + error);
      };

      adToAppCallback.OnBannerClicked += () => {
          Debug.Log("OnBannerClicked");
      };

			AdToAppBinding.setCallbacks(adToAppCallback);

			if (isInitialized) return;

		#if UNITY_ANDROID
        Debug.Log("AdToApp ANDROID key");
      AdToAppBinding.start("ImageRewarded", "YOUR_ADTOAPP_SDK_KEY");
    #endif
      isInitialized = true;

  }

	public void ShowRewardedInterstitial() {
			isRewardedCompleted = false;
			if( Application.internetReachability == NetworkReachability.NotReachable){
						 MobileNativeMessage msg = new MobileNativeMessage("Нет интернет-соединения","Проверьте подключение");
				 return;
			}
			if(AdToAppBinding.hasInterstitial("Rewarded")){
					Debug.Log("show rewarded video");
					AdToAppBinding.showInterstitial("Rewarded");
			}
			else {
					Debug.Log("No interstitial");
					MobileNativeMessage msg = new MobileNativeMessage("Не удалось","Видео не готово");
			}
	}

  public void ShowInterstitial(){
		isRewardedCompleted = false;
		if(isFBLoaded){
				interstitialAd.Show();
				isFBLoaded = false;
				initFB(); //reload
		}
		else {
			AdToAppBinding.showInterstitial("Image");
		}
  }

	void OnDestroy() {
			// Dispose of interstitial ad when the scene is destroyed
			if (interstitialAd != null) {
					interstitialAd.Dispose();
			}
			Debug.Log("InterstitialAdTest was destroyed!");
	}

  void OnApplicationPause(bool pauseStatus) {
      if (false == pauseStatus) {
          if (FB.IsInitialized) {
              FB.ActivateApp();
          } else {
              FB.Init(() => {
                  FB.ActivateApp();
              });
          }
      }
    }
}
