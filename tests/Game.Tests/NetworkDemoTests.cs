/*
 * Tests two service-backed demos. The friend list fills a list from the service and loads a
 * friend's avatar when clicked. The networked loader mirrors a player's load onto that player's
 * remote copies. Until steps frames until the check holds and fails after 10 s.
 */
using System;
using System.Linq;
using System.Threading;
using SOLBENIX;
using SOLBENIX.Demos;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>The friend list demo and the networked asset loader against the web-service stand-in.</summary>
public class NetworkDemoTests : ServiceTest
{
    /// <summary>Steps frames until the check holds (10 s at most).</summary>
    static void Until(Func<bool> check)
    {
        for (var until = DateTime.UtcNow.AddSeconds(10); !check() && DateTime.UtcNow < until; Thread.Sleep(2)) Host.Step();
        Assert.True(check());
    }

    [Fact]
    public void FriendsAreListedAndAClickedFriendsAvatarReplacesTheLastOne()
    {
        KeepToken();
        var item = Make<FriendListItem>("row");
        item.text = item.gameObject.AddComponent<Text>();
        var loader = Make<FriendListLoader>("friends");
        loader.itemPrefab = item;
        loader.list = Make("list").transform;

        // Each friend becomes a copy of itemPrefab under list, and exactly two rows are expected,
        // in the order given.
        Until(() => loader.list.childCount == 2);
        var rows = Enumerable.Range(0, 2).Select(i => loader.list.GetChild(i).GetComponent<FriendListItem>()).ToArray();
        Assert.Equal(new[] { "bram", "chloe" }, rows.Select(r => r.text.text));

        // Clicked returns the asset loaded by the newest child of the loader's own transform,
        // where a clicked friend's avatar is placed.
        AssetInfo Clicked(FriendListItem row)
        {
            row.OnClick();
            return Loaded(loader.transform.GetChild(loader.transform.childCount - 1).GetComponent<LocalAssetLoader>().assetPromise);
        }
        AssetInfo bram = Clicked(rows[0]);
        Assert.Equal("bram", bram.avatarObject.name);
        Assert.Single(bram.attachmentObjects);
        // One frame after the second click, the first avatar is gone: the loader has a single
        // child, the second avatar, which has no attachments.
        AssetInfo chloe = Clicked(rows[1]);
        Host.Step();
        Assert.Same(chloe.avatarObject, loader.transform.GetChild(0).gameObject);
        Assert.Equal(1, loader.transform.childCount);
        Assert.Empty(chloe.attachmentObjects);
    }

    [Fact]
    public void LocalPlayersLoadIsLoadedByItsRemoteCopies()
    {
        UserModel user = SignedIn();
        UNetAssetLoader Player(string name) => Make<UNetAssetLoader>(name);
        NetworkIdentity Id(UNetAssetLoader p) => p.GetComponent<NetworkIdentity>();
        NetworkHost.StartHost();
        // The host's own player, seen on a client; a client's player, seen on the host and on another client.
        UNetAssetLoader host = Player("host"), hostSeen = Player("host seen"), client = Player("client"), clientOnHost = Player("client on host"), clientSeen = Player("client seen");
        // Each Spawn call groups the copies of one player, and only host and client are flagged
        // true.
        NetworkHost.Spawn(Id(host), true, (Id(hostSeen), false));
        NetworkHost.Spawn(Id(clientOnHost), false, (Id(client), true), (Id(clientSeen), false));
        Host.Step();

        // Loading the signed-in user on the host player must give one attachment there and reach
        // the copy seen on the client, whose avatar is named after that object.
        Assert.Single(Loaded(host.Load(user)).attachmentObjects);
        Assert.Equal("host seen", Loaded(hostSeen.GetComponent<LocalAssetLoader>().assetPromise).avatarObject.name);
        // A client load from an explicit outfit URL with unlit materials must reach both other
        // copies. Each copy gets no attachments and an avatar whose skinned mesh uses an unlit
        // shader.
        Loaded(client.Load(new Uri(server.AssetServer, "outfits/1.json"), new LoadOptions(MaterialType.Unlit)));
        foreach (UNetAssetLoader copy in new[] { clientOnHost, clientSeen })
        {
            AssetInfo look = Loaded(copy.GetComponent<LocalAssetLoader>().assetPromise);
            Assert.Empty(look.attachmentObjects);
            Assert.StartsWith("SOLBENIX/Unlit/", look.avatarObject.GetComponentInChildren<SkinnedMeshRenderer>().material.shader.name);
        }
    }
}
