/*
 * Builds analytics event names from game values and sends each one with a count to both
 * GameAnalytics design events and Firebase Analytics through Log. Level numbers are zero-padded to
 * four digits, so level 7 becomes Lv0007, keeping names a fixed width. InitLog starts the SDKs,
 * and a static flag turns repeat calls into no-ops.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class LogManager {
    static bool inited = false;

	public static void PassLevel3Stars(int level)
	{
		string eventName = "PassLevel3Stars:Lv"+level.ToString("0000");
		Log (eventName);
	}
	public static void NumRetryTo3Stars(int level, int numRetry)
	{
		string eventName = "NumRetryTo3Stars:Lv"+level.ToString("0000");
		Log (eventName, numRetry);
	}
	public static void QuitAtLevel(int level)
	{
		string eventName = "QuitAtLevel:Lv"+level.ToString("0000");
		Log (eventName);
	}
	public static void TotalSessionsInDay(int total)
	{
		string eventName = "TotalSessionsInDay:Total"+total.ToString("000");
		Log (eventName);
	}
	public static void DurationBySession(float sec)
	{
		// Seconds are bucketed by minutes: 150 s gives 2.5 min, which fails the first test and
		// lands in Below05Min.
		float min = sec/60f;
		string eventName = string.Empty;
		if (min < 2) {
			eventName = "DurationBySession:Below02Min";
		} else if (min < 5) {
			eventName = "DurationBySession:Below05Min";
		} else if (min < 10) {
			eventName = "DurationBySession:Below10Min";
		} else {
			eventName = "DurationBySession:More10Min";
		}
		Log (eventName);
	}
	public static void NumStarsByLevel(int level, int star)
	{
		string eventName = "NumStarsByLevel:Lv"+level.ToString("0000")+":Star"+star.ToString("00");
		Log (eventName);
	}
	public static void ReasonQuitGame(ReasonQuit reasonType)
	{
		string eventName = "ReasonQuitGame:"+reasonType.ToString();
		Log (eventName);
	}
	public static void NumClickShare(int total = 1)
	{
		Log ("NumClickShare", total);
	}

	public static void InitLog()
	{
		if(inited){
            return;
        }
        inited = true;

		GameAnalytics.Initialize ();
        AppLovin.InitializeSdk();
	}

	/// <summary>
	/// Every helper ends here; Firebase receives the name as a parameter of one shared
	/// custom_tracking event rather than as its own event name.
	/// </summary>
	public static void Log(string eventName, int num = 1)
	{
		GameAnalytics.NewDesignEvent (eventName, num);

		Firebase.Analytics.FirebaseAnalytics.LogEvent("custom_tracking", eventName, num);
	}
}
