/*
 * Shows rewarded video ads through the TapsellPlus SDK behind the InterstitialService base class,
 * using one configured zone. Initialize starts the SDK. Load requests an ad for the active zone
 * and stores it in that zone's ZoneState. Show plays the stored ad by its response id and passes
 * the SDK callbacks on to the base class's OnShow methods. A stored ad is dropped after 30
 * minutes, checked whenever IsAvailable is read.
 */
using UnityEngine;
using Skill.Framework;
using TapsellPlusSDK;

namespace Skill.Advertisement
{
public class TapsellPlusInterstitialService : InterstitialService
{
    public enum AdNetwork {
        Tapsell,
        Admob,
        UnityAds,
        Chartboost,
        Facebook,
        AdColony,
        AppLovin,
        Vungle
    }
	/// <summary>
	/// Each construction overwrites this, so it refers to the latest instance.
	/// </summary>
	public static TapsellPlusInterstitialService Instance{ get; private set; }

	public override string Name {
		get {
			return "tapsell";
		}
	}



    public TapsellPlusInterstitialService (int priority, DeviceOrientation orientation) : base (priority)
    {
        Instance = this;

        // The single zone sits at index 0, which is also where null, empty or unknown zone names
        // lead.
        _Zones = new ZoneState[] { new ZoneState () { Id = "YOUR_TAPSELL_ZONE_ID", Name = "Default" } };

        if (_Zones.Length > 0)
            _ActiveZone = _Zones [0];
    }

    ZoneState _ActiveZone;
    ZoneState[] _Zones;

    bool _IsInitialized;
    bool _IsLoading;

    #region Main

    public override void Initialize ()
    {
        base.Initialize ();

        // The SDK starts only once. _IsInitialized is set even if Fail later runs, so calling
        // Initialize again does not retry a failed start.
        if (!_IsInitialized) {

            void Initialized(string adNetworkName) {
                Debug.Log (adNetworkName + " Initialized Successfully.");
            };

            void Fail(TapsellPlusAdNetworkError error) {
                Debug.Log (error.ToString ());
            };


            TapsellPlus.Initialize ("YOUR_TAPSELL_APP_KEY", Initialized, Fail);
            TapsellPlus.SetGdprConsent (true);

        }

        _IsInitialized = true;
    }

	/// <summary>
	/// Gives 0 for a null or empty name, otherwise the first index whose Name matches, else -1:
	/// "Default" gives 0, "Bonus" gives -1.
	/// </summary>
	int IndexOfZone (string zoneName)
	{
		if (string.IsNullOrEmpty (zoneName))
			return 0;

		for (int i = 0; i < _Zones.Length; i++) {

			if (_Zones [i].Name == zoneName)
				return i;
		}

		return -1;
	}

    #endregion

	#region Overridden Members

	public override bool IsVideoAvailable {
		get {
			return _ActiveZone.IsAvailable;
		}
	}

	public override void Load ()
	{
        if (_ActiveZone != null) {

            {

                // An ad already held and not expired is reported as loaded without a new request.
                if (_ActiveZone.IsAvailable) {
                    OnLoadSuccess ();
                }
                else if (!_IsLoading) {
                    _IsLoading = true;

                    void OnSuccess (TapsellPlusAdModel adModel) {
                        _IsLoading = false;
                        // Storing the model starts the zone's 30-minute expiry watch.
                        _ActiveZone.LoadedAd = adModel;
                        OnLoadSuccess ();
                    }
                    ;

                    void OnError (TapsellPlusRequestError error) {
                        _IsLoading = false;
                        Debug.Log (error.message);
                        _ActiveZone.LoadedAd = null;
                        OnLoadFailed (InterstitialError.Unkown, error.message);
                    }
                    ;

                    TapsellPlus.RequestRewardedVideoAd (_ActiveZone.Id, OnSuccess, OnError);
                }

            }
        } else {
            OnLoadFailed (InterstitialError.InvalidZone, "invalid zone");
        }
    }

    TimeWatch _RewardTW;

	public override void Show ()
	{
        // With no ad available, Show returns without raising any callback.
        if (IsVideoAvailable) {

            void OnOpen (TapsellPlusAdModel ad) {
            }
            ;

            void OnRewarded (TapsellPlusAdModel ad) {
                // Starts the 0.5-second window that OnClose checks with IsOver before reporting an
                // uncompleted show.
                _RewardTW.Begin (0.5f);

                // Clears the ad of the zone whose Id matches the ad's zoneId, which need not be
                // the active zone.
                foreach (var zone in _Zones) {
                    if (zone.Id == ad.zoneId) {
                        zone.LoadedAd = null;
                    }
                }
                OnShowCompleted (true);
            }
            ;

            void OnClose (TapsellPlusAdModel ad) {
                if (_ActiveZone != null) _ActiveZone.LoadedAd = null;
                if (_RewardTW.IsOver ) {
                
                    OnShowUncompleted ();
                }
            }
            ;

            void OnError (TapsellPlusErrorModel error) {
                OnShowFailed (InterstitialError.Unkown, error.errorMessage);
            }
            ;

            TapsellPlus.ShowRewardedVideoAd (_ActiveZone.LoadedAd.responseId, OnOpen, OnRewarded, OnClose, OnError);

        }
       
    }


	public override void SetZone (string zoneName)
	{
		int activeIndex = IndexOfZone (zoneName);

		// When the name is not found and zones exist, the first zone becomes active rather than
		// keeping the previous one.
		if (activeIndex >= 0 && activeIndex < _Zones.Length) {

			_ActiveZone = _Zones [activeIndex];
		}
		else {
			
			if (_Zones != null && _Zones.Length > 0)
				_ActiveZone = _Zones [0];
		}
	}

	#endregion

    private class ZoneState
    {
        public string Name;
		public string Id;


        TimeWatch _ExpireTW;

        bool _IsAvailable ;
        TapsellPlusAdModel _LoadedAd ;
        public TapsellPlusAdModel LoadedAd {
            get {
                return _LoadedAd;
            }

            set
            {
                
                // Only a changed value touches the watch, so assigning the same ad again does not
                // restart its expiry.
                if (_LoadedAd != value)
                {

                    _LoadedAd = value;

                    // Setting null ends the watch. A new ad begins it for 30 * 60 = 1800, the 30
                    // minutes noted below.
                    if (_LoadedAd == null)
                        _ExpireTW.End();
                    else
                        _ExpireTW.Begin ( 30 * 60); // 30 minutes

                }

            }
        }

        public bool IsAvailable
        {
            get
            {
                // Reading IsAvailable after the watch is over clears the ad through the setter, so
                // this getter changes state.
                if (_ExpireTW.IsEnabledAndOver)
                    LoadedAd = null;

                return LoadedAd != null;

            }
        }
    }
}
}
