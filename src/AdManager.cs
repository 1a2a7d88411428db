/*
 * Wraps the Google Mobile Ads plugin as a persistent singleton that shows a bottom banner, an
 * interstitial and two rewarded videos. Awake keeps only the first instance alive across scene
 * loads, initializes the SDK, optionally loads the banner, and creates and preloads both rewarded
 * ads. Each rewarded ad follows the same cycle: Init builds a fresh RewardedAd and wires its
 * handlers, Request loads it, Watch shows it if it is loaded or else shows a message box, the
 * reward handler notifies the game, and the close handler runs Init again so a new ad starts
 * loading. Every request comes from CrateNewRequest, so all ad types share one test-device list.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour {

    /// <summary>
    /// Set by the first AdManager to wake; other scripts reach the ad entry points through it, and
    /// later copies destroy themselves.
    /// </summary>
    public static AdManager instance;
    /// <summary>
    /// The app ID goes to MobileAds.Initialize; the next four fields are ad unit IDs, one for each
    /// ad slot.
    /// </summary>
    string appID = "YOUR_ADMOB_APP_ID";
    string bannerID = "YOUR_BANNER_AD_UNIT_ID";
    string interstitialID = "YOUR_INTERSTITIAL_AD_UNIT_ID";  
    string keepRunningID = "YOUR_KEEP_RUNNING_AD_UNIT_ID";   
    string unlockWheelID = "YOUR_UNLOCK_WHEEL_AD_UNIT_ID"; 
    /// <summary>
    /// Read only in Awake; turning it off skips the banner at startup, but ShowBannerAd can still
    /// be called later.
    /// </summary>
    public bool showBanner = true;
    /// <summary>
    /// Replaced by every RequestInterstitial call, which destroys the previous one first.
    /// </summary>
    InterstitialAd interstitial;
    /// <summary>
    /// Each rewarded field is reassigned to a new RewardedAd by its Init method every time its ad
    /// closes.
    /// </summary>
    private RewardedAd rewardKeepRunning;
    private RewardedAd rewardUnlockWheel;

    void Awake()
    {
        // Singleton guard: a duplicate destroys its whole GameObject and returns before touching
        // the SDK, so initialization and ad loading run once.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        // Keeps the manager, and the ad objects it holds, alive when scenes change.
        DontDestroyOnLoad(this);

        // The SDK is initialized before any ad object below is created or loaded.
        MobileAds.Initialize(appID);

        Debug.Log("<b><color=blue>(AdManager) Awake</color></b>");

        if (showBanner)
        {
            ShowBannerAd();
        }

        // Both rewarded ads begin loading at startup so they can be ready when a Watch method is
        // first called.
        InitRewardKeepRunning();
        InitRewardUnlockWheel();
    }

    #region Banner
    /// <summary>
    /// Each call creates and loads another banner view and subscribes the logging handlers below to
    /// it.
    /// </summary>
    public void ShowBannerAd()
    {
        AdRequest request = CrateNewRequest();

        // Create a 320x50 banner at the bottom of the screen.
        BannerView bannerView = new BannerView(bannerID, AdSize.Banner, AdPosition.Bottom);

        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is clicked.
        bannerView.OnAdOpening += HandleOnAdOpened;
        // Called when the user returned from the app after an ad click.
        bannerView.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        //Load the banner with the request.
        bannerView.LoadAd(request);
    }

    /// <summary>
    /// The banner handlers only write to the Unity console; none of them changes any state.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("<color=green><b>(AdManager) HandleAdLoaded event received</b></color>");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("<color=red><b>(AdManager) HandleFailedToReceiveAd event received with message: " + args.Message + "</b></color>");
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        Debug.Log("<color=green><b>(AdManager) HandleAdOpened event received</b></color>");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {        
        Debug.Log("<color=green><b>(AdManager) HandleAdClosed event received</b></color>");
       
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log("<color=green><b>(AdManager) HandleAdLeavingApplication event received</b></color>");
    }
    #endregion

    #region Interstitial
    /// <summary>
    /// Calling this both requests and displays an interstitial, because the load handler shows it
    /// as soon as loading succeeds.
    /// </summary>
    public void RequestInterstitial()
    {
        Debug.Log("<b><color=blue>(AdManager) _RequestInterstitial</color></b>");

        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(interstitialID);

        // Create an empty ad request.
        AdRequest request = CrateNewRequest();

        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        interstitial.OnAdOpening += HandleInterstitialOpened;
        // Called when the ad is closed.
        interstitial.OnAdClosed += HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // Load the interstitial with the request.
        interstitial.LoadAd(request);        
    }

    /// <summary>
    /// Shows the ad the moment it loads; a failed load is only logged, so nothing appears and no
    /// new request is made.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("<color=green><b>HandleInterstitialLoaded event received</color></b>");

        interstitial.Show();
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("<color=green><b>(AdManager) HandleInterstitialFailedToLoad event received with message: " + args.Message + "</color></b>");
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("<color=green><b>(AdManager) HandleInterstitialOpened event received</color></b>");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("<color=green><b>(AdManager) HandleInterstitialClosed event received</color></b>");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("<color=green><b>(AdManager) HandleInterstitialLeftApplication event received");
    }

    #endregion Interstitial

    #region RewardVideoKeepRunning   

    /// <summary>
    /// Creates a fresh keep-running rewarded ad, subscribes its five handlers and starts loading
    /// it. It runs at startup and again after every close, so the field always holds the newest ad,
    /// either loading or loaded.
    /// </summary>
    void InitRewardKeepRunning()
    {
        rewardKeepRunning = new RewardedAd(keepRunningID);
        // Assign AD events
        rewardKeepRunning.OnAdLoaded += HandleRewardKeepRunning;
        rewardKeepRunning.OnAdFailedToLoad += HandleRewardKeepRunningFailedToLoad;
        rewardKeepRunning.OnAdOpening += HandleRewardKeepRunningOpened;
        rewardKeepRunning.OnUserEarnedReward += HandleRewardKeepRunningRewarded;
        rewardKeepRunning.OnAdClosed += HandleRewardKeepRunningClosed;
        // Load reward
        RequestRewardKeepRunning();
    }

    private void RequestRewardKeepRunning()
    {
        AdRequest request = CrateNewRequest();
        // Load the rewarded video ad with the request.
        this.rewardKeepRunning.LoadAd(request);
    }

    /// <summary>
    /// Load and open events only log; WatchVideoKeepRunning checks IsLoaded itself rather than
    /// relying on this event.
    /// </summary>
    public void HandleRewardKeepRunning(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    /// <summary>
    /// A failed load is only logged; the field keeps the unloaded ad, so WatchVideoKeepRunning
    /// shows the unavailable message until a later Init loads successfully.
    /// </summary>
    public void HandleRewardKeepRunningFailedToLoad(object sender, AdErrorEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardKeepRunningOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    /// <summary>
    /// Reloading here means the next WatchVideoKeepRunning call can find a newly loaded ad.
    /// </summary>
    public void HandleRewardKeepRunningClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        InitRewardKeepRunning();
    }

    /// <summary>
    /// Only this handler grants the reward, by asking GameManager to apply keep-running. Type and
    /// amount are logged and do not scale the reward.
    /// </summary>
    public void HandleRewardKeepRunningRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        GameManager.instance.ValidateKeepRunning();
    }

    /// <summary>
    /// UI entry point: it shows the ad when one is loaded, and otherwise tells the player ads are
    /// unavailable, in which case no reward is granted.
    /// </summary>
    public void WatchVideoKeepRunning()
    {         
         
        if (this.rewardKeepRunning.IsLoaded())
        {
            rewardKeepRunning.Show();
        }
        else
        {         
            UIManger.instance.ShowMessageBox("ADS", "Ads no availible, please try later.");
        }
    }

    #endregion RewardVideoKeepRunning

    #region RewardVideoUnlockWheel

    /// <summary>
    /// Same cycle as the keep-running ad, but for the unlock-wheel slot with its own handlers.
    /// </summary>
    void InitRewardUnlockWheel()
    {
        rewardUnlockWheel = new RewardedAd(unlockWheelID);
        // Assign AD events
        rewardUnlockWheel.OnAdLoaded += HandleRewardUnlockWheel;
        rewardUnlockWheel.OnAdFailedToLoad += HandleRewardUnlockWheelFailedToLoad;
        rewardUnlockWheel.OnAdOpening += HandleRewardUnlockWheelOpened;
        rewardUnlockWheel.OnUserEarnedReward += HandleRewardUnlockWheelRewarded;
        rewardUnlockWheel.OnAdClosed += HandleRewardUnlockWheelClosed;
        // Load reward
        RequestRewardUnlockWheel();
    }

    private void RequestRewardUnlockWheel()
    {
        AdRequest request = CrateNewRequest();        
        // Load the rewarded video ad with the request.
        this.rewardUnlockWheel.LoadAd(request);
    }

    public void HandleRewardUnlockWheel(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    /// <summary>
    /// A failed load is only logged, so WatchVideoUnlockWheel shows the message box until a
    /// replacement loads.
    /// </summary>
    public void HandleRewardUnlockWheelFailedToLoad(object sender, AdErrorEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardUnlockWheelOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    /// <summary>
    /// Starts loading a replacement unlock-wheel ad after each close.
    /// </summary>
    public void HandleRewardUnlockWheelClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        InitRewardUnlockWheel();
    }

    /// <summary>
    /// Grants the reward by telling PlayerLevels that the unlock-wheel ad was watched.
    /// </summary>
    public void HandleRewardUnlockWheelRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        PlayerLevels.instance.ConfirmWatchedAdsUnlockWheel();
    }

    public void HandleRewardUnlockWheelLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    /// <summary>
    /// Same check as WatchVideoKeepRunning: the ad is shown if loaded, and a message box appears
    /// otherwise.
    /// </summary>
    public void WatchVideoUnlockWheel()
    {
        
        if (this.rewardUnlockWheel.IsLoaded())
        {
            rewardUnlockWheel.Show();

        }
        else
        {
            UIManger.instance.ShowMessageBox("ADS", "Ads no availible, Please try later!");
        }
    }

    #endregion RewardVideoUnlockWheel

    #region Utilities

    /// <summary>
    /// Every ad request is built here. The builder marks the simulator and the listed device IDs as
    /// test devices, so those devices receive test ads.
    /// </summary>
    AdRequest CrateNewRequest()
    {
        return new AdRequest
                .Builder()
                .AddTestDevice(AdRequest.TestDeviceSimulator) // Simulator
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .AddTestDevice("TEST_DEVICE_ID_3")
                .Build();
    }

    #endregion Utilities
}
