// Stand-in for the outside ad SDK: no ad service is reached and no ad is shown.
namespace GssAdSdk {

	public static class MelrovikAds {

		public static void getInterestitial(string placement) {
			System.Console.WriteLine("interstitial asked for: " + placement + " (no ad shown)");
		}
	}
}
