// Stands in for the PlayFab game server: the title's players, catalog, title data and cloud script,
// held in memory. Stand-in only (the real SDK has no such class): its public members are the
// operator's console, used by the player's typed commands and by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabServer
    {
        public class Account
        {
            public string PlayFabId, DisplayName, FacebookToken;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> PublisherData = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public List<string> Friends = new List<string>();
            public List<string> Tags = new List<string>();
            public List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();
        }

        internal class TitleContent
        {
            public List<CatalogItem> Catalog;
            public Dictionary<string, string> TitleData;
            public Dictionary<string, int> Currencies;
            public Dictionary<string, string> Statistics; // "Max", "Sum"; others keep the last value
            public int GiftLifetimeDays;
            public List<string> CloudScript;
        }

        internal class ServerState
        {
            public TitleContent Title = JsonConvert.DeserializeObject<TitleContent>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json")));
            public List<Account> Accounts = new List<Account>();
            public Dictionary<string, Account> Logins = new Dictionary<string, Account>(); // "<kind>:<id>"
            public Account Current;
            public TimeSpan ClockOffset;
            // The clock runs on the engine's time, so the game and the server see the same day.
            public DateTime Origin = DateTime.UtcNow.AddSeconds(-UnityEngine.Time.realtimeSinceStartup);
            public long NextId = 1;
            public HashSet<string> Unreachable = new HashSet<string>();
        }

        internal static ServerState State = new ServerState();

        internal class Fail : Exception { public Fail(string message) : base(message) { } }

        // ---- console (stand-in only) ----

        /// <summary>The server's clock (UTC).</summary>
        public static DateTime Now { get { return State.Origin.AddSeconds(UnityEngine.Time.realtimeSinceStartup) + State.ClockOffset; } }
        /// <summary>Sets the server clock to this UTC time; it runs on from there.</summary>
        public static void SetTime(DateTime utc) { State.ClockOffset += utc - Now; }
        public static void ShiftTime(TimeSpan by) { State.ClockOffset += by; }

        /// <summary>The logged-in player (null: none), or the player with that id.</summary>
        public static Account Player(string playFabId = null)
        {
            return playFabId == null ? State.Current : State.Accounts.Find(a => a.PlayFabId == playFabId);
        }

        /// <summary>Grants a catalog item (e.g. a gift "Gift_DI500") to the player (default: logged in); returns its instance id.</summary>
        public static string GrantItem(string itemId, string playFabId = null)
        {
            return Grant(Player(playFabId), itemId).ItemInstanceId;
        }

        /// <summary>Creates another player with a display name and statistic values; returns its PlayFabId.</summary>
        public static string CreatePlayer(string displayName, Dictionary<string, int> statistics = null)
        {
            if (ByName(displayName) != null) throw new InvalidOperationException("Name not available: " + displayName);
            Account a = NewAccount();
            a.DisplayName = displayName;
            if (statistics != null) foreach (var s in statistics) a.Statistics[s.Key] = s.Value;
            return a.PlayFabId;
        }

        /// <summary>Adds a title tag (e.g. "Cheater", stored as "title.DBFB.Cheater").</summary>
        public static void AddTag(string playFabId, string tagName)
        {
            string tag = "title." + PlayFabSettings.TitleId + "." + tagName;
            Account a = Player(playFabId);
            if (!a.Tags.Contains(tag)) a.Tags.Add(tag);
        }

        /// <summary>Client calls named here (e.g. "GetUserInventory") fail as on a lost network. Set by tests only.</summary>
        public static HashSet<string> Unreachable { get { return State.Unreachable; } }

        /// <summary>Sets a title data value (e.g. "Google_version").</summary>
        public static void SetTitleData(string key, string value) { State.Title.TitleData[key] = value; }

        // ---- server work ----

        internal static string NewId() { return (State.NextId++).ToString("X16"); }

        internal static Account NewAccount()
        {
            var a = new Account { PlayFabId = NewId() };
            foreach (var c in State.Title.Currencies) a.VirtualCurrency[c.Key] = c.Value;
            State.Accounts.Add(a);
            return a;
        }

        internal static Account Login(string kind, string id, bool? create)
        {
            if (string.IsNullOrEmpty(id)) throw new Fail("Invalid input parameters");
            Account a;
            if (!State.Logins.TryGetValue(kind + ":" + id, out a))
            {
                if (create != true) throw new Fail("User not found");
                a = NewAccount();
                State.Logins[kind + ":" + id] = a;
                if (kind == "Facebook") a.FacebookToken = id;
            }
            State.Current = a;
            return a;
        }

        internal static Account Find(string playFabId)
        {
            if (playFabId == null) return State.Current;
            return Player(playFabId) ?? throw new Fail("User not found");
        }

        internal static Account ByName(string displayName)
        {
            return State.Accounts.Find(a => a.DisplayName != null && a.DisplayName == displayName);
        }

        internal static T Copy<T>(T o) { return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o)); }

        internal static CatalogItem Catalog(string itemId)
        {
            return State.Title.Catalog.Find(c => c.ItemId == itemId) ?? throw new Fail("Item not found: " + itemId);
        }

        internal static ItemInstance Grant(Account p, string itemId)
        {
            CatalogItem c = Catalog(itemId);
            var item = new ItemInstance { ItemId = c.ItemId, ItemInstanceId = NewId(), ItemClass = c.ItemClass, DisplayName = c.DisplayName, PurchaseDate = Now };
            p.Inventory.Add(item);
            return item;
        }

        internal static void UpdateData(Dictionary<string, UserDataRecord> data, UpdateUserDataRequest r)
        {
            if (r.Data == null) return;
            foreach (var d in r.Data)
            {
                if (d.Value == null) data.Remove(d.Key);
                else data[d.Key] = new UserDataRecord { Value = d.Value, Permission = r.Permission ?? UserDataPermission.Private };
            }
        }

        /// <summary>Someone else's data shows only its public records.</summary>
        internal static Dictionary<string, UserDataRecord> ReadData(Dictionary<string, UserDataRecord> data, bool own)
        {
            return Copy(data.Where(d => own || d.Value.Permission == UserDataPermission.Public).ToDictionary(d => d.Key, d => d.Value));
        }

        internal static void UpdateStatistic(Account p, StatisticUpdate u)
        {
            string rule;
            State.Title.Statistics.TryGetValue(u.StatisticName, out rule);
            int old;
            bool has = p.Statistics.TryGetValue(u.StatisticName, out old);
            p.Statistics[u.StatisticName] = !has ? u.Value : rule == "Max" ? Math.Max(old, u.Value) : rule == "Sum" ? old + u.Value : u.Value;
        }

        /// <summary>The listed players ranked by the statistic, highest first, positions from 0; no value counts as 0 and ranks after equal values.</summary>
        internal static List<PlayerLeaderboardEntry> Board(string stat, IEnumerable<Account> listed)
        {
            return listed.OrderByDescending(a => a.Statistics.TryGetValue(stat, out int v) ? v : 0)
                .ThenBy(a => a.Statistics.ContainsKey(stat) ? 0 : 1)
                .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, Position = i, StatValue = a.Statistics.TryGetValue(stat, out int v) ? v : 0 })
                .ToList();
        }

        internal static object CloudScript(Account p, string name, object parameter)
        {
            if (name == null || !State.Title.CloudScript.Contains(name)) throw new Fail("Cloud script function not found: " + name);
            var granted = new List<ItemInstance>();
            switch (name)
            {
                case "BasicItem":
                    foreach (string cls in new[] { "Weapon", "Shield", "Amulet", "Ring" })
                        granted.Add(Grant(p, State.Title.Catalog.First(c => c.ItemClass == cls).ItemId));
                    break;
                case "GetItemBox":
                case "GetItemAds":
                    string type = parameter == null ? null : (string) JObject.FromObject(parameter)["ProductType"];
                    List<CatalogItem> items = State.Title.Catalog.FindAll(c => c.ItemClass == type);
                    if (items.Count == 0) throw new Fail("Unknown ProductType: " + type);
                    granted.Add(Grant(p, items[UnityEngine.Random.Range(0, items.Count)].ItemId));
                    break;
                case "RevokeOldGift":
                    p.Inventory.RemoveAll(i => i.ItemClass == "gift" && i.PurchaseDate < Now.AddDays(-State.Title.GiftLifetimeDays));
                    return null;
                case "AddCheater":
                    AddTag(p.PlayFabId, "Cheater");
                    return null;
            }
            return JsonConvert.SerializeObject(granted.Select(i => new { i.ItemId, i.ItemInstanceId, i.ItemClass, i.DisplayName }));
        }
    }
}
