// Stand-in for the ads plugin's platform client, for a device with no ad network: a load brings a
// blank ad, reported on a later frame; a shown ad opens on a later frame and closes a moment after.
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class BlankAdClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient
    {
        private const float ShowDuration = 1.0f;

        private static AdEventRunner runner;
        private readonly IAdListener listener;
        private bool loaded;
        private bool destroyed;

        public BlankAdClient(IAdListener listener)
        {
            this.listener = listener;
        }

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) {}
        public void CreateInterstitialAd(string adUnitId) {}

        public void LoadAd(AdRequest request)
        {
            Later(0, () => { loaded = true; listener.FireAdLoaded(); });
        }

        public bool IsLoaded() { return loaded; }
        public void ShowBannerView() { Show(); }
        public void ShowInterstitial() { Show(); }
        public void HideBannerView() {}
        public void DestroyBannerView() { destroyed = true; }
        public void DestroyInterstitial() { destroyed = true; }

        private void Show()
        {
            Later(0, listener.FireAdOpened);
            Later(ShowDuration, () => { listener.FireAdClosing(); listener.FireAdClosed(); });
        }

        /// <summary>
        /// Events come on a later frame, from a script kept across scene loads.
        /// </summary>
        private void Later(float seconds, Action fire)
        {
            if (!runner)
            {
                runner = new GameObject("AdEvents").AddComponent<AdEventRunner>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            runner.StartCoroutine(Fire(seconds, fire));
        }

        private IEnumerator Fire(float seconds, Action fire)
        {
            yield return null;
            yield return new WaitForSeconds(seconds);
            if (!destroyed) fire();
        }
    }

    internal class AdEventRunner : MonoBehaviour {}
}
