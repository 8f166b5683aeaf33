// Stand-in for the Play Games sign-in and leaderboard SDK: sign-in succeeds, scores are kept per
// leaderboard, and ShowLeaderboardUI prints them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum Gravity { TOP, BOTTOM, LEFT, RIGHT, CENTER_HORIZONTAL }

    public class PlayGamesClientConfiguration
    {
        public class Builder { public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(); }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        bool signedIn;

        public static void InitializeInstance(PlayGamesClientConfiguration config) { }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
        /// <summary>A fresh platform: signed out, no scores.</summary>
        public static void ResetForRun() { Instance = new PlayGamesPlatform(); Social.Active = null; }

        public ILocalUser localUser => this;
        public bool authenticated => signedIn;
        /// <summary>
        /// Sign-in here always succeeds and calls back at once, while the Play Games SDK can fail
        /// or answer later.
        /// </summary>
        public void Authenticate(Action<bool, string> callback)
        {
            signedIn = true;
            Console.WriteLine("[play games] signed in");
            callback(true, "");
        }
        public void SetGravityForPopups(Gravity gravity) { }

        /// <summary>
        /// Only the highest score per board is kept in memory, and success is reported only when
        /// signed in.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.TryGetValue(board, out var old) || score > old) scores[board] = score;
            Console.WriteLine("[play games] score " + score + " posted to " + board);
            callback(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("[play games] leaderboard: " + string.Join(", ", scores.Select(s => s.Key + " = " + s.Value)));
        }
    }
}
