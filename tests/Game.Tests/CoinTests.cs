/*
 * Checks a two-item counter fed by a coin and a collectible, which reveals the exit when full. It
 * also checks that a bot collects the key only when the key touches it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoinTests : SceneTest
{
    [Fact]
    public void CoinsAndCollectiblesCountUpToTheExitAndTheBotCollectsTheKey()
    {
        var cube = Make<BoxCollider>("Cube", default, "Player").gameObject;
        var coins = cube.AddComponent<FlashCoins>();
        var audio = cube.AddComponent<AudioSource>();
        // With a total of 2, the coin alone shows "1/2", and the gem completes the count.
        coins.TotalCoin = 2;
        coins.countCoin = Make<Text>("CountCoin");
        coins.FlashCoinNo = coins.countCoin.gameObject;
        coins.EndParticle = Make("EndParticle");
        coins.EndPoint = Make("EndPoint");
        var coin = Make<SphereCollider>("Coin", new Vector3(10, 0, 0), "Coin");
        var coinMesh = coin.gameObject.AddComponent<MeshRenderer>();
        var gem = Make<BoxCollider>("Gem", new Vector3(20, 0, 0), "Collectible").gameObject;
        var bot = Make<BoxCollider>("Bot", new Vector3(30, 0, 0)).gameObject.AddComponent<GameEndBot>();
        var botAudio = bot.gameObject.AddComponent<AudioSource>();
        var key = Make<BoxCollider>("Key", new Vector3(30, 5, 0), "Key");
        Host.Step();
        Assert.False(coins.FlashCoinNo.activeSelf || coins.EndParticle.activeSelf || coins.EndPoint.activeSelf);

        MoveTo(cube, 10);
        Assert.Equal("1/2", coins.countCoin.text);
        Assert.True(coins.FlashCoinNo.activeSelf);
        Assert.False(coin.enabled || coinMesh.enabled);
        // Leaving and touching the spent coin again does not count it twice. After a second the
        // count flash hides, and the exit stays hidden at 1 of 2.
        MoveTo(cube, 0);
        MoveTo(cube, 10);
        Host.Run(1);
        Assert.False(coins.FlashCoinNo.activeSelf);
        Assert.False(coins.EndPoint.activeSelf);

        // The gem deactivates, the count reaches "2/2", the exit and its particle appear, and two
        // sounds have played.
        MoveTo(cube, 20);
        Assert.Equal("2/2", coins.countCoin.text);
        Assert.False(gem.activeSelf);
        Assert.True(coins.EndPoint.activeSelf && coins.EndParticle.activeSelf);
        Assert.Equal(2, audio.played.Count);

        // The cube touching the bot changes neither the count nor the bot's audio.
        MoveTo(cube, 30);
        Assert.Equal("2/2", coins.countCoin.text);
        Assert.Empty(botAudio.played);

        // The key moved onto the bot is removed, and the bot plays one sound.
        key.transform.position = new Vector3(30, 1, 0);
        Host.Step();
        Assert.True(key == null);
        Assert.Single(botAudio.played);
    }
}
