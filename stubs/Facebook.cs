// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON): a plain sign-in of
// one stand-in user (setting FACEBOOK_USER = "id;first name;last name;email"), friends from
// FACEBOOK_FRIENDS ("name;name"), FACEBOOK_CANCEL=1 makes a login answer cancelled. Share, request
// and invite print what they would have sent. Nothing reaches Facebook.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    class Result : ILoginResult, IGraphResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        internal string UserId { get; set; }
    }

    public static class FB
    {
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static string[] User => StandIns.Setting("FACEBOOK_USER", "1000001;Alex;Martin;alex.martin@example.com").Split(';');

        /// <summary>The Facebook user a token was given to, as Facebook tells a server that checks it.</summary>
        internal static string UserOfToken(string token) => tokens.TryGetValue(token, out var id) ? id : null;

        internal static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Calls onInitComplete at once, before Init returns, and never uses onHideUnity; the
        /// Facebook SDK answers once its setup finishes and calls onHideUnity when its own screens
        /// pause or resume the game.
        /// </summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => SdkCallbacks.Post(() =>
        {
            if (StandIns.Setting("FACEBOOK_CANCEL", "") == "1")
            {
                callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
                return;
            }
            var token = new AccessToken { TokenString = "fb-" + Guid.NewGuid().ToString("N"), UserId = User[0] };
            tokens[token.TokenString] = token.UserId;
            AccessToken.CurrentAccessToken = token;
            callback(new Result { RawResult = JsonConvert.SerializeObject(new { access_token = token.TokenString, user_id = token.UserId, permissions }) });
        });

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Console.WriteLine("[Facebook] logged out");
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "") =>
            Console.WriteLine("[Facebook] share " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\"");

        public static void AppRequest(string message) => Console.WriteLine("[Facebook] game request \"" + message + "\"");

        /// <summary>The graph paths the game asks for: "/me?fields=..." and "/me/friends".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) => SdkCallbacks.Post(() =>
        {
            // Only /me and /me/friends are answered here, and the method is ignored; any other
            // path, or a call before login, gives an Error result, while the Graph API answers
            // every path it knows.
            var path = query.Split('?')[0];
            Dictionary<string, object> answer = null;
            if (IsLoggedIn && path == "/me")
            {
                var user = User;
                var all = new Dictionary<string, object> { ["id"] = user[0], ["first_name"] = user[1], ["last_name"] = user[2], ["email"] = user[3] };
                var fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7).Split(',') : new string[0];
                answer = all.Where(p => p.Key == "id" || fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            }
            else if (IsLoggedIn && path == "/me/friends")
            {
                var names = StandIns.Setting("FACEBOOK_FRIENDS", "").Split(';', StringSplitOptions.RemoveEmptyEntries);
                answer = new Dictionary<string, object> { ["data"] = names.Select((n, i) => (object)new Dictionary<string, object> { ["name"] = n, ["id"] = "friend-" + i }).ToList() };
            }
            callback(answer == null
                ? new Result { Error = IsLoggedIn ? "Unknown path " + path : "An active access token must be used to query information about the current user." }
                : new Result { RawResult = JsonConvert.SerializeObject(answer), ResultDictionary = answer });
        });

        public static class Mobile
        {
            /// <summary>
            /// Hands back the current token unchanged and never asks Facebook for a new one, unlike
            /// the SDK, which refreshes it.
            /// </summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback) =>
                SdkCallbacks.Post(() => callback(new Result { AccessToken = AccessToken.CurrentAccessToken }));

            public static void AppInvite(Uri appLinkUrl) => Console.WriteLine("[Facebook] app invite " + appLinkUrl);
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>
    /// A null string throws here, while MiniJSON gives null; date-like strings may come back as
    /// DateTime, since JToken.Parse reads dates by default, where MiniJSON keeps them as strings.
    /// </summary>
    public static class Json
    {
        /// <summary>Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;.</summary>
        public static object Deserialize(string json) => Plain(JToken.Parse(json));

        static object Plain(JToken token) => token switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JArray a => a.Select(Plain).ToList(),
            _ => ((JValue)token).Value,
        };
    }
}
