// Stand-in for Google's mobile ads (GoogleMobileAds.Api): no ad service is reached and nothing is shown
// but a line on the console. LoadAd loads an interstitial; Show shows it and closes it at once.
using System;

namespace GoogleMobileAds.Api {

	public class AdRequest {

		public class Builder {

			public AdRequest Build () { return new AdRequest (); }
		}
	}

	public class InterstitialAd {

		private bool Loaded;

		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd (string AdUnitId) { }

		public void LoadAd (AdRequest Request) { Loaded = true; }

		public bool IsLoaded () { return Loaded; }

		public void Show () {
			Loaded = false;
			Console.WriteLine ("[interstitial ad shown and closed]");
			if (OnAdClosed != null) {
				OnAdClosed (this, EventArgs.Empty);
			}
		}
	}
}
