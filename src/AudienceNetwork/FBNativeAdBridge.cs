/*
 * Native ad callbacks in public and uniqueId-carrying internal forms, plus a validation callback
 * that reports success as a bool.
 */
namespace AudienceNetwork
{
	public delegate void FBNativeAdBridgeCallback();
	public delegate void FBNativeAdBridgeErrorCallback(string error);
	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
	public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
