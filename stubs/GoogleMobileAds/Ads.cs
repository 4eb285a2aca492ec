// Stand-in for the mobile ads plug-in: an interstitial loads at once and showing it prints.
using System;

namespace GoogleMobileAds.Api {

	public class AdRequest {

		public class Builder {
			public AdRequest Build () {
				return new AdRequest ();
			}
		}
	}

	public class InterstitialAd {
		string adUnitId;
		bool loaded;

		public InterstitialAd (string adUnitId) {
			this.adUnitId = adUnitId;
		}

		public void LoadAd (AdRequest request) {
			loaded = true;
			Console.WriteLine ("Interstitial ad requested: " + adUnitId);
		}

		public void Show () {
			if (loaded)
				Console.WriteLine ("Interstitial ad shown: " + adUnitId);
			loaded = false;
		}
	}
}
