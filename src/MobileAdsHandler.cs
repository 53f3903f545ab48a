using UnityEngine;
using GoogleMobileAds.Api;

public class MobileAdsHandler : MonoBehaviour {

    const string AdUnit_Banner_Android = "YOUR_BANNER_AD_UNIT_ID";
    const string AdUnit_Interstitial_Android = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
    const string AdUnit_Banner_iOS = "YOUR_BANNER_AD_UNIT_ID";
    const string AdUnit_Interstitial_iOS = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID";
    const string TEST_DEVICE_ANDROID = "YOUR_TEST_DEVICE_ID";
    const string TEST_DEVICE_IOS = "YOUR_TEST_DEVICE_ID";

    public bool autoRequestAds = true;
    public float minInterstitialInterval = 120f;
    public bool enableBanner;
    public bool enableInterstitial;

    /// <summary>
    /// Starting at float.MinValue lets the first interstitial show at once without waiting out the
    /// interval.
    /// </summary>
    float lastInterstitialTimeStamp = float.MinValue;
    BannerView bannerView;
    InterstitialAd interstitial;
    string adUnitBanner;
    string adUnitInterstitial;
    bool adBlocked;
    bool bannerIsLoaded;
    MonoBehaviour interstitialOwner;

    public void Awake() {
#if UNITY_IOS
        adUnitBanner = AdUnit_Banner_iOS;
        adUnitInterstitial = AdUnit_Interstitial_iOS;
#else
        adUnitBanner = AdUnit_Banner_Android;
        adUnitInterstitial = AdUnit_Interstitial_Android;
#endif
    }

    public void OnEnable() {
        Debug.Log ("Ads: Google Mobile Ads Initializing ...");

        if (enableBanner && autoRequestAds) {
            RequestBanner ();
        }

        if (enableInterstitial && autoRequestAds) {
            RequestInterstitial ();
        }

        lastInterstitialTimeStamp = float.MinValue;
    }

    /// <summary>
    /// Destroys both ads so nothing keeps running while the handler is disabled.
    /// </summary>
    public void OnDisable() {
        if (bannerView != null) bannerView.Destroy ();
        if (interstitial != null) interstitial.Destroy ();
        interstitialOwner = null;
        bannerView = null;
        interstitial = null;
    }
    
    /// <summary>
    /// Shows only after a load event; with auto requests a fresh banner is requested right after
    /// the show.
    /// </summary>
    public bool ShowBanner() {
        if (enableBanner && bannerIsLoaded) {
            bannerView.Show ();
            if(autoRequestAds) {
                RequestBanner();        
            }
            return true;
        }
        return false;
    }

    public bool ShowInterstitial() {
        return ShowInterstitial(null);
    }

    public bool ShowInterstitial(MonoBehaviour owner) {
        // Debug builds skip the enabled, loaded and interval checks and show every time one was
        // requested.
        if (interstitial != null && (Debug.isDebugBuild 
            || (enableInterstitial
                && interstitial.IsLoaded ()			    
                && Time.realtimeSinceStartup > lastInterstitialTimeStamp + minInterstitialInterval))) {
			interstitial.Show ();
            lastInterstitialTimeStamp = Time.realtimeSinceStartup;
            interstitialOwner = owner;
            if(autoRequestAds) {
                RequestInterstitial();
            }
            return true;
        }
        return false;
    }
    
    // Initiate a request to load an ad.
    public void RequestBanner() {		
        // Each call makes a new BannerView and destroys the one it replaces.
        if (bannerView != null) bannerView.Destroy ();
        bannerView = new BannerView(adUnitBanner, AdSize.SmartBanner, AdPosition.Top);

        // Register for ad events.
        bannerView.AdLoaded += OnAdLoaded;
        bannerView.AdFailedToLoad += OnAdFailedToLoad;
        bannerView.AdOpened += OnAdOpened;
        bannerView.AdClosing += OnAdClosing;
        bannerView.AdClosed += OnAdClosed;
        bannerView.AdLeftApplication += OnAdLeftApplication;
      
        bannerView.LoadAd (createAdRequest());
    }
	
    public void RequestInterstitial() { 
		interstitial = new InterstitialAd(adUnitInterstitial);
        
        // Register for ad events.
        interstitial.AdLoaded += OnInterstitialLoaded;
        interstitial.AdFailedToLoad += OnInterstitialFailedToLoad;
        interstitial.AdOpened += OnInterstitialOpened;
        interstitial.AdClosing += OnInterstitialClosing;
        interstitial.AdClosed += OnInterstitialClosed;
        interstitial.AdLeftApplication += OnInterstitialLeftApplication;
        
        interstitial.LoadAd(createAdRequest());
    }

    // Create an ad request.
    private AdRequest createAdRequest() {
        // Every request is tagged for child-directed treatment.
        return new AdRequest.Builder()
            .TagForChildDirectedTreatment (true)
            .Build();
    }

    // callbacks
    #region Interstitial-Callback methods
    void OnInterstitialLoaded(object sender, System.EventArgs e) {
    }
    
    void OnInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
    }
    
    void OnInterstitialOpened(object sender, System.EventArgs e) {
        if(interstitialOwner != null) {
            interstitialOwner.SendMessage("OnInterstitialOpened", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    void OnInterstitialClosing(object sender, System.EventArgs e) {
    }
    
    void OnInterstitialClosed(object sender, System.EventArgs e) {
        if(interstitialOwner != null) {
            interstitialOwner.SendMessage("OnInterstitialClosed", SendMessageOptions.DontRequireReceiver);
        }		
    }
    
    void OnInterstitialLeftApplication(object sender, System.EventArgs e) {
    }
    #endregion

    void OnAdLoaded(object sender, System.EventArgs e) {
        bannerIsLoaded = true;
    }
    
    /// <summary>
    /// A failed load hides the banner until a later request succeeds.
    /// </summary>
    void OnAdFailedToLoad(object sender, System.EventArgs e) {
        bannerIsLoaded = false;
    }
    
    void OnAdOpened(object sender, System.EventArgs e) {
    }
    
    void OnAdClosing(object sender, System.EventArgs e) {
    }
    
    void OnAdClosed(object sender, System.EventArgs e) {
    }

    void OnAdLeftApplication(object sender, System.EventArgs e) {
    }
}
