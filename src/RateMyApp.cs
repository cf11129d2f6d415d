/*
 * Holds the settings for a store rating prompt: player-prefs key names, a start-count threshold,
 * app ids for each store in free and full variants, and store address prefixes.
 */
using UnityEngine;

public class RateMyApp : MonoBehaviour {
	
	// save this to the player prefs under this key 
	private static string startsKey = "RateMyAppStarts";
	private static string hadInput = "HadInputKey";

	// apps ids
	public int showRatePopupAfterNStarts = 10;
	/// <summary>
	/// These are inspector values, so a value serialized on the component replaces these
	/// initializers.
	/// </summary>
	public string appIdFreeIos = "YOUR_IOS_FREE_APP_ID";
	public string appIdFullIos = "YOUR_IOS_FULL_APP_ID";
	public string appIdFreeAmazon = "YOUR_AMAZON_FREE_APP_ID";
	public string appIdFullAmazon = "YOUR_AMAZON_FULL_APP_ID";
	public string appIdFreeGoogle = "YOUR_GOOGLE_FREE_APP_ID";
	public string appIdFullGoogle = "YOUR_GOOGLE_FULL_APP_ID";

	// urls
	private static string urlIosOld = "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=";
	private static string urlIos7 = "itms-apps://itunes.apple.com/app/id";
	private static string urlAmazon = "http://www.amazon.de/gp/aw/cr/";
	private static string urlGoogle = "https://play.google.com/store/apps/details?id=";

	private static string urlIos = string.Empty;

	
	public void ShowReviewPopup(string _receiverObjectName)
	{

	}
}
