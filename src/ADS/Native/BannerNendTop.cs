using UnityEngine;
using System;

public class BannerNendTop : BannerNendBase
{
	protected override void OnFinishLoadAd(object sender, System.EventArgs args)
	{
	}
	
	protected override void OnClickAd(object sender, EventArgs args)
	{
	}
	
	protected override void OnReceiveAd(object sender, EventArgs args)
	{
		isLoaded = true;
	}
	
	protected override void OnFailToReceiveAd(object sender, NendUnityPlugin.Common.NendAdErrorEventArgs args)
	{
		isLoaded = true;
	}
	
	protected override void OnDismissScreen(object sender, EventArgs args)
	{
	}
}
