/*
 * Enums for why play stopped, and GameAnalyticsSDK enums for error severity, resource flow
 * direction, gender and progression status.
 */
using UnityEngine;

public enum ReasonQuit
{
	DoNothing,
	AfterLose,
	AfterWin,
	AfterInterstitialAds,
	AfterRewardAds,
	AfterClickRemoveAds,
	AfterClickLeaderBoard
}

namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}

	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}

	public enum GAGender
	{
		Undefined,
		male,
		female
	}

	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
}
