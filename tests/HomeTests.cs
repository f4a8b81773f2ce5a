/*
 * Drives a registered player's home features end to end and checks the results from several sides
 * at once: the text dump from Screen(), counters kept by IronSource.Agent, NativePopup, analytics
 * and the notification manager, PlayerPrefs, and the server's own records read back through Api.
 * Each test builds its own GameRun, reaches the home through the HomeSteps helpers and taps named
 * UI objects through AccountSteps.Tap, which fails the test when a name can't be tapped. Many
 * tests call run.Start() again to prove that state survives a restart. Some stop the server to
 * check the offline path.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.SimpleAndroidNotifications;
using CaltaBex.Utils;
using DealOrNoDeal;
using DealOrNoDeal.Player;
using DealOrNoDeal.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static AccountSteps;
using static HomeSteps;

/// <summary>The home jobs of a registered player: the home, play, subscription, settings, profile, winners, finished tournaments.</summary>
public class HomeTests
{
    /// <summary>
    /// Checks the home labels, the music, a rating prompt shown only once, and the offline path.
    /// </summary>
    [Fact]
    public void HomeShowsPlaysCountdownTopPrizeAndMusicAsksARatingOnceAndFailsWithoutServer()
    {
        // The run grants one play, and the GET to the play endpoint below spends it. The home
        // should then show 0 plays and a countdown to the next free one.
        using (var run = new GameRun(plays: 1))
        {
            Home(run);
            int[] rounds = Rounds(run);
            Send(run, "GET", "player/tournaments/" + rounds[0] + "/play");
            Enter(run, null, rounds[1], 300);
            // With a stored winCount of 2, this start is expected to show the rating prompt once.
            PlayerPrefs.SetInt("winCount", 2);
            // RateUsShownCount is static and may carry counts from other tests, so it is read here
            // and later checks compare against it.
            int rated = NativePopup.RateUsShownCount;
            Host host = run.Start();
            host.Wait(1);

            string home = host.Screen();
            Assert.Contains("availablePlaysText: 0", home);
            // Only the minutes prefix is checked, so the seconds that tick by while the host runs
            // don't matter.
            Assert.Contains("nextPlayText: Next free play in 00:59:", home);
            Assert.Contains("totalWonText: $0", home);
            Assert.Contains("topPrizeText: Smart TV", home);
            Assert.True(MusicPlaying(host));
            Assert.Equal(rated + 1, NativePopup.RateUsShownCount);

            // The second start has music switched off. It must not play, and the rating prompt
            // must not come back.
            PlayerPrefs.SetInt("music", 0);
            host = run.Start();
            host.Wait(1);
            Assert.False(MusicPlaying(host));
            Assert.Equal(rated + 1, NativePopup.RateUsShownCount);

            // With the server stopped, a start must show the connection error and leave the play
            // button disabled.
            run.Server.Stop();
            run.Start().Wait(1);
            Assert.Contains("messageText: Network Connection Error", run.Screen());
            Assert.Contains("[playButton (disabled)]", run.Screen());
        }
    }

    /// <summary>
    /// Covers the prize list, the ad and play spent on a prize tap, and the subscription prompt
    /// once no plays are left.
    /// </summary>
    [Fact]
    public void PlayShowsPrizesThenAdUsesAPlayAndStartsTheGameOrAsksToSubscribeWithNoPlays()
    {
        using (var run = new GameRun(plays: 1))
        {
            Host host = Home(run);
            int ads = IronSource.Agent.ShownCount;
            Tap(host, "playButton");
            string prizes = host.Screen();
            // The dump indents child lines by two spaces, so this counts the three prize rows
            // whose drawing is just under a day away.
            Assert.Equal(3, prizes.Split('\n').Count(line => line.StartsWith("  prizeDrawingInText: 23h 59m")));
            Assert.Contains("prizeNameText: Wireless Headphones", prizes);

            // One tap on a prize must show an ad and spend the only play on the server. It must
            // also schedule the free-games notification and open GameView.
            Tap(host, "prizeButton");
            host.Wait(1);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.Equal(0, (int)Api(run, "GET", "players/me")["availablePlays"]);
            Assert.Contains("free games are ready", NotificationManager.Pending.Last().Message);
            Assert.Equal("GameView", TopView(host));

            // After a restart with no plays left, Play must open the subscription popup instead of
            // the prizes and log hit_play_out_of_games.
            host = run.Start();
            host.Wait(1);
            Tap(host, "playButton");
            Assert.Contains("== SubscriptionPopup(Clone) ==", host.Screen());
            Assert.DoesNotContain("PrizesPopup", host.Screen());
            Assert.Equal("hit_play_out_of_games", UnityEngine.Analytics.Analytics.SentEvents.Last());
        }
    }

    /// <summary>
    /// Checks that subscribing is declined while the store reports no payment, and what changes
    /// once it reports one.
    /// </summary>
    [Fact]
    public void SubscribingIsDeclinedUnlessPaidThenTheServerKnowsAndNoAdIsShown()
    {
        using (var run = new GameRun())
        {
            Host host = Home(run);
            // The store is unpaid here, so subscribing ends in PaymentDeclined. The popup must
            // close and the loading briefcase must be hidden.
            Tap(host, "noAdsButton", "subscribeButton");
            host.Wait(1);
            Assert.Contains("messageText: PaymentDeclined", host.Screen());
            Assert.DoesNotContain("SubscriptionPopup", host.Screen());
            // Passing true includes inactive objects, so element 0 exists even when the loading
            // briefcase is hidden.
            Assert.False(UnityEngine.Object.FindObjectsOfType<BriefcaseLoading>(true)[0].gameObject.activeSelf);
            Tap(host, "okButton");

            // Marks the subscription product as paid for 30 days. The finally block marks it
            // unpaid again so that later tests start without a subscription.
            CodelessIAPStoreListener.TestMarkPaid("dond_noads_sub", System.DateTime.UtcNow.AddDays(30));
            try
            {
                Tap(host, "noAdsButton", "subscribeButton");
                host.Wait(1);
                // Comparing with now plus 29 days leaves a day of margin for the server's own
                // clock and rounding.
                Assert.True((System.DateTime)Api(run, "GET", "players/me")["subscriptionExpireDate"] > System.DateTime.UtcNow.AddDays(29));
                Assert.DoesNotContain("noAdsButton", host.Screen());
                int ads = IronSource.Agent.ShownCount;
                // A subscriber's prize tap must open the game without an ad.
                Tap(host, "playButton", "prizeButton");
                host.Wait(1);
                Assert.Equal(ads, IronSource.Agent.ShownCount);
                Assert.Equal("GameView", TopView(host));

                host = PaidStoreCheckWithoutServer(run);
                Assert.Contains("messageText: Network Connection Error", host.Screen());
                Assert.Contains("topPrizeText: $1,000 Cash", host.Screen());
                Assert.False(UnityEngine.Object.FindObjectsOfType<BriefcaseLoading>(true)[0].gameObject.activeSelf);
            }
            finally
            {
                // Runs even when an assertion fails, so the paid mark can't leak out of this test.
                CodelessIAPStoreListener.TestMarkUnpaid("dond_noads_sub");
            }
        }
    }

    /// <summary>
    /// Covers the settings popup: the two sound toggles, three web pages, two links, OK, and the
    /// toggles surviving a restart.
    /// </summary>
    [Fact]
    public void SettingsSwitchesKeptAcrossRestartPagesLinksAndOk()
    {
        using (var run = new GameRun())
        {
            Host host = Home(run);
            Tap(host, "settingsButton", "musicToggleClick", "soundFxToggleClick");
            // Resolve reads the SoundManager from the scene's Zenject container, so this is the
            // same instance the toggles change.
            SoundManager sound = Resolve<SoundManager>();
            Assert.False(sound.MusicState);
            Assert.False(sound.SoundFxState);
            Assert.False(MusicPlaying(host));
            // Each row holds the button to tap, the expected page title and the page name expected
            // in the URL.
            foreach (string[] page in new[] { new[] { "gameRulesButton", "Game Rules", "rules" },
                new[] { "privacyPolicyButton", "Privacy Policy", "privacy" }, new[] { "termsButton", "Terms", "terms" } })
            {
                Tap(host, page[0]);
                Assert.Contains("title: " + page[1] + "\n== UniWebView ==\n  url: https://legal.example/" + page[2] + ".html", host.Screen());
                Tap(host, "backButton");
                host.Wait(1);
            }
            Tap(host, "ixviRenButton", "doubleButton");
            // TakeLast(2) checks that the two links were opened in this order, whatever earlier
            // tests opened.
            Assert.Equal(new[] { "http://www.publisher.example", "http://www.studio.example/" }, Application.OpenedURLs.TakeLast(2));
            Tap(host, "okButton");
            host.Wait(1);
            Assert.DoesNotContain("SettingsPopup", host.Screen());

            // After a restart both switches must still be off, and one toggle tap must bring the
            // music back.
            host = run.Start();
            host.Wait(1);
            Assert.False(Resolve<SoundManager>().MusicState);
            Assert.False(Resolve<SoundManager>().SoundFxState);
            Tap(host, "settingsButton", "musicToggleClick");
            Assert.True(Resolve<SoundManager>().MusicState);
            Assert.True(MusicPlaying(host));
        }
    }

    /// <summary>
    /// Covers the delivery address (validation, create, then update) and a password change that
    /// needs the right old password.
    /// </summary>
    [Fact]
    public void ProfileSendsAFullAddressNewThenUpdatedAndChangesThePasswordWithTheRightOldOne()
    {
        using (var run = new GameRun())
        {
            Host host = Home(run);
            Tap(host, "profileSettingsButton", "myAddressButton");
            host.Type("addressInputField", "1 Main St");
            host.Type("cityInputField", "Springfield");
            // Only address and city are filled in, so the form must refuse with the fill-in
            // message.
            Tap(host, "submitButton");
            Assert.Contains("messageText: Please fill in your name, address, city and zip code.", host.Screen());
            Tap(host, "okButton");
            host.Type("zipCodeInputField", "12345");
            host.Type("firstNameInputField", "Ann");
            host.Type("lastNameInputField", "Lee");
            Tap(host, "submitButton");
            host.Wait(1);
            JObject sent = Api(run, "GET", "player/profile/deliver/info");
            Assert.Equal("Springfield", (string)sent["city"]);

            host = run.Start();
            host.Wait(1);
            Tap(host, "profileSettingsButton", "myAddressButton");
            // After the restart the form is refilled from the saved address, and the state field
            // is still empty.
            Assert.Contains("cityInputField (input): Springfield\n  stateInputField (input): \n  zipCodeInputField (input): 12345", host.Screen());
            host.Type("cityInputField", "Toronto");
            Tap(host, "caButton", "submitButton");
            host.Wait(1);
            JObject updated = Api(run, "GET", "player/profile/deliver/info");
            // The same id proves the second submit updated the saved address rather than adding a
            // new one.
            Assert.Equal((int)sent["id"], (int)updated["id"]);
            Assert.Equal("Toronto", (string)updated["city"]);
            Assert.Equal("CA", (string)updated["country"]);

            Tap(host, "profileSettingsButton", "changePasswordButton");
            host.Type("oldPasswordInputField", "wrong");
            host.Type("newPasswordInputField", "pw2");
            Tap(host, "changeButton");
            host.Wait(1);
            Assert.Contains("messageText: Old password is incorrect", host.Screen());
            Tap(host, "okButton");
            // Only the old password is typed again. The test relies on the new password still
            // being in its field from the failed try.
            host.Type("oldPasswordInputField", "pw");
            Tap(host, "changeButton");
            host.Wait(1);
            Assert.Contains("messageText: Your password has been changed", host.Screen());
            // Logging in with the new password proves that the server stored the change.
            Assert.True(Send(run, "POST", "player/login", new { email = "ann@example.com", password = "pw2" }).IsSuccessStatusCode);
        }
    }

    /// <summary>
    /// Covers the winners list reached from the prizes and from the home, its paging and total, and
    /// the player's own tournaments.
    /// </summary>
    [Fact]
    public void WinnersListFromPrizesAndHomeWithPagesAndTotalAndMyTournaments()
    {
        // Three-second tournaments let four cycles of rounds end within one test.
        using (var run = new GameRun(tournamentSeconds: 3))
        {
            Host host = Home(run);
            string bob = OtherPlayer(run, "bob@example.com", "Bob");
            // Each cycle, the player enters every round with 10 and Bob enters only the first
            // round with 20. Over 4 cycles of 3 rounds this gives 12 finished rounds to list.
            for (int cycle = 0; cycle < 4; cycle++)
            {
                int[] rounds = Rounds(run);
                foreach (int round in rounds)
                {
                    Enter(run, null, round, 10);
                }
                Enter(run, bob, rounds[0], 20);
                EndRounds(run);
            }
            Tap(host, "playButton");
            host.Wait(4);
            // All three prizes must show as ended with their prize buttons disabled.
            Assert.Equal(3, Regex.Matches(host.Screen(), "prizeDrawingInText: Ended\n  \\[prizeButton \\(disabled\\)\\]").Count);
            Tap(host, "winnersButton");
            host.Wait(1);

            // Reads the screen at every call, so each count reflects the latest tap.
            Func<string, int> count = text => Regex.Matches(host.Screen(), text).Count;
            Assert.Contains("titleText: Winners\n  totalAmountText: $8,200", host.Screen());
            // The first page holds 10 of the 12 winners. More must add the last 2 and then hide
            // itself.
            Assert.Equal(10, count("prizeText: "));
            Assert.Equal(3, count("playerText: Bob"));
            Tap(host, "moreButton");
            host.Wait(1);
            Assert.Equal(12, count("prizeText: "));
            Assert.DoesNotContain("moreButton", host.Screen());
            Tap(host, "backButton");
            host.Wait(1);
            Assert.Equal("HomeView", TopView(host));

            Tap(host, "winnersListButton");
            host.Wait(1);
            Assert.Equal(10, count("playerText: "));
            Tap(host, "backButton", "profileSettingsButton", "myEnteredTournamentsButton");
            host.Wait(1);
            Assert.Contains("titleText: My Tournaments", host.Screen());
            // My Tournaments shows a first page of ten rows, each with the player's 10 entries.
            Assert.Equal(10, count("playerText: Ann\n  entriesText: 10\n"));
        }
    }

    /// <summary>
    /// Checks the popups for prizes the player won, then the address popup, and after a restart the
    /// round that another player won.
    /// </summary>
    [Fact]
    public void FinishedTournamentsShowEachWonPrizeThenAddressOrTheOtherWinner()
    {
        using (var run = new GameRun(tournamentSeconds: 3))
        {
            Home(run);
            string bob = OtherPlayer(run, "bob@example.com", "Bob");
            int[] rounds = Rounds(run);
            Enter(run, null, rounds[0], 500);
            Enter(run, null, rounds[1], 100);
            Enter(run, null, rounds[2], 50);
            // Bob outbids the player only in the second round, so the player wins two prizes and
            // Bob wins one.
            Enter(run, bob, rounds[1], 900);
            EndRounds(run);
            // Returns the raw JSON of the unseen finished tournaments each time it is called.
            Func<string> unseen = () => Send(run, "GET", "player/tournaments/unseen").Content.ReadAsStringAsync().Result;

            Host host = run.Start();
            host.Wait(1);
            Assert.Contains("totalWonText: $1,250", host.Screen());
            Assert.Contains("== MyWonTournamentPopup(Clone) ==\n  prizeNameText: Wireless Headphones", host.Screen());
            Assert.DoesNotContain("\"tournament\":{\"id\":" + rounds[2] + ",", unseen());
            // Each wow tap moves from one won-prize popup to the next. After the last one, the
            // address popup opens.
            Tap(host, "wowButton");
            Assert.Contains("== MyWonTournamentPopup(Clone) ==\n  prizeNameText: $1,000 Cash", host.Screen());
            Tap(host, "wowButton");
            host.Wait(1);
            Assert.Contains("== AddressPopup(Clone) ==", host.Screen());
            // By now only one unseen tournament is left.
            Assert.Single(JArray.Parse(unseen()));

            host = run.Start();
            host.Wait(1);
            // After the restart the round Bob won is shown with his name, and the winners button
            // opens the winners list.
            Assert.Contains("prizeName: Smart TV\n  winnerName: Bob", host.Screen());
            Tap(host, "winnersButton");
            host.Wait(1);
            Assert.Equal("WinnersListView", TopView(host));
        }
    }
}
