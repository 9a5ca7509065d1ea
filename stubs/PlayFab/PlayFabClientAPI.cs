// Stands in for the PlayFab Unity SDK: the client and profiles APIs, answered on the next frame by
// the in-memory server (PlayFabServer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PlayFab.ClientModels;
using PlayFab.ProfilesModels;
using static PlayFab.PlayFabServer;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "DBFB";
    }

    /// <summary>
    /// Carries only an endpoint and a message; the SDK's error also holds the HTTP status, an error
    /// code and error details, and its report adds those details.
    /// </summary>
    public class PlayFabError
    {
        public string ApiEndpoint;
        public string ErrorMessage;
        public string GenerateErrorReport() { return ApiEndpoint + ": " + ErrorMessage; }
        public override string ToString() { return GenerateErrorReport(); }
    }

    public static class PlayFabClientAPI
    {
        /// <summary>Runs one call for the logged-in player (or for a login) and answers through the callbacks, in the next frame.</summary>
        internal static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<Account, T> work, bool login = false, [CallerMemberName] string api = null, string path = "/Client/")
        {
            // A callback that throws is logged by the engine, as Unity logs it, and the frame goes on.
            UnityEngine.Engine.Later(() => {
                T result;
                try
                {
                    if (State.Unreachable.Contains(api)) throw new Fail("Cannot reach the server");
                    if (!login && State.Current == null) throw new Fail("Must be logged in to call this method");
                    result = work(State.Current);
                }
                catch (Fail f)
                {
                    errorCallback?.Invoke(new PlayFabError { ApiEndpoint = path + api, ErrorMessage = f.Message });
                    return;
                }
                resultCallback?.Invoke(result);
            });
        }

        static LoginResult Login(string kind, string id, bool? create)
        {
            return new LoginResult { PlayFabId = PlayFabServer.Login(kind, id, create).PlayFabId };
        }

        // Accounts
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // request.TitleId is never read here, nor in the other logins; the SDK sends it,
            // falling back to PlayFabSettings.TitleId when it is null.
            Call(resultCallback, errorCallback, p => Login("CustomId", request.CustomId, request.CreateAccount), true);
        }

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => Login("Google", request.ServerAuthCode, request.CreateAccount), true);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => Login("GameCenter", request.PlayerId, request.CreateAccount), true);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => Login("Facebook", request.AccessToken, request.CreateAccount), true);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                if (string.IsNullOrEmpty(request.AccessToken)) throw new Fail("Invalid input parameters");
                Account other;
                if (State.Logins.TryGetValue("Facebook:" + request.AccessToken, out other) && other != p && request.ForceLink != true)
                    throw new Fail("Account already linked to another player");
                if (p.FacebookToken != null) State.Logins.Remove("Facebook:" + p.FacebookToken);
                if (other != null) other.FacebookToken = null;
                State.Logins["Facebook:" + request.AccessToken] = p;
                p.FacebookToken = request.AccessToken;
                return new LinkFacebookAccountResult();
            });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                Account a = request.TitleDisplayName == null ? p : ByName(request.TitleDisplayName) ?? throw new Fail("User not found");
                return new GetAccountInfoResult { AccountInfo = new UserAccountInfo {
                    TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName },
                    FacebookInfo = a.FacebookToken != null ? new UserFacebookInfo() : null } };
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                if (string.IsNullOrEmpty(request.DisplayName)) throw new Fail("Invalid input parameters");
                Account holder = ByName(request.DisplayName);
                if (holder != null && holder != p) throw new Fail("Name not available");
                p.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = p.DisplayName };
            });
        }

        public static void GetPlayerTags(GetPlayerTagsRequest request, Action<GetPlayerTagsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                Account a = Find(request.PlayFabId);
                return new GetPlayerTagsResult { Tags = new List<string>(a.Tags) };
            });
        }

        // Player data
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => { Account a = Find(request.PlayFabId); return new GetUserDataResult { Data = ReadData(a.Data, a == p) }; });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => { UpdateData(p.Data, request); return new UpdateUserDataResult(); });
        }

        public static void GetUserPublisherData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => { Account a = Find(request.PlayFabId); return new GetUserDataResult { Data = ReadData(a.PublisherData, a == p) }; });
        }

        public static void UpdateUserPublisherData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => { UpdateData(p.PublisherData, request); return new UpdateUserDataResult(); });
        }

        // Currency and items
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetUserInventoryResult { Inventory = Copy(p.Inventory), VirtualCurrency = new Dictionary<string, int>(p.VirtualCurrency) });
        }

        static ModifyUserVirtualCurrencyResult ModifyCurrency(Account p, string currency, int change)
        {
            if (currency == null || !p.VirtualCurrency.ContainsKey(currency)) throw new Fail("Invalid virtual currency: " + currency);
            if (p.VirtualCurrency[currency] + change < 0) throw new Fail("Insufficient funds");
            p.VirtualCurrency[currency] += change;
            return new ModifyUserVirtualCurrencyResult { Balance = p.VirtualCurrency[currency] };
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => ModifyCurrency(p, request.VirtualCurrency, request.Amount));
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => ModifyCurrency(p, request.VirtualCurrency, -request.Amount));
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                // ConsumeCount is ignored: the whole instance is removed at once, where the SDK's
                // ConsumeItem takes that many uses off the item and removes it only when none
                // remain.
                if (p.Inventory.RemoveAll(i => i.ItemInstanceId == request.ItemInstanceId) == 0) throw new Fail("Item not found: " + request.ItemInstanceId);
                return new ConsumeItemResult();
            });
        }

        public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                // Only the container's currency contents are granted, and no key item is checked
                // or used; the SDK's unlock also grants the container's items and drop-table
                // results and can require a key.
                ItemInstance box = p.Inventory.Find(i => i.ItemInstanceId == request.ContainerItemInstanceId) ?? throw new Fail("Item not found: " + request.ContainerItemInstanceId);
                CatalogItem c = Catalog(box.ItemId);
                if (c.Container == null) throw new Fail("Item is not a container: " + box.ItemId);
                p.Inventory.Remove(box);
                var currency = new Dictionary<string, uint>(c.Container.VirtualCurrencyContents ?? new Dictionary<string, uint>());
                foreach (var v in currency) p.VirtualCurrency[v.Key] = (p.VirtualCurrency.TryGetValue(v.Key, out int b) ? b : 0) + (int) v.Value;
                return new UnlockContainerItemResult { VirtualCurrency = currency };
            });
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetCatalogItemsResult { Catalog = Copy(State.Title.Catalog) });
        }

        // Statistics and leaderboards
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                foreach (StatisticUpdate u in request.Statistics ?? new List<StatisticUpdate>()) UpdateStatistic(p, u);
                return new UpdatePlayerStatisticsResult();
            });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetPlayerStatisticsResult {
                Statistics = p.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList() });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // A missing MaxResultsCount gives 10 entries, as in the SDK, but no upper limit is
            // applied, where the SDK rejects counts over 100.
            Call(resultCallback, errorCallback, p => new GetLeaderboardResult {
                Leaderboard = Board(request.StatisticName, State.Accounts.Where(a => a.Statistics.ContainsKey(request.StatisticName)))
                    .Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                Account target = Find(request.PlayFabId);
                List<PlayerLeaderboardEntry> board = Board(request.StatisticName, State.Accounts.Where(a => a == target || a.Statistics.ContainsKey(request.StatisticName)));
                int count = request.MaxResultsCount ?? 10;
                int index = board.FindIndex(e => e.PlayFabId == target.PlayFabId);
                int start = Math.Max(0, Math.Min(index - (count - 1) / 2, board.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(count).ToList() };
            });
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetLeaderboardResult {
                Leaderboard = Board(request.StatisticName, State.Accounts.Where(a => a == p || p.Friends.Contains(a.PlayFabId)))
                    .Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() });
        }

        // Friends
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                Account f = ByName(request.FriendTitleDisplayName) ?? throw new Fail("User not found");
                if (p.Friends.Contains(f.PlayFabId)) throw new Fail("Users are already friends");
                p.Friends.Add(f.PlayFabId);
                return new AddFriendResult();
            });
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                if (!p.Friends.Remove(request.FriendPlayFabId)) throw new Fail("Friend not found");
                return new RemoveFriendResult();
            });
        }

        // Title, time, events, cloud script
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetTitleDataResult { Data = new Dictionary<string, string>(State.Title.TitleData) });
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => new GetTimeResult { Time = Now });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(resultCallback, errorCallback, p => {
                p.Events.Add(new WriteClientPlayerEventRequest { EventName = request.EventName, Body = request.Body });
                return new WriteEventResponse();
            });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // GeneratePlayStreamEvent is ignored, and the result carries only FunctionResult,
            // without the logs, error and timing the SDK's result reports.
            Call(resultCallback, errorCallback, p => new ExecuteCloudScriptResult { FunctionResult = CloudScript(p, request.FunctionName, request.FunctionParameter) });
        }
    }

    public static class PlayFabProfilesAPI
    {
        public static void SetProfileLanguage(SetProfileLanguageRequest request, Action<SetProfileLanguageResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // request.Language is never stored or checked, so the call only answers with an empty
            // response, or with an error when no player is logged in or the API is marked
            // unreachable; the SDK sets the language on the entity profile.
            PlayFabClientAPI.Call(resultCallback, errorCallback, p => new SetProfileLanguageResponse(), path: "/Profile/");
        }
    }
}
