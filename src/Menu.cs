/*
 * Runs the main menu and the in-app store. Awake stores this instance in a static field, so the
 * static Show helpers can reach its dialogs and pages. Start hides every page, shows the start
 * page (and help on level 1), hooks the store events and starts the store. Purchases go through
 * IranAppsInAppBillingHelper when StoreSettings.IranAppsBP is set and through SoomlaStore
 * otherwise; both paths add "One_SCORE" currency, which ApplyCreditsChanges moves into
 * SaveData.Score. Quit fades out, and Update loads the exit scene once its timer runs out.
 */
using Skill.Ads;
using Skill.Android;
using Skill.Framework;
using Skill.Framework.ModernUI;
using Soomla.Store;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Menu : MenuManager
{
    public MenuPage StartPage;
    public MenuPage HelpPage;
    public MenuPage BuyPage;
    public MenuPage CommentPage;
    public MenuPage LeaderboardPage;
    public Fading Fading;
    public InfoDialog Info;
    public FoulDialog Foul;
    public InfoDialog NewBall;
    public InfoDialog AdInfo;

    private static Menu _Instance;
    /// <summary>
    /// Quit timer, running from Quit until Update loads the exit scene; while it runs, further Quit
    /// calls are blocked.
    /// </summary>
    private TimeWatch _QuitTW;

    private GoogleCloudSaveManager _CloudSaveManager;

    /// <summary>
    /// Device identifier sent as the developer payload with every purchase; ProcessItem grants only
    /// items that carry this same value.
    /// </summary>
    private String _Payload;

    private Boolean _ServiceStarted;
    public static bool IsHide
    {
        get
        {
            return _Instance.TopPage == _Instance.StartPage;
        }
    }
    protected override void Awake()
    {
        // Assigned before base.Awake(), so the static helpers already find this instance during
        // it.
        _Instance = this;
        base.Awake();
        _CloudSaveManager = new GoogleCloudSaveManager();
    }

    protected override void Start()
    {
        base.Start();
        // Every child page starts inactive; only the ShowPage calls below bring pages up.
        var pages = GetComponentsInChildren<MenuPage>();
        foreach (var page in pages)
        {
            page.gameObject.SetActive(false);
        }

        if (Fading != null)
        {
            Fading.FadeIn(true);
        }

        if (StartPage != null)
        {
            ShowPage(StartPage);

        }

        // On a level-1 save the help page is shown after the start page.
        if (SaveGameManager.SaveData.Level == 1)
        {
            ShowPage(HelpPage);
        }

        _Payload = UnityEngine.SystemInfo.deviceUniqueIdentifier;

        // The handlers are attached before SoomlaStore.Initialize, so they are in place when the
        // store starts raising events.
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
        StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
        StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;
        SoomlaStore.Initialize(new StoreAssets());

        // Any completed market purchase sets Adv, and once it is set, banner ads stay off on later
        // starts.
        if (SaveGameManager.SaveData.Adv)
        {
            PlatformManager.DisableBannerAds();
        }
        else
        {
            PlatformManager.EnableBannerAds();
        }

        if (StoreSettings.IranAppsBP)
        {
            IranAppsInAppBillingHelper.Instance.BuyProductStatus += Instance_BuyProductStatus;
            IranAppsInAppBillingHelper.Instance.ConsumeStatus += Instance_ConsumeStatus;
            IranAppsInAppBillingHelper.Instance.GetPurchasesStatus += Instance_GetPurchasesStatus;
            // Asks for owned purchases at start, so any not yet consumed are credited through
            // Instance_GetPurchasesStatus.
            IranAppsInAppBillingHelper.Instance.GetPurchases();
        }
    }

    internal static void ShowHelp()
    {
        // Resets help to its first page before showing it, unless help is already on top.
        if (_Instance.TopPage != _Instance.HelpPage)
        {
            ((HelpPage)_Instance.HelpPage).ShowStartPage();
            _Instance.ShowPage(_Instance.HelpPage);
        }
    }

    internal static void ShowFoul(FoulType foul)
    {
        _Instance.Foul.Show(foul);
    }

    internal static void ShowNoHint()
    {
        // Duration is raised to 4 seconds for this one message and then put back for later
        // messages.
        float old = _Instance.Info.Duration;
        _Instance.Info.Duration = 4;
        _Instance.Info.Show(Localization.Instance.GetText("NoHint"));
        _Instance.Info.Duration = old;
    }

    internal static void ShowNoAdAvailable()
    {
        float old = _Instance.Info.Duration;
        _Instance.Info.Duration = 4;
        _Instance.Info.Show(Localization.Instance.GetText("InternetToAd"));
        _Instance.Info.Duration = old;
    }

    internal static void ShowCompleteAd()
    {
        float old = _Instance.Info.Duration;
        _Instance.Info.Duration = 3;
        _Instance.Info.Show(Localization.Instance.GetText("CompleteAd"));
        _Instance.Info.Duration = old;
    }

    internal static void ShowNoScore()
    {
        // Opens the buy page and then shows the no-score message over it.
        _Instance.ShowPage(_Instance.BuyPage);
        _Instance.Info.Show(Localization.Instance.GetText("NoScore"));
    }

    internal static void ShowNoInternet()
    {
        _Instance.Info.Show(Localization.Instance.GetText("NoInternet"));
    }

    internal static void ShowInvalidName()
    {
        _Instance.Info.Show(Localization.Instance.GetText("InvalidName"));
    }

    internal static void ShowYouLose()
    {

        _Instance.Info.Show(Localization.Instance.GetText("YouLoseChallenge"));
    }

    internal static void ShowNewBall()
    {
        _Instance.NewBall.Show(String.Empty);
    }

    internal static void GetComment()
    {
        _Instance.ShowDialog(_Instance.CommentPage);
    }

    public void Quit()
    {
        // A quit already in progress is ignored.
        if (_QuitTW.IsEnabled)
            return;

        Fading.FadeOutTime = 0.5f;
        // 0.5 s of fade plus 0.2 s, so the exit scene loads 0.7 s after Quit, once the fade-out
        // has finished.
        _QuitTW.Begin(Fading.FadeOutTime + 0.2f);
        GlobalSettings.MyInstance.IsQuiting = true;
        Fading.FadeOut(false);
    }

    public static void ShowAd()
    {
        // Shows a rewarded video only when one is loaded; otherwise it shows the no-ad message.
        if (AdmobPlugin.Instance.IsRewardBasedVideoLoaded)
        {
            AdmobPlugin.Instance.ShowRewardBasedVideo();
        }
        else
        {
            ShowNoAdAvailable();
        }
    }

    protected override void Update()
    {
        if (_QuitTW.IsEnabledAndOver)
        {
            // Ended before loading, so the scene load happens only once.
            _QuitTW.End();
            SceneManager.LoadScene("ExitScene");

        }

        base.Update();
    }

    public void OpenMario()
    {
        AndroidUtil.Instance.OpenPage("com.CyleVia.SuperMarioHD");
    }

    public void OpenMyGrave()
    {
        AndroidUtil.Instance.OpenPage("com.Better.MyGrave");
    }

    public void OpenFlappy()
    {
        AndroidUtil.Instance.OpenPage("com.CyleVia.FlappyBirdHD");
    }

    public void OpenComment()
    {
        Boolean open = false;
        // In the Bazzar market the rate page opens only for a logged-in user; in other markets it
        // opens directly.
        if (AndroidUtil.Instance.Market == AndroidUtil.MarketType.Bazzar)
        {
            AndroidUtil.Instance.InitLoginCheckService();
            if (AndroidUtil.Instance.IsBazzarLoggedIn())
            {
                AndroidUtil.Instance.OpenRatePage();
                open = true;
            }
            else
            {
                open = false;
                Info.Show(Localization.Instance.GetText("PleaseLogin"));
            }
        }
        else
        {
            AndroidUtil.Instance.OpenRatePage();
            open = true;
        }

        if (open)
        {
            // The 500-score reward is paid only on the first opening; later openings just save
            // again.
            if (!SaveGameManager.SaveData.Comment)
            {
                SaveGameManager.SaveData.Score += 500;
            }

            SaveGameManager.SaveData.Comment = true;
            SaveGameManager.SaveGame();

        }

    }

    public Boolean Authenticating
    {
        get
        {
            if (_CloudSaveManager != null)
            {
                return _CloudSaveManager.Authenticating;
            }

            return false;
        }
    }

    public Boolean Authenticated
    {
        get
        {
            if (_CloudSaveManager != null)
            {
                return _CloudSaveManager.Authenticated;
            }

            return false;
        }
    }

    void Authenticate()
    {
        if (_CloudSaveManager != null && !Authenticated && !Authenticating)
        {
            _CloudSaveManager.Authenticate();
        }
    }

    /// <summary>
    /// When signed in, posts the level's MixedValue and shows the leaderboard. Otherwise it only
    /// starts sign-in, so a second call is needed to show it.
    /// </summary>
    public void ShowLeaderboardUI()
    {
        if (_CloudSaveManager != null)
        {
            if (_CloudSaveManager.Authenticated)
            {
                _CloudSaveManager.PostToLeaderboardAndShow(SaveGameManager.SaveData.Level.MixedValue);
            }
            else
            {
                if (!_CloudSaveManager.Authenticating)
                {
                    _CloudSaveManager.Authenticate();
                }                
            }
        }
    }

    public void OnSoomlaStoreInitialized()
    {
        ApplyCreditsChanges();
    }

    /// <summary>
    /// The first market purchase also turns on Adv and hides banners; every purchase then moves the
    /// bought currency into the score, and exceptions are only logged.
    /// </summary>
    void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        try
        {
            if (!SaveGameManager.SaveData.Adv)
            {
                SaveGameManager.SaveData.Adv = true;
                PlatformManager.DisableBannerAds();
                SaveGameManager.SaveGame();
            }
            ApplyCreditsChanges();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    void Instance_GetPurchasesStatus(SimpleJSON.GetPurchasesResult result)
    {
        if (result.IsSuccess())
        {
            var list = result.GetPurchaseDatas();
            foreach (var l in list)
            {
                // Each owned item goes through ProcessItem, which credits and consumes it.
                ProcessItem(l.GetPurchaseItem());
            }
        }
    }


    void Instance_ConsumeStatus(SimpleJSON.ConsumeResult result)
    {
    }


    void Instance_BuyProductStatus(SimpleJSON.BuyResult result)
    {
        if (result.IsSuccess())
        {
            ProcessItem(result.GetPurchaseItem());
        }
    }

    /// <summary>
    /// Grants the pack that matches the product id, but only when the payload equals this device's
    /// id; unknown products are neither credited nor consumed. For example, SCOREPKG1000_PRODUCT_ID
    /// gives 2500 One_SCORE, which the balance event then moves into SaveData.Score.
    /// </summary>
    void ProcessItem(SimpleJSON.PurchaseItem item)
    {
        if (item.GetDeveloperPayload() == _Payload)
        {
            var productid = item.GetProductId();
            VirtualCurrencyPack pack = null;

            if (productid == StoreAssets.SCOREPKG500_PRODUCT_ID)
            {
                pack = StoreAssets.SCOREPKG500_VCP;
            }
            else if (productid == StoreAssets.SCOREPKG1000_PRODUCT_ID)
            {
                pack = StoreAssets.SCOREPKG1000_VCP;
            }
            else if (productid == StoreAssets.SCOREPKG2000_PRODUCT_ID)
            {
                pack = StoreAssets.SCOREPKG2000_VCP;
            }
            else if (productid == StoreAssets.SCOREPKG5000_PRODUCT_ID)
            {
                pack = StoreAssets.SCOREPKG5000_VCP;
            }

            if (pack != null)
            {
                StoreInventory.GiveItem(StoreAssets.ONESCORE_VC.ItemId, pack.CurrencyAmount);
                // Consumed after crediting, so a later GetPurchases does not return the same
                // purchase.
                IranAppsInAppBillingHelper.Instance.ConsumeProduct(item.GetPurchaseToken());
            }
        }
    }

    void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
        // The balance > 0 check stops a second transfer when TakeItem in ApplyCreditsChanges
        // brings the balance down to 0.
        if (virtualCurrency.ItemId == StoreAssets.ONESCORE_VC.ItemId && balance > 0)
        {
            ApplyCreditsChanges();
        }
    }

    /// <summary>
    /// Moves the whole currency balance into the saved score. A balance of 1000 adds 1000 to Score,
    /// saves, then takes 1000 from the store, leaving 0; a balance of zero or less does nothing.
    /// </summary>
    internal void ApplyCreditsChanges()
    {

        int balanceOfSCORECurrency = StoreInventory.GetItemBalance(StoreAssets.ONESCORE_VC.ItemId);
        if (balanceOfSCORECurrency > 0)
        {
            SaveGameManager.SaveData.Score += balanceOfSCORECurrency;
            SaveGameManager.SaveGame();
            StoreInventory.TakeItem(StoreAssets.ONESCORE_VC.ItemId, balanceOfSCORECurrency);
        }
    }

    /// <summary>
    /// The flag keeps the background billing service from being started twice; StopService clears
    /// it.
    /// </summary>
    void StartService()
    {
        if (!_ServiceStarted)
        {
            SoomlaStore.StartIabServiceInBg();
            _ServiceStarted = true;
        }
    }

    public void StopService()
    {
        if (_ServiceStarted)
        {
            SoomlaStore.StopIabServiceInBg();
            _ServiceStarted = false;
        }
    }

    /// <summary>
    /// Package 1 buys SCOREPKG500 (1000 score), and packages 2, 3 and 4 give 2500, 6000 and 20000.
    /// When CheckLP() returns true nothing is bought and the RemoveHack message is shown.
    /// </summary>
    public void BuyPackage1()
    {
        if (AndroidUtil.Instance.CheckLP())
        {
            ShowHack();
        }
        else if (StoreSettings.IranAppsBP)
        {
            IranAppsInAppBillingHelper.Instance.BuyProduct(StoreAssets.SCOREPKG500_PRODUCT_ID, _Payload, true);
        }
        else
        {
            StartService();
            StoreInventory.BuyItem(StoreAssets.SCOREPKG500_VCP.ItemId, _Payload);
        }
    }

    public void BuyPackage2()
    {
        if (AndroidUtil.Instance.CheckLP())
        {
            ShowHack();
        }
        else if (StoreSettings.IranAppsBP)
        {
            IranAppsInAppBillingHelper.Instance.BuyProduct(StoreAssets.SCOREPKG1000_PRODUCT_ID, _Payload, true);
        }
        else
        {
            StartService();
            StoreInventory.BuyItem(StoreAssets.SCOREPKG1000_VCP.ItemId, _Payload);
        }
    }

    public void BuyPackage3()
    {
        if (AndroidUtil.Instance.CheckLP())
        {
            ShowHack();
        }
        else if (StoreSettings.IranAppsBP)
        {
            IranAppsInAppBillingHelper.Instance.BuyProduct(StoreAssets.SCOREPKG2000_PRODUCT_ID, _Payload, true);
        }
        else
        {
            StartService();
            StoreInventory.BuyItem(StoreAssets.SCOREPKG2000_VCP.ItemId, _Payload);
        }
    }

    public void BuyPackage4()
    {
        if (AndroidUtil.Instance.CheckLP())
        {
            ShowHack();
        }
        else if (StoreSettings.IranAppsBP)
        {
            IranAppsInAppBillingHelper.Instance.BuyProduct(StoreAssets.SCOREPKG5000_PRODUCT_ID, _Payload, true);
        }
        else
        {
            StartService();
            StoreInventory.BuyItem(StoreAssets.SCOREPKG5000_VCP.ItemId, _Payload);
        }
    }

    void ShowHack()
    {
        _Instance.Info.Show(Localization.Instance.GetText("RemoveHack"));
    }
}
