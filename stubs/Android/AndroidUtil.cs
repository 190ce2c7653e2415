// Stand-in for the device services (Skill.Android): opening pages and showing ads are lines on standard output.
using System;

namespace Skill.Android
{
    /// <summary>
    /// Lives on a kept object made on first use, like the device plugin's, so a new engine run starts it afresh.
    /// </summary>
    public class AndroidUtil : UnityEngine.MonoBehaviour
    {
        public enum MarketType
        {
            GooglePlay,
            Bazzar,
            Myket,
            IranApps,
        }

        private static AndroidUtil _Instance;

        public static AndroidUtil Instance
        {
            get
            {
                if (_Instance == null)
                {
                    var go = new UnityEngine.GameObject("AndroidUtil");
                    DontDestroyOnLoad(go);
                    _Instance = go.AddComponent<AndroidUtil>();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The market the game was installed from.
        /// </summary>
        public MarketType Market { get; set; }

        /// <summary>
        /// Whether the user is logged in to the Bazzar market.
        /// </summary>
        public bool BazzarLoggedIn { get; set; }

        /// <summary>
        /// Whether a cracking tool is installed on the device.
        /// </summary>
        public bool CrackingToolInstalled { get; set; }

        public void InitLoginCheckService()
        {
            Console.WriteLine("device: login check service started");
        }

        public bool IsBazzarLoggedIn()
        {
            return BazzarLoggedIn;
        }

        public bool CheckLP()
        {
            return CrackingToolInstalled;
        }

        public void OpenRatePage()
        {
            Console.WriteLine("device: open rate page");
        }

        public void OpenPage(string package)
        {
            Console.WriteLine("device: open page " + package);
        }
    }

    public static class PlatformManager
    {
        public static bool BannerAdsEnabled { get; private set; }

        public static void EnableBannerAds()
        {
            BannerAdsEnabled = true;
            Console.WriteLine("ads: banner shown");
        }

        public static void DisableBannerAds()
        {
            BannerAdsEnabled = false;
            Console.WriteLine("ads: banner hidden");
        }
    }

    /// <summary>
    /// Rewarded videos: a video is loaded, unless a test has set NoVideo; showing it is a line on standard output.
    /// </summary>
    public class AdmobPlugin
    {
        /// <summary>
        /// No video is loaded when this is set (by a test).
        /// </summary>
        public static bool NoVideo = false;

        private static AdmobPlugin _Instance;

        public static AdmobPlugin Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AdmobPlugin();
                }
                return _Instance;
            }
        }

        public bool IsRewardBasedVideoLoaded
        {
            get
            {
                return !NoVideo;
            }
        }

        public void ShowRewardBasedVideo()
        {
            Console.WriteLine("ads: reward video shown");
        }
    }
}
