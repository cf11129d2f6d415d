/*
 * Picks the banner sprite by locale ("de" or anything else), fires the animator's "wobble" trigger
 * once after startWobbleTime seconds of real time, and on click opens one of two fixed external
 * links, chosen by the same locale test.
 */
using UnityEngine;
using UnityEngine.UI;

public class UbongoBanner : MonoBehaviour {

	public Image bannerImage;
	public Sprite enBannerSprite;
	public Sprite deBannerSprite;
	public Animator wobbleAnimator;
	/// <summary>
	/// Seconds measured from Start; the default of 3600 is one hour.
	/// </summary>
	public int startWobbleTime = 3600;

	private bool wobbleStarted;
	private float startTime;

	void Start() {
		bannerImage.sprite = LocaManager.GetLocale() == "de" ? deBannerSprite : enBannerSprite;
		startTime = Time.realtimeSinceStartup;
	}

	void Update() {
		if(!wobbleStarted && Time.realtimeSinceStartup - startTime >= startWobbleTime)
		{
			wobbleAnimator.SetTrigger("wobble");
			wobbleStarted = true;
		}
	}

	public void OnBannerClicked() {
		if (LocaManager.GetLocale() == "de") {
			Application.OpenURL("https://www.amazon.de/gp/product/B00S5R256C/ref=as_li_tl?ie=UTF8&camp=1638&creative=6742&creativeASIN=B00S5R256C&linkCode=as2&tag=AFFILIATE_TAG_DE");
		} else {
			Application.OpenURL("https://www.amazon.com/gp/product/B00T0JDVN0/ref=as_li_tl?ie=UTF8&camp=1789&creative=9325&creativeASIN=B00T0JDVN0&linkCode=as2&tag=AFFILIATE_TAG_US&linkId=AFFILIATE_LINK_ID");
		}
	}
}
