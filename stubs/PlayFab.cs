// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.ClientModels, PlayFab.Json) and for the
// game's PlayFab title behind it: a plain server that keeps the accounts in memory and in one JSON
// file (setting PLAYFAB_SERVER_FILE, by default playfab-server.json beside the save folder), with
// the three cloud functions that PlayfabManager calls. Calls answer on a later frame, in order.
// Nothing leaves the machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public string GenerateErrorReport() => "PlayFab error: " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        static string session;

        internal static void Reset() => session = null;

        /// <summary>
        /// PlayFabSettings.TitleId is never read, so calls go ahead with no title set, which the
        /// PlayFab SDK refuses; the answer holds only PlayFabId, with no session ticket.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, false, server =>
            {
                var device = Need(request.AndroidDeviceId, "AndroidDeviceId");
                var account = server.accounts.Values.FirstOrDefault(a => a.devices.Contains(device));
                if (account == null && request.CreateAccount != true) throw new Failure("AccountNotFound");
                bool created = account == null;
                if (created)
                {
                    account = new Account { id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                    account.devices.Add(device);
                    server.accounts[account.id] = account;
                }
                session = account.id;
                Console.WriteLine("[PlayFab] account " + account.id + (created ? " created" : " found") + " for device " + device + ", " + server.accounts.Count + " on the server");
                return new LoginResult { PlayFabId = account.id };
            });

        /// <summary>
        /// ProfileConstraints is ignored and the display name, avatar URL and statistics always
        /// come back, while PlayFab fills only the fields the constraints ask for and the title
        /// allows.
        /// </summary>
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server => new GetPlayerProfileResult { PlayerProfile = Profile(Find(server, Need(request.PlayFabId, "PlayFabId"))) });

        /// <summary>
        /// Only the Facebook and Google links are filled in, without the PlayFabId, username or
        /// other linked accounts that PlayFab returns.
        /// </summary>
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                var a = Find(server, request.PlayFabId ?? session);
                return new GetAccountInfoResult
                {
                    AccountInfo = new UserAccountInfo
                    {
                        FacebookInfo = a.facebookId == null ? null : new UserFacebookInfo { FacebookId = a.facebookId },
                        GoogleInfo = a.googleId == null ? null : new UserGoogleInfo { GoogleId = a.googleId },
                    }
                };
            });

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                var id = Facebook.Unity.FB.UserOfToken(Need(request.AccessToken, "AccessToken")) ?? throw new Failure("InvalidFacebookToken");
                Claim(server, a => a.facebookId == id).facebookId = id;
                return new LinkFacebookAccountResult();
            });

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                var id = GooglePlayGames.PlayGamesPlatform.PlayerOfCode(Need(request.ServerAuthCode, "ServerAuthCode")) ?? throw new Failure("InvalidGoogleToken");
                Claim(server, a => a.googleId == id).googleId = id;
                return new LinkGoogleAccountResult();
            });

        /// <summary>
        /// Any non-empty name is taken; PlayFab refuses names shorter than 3 or longer than 25
        /// characters.
        /// </summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
                new UpdateUserTitleDisplayNameResult { DisplayName = Find(server, session).displayName = Need(request.DisplayName, "DisplayName") });

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                Find(server, session).avatarUrl = Need(request.ImageUrl, "ImageUrl");
                return new EmptyResponse();
            });

        /// <summary>
        /// Any non-empty string is stored with no check of its format, where PlayFab rejects an
        /// address that is not a valid email.
        /// </summary>
        public static void AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest request, Action<AddOrUpdateContactEmailResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                Find(server, session).email = Need(request.EmailAddress, "EmailAddress");
                return new AddOrUpdateContactEmailResult();
            });

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                Find(server, session).events.Add(Need(request.EventName, "EventName") + " " + JsonConvert.SerializeObject(request.Body));
                return new WriteEventResponse();
            }, request.EventName + " " + JsonConvert.SerializeObject(request.Body));

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                var name = Need(request.StatisticName, "StatisticName");
                // ProfileConstraints is ignored here too; players with equal values keep server
                // order, and positions count on from StartPosition, so StartPosition 10 with 3
                // rows gives positions 10, 11 and 12.
                var rows = server.accounts.Values.Where(a => a.statistics.ContainsKey(name)).OrderByDescending(a => a.statistics[name])
                    .Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList();
                return new GetLeaderboardResult
                {
                    Leaderboard = rows.Select((a, i) => new PlayerLeaderboardEntry
                    {
                        Position = request.StartPosition + i,
                        StatValue = a.statistics[name],
                        DisplayName = a.displayName,
                        Profile = Profile(a),
                    }).ToList()
                };
            });

        /// <summary>The title's cloud functions, written from what PlayfabManager sends and reads back.</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Call(resultCallback, errorCallback, true, server =>
            {
                var parameter = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
                var me = Find(server, session);
                var result = new JsonObject();
                switch (Need(request.FunctionName, "FunctionName"))
                {
                    case "updatePlayerData":
                        // A missing data value ends in errorCallback here; in PlayFab, an error
                        // thrown inside a cloud function comes back through the success callback
                        // with the result's Error set.
                        me.data["_playerData"] = (string)parameter["data"] ?? throw new Failure("data is required");
                        result["success"] = true;
                        break;
                    case "getPlayerData":
                        me.data.TryGetValue("_playerData", out var stored);
                        result["success"] = stored != null;
                        result["result"] = stored == null ? null : new JsonObject { ["Data"] = new JsonObject { ["_playerData"] = new JsonObject { ["Value"] = stored } } };
                        break;
                    case "updatePlayerStats":
                        var value = (int?)parameter["Value"] ?? throw new Failure("Value is required");
                        me.statistics["Hight Score"] = value;
                        result["messageValue"] = "Hight Score = " + value;
                        break;
                    default:
                        throw new Failure("CloudScriptNotFound: " + request.FunctionName);
                }
                return new ExecuteCloudScriptResult { FunctionResult = result };
            }, request.FunctionName);

        /// <summary>Answers on a later frame and prints the call with its outcome.</summary>
        static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin, Func<Server, T> run, string detail = "", [CallerMemberName] string call = "") =>
            SdkCallbacks.Post(() =>
            {
                T result;
                try
                {
                    if (needsLogin && session == null) throw new Failure("NotLoggedIn: must be logged in to call this method");
                    var server = Server.Load();
                    result = run(server);
                    server.Save();
                }
                catch (Failure e)
                {
                    Console.WriteLine("[PlayFab] " + (call + " " + detail).Trim() + ": " + e.Message);
                    errorCallback?.Invoke(new PlayFabError { ErrorMessage = e.Message });
                    return;
                }
                Console.WriteLine("[PlayFab] " + (call + " " + detail).Trim() + ": answered");
                resultCallback?.Invoke(result);
            });

        static string Need(string value, string field) => string.IsNullOrEmpty(value) ? throw new Failure("InvalidParams: " + field + " is required") : value;

        static Account Find(Server server, string id) => server.accounts.TryGetValue(id, out var a) ? a : throw new Failure("AccountNotFound");

        static Account Claim(Server server, Func<Account, bool> linked) =>
            server.accounts.Values.Any(a => a.id != session && linked(a)) ? throw new Failure("LinkedAccountAlreadyClaimed") : Find(server, session);

        static PlayerProfileModel Profile(Account a) => new PlayerProfileModel
        {
            PlayerId = a.id,
            DisplayName = a.displayName,
            AvatarUrl = a.avatarUrl,
            Statistics = a.statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList(),
        };

        class Failure : Exception
        {
            public Failure(string message) : base(message) { }
        }

        class Account
        {
            public string id, displayName, avatarUrl, email, facebookId, googleId;
            public List<string> devices = new List<string>(), events = new List<string>();
            public Dictionary<string, int> statistics = new Dictionary<string, int>();
            public Dictionary<string, string> data = new Dictionary<string, string>();
        }

        class Server
        {
            public Dictionary<string, Account> accounts = new Dictionary<string, Account>();

            static string File => StandIns.Setting("PLAYFAB_SERVER_FILE",
                Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Application.persistentDataPath).TrimEnd('/', '\\')), "playfab-server.json"));

            internal static Server Load() => System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Server>(System.IO.File.ReadAllText(File)) : new Server();

            internal void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}

namespace PlayFab.Json
{
    /// <summary>A JSON object as the SDK hands it over: a dictionary whose ToString() is its JSON.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() => JsonWrapper.SerializeObject(this);
    }

    public static class JsonWrapper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Converters = { new KeyValueDictionaryConverter() },
            DateParseHandling = DateParseHandling.None,
        };

        public static string SerializeObject(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static object DeserializeObject(string json)
        {
            var token = JToken.Parse(json);
            // A JSON array comes back as a Newtonsoft JArray and nested objects inside a
            // JsonObject stay JObject values, where the SDK's own serializer hands back its own
            // object and array types at every level.
            return token is JObject o ? o.ToObject<JsonObject>() : token is JValue v ? v.Value : token;
        }

        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        /// <summary>A dictionary with other than string keys goes as an array of {"Key": ..., "Value": ...}.</summary>
        class KeyValueDictionaryConverter : JsonConverter
        {
            public override bool CanConvert(Type type) =>
                type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && type.GetGenericArguments()[0] != typeof(string);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartArray();
                foreach (DictionaryEntry e in (IDictionary)value) serializer.Serialize(writer, new { Key = e.Key, Value = e.Value });
                writer.WriteEndArray();
            }

            public override object ReadJson(JsonReader reader, Type type, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var dictionary = (IDictionary)Activator.CreateInstance(type);
                var types = type.GetGenericArguments();
                foreach (var item in JArray.Load(reader))
                    dictionary[item["Key"].ToObject(types[0], serializer)] = item["Value"].ToObject(types[1], serializer);
                return dictionary;
            }
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; }
    public class PlayerProfileViewConstraints { public bool ShowDisplayName, ShowAvatarUrl, ShowStatistics, ShowLocations, ShowLinkedAccounts, ShowCreated, ShowLastLogin; }
    public class GetPlayerProfileRequest { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    [Serializable] public class StatisticModel { public string Name; public int Value; }
    [Serializable] public class PlayerProfileModel { public string PlayerId, DisplayName, AvatarUrl; public List<StatisticModel> Statistics; }
    public class GetAccountInfoRequest { public string PlayFabId; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    [Serializable] public class UserFacebookInfo { public string FacebookId; }
    [Serializable] public class UserGoogleInfo { public string GoogleId; }
    [Serializable] public class UserAccountInfo { public UserFacebookInfo FacebookInfo; public UserGoogleInfo GoogleInfo; }
    public class LinkFacebookAccountRequest { public string AccessToken; }
    public class LinkFacebookAccountResult { }
    public class LinkGoogleAccountRequest { public string ServerAuthCode; }
    public class LinkGoogleAccountResult { }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class UpdateAvatarUrlRequest { public string ImageUrl; }
    public class EmptyResponse { }
    public class AddOrUpdateContactEmailRequest { public string EmailAddress; }
    public class AddOrUpdateContactEmailResult { }
    public class WriteClientPlayerEventRequest { public Dictionary<string, object> Body; public string EventName; }
    public class WriteEventResponse { }
    public class GetLeaderboardRequest { public int? MaxResultsCount; public string StatisticName; public int StartPosition; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    [Serializable] public class PlayerLeaderboardEntry { public int Position, StatValue; public string DisplayName; public PlayerProfileModel Profile; }
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    public class ExecuteCloudScriptResult { public object FunctionResult; }
}
