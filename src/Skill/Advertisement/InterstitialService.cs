/*
 * Base class for interstitial ad providers: subclasses implement Load and Show and report outcomes
 * by calling the protected On methods. Each On method raises the matching event with the service
 * itself as first argument, so a listener subscribed to several services can tell which one
 * reported. Priority is set by the constructor but stays publicly writable.
 */
using System;

namespace Skill.Advertisement
{
    public abstract class InterstitialService
    {
        public abstract string Name { get; }
        public abstract bool IsVideoAvailable { get; }
        public bool CacheEnable { get; set; }

        /// <summary>
        /// Outside callers can read Failed, but only code in this assembly can set it.
        /// </summary>
        public bool Failed { get; internal set; }
        /// <summary>
        /// Returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool DailyLimited { get { return true; } }

        public InterstitialService(int priority)
        {
            this.Priority = priority;
        }
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Overrides should call this base method, because the private setter means only it can set
        /// IsInitialized to true.
        /// </summary>
        public virtual void Initialize() { IsInitialized = true; }

        public float Priority { get; set; }

        public abstract void Load();
        public event Action<InterstitialService, InterstitialError, string> LoadFailed;
        /// <summary>
        /// Each raiser checks for null because invoking an event with no subscribers would throw
        /// NullReferenceException.
        /// </summary>
        protected virtual void OnLoadFailed(InterstitialError error, string msg) { if (LoadFailed != null)LoadFailed(this, error, msg); }

        public event Action<InterstitialService> LoadSuccess;
        protected virtual void OnLoadSuccess() { if (LoadSuccess != null) LoadSuccess(this); }

        public abstract void Show();
        public virtual void SetZone(string zoneName) { }
        public event Action<InterstitialService, bool> ShowCompleted;
        protected virtual void OnShowCompleted(bool rewarded) { if (ShowCompleted != null) ShowCompleted(this, rewarded);  }

        public event Action<InterstitialService> ShowUncompleted;
        protected virtual void OnShowUncompleted() { if (ShowUncompleted != null) ShowUncompleted(this); }

        public event Action<InterstitialService, InterstitialError, string> ShowFailed;
        protected virtual void OnShowFailed(InterstitialError error, string msg) { if (ShowFailed != null) ShowFailed(this, error, msg); }
    }
}
