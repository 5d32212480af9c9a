/*
 * Runs the coin scene frame by frame. One 0.01 s frame must put a full-scale coin at each spawn
 * point's x, and 0.52 s more must add three coins. Over 500 frames the live coins must stay
 * between 1 and 9 while most spawned coins are destroyed.
 */
using UnityEngine;
using Xunit;

public class CoinTests
{
    [Fact]
    public void EveryHalfSecondACoinAppearsAtEachSpawnPoint()
    {
        CoinSlider slider = Scenes.Coins();
        Engine.Frame(0.01f);
        var coins = slider.transform.Cast<Transform>().ToList();
        Assert.Equal(slider.coinInstantiateTransforms.Select(s => s.position.x), coins.Select(c => c.position.x));
        Assert.All(coins, c => Assert.Equal(1f, c.localScale.x));
        Assert.All(coins, c => Assert.InRange(c.GetComponent<Rigidbody2D>().gravityScale, 20, 79));
        Engine.Run(0.52f, 0.01f);
        Assert.Equal(3, slider.transform.Cast<Transform>().Except(coins).Count());
    }

    [Fact]
    public void CoinsThatReachTheFloorAreDestroyed()
    {
        CoinSlider slider = Scenes.Coins();
        var made = new HashSet<Transform>();
        for (int frame = 0; frame < 500; frame++)
        {
            Engine.Frame(0.01f);
            made.UnionWith(slider.transform.Cast<Transform>());
            Assert.InRange(slider.transform.childCount, 1, 9);
        }
        // 500 frames of 0.01 s make 5 s. At three coins per half second from the first frame that
        // gives about 30 coins, so 27 to 30 allows for timing at the edges.
        Assert.InRange(made.Count, 27, 30);
        // A destroyed Unity object tests false, so this counts the coins already removed; between
        // 3 and 9 may still be alive.
        Assert.InRange(made.Count(c => !c.gameObject), made.Count - 9, made.Count - 3);
    }
}
