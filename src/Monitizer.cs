/*
 * Wraps the Heyzap ad calls. Start registers listeners, fetches a rewarded ad, shows a bottom
 * banner and arms a timer that holds back interstitials for the first 45 seconds. showAd shows an
 * interstitial only once timeCheck is set and one is loaded. Each shown ad restarts the 45 second
 * wait. A rewarded view stores its reward in adSuccess, and the completion callback runs it once
 * and fetches the next ad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Heyzap;

public class Monitizer : MonoBehaviour
{
    [HideInInspector]
    public static Monitizer zzzz;

    /// <summary>
    /// Set by the Invoke that reklamAralariAyarlamasi starts; it stays false while the gap between
    /// ads is running.
    /// </summary>
    bool timeCheck = false;
    private int startGameDelayTime = 45;
    private int ad2adDelayTime = 45;
	/// <summary>
	/// Reward to run when a rewarded ad completes. It is cleared after running so it pays once.
	/// </summary>
	System.Action adSuccess;

    private int GDPR_OK
    {
        get
        {
            return PlayerPrefs.GetInt("GDPR_OK", 0);
        }

        set
        {
            PlayerPrefs.SetInt("GDPR_OK", value);
        }
    }

    void Awake()
    {
        zzzz = this;

    }
    void Start()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        // Enables GameManager's double button when a rewarded ad arrives, because the prize panel
        // checks availability only when it opens.
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag) {
            if (adState.Equals("incentivized_result_complete")) 
            {
				onIncentivizedAdSuccess();
            }

            if (adState.Equals("available"))
            {
                GameManager.instance.doubleButton.interactable = true;
            }
        };

        HZInterstitialAd.AdDisplayListener listenerInter = delegate (string adState, string adTag) {
        };

        HZInterstitialAd.SetDisplayListener(listenerInter);
        HZIncentivizedAd.SetDisplayListener(listener);

        fetchIncentivizedAd();

        HZBannerShowOptions showOptions = new HZBannerShowOptions();
        showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;
        HZBannerAd.ShowWithOptions(showOptions);


        reklamAralariAyarlamasi(startGameDelayTime);
        // A stored 0 means consent has not yet been set. The first launch stores 1 and reports
        // consent as granted.
        if (GDPR_OK == 0)
        {
            GDPR_OK = 1;
            HeyzapAds.SetGdprConsent(true);
        }
	}

    public void reklamAralariAyarlamasi(int delayTime)
    {
		timeCheck = false;
		// Cancelling any pending timer first keeps an older, shorter delay from setting timeCheck
		// early.
		CancelInvoke ("timeCheckActivate");
		Invoke ("timeCheckActivate", delayTime);
    }

	void timeCheckActivate(){
		timeCheck = true;
	}

	public void showAd(){
        if (timeCheck && isInterstitialAdAvailable())
        {
            HZInterstitialAd.Show();
            reklamAralariAyarlamasi(ad2adDelayTime);
        }
	}

    /// <summary>
    /// Ignores timeCheck but still restarts the wait after showing.
    /// </summary>
    public void showAdForSure()
    {
        if (isInterstitialAdAvailable())
        {
            HZInterstitialAd.Show();
			reklamAralariAyarlamasi(ad2adDelayTime);
        }
    }

    public bool canShowAd()
    {
        return timeCheck && isInterstitialAdAvailable();
    }

    public void showIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
            HZIncentivizedAd.Show();
    }

    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public bool isInterstitialAdAvailable()
    {
        return HZInterstitialAd.IsAvailable();
    }

    public void onIncentivizedAdSuccess()
    {
        reklamAralariAyarlamasi(ad2adDelayTime);
        if (adSuccess!=null)
        {
            adSuccess();
            adSuccess = null;
        }
        HZIncentivizedAd.Fetch();
    }

	/// <summary>
	/// If no rewarded ad is loaded, nothing is shown and the reward stays in adSuccess.
	/// </summary>
	public void ShowIncentivizedAdForDoublePrize(){
        adSuccess = () => {
            GameManager.instance.doubledPrize();
        };
        showIncentivizedAd();
    }
}
