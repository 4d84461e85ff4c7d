/*
 * Wraps Google Mobile Ads in one manager that persists across scenes, handling a centered
 * medium-rectangle banner, an interstitial and rewarded video. Start requests the banner, creates
 * and preloads the interstitial, subscribes to the shared rewarded video events and preloads a
 * rewarded ad. A nonzero "NoAds" PlayerPrefs value stops banner and interstitial loading and
 * showing, but rewarded video is unaffected. Rewarded results reach the caller through one stored
 * callback that the event handlers invoke. When a banner fails to load, its view is destroyed and
 * a new request is scheduled five seconds later.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;


public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys itself, so one manager survives
    /// scene loads.
    /// </summary>
    public static AdsManager Instance;

    public string bannerId;
    public string videoId;
    public string rewardedId;

    public string videoId_IOS;

 
    /// <summary>
    /// Becomes true once the current rewarded ad pays out, and is reset by each ShowRewardedVideo,
    /// so the close handler can tell a finished view from an abandoned one.
    /// </summary>
    public bool Result { get; set; }

   
    
    /// <summary>
    /// Only one pending callback is kept, so a second ShowRewardedVideo before the first ad ends
    /// replaces the first caller's callback.
    /// </summary>
    private Action<bool> callbackAds;

    private InterstitialAd interstitial;

    private BannerView bannerView;
    private bool _bannerShow = false;
    /// <summary>
    /// Counts consecutive banner load failures and is reset to zero by a successful load.
    /// </summary>
    private int _counterInvokedBanner = 0;

    
    private void Awake()
    {
        if (Instance != null)
        {
            // Removes the duplicate at once so it does not go on to run Start and subscribe to the
            // shared rewarded ad events a second time.
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("Unity-Script set admanager");
        Result = false;
        RequestBanner();
        interstitial = new InterstitialAd(videoId);
        CheckInterstitialLoaded();
        RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        LoadRewardVideo();
    }

    private void CheckInterstitialLoaded()
    {
        // Requests an ad only when ads are enabled and none is already loaded.
        if (PlayerPrefs.GetInt("NoAds") == 0 && interstitial != null && !interstitial.IsLoaded())
        {
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);

        }
    }

    private void LoadRewardVideo()
    {
        if (RewardBasedVideoAd.Instance.IsLoaded() == false)
        {
            AdRequest request = new AdRequest.Builder().Build();
            RewardBasedVideoAd.Instance.LoadAd(request, rewardedId);
        }
    }

    public bool IsAdReady()
    {
        return RewardBasedVideoAd.Instance.IsLoaded();
    }

    #region Banner
    private void RequestBanner()
    {
        // An existing view is shown again, so only a null view builds a new one: on the first
        // call, or after a failed load has destroyed it.
        if (bannerView != null)
        {
            bannerView.Show();
            return;
        }
        if (PlayerPrefs.GetInt("NoAds") == 0)
        {
            AdRequest request = new AdRequest.Builder().Build();
            // The view is created and loaded here, but whether it is shown is decided in
            // HandleOnAdLoaded from _bannerShow.
            bannerView = new BannerView(bannerId, AdSize.MediumRectangle, AdPosition.Center);
            // Register for ad events.
            bannerView.OnAdLoaded += HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            bannerView.OnAdOpening += HandleOnAdOpened;
            bannerView.OnAdClosed += HandleOnAdClosed;
            bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
            bannerView.LoadAd(request);
        }

    }

    private AdSize GetSizeBanner()
    {
        // Picks the standard banner size after three or more consecutive failures, otherwise the
        // smart banner size.
        if (_counterInvokedBanner >= 3)
            return AdSize.Banner;
        else
            return AdSize.SmartBanner;
    }

    public void ShowBanner()
    {
        if (PlayerPrefs.GetInt("NoAds") == 0)
        {
            RequestBanner();
            // Records the wanted state so that a load finishing later applies it through
            // ShowHideBanner.
            _bannerShow = true;
        }
    }
    public void HideBanner()
    {
        if (bannerView != null)
        {
            // Hiding keeps the view, so RequestBanner can show it again without a new request.
            bannerView.Hide();
        }
        _bannerShow = false;
    }

    #endregion

    #region Video Interstitial

    public void ShowInterstitial()
    {
        if (PlayerPrefs.GetInt("NoAds") == 0)
        {
            // When no ad is loaded nothing is shown this time, and a load is started so that a
            // later call can show one.
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
            else
            {
                AdRequest request = new AdRequest.Builder().Build();
                interstitial.LoadAd(request);
            }
        }
    }
    #endregion

    #region reward video

    public void ShowRewardedVideo(Action<bool> callback)
    {
        callbackAds = callback;
        Result = false;
        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            // The caller hears false at once when no ad is ready, and then a new ad is requested
            // for the next attempt.
            callbackAds.Invoke(false);
            AdRequest request = new AdRequest.Builder().Build();
            RewardBasedVideoAd.Instance.LoadAd(request, rewardedId);
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {

        // Setting Result before invoking means that when the close event comes after the reward,
        // HandleRewardBasedVideoClosed does not report false as well.
        Result = true;
        callbackAds.Invoke(true);
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("Unity-Script HandleRewardBasedVideoFailedToLoad");
        // Uses a null check because a load can fail before any ShowRewardedVideo has stored a
        // callback, for example the preload from Start. A new load is then requested at once.
        callbackAds?.Invoke(false);
        LoadRewardVideo();
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs e)
    {
        callbackAds.Invoke(false);
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs e)
    {
        // Reports failure only when no reward arrived during this view, and in either case
        // preloads the next ad.
        if (Result == false)
        {
            Result = false;
            callbackAds.Invoke(false);
        }
        LoadRewardVideo();
    }

    #endregion

    #region Event BannerView
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Unity-Script HandleFailedToReceiveAd event received with message: " + args.Message);
        if (bannerView != null)
        {
            // Destroys the failed view so that RequestBanner, invoked by name after 5 seconds,
            // builds a fresh one instead of showing this view again.
            bannerView.Destroy();
            bannerView = null;
        }
        Invoke("RequestBanner", 5);
        _counterInvokedBanner += 1;

    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        // Applies the state last asked for. For example, if HideBanner was called while the ad was
        // loading, _bannerShow is false and the banner is hidden as soon as it arrives.
        ShowHideBanner();
        _counterInvokedBanner = 0;
        Debug.Log("Unity-Script HandleAdLoaded event received");
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        Debug.Log("Unity-Script HandleAdOpened event received");
    }

    public void HandleOnAdClosed(System.Object sender, System.EventArgs args)
    {
        Debug.Log("Unity-Script HandleAdClosed event received");
    }

    public void HandleOnAdLeavingApplication(System.Object sender, System.EventArgs args)
    {
        Debug.Log("Unity-Script HandleAdLeavingApplication event received");
    }

    private void ShowHideBanner()
    {
        if (_bannerShow)
            ShowBanner();
        else
            HideBanner();
    }
    #endregion
}
