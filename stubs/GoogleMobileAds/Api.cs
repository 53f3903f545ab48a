// Stand-in for the ads plugin's missing part (namespace GoogleMobileAds.Api): banner and
// interstitial ads, ad requests and sizes. Each ad works through a client of
// GoogleMobileAds.Common; with no ad network that is BlankAdClient.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public bool TagForChildDirectedTreatment { get; private set; }

        public class Builder
        {
            private bool childDirected;

            public Builder TagForChildDirectedTreatment(bool tag)
            {
                childDirected = tag;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest { TagForChildDirectedTreatment = childDirected };
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Raises the events that its client fires.
    /// </summary>
    public class AdView : IAdListener
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        internal readonly BlankAdClient client;

        internal AdView()
        {
            client = new BlankAdClient(this);
        }

        void IAdListener.FireAdLoaded() { Fire(AdLoaded); }
        void IAdListener.FireAdFailedToLoad(string message)
        {
            if (AdFailedToLoad != null) AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = message });
        }
        void IAdListener.FireAdOpened() { Fire(AdOpened); }
        void IAdListener.FireAdClosing() { Fire(AdClosing); }
        void IAdListener.FireAdClosed() { Fire(AdClosed); }
        void IAdListener.FireAdLeftApplication() { Fire(AdLeftApplication); }

        private void Fire(EventHandler<EventArgs> handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class BannerView : AdView
    {
        private IGoogleMobileAdsBannerClient Client { get { return client; } }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request) { Client.LoadAd(request); }
        /// <summary>
        /// Showing makes the blank client raise AdOpened at once and AdClosing and AdClosed a
        /// second later, whereas the plugin raises AdOpened for a banner only when the user taps
        /// the ad.
        /// </summary>
        public void Show() { Client.ShowBannerView(); }
        public void Destroy() { Client.DestroyBannerView(); }
    }

    public class InterstitialAd : AdView
    {
        private IGoogleMobileAdsInterstitialClient Client { get { return client; } }

        public InterstitialAd(string adUnitId)
        {
            Client.CreateInterstitialAd(adUnitId);
        }

        public void LoadAd(AdRequest request) { Client.LoadAd(request); }
        public bool IsLoaded() { return Client.IsLoaded(); }
        /// <summary>
        /// The blank client closes this ad by itself after one second, whereas the plugin's
        /// interstitial stays up until the user dismisses it.
        /// </summary>
        public void Show() { Client.ShowInterstitial(); }
        public void Destroy() { Client.DestroyInterstitial(); }
    }
}
