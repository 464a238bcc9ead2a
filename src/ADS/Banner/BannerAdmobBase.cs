using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The event hooks are empty here. Subclasses override them to set isLoaded.
/// </summary>
public class BannerAdmobBase : MonoBehaviour
{
    public enum Size
    {
		Banner,
		SmartBanner,
        Rectangle
    }
	[SerializeField]
	AdPosition BANNER_POS;
	BannerView bannerView;

	[SerializeField]
	string AndroidBannerId = "YOUR_ADMOB_ANDROID_BANNER_ID";
	[SerializeField]
	string iOSBannerId = "YOUR_ADMOB_IOS_BANNER_ID";
	
	[SerializeField]
	Size SIZE = Size.SmartBanner;
	public bool isLoaded {
		get; protected set;
	}
	
	void Awake()
	{
		isLoaded = false;
	}

	void OnDestroy()
	{
		Destroy();
	}

	public void Request()
	{
		// Tear down any previous view first, so calling Request again replaces the banner instead
		// of adding a second one.
		Destroy();

		// Create a banner ad. If the ad fails to load, AdMob will automatically try again.
		string ID = Application.platform == RuntimePlatform.IPhonePlayer ? iOSBannerId : AndroidBannerId;
		// An empty or "unused" ID switches this banner off. No view is created, so Show and Hide
		// return early.
		if (string.IsNullOrEmpty(ID) || ID == "unused") {
			return;
		}

		AdSize bs = null;
		switch (SIZE) {
		case Size.Banner:
			bs = AdSize.Banner;
			break;
		case Size.SmartBanner:
			bs = AdSize.SmartBanner;
			break;
		case Size.Rectangle:
			bs = AdSize.MediumRectangle;
			break;
		}

		// BANNER_POS and SIZE are read only here, so inspector changes take effect on the next
		// Request.
		bannerView = new BannerView(ID, bs, BANNER_POS);

		// Register for ad events.
		bannerView.AdLoaded += HandleAdLoaded;
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;

		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());
	}

	private AdRequest createAdRequest()
	{
		return new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")
			.Build();
	}

	public void Hide()
	{
		if (bannerView == null) {
			return;
		}

		bannerView.Hide();
	}

	public void Show()
	{
		if (bannerView == null) {
			return;
		}

		bannerView.Show();
	}

	public void Destroy()
	{
		if (bannerView != null) {
			bannerView.Destroy();
			// Cleared so that Show, Hide and a second Destroy (for example from OnDestroy) do
			// nothing.
			bannerView = null;
		}
	}
	
	protected virtual void HandleAdLoaded(object sender, System.EventArgs args)
	{
		// Handle the ad loaded event.
	}

	protected virtual void HandleAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		// Handle the ad failed to load event.
    }

    protected virtual void HandleAdOpened(object sender, System.EventArgs args)
	{
		// Handle the ad opened event.
	}

	protected virtual void HandleAdClosing(object sender, System.EventArgs args)
	{
		// Handle the ad closing event.
    }
    
    protected virtual void HandleAdClosed(object sender, System.EventArgs args)
	{
		// Handle the ad closed event.
	}

	protected virtual void HandleAdLeftApplication(object sender, System.EventArgs args)
	{
		// Handle the ad event.
	}
}
