/*
 * Signs the player in to Google Play Games when needed and reports the total star count to a
 * leaderboard. ShowLeaderBoard sets needShowLeaderBoard and starts sign-in when not yet signed in.
 * The post made after a successful sign-in then opens the leaderboard once the score report
 * succeeds.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;

public class GameCenter : MonoBehaviour {

    public Text                 debugText;

    private bool                loginSuccessful = false;
    private bool                actived  = false;
    private bool                needShowLeaderBoard = false;
	private void Start()
    {
        
    }

    /// <summary>
    /// The platform is set up and activated only on the first call; later calls only ask the local
    /// user to authenticate again.
    /// </summary>
    private void AuthenticateUser()
    {
        if(!actived)
        {
            Log("AuthenticateUser - NOT active");
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            actived = true;
        }
        Log("AuthenticateUser - is actived");
        Log("Social.localUser is NOT null: " + !(Social.localUser == null));
        Log("Social.localUser.authenticated: " + Social.localUser.authenticated);

        Social.localUser.Authenticate((bool success, string message) =>
        {
            Log("Social.localUser.Authenticate => success: " + success + " -- message: " + message);
            loginSuccessful = success;
            if(success)
            {
                ((PlayGamesPlatform) Social.Active).SetGravityForPopups(GooglePlayGames.BasicApi.Gravity.BOTTOM);
                PostScoreOnLeaderBoard(UserData.Instance.totalStars);
            }
            
        });
        Log("AuthenticateUser - END");
    }

    /// <summary>
    /// Does nothing until a sign-in has succeeded, so scores from earlier wins are only sent by the
    /// post made after sign-in.
    /// </summary>
    public void PostScoreOnLeaderBoard(int myScore)
    {
        if(!loginSuccessful)
        {
            return;
        }

        string leaderboardId = "stars_leaderboard";
        leaderboardId = GPGSIds.leaderboard_highscore;
        Social.ReportScore(myScore, leaderboardId, (bool success) =>
        {
            if(success && needShowLeaderBoard)
            {
                needShowLeaderBoard = false;
                ShowLeaderBoard();
            }
        });
    }

    public void ShowLeaderBoard()
    {
        if(!loginSuccessful)
        {
            needShowLeaderBoard = true;
            AuthenticateUser();
        }
        else
        {
            Social.ShowLeaderboardUI();
        }
        
    }

    /// <summary>
    /// Appends to the on-screen debug text when one is assigned, and otherwise writes to the Unity
    /// log.
    /// </summary>
    private void Log(string s)
    {
        if(debugText != null) debugText.text += "\n" + s;
        else Debug.Log(s);
    }
}
