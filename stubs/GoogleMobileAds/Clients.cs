// A plain stand-in of the Google Mobile Ads service that shows no ad, written for running the game's scripts outside Unity.
namespace GoogleMobileAds.Common {
	public interface IAdListener { void FireAdFailedToLoad(string message); }
	public interface IGoogleMobileAdsBannerClient { void LoadAd(); }
	public interface IGoogleMobileAdsInterstitialClient { void LoadAd(); }
}

namespace GoogleMobileAds.Android {
	using GoogleMobileAds.Common;

	// Every load fails: no ad is served here.
	public class AndroidBannerClient : IGoogleMobileAdsBannerClient {
		readonly IAdListener listener;
		public AndroidBannerClient(IAdListener listener) { this.listener = listener; }
		public void LoadAd() { listener?.FireAdFailedToLoad("No banner ad is served here"); }
	}

	public class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient {
		readonly IAdListener listener;
		public AndroidInterstitialClient(IAdListener listener) { this.listener = listener; }
		public void LoadAd() { listener?.FireAdFailedToLoad("No interstitial ad is served here"); }
	}
}
