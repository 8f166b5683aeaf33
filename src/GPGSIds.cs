/// <summary>
/// Holds the leaderboard ID string used for the high score.
/// </summary>
public static class GPGSIds {
    public const string leaderboard_highscore = "YOUR_LEADERBOARD_ID";
}
