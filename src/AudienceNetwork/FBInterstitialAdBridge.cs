/*
 * Interstitial ad callbacks: public forms take nothing or an error string, and internal forms also
 * carry a uniqueId.
 */
namespace AudienceNetwork
{
	public delegate void FBInterstitialAdBridgeCallback();
	public delegate void FBInterstitialAdBridgeErrorCallback(string error);
	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
