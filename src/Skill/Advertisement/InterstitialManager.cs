/*
 * Runs rewarded or interstitial ads through one shared Unity component that picks among several ad
 * services and enforces per-zone daily limits. Awake registers the first instance, merges saved
 * zone state from PlayerPrefs with the inspector zones and clears daily counts when the calendar
 * day has changed. Start builds the services through CreateServices, applies saved priorities,
 * subscribes to each service's events and selects a service. Show either plays a ready ad or
 * starts a load with a timeout, and the service callbacks switch the overlay objects, fall back to
 * another service on failure and report to the caller's callback once. Update preloads on an
 * interval and starts a coroutine that downloads an XML config; the entry for this app overrides
 * service priorities and zone limits, and both are saved as XML in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Skill.Framework;
using Skill.Framework.IO;
using UnityEngine;

namespace Skill.Advertisement
{
    /// <summary>
    /// Subclasses supply the service list through CreateServices. Start is virtual, and an override
    /// that skips base.Start leaves _Services unset, which Update, Show and the selection code all
    /// index into.
    /// </summary>
    public abstract class InterstitialManager : MonoBehaviour
    {
        /// <summary>
        /// A named ad placement with an on/off switch and a daily cap. DailyUseCount is a property,
        /// so Unity does not serialize it; it persists only through Save and Load into PlayerPrefs.
        /// </summary>
        [Serializable]
        public class AdZone:ISavable
        {
            public static AdZone CreateAdZone()
            {
                return new AdZone();
            }
            public string Name;
            public int DailyUseCount
            {
                get;
                set;
            }
            public int MaxDaily;
            //-1 infinity
            [HideInInspector]
            public bool IsEnable = true;
            /// <summary>
            /// Any MaxDaily of zero or less means no cap. For example, MaxDaily 3 with
            /// DailyUseCount 2 is available, and at DailyUseCount 3 it is not. A disabled zone is
            /// never available.
            /// </summary>
            public bool IsAvailable
            {
                get
                {
                    return IsEnable && (MaxDaily <= 0 || MaxDaily > DailyUseCount);
                }
            }

            public bool IsDirty
            {
                get { return false; }
            }
            public void SetAsClean()
            {
                
            }

            #region save
            /// <summary>
            /// Writes named child elements. The XML Load matches them by name, so their order does
            /// not matter here.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                XmlElement e_Name = stream.Create<string>("Name", Name);
                e.AppendChild(e_Name);

                XmlElement e_IsEnable = stream.Create<bool>("IsEnable", IsEnable);
                e.AppendChild(e_IsEnable);

                XmlElement e_MaxDaily = stream.Create<int>("MaxDaily", MaxDaily);
                e.AppendChild(e_MaxDaily);

                XmlElement e_DailyUseCount = stream.Create<int>("DailyUseCount", DailyUseCount);
                e.AppendChild(e_DailyUseCount);
            }
            /// <summary>
            /// The binary layout is positional. Name, IsEnable, MaxDaily, DailyUseCount must stay
            /// in the same order as in Load(BinaryLoadStream).
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(Name);
                stream.Write(IsEnable);
                stream.Write(MaxDaily);
                stream.Write(DailyUseCount);
            }
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // Unknown element names are skipped. A missing element leaves the current value,
                // so IsEnable stays true and the other fields keep their defaults.
                for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    switch (child.Name)
                    {
                        case "Name":
                            Name = stream.ReadString(child);
                            break;
                        case "IsEnable":
                            IsEnable = stream.ReadBoolean(child);
                            break;
                        case "MaxDaily":
                            MaxDaily = stream.ReadInt(child);
                            break;
                        case "DailyUseCount":
                            DailyUseCount = stream.ReadInt(child);
                            break;
                    }
            }

            public void Load(BinaryLoadStream stream)
            {
                Name = stream.ReadString();
                IsEnable = stream.ReadBoolean();
                MaxDaily = stream.ReadInt();
                DailyUseCount = stream.ReadInt();
            }

            #endregion save
        }

        /// <summary>
        /// Wraps the zone array in one savable root so SaveZones and LoadZones can store it under a
        /// single PlayerPrefs key.
        /// </summary>
        [Serializable]
        public class AdZoneCollection : ISavable
        {
            public static AdZoneCollection CreateAdZoneCollection()
            {
                return new AdZoneCollection();
            }
            public AdZone[] Zones;

            public bool IsDirty
            {
                get { return false; }
            }
            public void SetAsClean()
            {

            }

            #region save
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                XmlElement e_Zones = stream.Create<AdZone>("Zones", Zones);
                e.AppendChild(e_Zones);
            }
            public void Save(BinarySaveStream stream)
            {
                stream.Write<AdZone>(Zones);
            }
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    switch (child.Name)
                    {
                        case "Zones":
                            // Each array element is built with CreateAdZone and then filled by
                            // AdZone.Load.
                            Zones = stream.ReadSavableArray<AdZone>(child, AdZone.CreateAdZone);
                            break;
                    }
            }
            public void Load(BinaryLoadStream stream)
            {
                Zones = stream.ReadSavableArray<AdZone>(AdZone.CreateAdZone);
            }
            #endregion save
        }

        [Serializable]
        public class ServiceCollection : ISavable
        {
            /// <summary>
            /// A stored snapshot of one service's name, priority and cache flag. The property
            /// setters raise the dirty flag only when the value actually changes.
            /// </summary>
            [Serializable]
            public class ServiceInfo : ISavable
            {
                public static ServiceInfo CreateServiceInfo()
                {
                    return new ServiceInfo();
                }
                
                private bool _IsDirty;
                private string _Name;
                private float _Priority;
                private bool _CacheEnable = true;
                public bool IsDirty
                {
                    get { return _IsDirty;  }
                }
                public string Name
                {
                    get 
                    {
                        return _Name; 
                    }
                    set 
                    {
                        if (_Name != value)
                        { 
                            _Name = value; 
                            _IsDirty = true; 
                        }
                    }
                }
                public float Priority
                {
                    get 
                    {
                        return _Priority; 
                    }
                    set 
                    {
                        if (_Priority != value) 
                        { 
                            _Priority = value; 
                            _IsDirty = true; 
                        } 
                    }
                }

                public bool CacheEnable
                {
                    get
                    {
                        return _CacheEnable;
                    }
                    set
                    {
                        if (_CacheEnable != value)
                        {
                            _CacheEnable = value;
                            _IsDirty = true;
                        }
                    }
                }
                public void SetAsClean()
                {
                    _IsDirty = false;
                }
                /// <summary>
                /// Does the same as SetAsClean: it clears only this object's flag.
                /// </summary>
                public void ClearDirty()
                {
                    _IsDirty = false;
                }
                public void SetDirty()
                {
                    _IsDirty = true;
                }

                #region save
                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    XmlElement e_Name = stream.Create<string>("Name", _Name);
                    e.AppendChild(e_Name);

                    XmlElement e_Priority = stream.Create<float>("Priority", _Priority);
                    e.AppendChild(e_Priority);

                    XmlElement e_CacheEnable = stream.Create<bool>("CacheEnable", _CacheEnable);
                    e.AppendChild(e_CacheEnable);
                }
                public void Save(BinarySaveStream stream)
                {
                    stream.Write(_Name);
                    stream.Write(_Priority);
                    stream.Write(_CacheEnable);
                }
                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                        switch (child.Name)
                        {
                            case "Name":
                                _Name = stream.ReadString(child);
                                break;
                            case "Priority":
                                _Priority = stream.ReadFloat(child);
                                break;
                            case "CacheEnable":
                                _CacheEnable = stream.ReadBoolean(child);
                                break;
                        }
                    // The fields were assigned directly rather than through the setters. Clearing
                    // here also drops any dirty state left from before the load.
                    SetAsClean();
                }
                public void Load(BinaryLoadStream stream)
                {
                    _Name = stream.ReadString();
                    _Priority = stream.ReadFloat();
                    _CacheEnable = stream.ReadBoolean();
                    SetAsClean();
                }
                #endregion save
         
            }

            public static ServiceCollection CreateServiceCollection()
            {
                return new ServiceCollection();
            }

            private bool _IsDirty;

            private ServiceInfo[] _Services;
            private bool _UsePriorityAsChance;

            /// <summary>
            /// Reports dirty if this collection's own flag is set or if any non-null child
            /// ServiceInfo is dirty. A null array counts as not dirty.
            /// </summary>
            public bool IsDirty
            {
                get
                {
                    if (_IsDirty) return _IsDirty;
                    else
                    {
                        if (_Services != null)
                        {
                            for (int i = 0; i < _Services.Length; i++)
                            {
                                if (_Services[i] != null && _Services[i].IsDirty)
                                    return true;
                            }
                        }
                        return _IsDirty;
                    }
                }
                
            }
            public ServiceInfo[] Services
            {
                get { return _Services; }
                set 
                {
                    // This compares references. Assigning the same array again does not mark the
                    // collection dirty; edits inside the elements are tracked only through the
                    // children's own flags.
                    if (_Services != value)
                    {
                        _Services = value;

                        _IsDirty = true;
                    }
                }
            }
            public bool UsePriorityAsChance
            {
                get { return _UsePriorityAsChance; }
                set
                {
                    if (_UsePriorityAsChance != value)
                    {
                        _UsePriorityAsChance = value;
                        _IsDirty = true;
                    }
                }
            }

            /// <summary>
            /// Unlike ClearDirty, this also cleans every non-null child, so IsDirty returns false
            /// afterwards.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
                if (_Services != null)
                {
                    for (int i = 0; i < _Services.Length; i++)
                    {
                        if (_Services[i] != null)
                            _Services[i].SetAsClean();
                    }
                }
            }

            public void ClearDirty()
            {
                _IsDirty = false;
            }

            public void SetDirty()
            {
                _IsDirty = true;
            }

            #region save
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                XmlElement eServices = stream.Create<ServiceInfo>("Services", _Services);
                e.AppendChild(eServices);

                XmlElement eUsePriorityAsChance = stream.Create<bool>("UsePriorityAsChance", _UsePriorityAsChance);
                e.AppendChild(eUsePriorityAsChance);
            }
            /// <summary>
            /// The binary order is UsePriorityAsChance first, then the services. This differs from
            /// the XML element order, and Load(BinaryLoadStream) must read in this same order.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_UsePriorityAsChance);
                stream.Write<ServiceInfo>(_Services);
            }
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    switch (child.Name)
                    {
                        case "Services":
                            _Services = stream.ReadSavableArray<ServiceInfo>(child, ServiceInfo.CreateServiceInfo);
                            break;
                        case "UsePriorityAsChance":
                            _UsePriorityAsChance = stream.ReadBoolean(child);
                            break;
                    }
                // The load leaves both the collection and its children clean, because SetAsClean
                // recurses.
                SetAsClean();
            }
            public void Load(BinaryLoadStream stream)
            {
                _UsePriorityAsChance = stream.ReadBoolean();
                _Services = stream.ReadSavableArray<ServiceInfo>(ServiceInfo.CreateServiceInfo);

                SetAsClean();
            }
            #endregion save
        }



        #region inspector
        /// <summary>
        /// The overlay objects switch on and off to show the ad state. DisableAllUI and IsOnTop
        /// call activeSelf and SetActive on all five without null checks, so each must be assigned.
        /// </summary>
        public GameObject Loading;
        public GameObject Showing;
        public GameObject NotAvailable;
        public GameObject NotComplete;
        public GameObject ZoneNotAvailable;
        /// <summary>
        /// Default zones from the inspector. At runtime the code works on _Zones, which LoadZones
        /// merges from saved data and this array.
        /// </summary>
        public InterstitialManager.AdZone[] Zones;
        #endregion inspector

        /// <summary>
        /// Set by the first instance to run Awake and cleared in OnDestroy only by that same
        /// instance.
        /// </summary>
        public static InterstitialManager Instance
        {
            get;
            private set;
        }
        /// <summary>
        /// True while any of the five overlays is active. False when no instance exists.
        /// </summary>
        public static bool IsOnTop
        {
            get 
            {
                if (Instance != null)
                    return Instance.Loading.activeSelf || Instance.Showing.activeSelf || Instance.NotAvailable.activeSelf || Instance.NotComplete.activeSelf || Instance.ZoneNotAvailable.activeSelf;
                else
                    return false; 
            }
        }

        public bool IsVideoAvailable
        {
            get { return Service != null && Service.IsVideoAvailable; }
        }
        
        /// <summary>
        /// The callback passed to Show. It is called with (completed, rewarded) through Result,
        /// which clears it so it runs at most once.
        /// </summary>
        private Action<bool, bool> _Result;

        private AdZone _ActiveZone;
        private AdZone[] _Zones;

        /// <summary>
        /// Load timeout. Show and the load-failure fallback start it at MAXLOADTIME, and Update
        /// treats its expiry as a load failure of the current service.
        /// </summary>
        private TimeWatch _LoadTimeTW;
        /// <summary>
        /// Preload interval. Update restarts it for 10 each time it fires.
        /// </summary>
        private TimeWatch _CacheIntervalTW;

        /// <summary>
        /// Selection mode for SelectNextFreeService: a weighted random pick when true, the highest
        /// priority when false. It comes from saved services or from the downloaded config.
        /// </summary>
        private bool _UsePriorityAsChance;


        private static string rewardCountKeyTag = "INREVC";
        /// <summary>
        /// A running count kept in PlayerPrefs that is 0 when the key is absent.
        /// Service_ShowSuccess increments it for each completed show of a daily-limited service
        /// while a zone is active.
        /// </summary>
        public int RewardCount
        {
            get
            {
                if (PlayerPrefs.HasKey(rewardCountKeyTag))
                    return PlayerPrefs.GetInt(rewardCountKeyTag);
                else
                    return 0;
            }
            set
            {
                PlayerPrefs.SetInt(rewardCountKeyTag, value);
            }
        }

        private static string _ZonesKeyTag = "INMAZONES";

        /// <summary>
        /// Saves the runtime _Zones, including DailyUseCount and any downloaded limits, so counts
        /// and limits survive a restart.
        /// </summary>
        protected void SaveZones()
        {
            AdZoneCollection _ZonesSave = new AdZoneCollection();
            _ZonesSave.Zones = _Zones;
            PCSaveGame.SaveXmlToPlayerPrefs(_ZonesSave, _ZonesKeyTag, null);
        }
        /// <summary>
        /// With saved data, the saved zones become _Zones when _Zones is null (as on the first
        /// Awake) or has the same length. Each inspector zone whose name is not found is then
        /// appended. For example, saved {A,B} and inspector {A,B,C} give saved A and B with their
        /// counts plus the inspector's C. Without saved data, _Zones is the inspector array itself.
        /// </summary>
        private void LoadZones()
        {
            if (PlayerPrefs.HasKey(_ZonesKeyTag))
            {
                AdZoneCollection _ZonesSave = new AdZoneCollection();
                PCSaveGame.LoadXmlFromPlayerPrefs(_ZonesSave, _ZonesKeyTag, null);
                if (_Zones == null || _Zones.Length == _ZonesSave.Zones.Length)
                    _Zones = _ZonesSave.Zones;
                foreach (var zone in Zones)
                {
                    if (FindZone(zone.Name) == null)
                        Skill.Framework.Utility.Array.Add(ref _Zones, zone);
                }
            }
            else
                _Zones = Zones;
        }



        private static string _LastDayKey = "INMALASTDAY";
        /// <summary>
        /// Stored as a short date string in the current culture. A missing key writes today's date
        /// and returns today, and an unparsable value also returns today.
        /// </summary>
        private DateTime LastDay
        {
            get
            {
                if (PlayerPrefs.HasKey(_LastDayKey))
                {
                    DateTime lastDay = DateTime.Now;
                    if (DateTime.TryParse(PlayerPrefs.GetString(_LastDayKey), out lastDay))
                        return lastDay;
                }
                else
                    PlayerPrefs.SetString(_LastDayKey, DateTime.Today.ToShortDateString());
                return DateTime.Today;

            }
            set
            {
                PlayerPrefs.SetString(_LastDayKey, value.ToShortDateString());
            }
        }

        private static string _ServicesKeyTag = "INMASERVICE";
        /// <summary>
        /// Copies each live service's name, priority and cache flag into a fresh ServiceCollection
        /// and writes it as XML. It needs _Services, which Start creates.
        /// </summary>
        protected void SaveServices()
        {
            ServiceCollection _ServiceSave = new ServiceCollection();
            _ServiceSave.UsePriorityAsChance = _UsePriorityAsChance;
            _ServiceSave.Services = new ServiceCollection.ServiceInfo[_Services.Length];
            for (int i = 0; i < _Services.Length; i++ )
            {
                _ServiceSave.Services[i] = new ServiceCollection.ServiceInfo();
                _ServiceSave.Services[i].Name = _Services[i].Name;
                _ServiceSave.Services[i].Priority = _Services[i].Priority;
                _ServiceSave.Services[i].CacheEnable = _Services[i].CacheEnable;
            }
            PCSaveGame.SaveXmlToPlayerPrefs(_ServiceSave, _ServicesKeyTag, null);
        }
        /// <summary>
        /// Applies saved settings by service name through SetServicePriority, so saved names with
        /// no matching service are ignored. Any exception is logged, and Start continues with the
        /// default priorities.
        /// </summary>
        private void LoadServices()
        {
            if (PlayerPrefs.HasKey(_ServicesKeyTag))
            {
                try
                {
                    ServiceCollection _ServiceSave = new ServiceCollection();
                    PCSaveGame.LoadXmlFromPlayerPrefs(_ServiceSave, _ServicesKeyTag, null);
                    _UsePriorityAsChance = _ServiceSave.UsePriorityAsChance;
                    if (_ServiceSave.Services != null)
                    {
                        foreach (var s in _ServiceSave.Services)
                            SetServicePriority(s.Name, s.Priority, s.CacheEnable);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private InterstitialService[] _Services;
        protected abstract InterstitialService[] CreateServices();

        /// <summary>
        /// The current service. Every show, load and preload goes through this index.
        /// </summary>
        private InterstitialService Service
        {
            get 
            {
                return _Services[_ServiceIndex];
            }
        }

        /// <summary>
        /// A second instance at the scene root destroys itself. A second instance with a parent
        /// stays alive but is not registered. The first instance persists across scene loads when
        /// it is at the root.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                if (transform.parent == null)
                    Destroy(gameObject);
            }
            else
            {
                Instance = this;
                if (transform.parent == null)
                    DontDestroyOnLoad(gameObject);
                DisableAllUI();
                LoadZones();
                // LastDay is a midnight date, so a whole day has passed once the clock is on a
                // later date. For example, stored yesterday and now 00:30 gives about 24.5 hours,
                // Days is 1, and every zone's DailyUseCount returns to 0.
                if ((DateTime.Now - LastDay).Days > 0)
                {
                    foreach (var zone in _Zones)
                        zone.DailyUseCount = 0;
                    SaveZones();
                    LastDay = DateTime.Today;
                }
            }
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// Index into _Services of the current service.
        /// </summary>
        private int _ServiceIndex = 0;
		
		/// <summary>
		/// Address of the remote XML config that TryAgain downloads. An empty value makes Update
		/// log a warning instead of downloading.
		/// </summary>
		public string Url = "http://www.gamedata-host.example/gamedata/interstitial.xml";

        /// <summary>
        /// The order matters: the services must exist before ResetFailed and LoadServices touch
        /// them, and the saved priorities must be applied before the initial index is chosen.
        /// </summary>
        protected virtual void Start()
        {
            _Services = CreateServices();
            _ServiceIndex = 0;
            ResetFailed();

            LoadServices();

            // The initial choice is the first service whose priority is zero or more. If none
            // qualifies, the index stays 0.
            for (int i = 0; i < _Services.Length; i++)
            {
                if (_Services[i].Priority >= 0)
                {
                    _ServiceIndex = i;
                    break;
                }
            }

            #region add events
            // Every service feeds the same handlers. The service argument tells the handlers which
            // one raised the event.
            foreach (var service in _Services)
            {
                service.LoadFailed += new Action<InterstitialService, InterstitialError, string>(Service_LoadFailed);
                service.LoadSuccess += new Action<InterstitialService>(Service_LoadSuccess);
                service.ShowCompleted += new Action<InterstitialService, bool>(Service_ShowSuccess);
                service.ShowUncompleted += new Action<InterstitialService>(Service_ShowUncompleted);
                service.ShowFailed += new Action<InterstitialService, InterstitialError, string>(Service_ShowFailed);
            }
            #endregion add events

            // Passes the first zone's name to every service through SetActiveZone. With no zones,
            // _ActiveZone stays null.
            if (_Zones != null && _Zones.Length > 0)
            {
                _ActiveZone = _Zones[0];
                SetActiveZone(_ActiveZone.Name);
            }
            SelectNextFreeService();

            // Schedules the first config download for one second after Start.
            _RetryTW.Begin(1);
        }


        private void Update()
        {
            // A load that has not reported back in time goes through the normal failure path,
            // which marks the service as failed and may switch to another.
            if (_LoadTimeTW.IsEnabledAndOver)
            {
                _LoadTimeTW.End();
                Service_LoadFailed(Service, InterstitialError.Unkown, "Load TimeOut");
            }

            // _IsDownloading keeps a new download from starting while one coroutine is still
            // running.
            if (_RetryTW.IsEnabledAndOver && !_IsDownloading)
            {
                _RetryTW.End();
                if (!string.IsNullOrEmpty(Url))
                    StartCoroutine(TryAgain());
                else
                    Debug.LogWarning("Invalid InterstitialManager address");
            }

            // Preloads in the background only when the current service allows caching, nothing is
            // showing and no video is ready yet. The timer restarts even when no load is started.
            if (_CacheIntervalTW.IsOver && Service != null && Service.CacheEnable)
            {
                if(!IsShowing && !Service.IsVideoAvailable)
                    Service.Load();
                _CacheIntervalTW.Begin(10);
            }
        }

        #region priority and failed tracking
        /// <summary>
        /// A tie counts as highest, because only a strictly greater priority on another service
        /// returns false.
        /// </summary>
        private bool IsHighestPriority(InterstitialService service)
        {
            foreach (var item in _Services)
            {
                if (item != service && item.Priority > service.Priority) return false;
            }
            return true;
        }
        private void ResetFailed()
        {
            foreach (var item in _Services)
                item.Failed = false;
        }
        private InterstitialService FindService(string serviceName)
        {
            foreach (var item in _Services)
                if (item.Name == serviceName)
                    return item;
            return null;
        }
        private int IndexOfService(InterstitialService service)
        {
            return Skill.Framework.Utility.Array.IndexOf<InterstitialService>(_Services, service);
        }
        private void SetAsFailed(InterstitialService service)
        {
            service.Failed = true;
        }
        /// <summary>
        /// Returns true for an empty service array as well.
        /// </summary>
        private bool IsAllFailed()
        {
            foreach (var item in _Services)
                if (!item.Failed)
                    return false;
            return true;
        }
        #endregion priority and failed tracking

        #region events from service
        /// <summary>
        /// A DownloadInProgress error while no ad is requested is ignored, so a running background
        /// preload is not counted as a failure. The overlays are still hidden first.
        /// </summary>
        private void Service_LoadFailed(InterstitialService service, Skill.Advertisement.InterstitialError error, string msg)
        {
            _LoadTimeTW.End();
            DisableAllUI();

            if (error == InterstitialError.DownloadInProgress && !IsShowing)
                return;

            SetAsFailed(service);

            // Computed before the reset, so the UI step below still knows that every service
            // failed. The reset lets later requests try all services again.
            bool isAllFailed = IsAllFailed();
            if (isAllFailed)
                ResetFailed();

            SelectNextFreeService();

            // Only a pending Show changes the UI. If every service failed, NotAvailable is shown
            // and the callback is not called here; otherwise the newly selected service is loaded
            // under a new timeout.
            if (IsShowing)
            {
                if (isAllFailed)
                {
                    NotAvailable.SetActive(true);
                }
                else
                {
                    Loading.SetActive(true);
                    Service.Load();
                    _LoadTimeTW.Begin(MAXLOADTIME);
                }
            }
        }
        /// <summary>
        /// Makes the service that loaded the current one. It is shown only when the user is waiting
        /// on the Loading overlay; a background preload just stays ready.
        /// </summary>
        private void Service_LoadSuccess(InterstitialService service)
        {
            _LoadTimeTW.End();
            _ServiceIndex = IndexOfService(service);
            if (IsShowing && Loading.activeSelf)
            {
                Loading.SetActive(false);
                Showing.SetActive(true);
                service.Show();
            }
        }
        /// <summary>
        /// Only daily-limited services count against the active zone's cap and RewardCount, and the
        /// updated counts are saved at once.
        /// </summary>
        private void Service_ShowSuccess(InterstitialService service, bool rewarded)
        {
            if (_ActiveZone != null)
            {
                if (service.DailyLimited)
                {
                    _ActiveZone.DailyUseCount++;
                    RewardCount++;
                    SaveZones();
                }
            }
            DisableAllUI();
            IsShowing = false;
            Result(true, rewarded);
            // Hides the overlays again one second later, since a service callback could have
            // switched one on in the meantime.
            StartCoroutine(DisableDelay());
        }
        IEnumerator DisableDelay()
        {
            yield return new WaitForSeconds(1);
            DisableAllUI();
        }
        /// <summary>
        /// Reports an uncompleted show as (false, false) and leaves the NotComplete overlay on
        /// until the next DisableAllUI.
        /// </summary>
        private void Service_ShowUncompleted(InterstitialService service)
        {
            DisableAllUI();
            Result(false, false);
            IsShowing = false;
            NotComplete.SetActive(true);
        }
        private void Service_ShowFailed(InterstitialService service, Skill.Advertisement.InterstitialError error, string msg)
        {
            DisableAllUI();
            Debug.Log(msg);
            Result(false, false);
            IsShowing = false;
        }
        #endregion events from service

        #region methods
        private void DisableAllUI()
        {
            Loading.SetActive(false);
            Showing.SetActive(false);
            NotAvailable.SetActive(false);
            NotComplete.SetActive(false);
            ZoneNotAvailable.SetActive(false);
        }
        /// <summary>
        /// Unknown names are ignored. A negative priority keeps the service out of both selection
        /// modes, and in chance mode so does any priority of 0.01 or less.
        /// </summary>
        public void SetServicePriority(string serviceName, float priority, bool cacheEnable)
        {
            var s = FindService(serviceName);
            if (s != null)
            {
                s.Priority = priority;
                s.CacheEnable = cacheEnable;
            }
                
        }
        /// <summary>
        /// Returns the first zone with a matching name, or null. It needs _Zones to be non-null.
        /// </summary>
        private AdZone FindZone(string zoneName)
        {
            for (int i = 0; i < _Zones.Length; i++)
            {
                if (_Zones[i].Name == zoneName)
                    return _Zones[i];
            }
            return null;
        }
        public bool IsZoneAvailable(string zoneName)
        {
            var zone = FindZone(zoneName);
            if (zone != null)
                return zone.IsAvailable;
            else
                return false;
        }
        /// <summary>
        /// An unknown zone name falls back to the first zone. The chosen name is passed to every
        /// service. With no zones, nothing changes.
        /// </summary>
        public void SetActiveZone(string zoneName)
        {
            if (_Zones != null && _Zones.Length > 0)
            {
                _ActiveZone = FindZone(zoneName);
                if (_ActiveZone == null)
                    _ActiveZone = _Zones[0];

                for (int i = 0; i < _Services.Length; i++)
                    _Services[i].SetZone(_ActiveZone.Name);
            }
            
        }


        public bool IsShowing
        { get; private set; }
        /// <summary>
        /// Unknown names leave the current service in place. The chosen service is initialized if
        /// needed, and its Failed flag and priority are not checked.
        /// </summary>
        public void SetActiveService(string serviceName)
        {
            int index = -1;
            var service = FindService(serviceName);
            if (service != null)
                index = IndexOfService(service);

            if (index >= 0)
            {
                _ServiceIndex = index;

                if (!Service.IsInitialized)
                    Service.Initialize();
            }

        }
        /// <summary>
        /// Picks the next service to use, skipping services marked Failed. If no service qualifies,
        /// _ServiceIndex is left as it was. Either way the current service is initialized if it is
        /// not already.
        /// </summary>
        private void SelectNextFreeService()
        {
            int index = -1;

            if (index < 0)
            {
                if (_UsePriorityAsChance)
                {
                    var candidates = new List<ServiceData>();
                    for (int i = 0; i < _Services.Length; i++)
                    {
                        // Chance mode keeps only services with priority above 0.01 and passes
                        // their raw priorities as weights. For example, priorities 3 and 1 give
                        // chances {3, 1} with total 4.
                        if (!_Services[i].Failed && _Services[i].Priority > 0.01f)
                        {
                            candidates.Add(new ServiceData()
                            {
                                Index = i,
                                Priority = _Services[i].Priority
                            });
                        }
                    }

                    if (candidates.Count > 0)
                    {
                        float total = 0;
                        var chances = new float[candidates.Count];
                        for (int i = 0; i < chances.Length; i++)
                        {
                            chances[i] = candidates[i].Priority;
                            total += chances[i];
                        }
                        // RandomByChance returns a position in candidates, which is mapped back to
                        // the index in _Services.
                        index = candidates[Utility.RandomByChance(chances, total)].Index;
                    }
                }
                else
                {
                    // Max mode picks the highest priority that is zero or more.
                    float max = float.MinValue;
                    for (int i = 0; i < _Services.Length; i++)
                    {
                        if (!_Services[i].Failed && _Services[i].Priority >= 0)
                        {
                            if (_Services[i].Priority > max)
                            {
                                max = _Services[i].Priority;
                                index = i;
                            }
                            else
                            {
                                // On a tie, a coin flip may replace the current best, but only
                                // when the current best is not yet initialized. For example, A=1
                                // initialized and B=1 keeps A; if A is not initialized, B wins
                                // half the time.
                                if (UnityEngine.Mathf.Approximately(_Services[i].Priority, max) && index >= 0 && !_Services[index].IsInitialized)
                                {
                                    if (UnityEngine.Random.value > 0.5f)
                                    {
                                        max = _Services[i].Priority;
                                        index = i;
                                    }
                                } 
                            }
                        }
                    }
                }
            }

            if (index >= 0)
                _ServiceIndex = index;

            if (!Service.IsInitialized)
                Service.Initialize();
        }

        /// <summary>
        /// Timeout passed to _LoadTimeTW for each load started for a waiting Show.
        /// </summary>
        public const float MAXLOADTIME = 8;

        /// <summary>
        /// Ignored while a show is in progress. It reads _ActiveZone.Name, so an active zone must
        /// exist; Start sets one only when there are zones.
        /// </summary>
        public void Show(Action<bool, bool> result)
        {
            if (IsShowing) return;
            
            if (IsZoneAvailable(_ActiveZone.Name))
            {
                IsShowing = true;
                _Result = result;
                DisableAllUI();

                // A ready video is shown at once. Otherwise a load starts, and Service_LoadSuccess
                // shows the ad when it finishes.
                if (Service.IsVideoAvailable)
                {
                    Showing.SetActive(true);
                    try
                    {
                        Service.Show();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        // An exception from Show goes through the show-failed handler, so the
                        // caller still gets (false, false).
                        Service_ShowFailed(Service, InterstitialError.Unkown, "Failed to show");
                    }
                }
                else
                {
                    Loading.SetActive(true);
                    try
                    {
                        // The timeout starts before Load, so a load that never reports back still
                        // ends in Service_LoadFailed.
                        _LoadTimeTW.Begin(MAXLOADTIME);
                        Service.Load();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        Service_LoadFailed(Service, InterstitialError.Unkown, "Failed to show");
                    }
                }

            }
            else
            {
                // When the zone is at its cap or disabled, the callback is not stored and is not
                // called; only the ZoneNotAvailable overlay reports it.
                if (ZoneNotAvailable != null)
                    ZoneNotAvailable.SetActive(true);
            }


        }

        /// <summary>
        /// Calls the callback with (false, false) only while a show is pending. Because Result
        /// clears the callback, later service events cannot call it a second time.
        /// </summary>
        public void Cancel()
        {
            if (IsShowing)
                Result(false, false);
            IsShowing = false;
            DisableAllUI();
        }

        /// <summary>
        /// Clears the callback after calling it, so each Show gets at most one result.
        /// </summary>
        private void Result(bool completed, bool rewarded)
        {
            if (_Result != null)
                _Result.Invoke(completed, rewarded);
            _Result = null;
        }

        #endregion methods


        #region update interstitial
        /// <summary>
        /// Delay before the next config download. It starts at one second in Start and restarts at
        /// 5 * 60 after a failed attempt.
        /// </summary>
        TimeWatch _RetryTW;
        bool _IsDownloading;

        /// <summary>
        /// An HTTP error or an empty body counts as a failed download and schedules a retry. A body
        /// that downloads but fails to parse is only logged and counts as completed, so no retry
        /// follows.
        /// </summary>
        IEnumerator TryAgain()
        {
            _IsDownloading = true;
            bool isDownloadCompleted = true;

            using (var www = UnityEngine.Networking.UnityWebRequest.Get(Utility.UntiCacheURL(Url)))
            {
                yield return www.SendWebRequest();
                if (www.isDone)
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        print(www.error);
                        isDownloadCompleted = false;
                    }
                    else
                    {
                        if (www.downloadedBytes > 0)
                        {
                            try
                            {
                                Load(Utility.GetText(www.downloadHandler));
                            }
                            catch (Exception ex)
                            {
                                Debug.LogException(ex);
                            }
                        }
                        else
                            isDownloadCompleted = false;
                    }
            }

            if (!isDownloadCompleted)
            {
                _RetryTW.Begin(5 * 60, true);
            }
 

            _IsDownloading = false;
            yield return null;
        }

        /// <summary>
        /// Parses the config and applies only one game entry: the first whose Id matches
        /// MarketAppId, or, if none matches, the first whose Id matches AppId. With no match,
        /// nothing changes.
        /// </summary>
        private void Load(string content)
        {
            if (string.IsNullOrEmpty(content)) return;

            try
            {
                InterstitialData data = new InterstitialData();
                PCSaveGame.LoadFromXmlContent(data, content);
                if(data.Games != null)
                {
                    foreach(var item in data.Games)
                    {
                        if(item.Id == AppSetting.Instance.MarketAppId)
                        {
                            Load(item);
                            return;
                        }
                    }
                
                    foreach(var item in data.Games)
                    {
                        if(item.Id == AppSetting.Instance.AppId)
                        {
                            Load(item);
                            return;
                        }
                    }
                }
                    

            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        /// <summary>
        /// The selection mode is always taken from the entry, but it is saved only through
        /// SaveServices, which runs only when the entry lists services. Zone entries update
        /// IsEnable and MaxDaily only for zones that already exist, and DailyUseCount is left
        /// unchanged.
        /// </summary>
        private void Load(InterstitialData.Game game)
        {
            _UsePriorityAsChance = game.UsePriorityAsChance;
            if (game.Services != null && game.Services.Length > 0)
            {
                foreach (var s in game.Services)
                    SetServicePriority(s.Name, s.Priority, s.CacheEnable);
                SaveServices();
            }
            if (game.Zones != null && game.Zones.Length > 0)
            {
                foreach (var z in game.Zones)
                {
                    var zone = FindZone(z.Name);
                    if (zone != null)
                    {
                        zone.IsEnable = z.IsEnable;
                        zone.MaxDaily = z.MaxDaily;
                    }
                }
                SaveZones();
            }
        }
        #endregion update interstitial


        /// <summary>
        /// Pairs a service's index in _Services with its priority, so a weighted pick over the
        /// filtered candidates can be mapped back to the full array.
        /// </summary>
        private class ServiceData
        {
            public int Index;
            public float Priority;
        }

	}



}
