// Stand-in for Unity's Social API: there is no game service on this machine, so the local user is
// never signed in. Authenticate, ReportScore and ReportProgress call back false, leaderboards load
// an empty board (nobody signed in ever reported a score), LoadUsers returns no users, and the
// leaderboard and achievement UIs show nothing. Callbacks run at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser sLocalUser = new LocalUser();

        public static ILocalUser localUser { get { return sLocalUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public static void ShowAchievementsUI()
        {
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            callback(new IUserProfile[0]);
        }

        public static void ShowLeaderboardUI()
        {
        }

        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public Texture2D image { get { return null; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        sealed class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public SocialPlatforms.Range range { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore[] scores { get { return new IScore[0]; } }

            public void LoadScores(Action<bool> callback)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public struct Range
    {
        internal readonly int mFrom;
        internal readonly int mCount;

        public Range(int fromValue, int valueCount)
        {
            mFrom = fromValue;
            mCount = valueCount;
        }
    }

    public enum UserScope
    {
        Global = 0
    }

    public enum TimeScope
    {
        AllTime = 2
    }
}
