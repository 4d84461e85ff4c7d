// Stands in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: ads load at once, and each one shown prints a line.
using System;
using UnityEngine;

#pragma warning disable CS0067 // events that the service raises and the stand-in never does

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(), SmartBanner = new AdSize(), MediumRectangle = new AdSize();
    }

    public enum AdPosition
    {
        Center
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        /// <summary>
        /// Raises OnAdLoaded at once, inside LoadAd, where the real banner loads asynchronously.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Debug.Log("Ad: banner shown");
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Debug.Log("Ad: interstitial shown");
            }
        }
    }

    public class RewardBasedVideoAd
    {
        // Settable only as the stand-in's test hook: a test puts a new one here to drop the handlers and the load of earlier worlds.
        public static RewardBasedVideoAd Instance { get; set; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        private bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Raises opening, rewarded and closed in one call, so every shown video is rewarded; the
        /// real service raises these later, as the user watches.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("Ad: rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
