// Stands in for the PlayFab Unity SDK: the request and result models of the client and profiles APIs.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission { Private, Public }

    // Accounts
    [Serializable] public class LoginWithCustomIDRequest { public string TitleId; public string CustomId; public bool? CreateAccount; }
    [Serializable] public class LoginWithGoogleAccountRequest { public string TitleId; public string ServerAuthCode; public bool? CreateAccount; }
    [Serializable] public class LoginWithGameCenterRequest { public string TitleId; public string PlayerId; public bool? CreateAccount; }
    [Serializable] public class LoginWithFacebookRequest { public string TitleId; public string AccessToken; public bool? CreateAccount; }
    /// <summary>
    /// Holds only PlayFabId; the SDK's LoginResult also carries the session ticket, the entity
    /// token and a NewlyCreated flag.
    /// </summary>
    [Serializable] public class LoginResult { public string PlayFabId; }
    [Serializable] public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    [Serializable] public class LinkFacebookAccountResult { }
    [Serializable] public class GetAccountInfoRequest { public string TitleDisplayName; }
    [Serializable] public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    [Serializable] public class UserAccountInfo { public UserTitleInfo TitleInfo; public UserFacebookInfo FacebookInfo; }
    [Serializable] public class UserTitleInfo { public string DisplayName; }
    [Serializable] public class UserFacebookInfo { }
    [Serializable] public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    [Serializable] public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    [Serializable] public class GetPlayerTagsRequest { public string PlayFabId; }
    [Serializable] public class GetPlayerTagsResult { public List<string> Tags; }

    // Player data (user data and publisher data use the same models)
    [Serializable] public class GetUserDataRequest { public string PlayFabId; }
    [Serializable] public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    [Serializable] public class UserDataRecord { public string Value; public UserDataPermission? Permission; }
    /// <summary>
    /// Has no KeysToRemove list, which the SDK's request uses to delete keys.
    /// </summary>
    [Serializable] public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
    [Serializable] public class UpdateUserDataResult { }

    // Currency and items
    [Serializable] public class GetUserInventoryRequest { }
    [Serializable] public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }
    [Serializable] public class ItemInstance { public string ItemId; public string ItemInstanceId; public string ItemClass; public string DisplayName; public DateTime? PurchaseDate; }
    [Serializable] public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    [Serializable] public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    /// <summary>
    /// Gives only the new balance; the SDK's result also names the currency, the player and the
    /// change made.
    /// </summary>
    [Serializable] public class ModifyUserVirtualCurrencyResult { public int Balance; }
    [Serializable] public class ConsumeItemRequest { public string ItemInstanceId; public int ConsumeCount; }
    [Serializable] public class ConsumeItemResult { }
    [Serializable] public class UnlockContainerInstanceRequest { public string ContainerItemInstanceId; }
    /// <summary>
    /// Lists only the currency granted; the SDK's result also returns the granted items and the key
    /// item used.
    /// </summary>
    [Serializable] public class UnlockContainerItemResult { public Dictionary<string, uint> VirtualCurrency; }
    [Serializable] public class GetCatalogItemsRequest { }
    [Serializable] public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    [Serializable] public class CatalogItem { public string ItemId; public string ItemClass; public string DisplayName; public string CustomData; public CatalogItemContainerInfo Container; }
    [Serializable] public class CatalogItemContainerInfo { public Dictionary<string, uint> VirtualCurrencyContents; }

    // Statistics and leaderboards
    [Serializable] public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    [Serializable] public class UpdatePlayerStatisticsResult { }
    [Serializable] public class StatisticUpdate { public string StatisticName; public int Value; }
    [Serializable] public class GetPlayerStatisticsRequest { }
    [Serializable] public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
    [Serializable] public class StatisticValue { public string StatisticName; public int Value; }
    [Serializable] public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    [Serializable] public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; }
    [Serializable] public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    [Serializable] public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    [Serializable] public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    [Serializable] public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; }

    // Friends
    [Serializable] public class AddFriendRequest { public string FriendTitleDisplayName; }
    [Serializable] public class AddFriendResult { }
    [Serializable] public class RemoveFriendRequest { public string FriendPlayFabId; }
    [Serializable] public class RemoveFriendResult { }

    // Title, time, events, cloud script
    [Serializable] public class GetTitleDataRequest { }
    [Serializable] public class GetTitleDataResult { public Dictionary<string, string> Data; }
    [Serializable] public class GetTimeRequest { }
    [Serializable] public class GetTimeResult { public DateTime Time; }
    [Serializable] public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
    [Serializable] public class WriteEventResponse { }
    [Serializable] public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    [Serializable] public class ExecuteCloudScriptResult { public object FunctionResult; }
}

namespace PlayFab.ProfilesModels
{
    [Serializable] public class SetProfileLanguageRequest { public string Language; }
    [Serializable] public class SetProfileLanguageResponse { }
}
