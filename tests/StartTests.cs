/*
 * Checks the first two launches: a new install registers a guest and starts the tutorial game. A
 * later launch shows the guest home, recovers from a network error through Reload, and keeps its
 * plays when the paid-store check can't reach the server.
 */
using DealOrNoDeal;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchRegistersAGuestAndStartsTheTutorialGame()
    {
        using (var run = new GameRun())
        {
            // The first start must save an auth token. After the host's welcome, it asks for the
            // first briefcase pick.
            run.Start();
            run.Host.Wait(3);

            Assert.True(PlayerPrefs.HasKey("authToken"));
            Assert.Contains("hostText: Welcome to the game", run.Screen());
            run.Host.Wait(20);
            Assert.Contains("First, pick a briefcase", run.Screen());

            // Picking case 5 must start round one, with case 5 as the chosen briefcase.
            Assert.True(run.Host.Tap("Case 5"));
            run.Host.Wait(3);

            Assert.Contains("Round one", run.Screen());
            Assert.Equal(5, run.Host.Find("InitialChosenBriefcase").GetComponent<Briefcase>().CaseIndex);
        }
    }

    [Fact]
    public void ReturningGuestSeesTheGuestHomeAndReloadsAfterANetworkError()
    {
        using (var run = new GameRun())
        {
            run.Start();
            run.Host.Wait(1);

            // The second start opens the guest home with three plays, Play and the no-ads button.
            run.Start();
            run.Host.Wait(1);
            string home = run.Screen();
            Assert.Contains("userNameText: Register to win!", home);
            Assert.Contains("availablePlaysText: 3", home);
            Assert.Contains("[playButton]", home);
            Assert.Contains("[noAdsButton]", home);

            // With the server stopped, the start shows the error with a Reload button.
            run.Server.Stop();
            run.Start();
            run.Host.Wait(1);
            string error = run.Screen();
            Assert.Contains("messageText: Network Connection Error", error);
            Assert.Contains("okButtonText: Reload", error);

            // Restarts the server on the same port so that Reload can reach it again.
            run.Server.Start(run.Server.Port);
            Assert.True(run.Host.Tap("okButton"));
            run.Host.Wait(1);
            Assert.DoesNotContain("Network Connection Error", run.Screen());
            Assert.Contains("Register to win!", run.Screen());

            HomeSteps.PaidStoreCheckWithoutServer(run);
            Assert.Contains("messageText: Network Connection Error", run.Screen());
            Assert.Contains("availablePlaysText: 3", run.Screen());
        }
    }
}
