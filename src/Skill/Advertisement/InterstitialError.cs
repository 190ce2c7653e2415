using UnityEngine;

namespace Skill.Advertisement
{
    /// <summary>
    /// محل نام گذاری تبلیغات ثابت بینابینی
    /// </summary>
    public enum InterstitialError
    {
        /// <summary>
        /// Used when the network reports a show error without a more specific cause.
        /// </summary>
        Unkown,
        /// <summary>
        /// ویدئوی تبلیغاتی برای نمایش در دسترس نیست
        /// </summary>
        NoAdAvailable,
        /// <summary>
        /// ارتباط با شبکه قطع شده و اینترنترنت برقرار نیست
        /// </summary>
        NoNetwork,
        /// <summary>
        /// زمان انتظار تبلیغات به پایان رسیده است
        /// </summary>
        AdExpired,
        /// <summary>
        /// ویدئوی تبلیغاتی در حالت آماده باش قرار ندارد
        /// </summary>
        NoAdReady,
        /// <summary>
        /// محل نام گذاری تبلیغات موجود نیست 
        /// </summary>
        InvalidZone,
        /// <summary>
        /// No summary is given for this value.
        /// </summary>
        DownloadInProgress
    }
}
