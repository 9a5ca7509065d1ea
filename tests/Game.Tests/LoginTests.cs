using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    [Fact]
    public void GuestLoginOfNewPlayerReachesMainWithFirstItemsEquipped()
    {
        var auth = Boot.Title();
        auth.SelfLogin();
        Assert.True(auth.rulePop.activeSelf);
        Boot.Guest(auth, "Alice");
        var server = PlayFabServer.Player();
        Assert.Equal("Alice", server.DisplayName);
        Assert.Equal(4, server.Inventory.Count);
        Assert.Equal(server.Inventory.Single(i => i.ItemClass == "Weapon").ItemInstanceId, Boot.My.Eq_Weapon);
        Assert.True(server.Data.ContainsKey("equipjson"));
        Assert.Empty(Engine.Exceptions);
    }
}
