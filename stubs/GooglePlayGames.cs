// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi):
// a plain sign-in of one stand-in player (setting GOOGLE_PLAYER = "id;name;email;avatar url",
// GOOGLE_SIGNIN_FAIL=1 makes a sign-in fail). Achievements and scores are kept for the run and
// printed as they come, and the achievements and leaderboard screens print them. Nothing reaches Google.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequestEmail() => this;
            public Builder AddOauthScope(string scope) => this;
            public Builder RequestServerAuthCode(bool forceRefresh) => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.Events { public interface IEvent { } }

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName => authenticated ? Player[1] : "";
        public string Email => authenticated ? Player[2] : "";
        public string AvatarURL => authenticated ? Player[3] : "";

        internal static string[] Player => (StandIns.Setting("GOOGLE_PLAYER", "g-2001;Sam Rivers;sam.rivers@example.com;") + ";;;").Split(';');

        public void Authenticate(Action<bool> callback) => SdkCallbacks.Post(() =>
        {
            authenticated = StandIns.Setting("GOOGLE_SIGNIN_FAIL", "") != "1";
            callback(authenticated);
        });
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly Dictionary<string, int> steps = new Dictionary<string, int>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        public ILocalUser localUser => user;

        internal static void Reset() => Instance = new PlayGamesPlatform();

        /// <summary>The player a server auth code was given for, as Google tells a server that checks it.</summary>
        internal static string PlayerOfCode(string code) => codes.TryGetValue(code, out var id) ? id : null;

        /// <summary>
        /// Empty here, so the configuration, with the email or server auth code it asks for,
        /// changes nothing; the plugin applies it to later sign-ins.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public string GetServerAuthCode()
        {
            if (!user.authenticated) return null;
            var code = "gpg-" + Guid.NewGuid().ToString("N");
            codes[code] = PlayGamesLocalUser.Player[0];
            return code;
        }

        public void SignOut()
        {
            user.authenticated = false;
            Console.WriteLine("[Play Games] signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                achievements[achievementID] = Math.Max(progress, achievements.TryGetValue(achievementID, out var p) ? p : 0);
                Console.WriteLine("[Play Games] achievement " + achievementID + " " + progress + "%");
            }
            callback?.Invoke(user.authenticated);
        }

        public void IncrementAchievement(string achievementID, int stepsToIncrement, Action<bool> callback)
        {
            if (user.authenticated)
            {
                // Steps add up without limit and never unlock the achievement, while Play Games
                // stops at the achievement's total and unlocks it there.
                steps[achievementID] = stepsToIncrement + (steps.TryGetValue(achievementID, out var s) ? s : 0);
                Console.WriteLine("[Play Games] achievement " + achievementID + " +" + stepsToIncrement + " steps, " + steps[achievementID] + " in all");
            }
            callback?.Invoke(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                // Keeps the higher score on every board, whatever sort order the board has in Play
                // Games.
                scores[board] = Math.Max(score, scores.TryGetValue(board, out var s) ? s : 0);
                Console.WriteLine("[Play Games] score " + score + " on " + board);
            }
            callback?.Invoke(user.authenticated);
        }

        public void ShowAchievementsUI() =>
            Console.WriteLine("[Play Games] achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));

        public void ShowLeaderboardUI() =>
            Console.WriteLine("[Play Games] leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
    }
}
