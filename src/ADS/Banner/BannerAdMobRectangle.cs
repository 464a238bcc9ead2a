using GoogleMobileAds.Api;
using UnityEngine;
using System;

public class BannerAdMobRectangle : BannerAdmobBase
{
	protected override void HandleAdLoaded(object sender, EventArgs args)
	{
		// Handle the ad loaded event.

		isLoaded = true;
	}

	/// <summary>
	/// Failure counts as finished too. isLoaded only tells BannerAdsMgr that this banner's load
	/// attempt is over, not that an ad is available.
	/// </summary>
	protected override void HandleAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		// Handle the ad failed to load event.

		isLoaded = true;
	}

	protected override void HandleAdOpened(object sender, EventArgs args)
	{
		// Handle the ad opened event.
	}

	protected override void HandleAdClosing(object sender, EventArgs args)
	{
		// Handle the ad closing event.
	}

	protected override void HandleAdClosed(object sender, EventArgs args)
	{
		// Handle the ad closed event.
	}

	protected override void HandleAdLeftApplication(object sender, EventArgs args)
	{
		// Handle the ad event.
	}
}
