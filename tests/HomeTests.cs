using System.Linq;
using Assets.SimpleAndroidNotifications;
using CaltaBex.Utils;
using DealOrNoDeal.Player;
using DealOrNoDeal.UI;
using DealOrNoDeal;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static AccountSteps;
using static HomeSteps;

/// <summary>The home jobs of a registered player: the home, play, subscription, settings, profile, winners, finished tournaments.</summary>
public class HomeTests
{
    [Fact]
    public void HomeShowsPlaysCountdownTopPrizeAndMusicAsksForARatingOnceAndFailsWithoutTheServer()
    {
        using (var run = new GameRun(plays: 1))
        {
            Home(run);
            int[] rounds = Rounds(run);
            Send(run, "GET", "player/tournaments/" + rounds[0] + "/play");
            Enter(run, null, rounds[1], 300);
            PlayerPrefs.SetInt("winCount", 2);
            int rated = NativePopup.RateUsShownCount;
            Host host = run.Start();
            host.Wait(1);

            string home = host.Screen();
            Assert.Contains("availablePlaysText: 0", home);
            Assert.Contains("nextPlayText: Next free play in 00:59:", home);
            Assert.Contains("totalWonText: $0", home);
            Assert.Contains("topPrizeText: Smart TV", home);
            Assert.True(MusicPlaying(host));
            Assert.Equal(rated + 1, NativePopup.RateUsShownCount);

            PlayerPrefs.SetInt("music", 0);
            host = run.Start();
            host.Wait(1);
            Assert.False(MusicPlaying(host));
            Assert.Equal(rated + 1, NativePopup.RateUsShownCount);

            run.Server.Stop();
            run.Start().Wait(1);
            Assert.Contains("messageText: Network Connection Error", run.Screen());
            Assert.Contains("[playButton (disabled)]", run.Screen());
        }
    }

    [Fact]
    public void PlayShowsThePrizesThenAnAdUsesThePlayAndStartsTheGameOrAsksToSubscribeWithNoPlaysLeft()
    {
        using (var run = new GameRun(plays: 1))
        {
            Host host = Home(run);
            int ads = IronSource.Agent.ShownCount;
            Tap(host, "playButton");
            string prizes = host.Screen();
            Assert.Equal(3, prizes.Split('\n').Count(line => line.StartsWith("  prizeDrawingInText: 23h 59m")));
            Assert.Contains("prizeNameText: Wireless Headphones", prizes);

            Tap(host, "prizeButton");
            host.Wait(1);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.Equal(0, (int)Api(run, "GET", "players/me")["availablePlays"]);
            Assert.Contains("free games are ready", NotificationManager.Pending.Last().Message);
            Assert.Equal("GameView", TopView(host));

            host = run.Start();
            host.Wait(1);
            Tap(host, "playButton");
            Assert.Contains("== SubscriptionPopup(Clone) ==", host.Screen());
            Assert.DoesNotContain("PrizesPopup", host.Screen());
            Assert.Equal("hit_play_out_of_games", UnityEngine.Analytics.Analytics.SentEvents.Last());
        }
    }

    [Fact]
    public void SubscribingIsDeclinedByTheStoreUnlessPaidThenTheServerKnowsAndNoAdIsShown()
    {
        using (var run = new GameRun())
        {
            Host host = Home(run);
            Tap(host, "noAdsButton", "subscribeButton");
            host.Wait(1);
            Assert.Contains("messageText: PaymentDeclined", host.Screen());
            Assert.DoesNotContain("SubscriptionPopup", host.Screen());
            Assert.False(Object.FindObjectsOfType<BriefcaseLoading>(true)[0].gameObject.activeSelf);
            Tap(host, "okButton");

            CodelessIAPStoreListener.TestMarkPaid("dond_noads_sub", System.DateTime.UtcNow.AddDays(30));
            try
            {
                Tap(host, "noAdsButton", "subscribeButton");
                host.Wait(1);
                Assert.True((System.DateTime)Api(run, "GET", "players/me")["subscriptionExpireDate"] > System.DateTime.UtcNow.AddDays(29));
                Assert.DoesNotContain("noAdsButton", host.Screen());
                int ads = IronSource.Agent.ShownCount;
                Tap(host, "playButton", "prizeButton");
                host.Wait(1);
                Assert.Equal(ads, IronSource.Agent.ShownCount);
                Assert.Equal("GameView", TopView(host));
            }
            finally
            {
                CodelessIAPStoreListener.TestMarkUnpaid("dond_noads_sub");
            }
        }
    }

    [Fact]
    public void SettingsSwitchMusicAndSoundKeptAcrossARestartOpenThePagesAndLinksAndOkCloses()
    {
        using (var run = new GameRun())
        {
            Host host = Home(run);
            Tap(host, "settingsButton", "musicToggleClick", "soundFxToggleClick");
            SoundManager sound = Resolve<SoundManager>();
            Assert.False(sound.MusicState);
            Assert.False(sound.SoundFxState);
            Assert.False(MusicPlaying(host));
            foreach (string[] page in new[] { new[] { "gameRulesButton", "Game Rules", "rules" },
                new[] { "privacyPolicyButton", "Privacy Policy", "privacy" }, new[] { "termsButton", "Terms", "terms" } })
            {
                Tap(host, page[0]);
                Assert.Contains("title: " + page[1] + "\n== UniWebView ==\n  url: https://legal.example/" + page[2] + ".html", host.Screen());
                Tap(host, "backButton");
                host.Wait(1);
            }
            Tap(host, "ixviRenButton", "doubleButton");
            Assert.Equal(new[] { "http://www.publisher.example", "http://www.studio.example/" }, Application.OpenedURLs.TakeLast(2));
            Tap(host, "okButton");
            host.Wait(1);
            Assert.DoesNotContain("SettingsPopup", host.Screen());

            host = run.Start();
            host.Wait(1);
            Assert.False(Resolve<SoundManager>().MusicState);
            Assert.False(Resolve<SoundManager>().SoundFxState);
            Assert.False(MusicPlaying(host));
            Tap(host, "settingsButton", "musicToggleClick");
            Assert.True(Resolve<SoundManager>().MusicState);
            Assert.True(MusicPlaying(host));
        }
    }
}
