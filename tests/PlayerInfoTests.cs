/*
 * Checks PlayerInfo's tutorial flag and win counter against a PlayerPrefs file that each test
 * wipes first.
 */
using System.IO;
using DealOrNoDeal;
using UnityEngine;
using Xunit;

public class PlayerInfoTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with empty prefs in its own
    /// temporary file.
    /// </summary>
    public PlayerInfoTests()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "dond-playerinfo-tests.json");
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void TheTutorialGameCountsNoWinAndEndsTheTutorial()
    {
        var playerInfo = new PlayerInfo();
        Assert.True(playerInfo.IsTutorialEnabled);
        Assert.Equal(-1, playerInfo.WinCount);

        // The tutorial game's win counts for nothing. The cleared flag must persist, as a new
        // PlayerInfo shows.
        playerInfo.GameFinished(1000);

        Assert.False(playerInfo.IsTutorialEnabled);
        Assert.Equal(-1, playerInfo.WinCount);
        Assert.False(new PlayerInfo().IsTutorialEnabled);
    }

    [Fact]
    public void WinsAreCountedUpToThreeAndLossesNot()
    {
        var playerInfo = new PlayerInfo();
        playerInfo.DisableTutorial();

        // A result of 0 counts as a loss, so WinCount stays at -1. Five wins then stop at the cap
        // of 3.
        playerInfo.GameFinished(0);
        Assert.Equal(-1, playerInfo.WinCount);
        playerInfo.GameFinished(50);
        Assert.Equal(1, playerInfo.WinCount);
        for (int i = 0; i < 4; i++)
        {
            playerInfo.GameFinished(50);
        }
        Assert.Equal(3, playerInfo.WinCount);
    }
}
