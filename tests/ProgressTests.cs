/*
 * Plays level 1 twice from a fresh save, checking the saved level list, the static win flags, and
 * the map's reward panel and unlocked buttons after each win.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests : Play
{
    [Fact]
    public void Winning_level_1_twice_from_a_fresh_save_unlocks_level_2_once_and_pays_the_replay_reward()
    {
        Game.Start("GameScene");
        Do("wait 0.1");
        controller.control.WinTheShow();
        Do("wait 3.1");
        Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        Assert.True(controller.winnew);
        Assert.Equal(new[] { 0, 2 }, PlayerPrefsX.GetIntArray("levels"));

        // Goes back into level 1 from the map through its button and the chat's play button. The
        // second win sets winold instead of winnew and adds no level entry.
        Do("wait 2", "click maplevels/1/btn", "wait 7", "click mapChat/play", "wait 3");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, controller.level);
        controller.control.WinTheShow();
        Do("wait 3.1");
        Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        Assert.True(controller.winold);
        Assert.False(controller.winnew);
        Assert.Equal(2, PlayerPrefsX.GetIntArray("levels").Length);
        Do("wait 2");
        Assert.True(At("RewardUI/replay").activeSelf);
        // Exactly two of the 47 map buttons show their label after the two wins.
        Assert.Equal(2, Enumerable.Range(1, 47).Count(i => At($"maplevels/{i}/btn/label").activeSelf));
    }
}
