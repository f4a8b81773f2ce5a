/*
 * These tests play whole games through the screens. They find which case holds the million or the
 * one-dollar amount with Holding, pick a case, and drive the rounds with NoDealRounds, Open and
 * Offer. They then check the screen text, the GameState read through State, each briefcase's Cash
 * and IsCaseOpened, the counts kept by the ad, notification and share objects, and the server's
 * data through Api. The private helpers at the end wrap the first-round path that several tests
 * share.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using DCCommons;
using DealOrNoDeal;
using DealOrNoDeal.Player;
using UnityEngine;
using Xunit;
using static AccountSteps;
using static GameSteps;

/// <summary>The game jobs: a whole game, deal, counteroffer, million throw-back, the ad after round 4, the tutorial
/// and the endings.</summary>
public class GameTests
{
    [Fact]
    public void AWholeGameWithoutADealEndsInKeepOrSwap()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 7);
            Assert.Contains("hostText: First, pick a briefcase", host.Screen());
            // Tapping the host's opening line does not dismiss it; only a tap after InitialChoice,
            // plus a second's wait, makes the host text disappear.
            Tap(host, "hostText");
            Assert.Contains("hostText: First, pick a briefcase", host.Screen());
            UntilState(host, GameState.InitialChoice);
            host.Wait(1);
            Tap(host, "hostText");
            Assert.DoesNotContain("hostText", host.Screen());

            // Picks case 2 when the million is in case 1, and case 1 otherwise, so the million
            // stays among the other cases for the final choice.
            int mine = Holding(host, 1000000) == 1 ? 2 : 1;
            Pick(host, mine);
            UntilState(host, GameState.OpenCases);
            // Tapping the player's own case while opening cases must leave the state unchanged.
            Tap(host, "InitialChosenBriefcase");
            Assert.Equal(GameState.OpenCases, State(host));
            NoDealRounds(host, mine, 1, 9);
            Tap(host, "LastBriefcase");
            Until(host, "maybeLaterButton");
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Contains("rewardText: $1,000,000", host.Screen());
            // At the end of the game both the player's case and the last remaining case are
            // opened.
            Assert.True(Case(host, "InitialChosenBriefcase").IsCaseOpened);
            Assert.True(Case(host, "LastBriefcase").IsCaseOpened);

            PlayAgain(host);
            Pick(host, mine = Holding(host, 1000000) == 1 ? 2 : 1);
            NoDealRounds(host, mine, 1, 9);
            Tap(host, "keepButton");
            Until(host, "rewardText");
            Assert.Contains("rewardTitleText: Better luck next time!", host.Screen());
            Assert.Contains("rewardText: $1,000,000", host.Screen());
            Until(host, "playButton");
            Assert.Equal("HomeView", TopView(host));
            // One win and one loss across the two games leave WinCount at 1.
            Assert.Equal(1, Resolve<PlayerInfo>().WinCount);

            // Each deal is a shuffle of the cash table in which any case can keep its table amount.
            int kept = 0;
            for (int deal = 0; deal < 20; deal++)
            {
                // Reflection calls the private initializeCashInBriefcases method so the cases can
                // be dealt again without playing a game.
                typeof(GameManager).GetMethod("initializeCashInBriefcases", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(host.Scene.GameManager, null);
                // The dealt amounts, once sorted, must equal GameManager.Cash, so that table is
                // expected in ascending order; CaseIndex counts from 1, hence the minus one.
                Assert.Equal(host.Scene.GameManager.Cash, Cases(host).Select(c => c.Cash).OrderBy(c => c));
                kept += Cases(host).Count(c => c.Cash == host.Scene.GameManager.Cash[c.CaseIndex - 1]);
            }
            // Across 20 deals at least one case keeps its table amount, which shows the shuffle
            // allows cases to stay where they are.
            Assert.True(kept > 0);
        }
    }

    [Fact]
    public void ACounterofferOncePerGameIsADealAtItsAmountWhenAcceptedAndNoDealWhenRefused()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 5);
            // Holding the one-dollar case makes sure the deal beats the player's case, so an
            // accepted counteroffer is a win.
            int offer = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "counterofferButton");
            // 1.14 times the offer, truncated to a whole number, lies below the lowest acceptance
            // margin of 15%, so the banker always accepts, and the reward must be exactly this
            // amount.
            host.Type("counterofferInputField", ((int)(offer * 1.14)).ToString());
            Tap(host, "submitCounterofferButton");
            Assert.Contains("hostText: The banker accepted your counteroffer!", host.Screen());
            Until(host, "rewardText");
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Equal((int)(offer * 1.14), Amount(host.Screen(), "rewardText"));

            PlayAgain(host);
            offer = FirstRoundOffer(host, 1);
            Tap(host, "counterofferButton");
            // While the counteroffer input is open, the deal button is gone.
            Assert.DoesNotContain("[dealButton]", host.Screen());
            // Empty, decimal, negative and comma-grouped inputs are each refused, because the
            // submit button stays on screen after every try.
            foreach (string notWhole in new[] { "", "12.5", "-5", "1,000" })
            {
                host.Type("counterofferInputField", notWhole);
                Tap(host, "submitCounterofferButton");
                Assert.Contains("[submitCounterofferButton]", host.Screen());
            }
            // One more than 1.19 times the offer is above the highest margin of 18%, so the banker
            // always declines and play goes on with no deal.
            host.Type("counterofferInputField", ((int)(offer * 1.19) + 1).ToString());
            Tap(host, "submitCounterofferButton");
            Assert.Contains("hostText: The banker declined your counteroffer.", host.Screen());
            UntilState(host, GameState.OpenCases);
            Open(host, Next(host, 1, 5));
            Offer(host);
            // After the next round's offer the counteroffer button is missing, because a game
            // allows only one counteroffer.
            Assert.DoesNotContain("counterofferButton", host.Screen());
        }
    }

    [Fact]
    public void TheMillionIsThrownBackOncePerGameAfterTheVideoOrStaysOutWithNoThanks()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 9);
            int million = Holding(host, 1000000);
            int mine = million == 1 ? 2 : 1;
            Pick(host, mine);
            UntilState(host, GameState.OpenCases);
            // Tapping the million's case offers a video. Watching it adds exactly one ad, puts the
            // million back unmarked in a case that is neither the tapped one nor the player's,
            // leaves the tapped case closed and keeps 6 cases to open.
            int ads = IronSource.Agent.ShownCount;
            Tap(host, "Case " + million);
            Until(host, "watchNowButton");
            Tap(host, "watchNowButton");
            UntilState(host, GameState.OpenCases);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.False(Marked(host, 1000000));
            Assert.Contains("casesToOpenText: 6", host.Screen());
            Assert.False(Case(host, million).IsCaseOpened);
            int moved = Holding(host, 1000000);
            Assert.NotEqual(million, moved);
            Assert.NotEqual(mine, moved);

            // Tapping the million again in its new case opens it with no second video offer, so
            // the throw-back is once per game.
            Tap(host, "Case " + moved);
            Until(host, () => State(host) == GameState.OpenCases || host.Find("watchNowButton") != null);
            Assert.Null(host.Find("watchNowButton"));
            Assert.Contains("casesToOpenText: 5", host.Screen());
            Assert.True(Marked(host, 1000000));

            DealAndPlayAgain(host, mine, 5);
            million = Holding(host, 1000000);
            Pick(host, mine = million == 1 ? 2 : 1);
            UntilState(host, GameState.OpenCases);
            // In a new game, choosing no thanks leaves the million out: its case opens, the
            // million is marked and the count drops to 5.
            Tap(host, "Case " + million);
            Until(host, "noThanksButton");
            Tap(host, "noThanksButton");
            UntilState(host, GameState.OpenCases);
            Assert.Contains("casesToOpenText: 5", host.Screen());
            Assert.True(Marked(host, 1000000));
            Assert.True(Case(host, million).IsCaseOpened);
        }
    }

    [Fact]
    public void AnAdFollowsRoundFourOnlyOutsideTheTutorialForAPlayerNotSubscribed()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 11);
            int mine = Holding(host, 1000000) == 1 ? 2 : 1;
            Pick(host, mine);
            NoDealRounds(host, mine, 1, 3);
            // Counting before round 4 shows that round 4 alone adds one ad, and round 5 adds none.
            int ads = IronSource.Agent.ShownCount;
            NoDealRounds(host, mine, 4, 4);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            NoDealRounds(host, mine, 5, 5);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);

            // With a subscription set 30 days ahead on the server, neither the deal nor a full run
            // of rounds 1 to 4 shows an ad.
            Api(run, "PUT", "players/subscription/date", new { subscriptionExpireDate = DateTime.UtcNow.AddDays(30) });
            ads = IronSource.Agent.ShownCount;
            DealAndPlayAgain(host, mine, 1);
            Assert.Equal(ads, IronSource.Agent.ShownCount);
            mine = Holding(host, 1000000) == 1 ? 2 : 1;
            Pick(host, mine);
            NoDealRounds(host, mine, 1, 4);
            Assert.Equal(ads, IronSource.Agent.ShownCount);
        }
    }

    [Fact]
    public void TheTutorialGameHasTheThreeLinesAndMovesTheMillionToThePlayer()
    {
        using (var run = new GameRun())
        {
            // With music off each line still shows for its voice line's length.
            PlayerPrefs.FilePath = run.PrefsFile;
            // The prefs file is set before the value is written, so the game started next reads
            // music as off.
            PlayerPrefs.SetInt("music", 0);
            Host host = run.Start(13);
            Until(host, () => Shows(host, "hostText: Welcome to the game"));
            // A tap during the welcome line does not skip it; after three seconds a tap moves on,
            // and the next line still stands two seconds later.
            Tap(host, "hostText");
            Assert.Contains("hostText: Welcome to the game", host.Screen());
            host.Wait(3);
            Tap(host, "hostText");
            Assert.Contains("hostText: Hidden inside each of 26", host.Screen());
            host.Wait(2);
            Assert.Contains("hostText: Hidden inside each of 26", host.Screen());
            Until(host, () => Shows(host, "hostText: Pick one case to keep."));
            Until(host, () => Shows(host, "hostText: You can also accept an offer"));

            int million = Holding(host, 1000000);
            int mine = million == 1 ? 2 : 1;
            int cash = Case(host, mine).Cash;
            // In the tutorial, picking a case moves the million into the player's case, and the
            // case that held the million gets the player's old amount.
            Pick(host, mine);
            host.Wait(2);
            Assert.Contains("hostText: This case is yours to keep", host.Screen());
            Assert.Equal(1000000, Case(host, "InitialChosenBriefcase").Cash);
            Assert.Equal(cash, Case(host, million).Cash);
            int ads = IronSource.Agent.ShownCount;
            NoDealRounds(host, mine, 1, 9);
            // No ad is shown across rounds 1 to 9 of the tutorial game, although round 4 shows one
            // outside the tutorial.
            Assert.Equal(ads, IronSource.Agent.ShownCount);
            Tap(host, "swapButton");
            Until(host, "rewardText");
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Contains("rewardText: $1,000,000", host.Screen());
        }
    }

    [Fact]
    public void ARegisteredPlayersWinIsSubmittedAndTheWinPopupBoostsClaimsSharesAndReturnsHome()
    {
        using (var run = new GameRun())
        {
            Host host = GuestHome(run);
            Register(host, "ann@example.com", "pw", "Ann");
            // The number of pending notifications is taken first so the test can show that exactly
            // one is scheduled for the prize.
            int notifications = NotificationManager.Pending.Count;
            Tap(host, "playButton", "prizeButton");
            int offer = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "dealButton");
            Until(host, "boostButton");
            // The first win's popup offers boost and has no continue button yet.
            Assert.DoesNotContain("[continueButton]", host.Screen());
            // The entries shown equal the offer in N0 format, and the server records the same
            // number for the first started tournament.
            Assert.Contains("totalEntriesText: " + offer.ToString("N0"), host.Screen());
            Assert.Contains("prizeNameText: $1,000 Cash", host.Screen());
            Assert.Contains("prizeEntriesText: None Yet! Entries", host.Screen());
            // The winner date is tomorrow's local date in MM/dd/yy format.
            Assert.Contains("prizeFinishText: Winner Picked " + DateTime.Now.AddDays(1).ToString("MM/dd/yy"), host.Screen());
            Assert.Equal(offer, Entries(run));
            Assert.Equal(notifications + 1, NotificationManager.Pending.Count);
            Assert.Contains("$1,000 Cash", NotificationManager.Pending.Last().Message);

            int ads = IronSource.Agent.ShownCount;
            // Boosting shows one ad and doubles the entries, both on screen and on the server.
            Tap(host, "boostButton");
            Until(host, () => Shows(host, "prizeEntriesText: " + (2 * offer).ToString("N0") + " Entries"));
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.Equal(2 * offer, Entries(run));
            int shared = NativeShare.Shared.Count;
            // Each share button adds one recorded share.
            Tap(host, "fbShareButton", "twitterShareButton");
            Assert.Equal(shared + 2, NativeShare.Shared.Count);
            Tap(host, "continueButton");
            Until(host, "playButton");
            Assert.Equal("HomeView", TopView(host));
            Assert.Equal(1, Resolve<PlayerInfo>().WinCount);
            // After the win, the tutorial is off for this player.
            Assert.False(Resolve<PlayerInfo>().IsTutorialEnabled);

            Tap(host, "playButton", "prizeButton");
            int second = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "dealButton");
            // A second win offers claim instead of boost; claiming adds the second offer to the
            // entries without scheduling another notification.
            Until(host, "claimButton");
            Assert.Contains("prizeEntriesText: " + (2 * offer).ToString("N0") + " Entries", host.Screen());
            Tap(host, "claimButton");
            Assert.DoesNotContain("[boostButton]", host.Screen());
            Until(host, () => Shows(host, "prizeEntriesText: " + (2 * offer + second).ToString("N0") + " Entries"));
            Assert.Equal(2 * offer + second, Entries(run));
            Assert.Equal(notifications + 1, NotificationManager.Pending.Count);
        }
    }

    [Fact]
    public void ADealWinsWhenAboveThePlayersCaseAndAGuestsWinOffersRegisteringOnTheScheduleGoingWhereGameFlowSays()
    {
        using (var run = new GameRun())
        {
            Host host = run.Start(17);
            // A guest's first win by deal shows the popup that invites registering, and maybe
            // later goes back home.
            WinByDeal(host, "dealButton");
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Contains("congratulationsText: Registered members can turn", host.Screen());
            Tap(host, "maybeLaterButton");
            Assert.Equal("HomeView", TopView(host));

            Tap(host, "playButton");
            // This win goes through the control named DealButton; the reward equals the offer and
            // the player's own case is opened.
            int offer = WinByDeal(host, "DealButton");
            Assert.Equal(offer, Amount(host.Screen(), "rewardText"));
            Assert.True(Case(host, "InitialChosenBriefcase").IsCaseOpened);
            Assert.Contains("congratulationsText: You beat the Banker.", host.Screen());
            Tap(host, "signInButton");
            Assert.Equal("SignInView", TopView(host));
            Tap(host, "backButton");
            host.Wait(1);

            Tap(host, "playButton");
            Until(host, "hostText");
            int mine = Holding(host, 1000000);
            FirstRoundOffer(host, mine);
            // A swipe of 300 on the lid leaves the offer standing, while a swipe of -1500 turns it
            // down, sending play back to OpenCases with the player's case still closed.
            Assert.True(host.Swipe("DealButtonLid", 300));
            host.Wait(2);
            Assert.Equal(GameState.BankerOffer, State(host));
            Assert.True(host.Swipe("DealButtonLid", -1500));
            UntilState(host, GameState.OpenCases);
            Assert.False(Case(host, "InitialChosenBriefcase").IsCaseOpened);
            Open(host, Next(host, mine, 5));
            Offer(host);
            Tap(host, "dealButton");
            Until(host, "rewardText");
            Assert.Contains("rewardTitleText: Better luck next time!", host.Screen());
            Assert.Contains("rewardText: $0", host.Screen());
            Until(host, "playButton");
            Assert.Equal("2", PlayerPrefs.GetString("playCount"));

            Tap(host, "playButton");
            WinByDeal(host, "dealButton");
            Tap(host, "registerButton");
            host.Wait(1);
            Assert.Equal("RegisterView", TopView(host));
            Tap(host, "backButton");
            host.Wait(1);
            // With playCount set to 9, the next win shows no register popup; the win after it
            // brings playCount to 11 and the popup appears again, so the invitation follows the
            // play count.
            PlayerPrefs.SetString("playCount", "9");
            Tap(host, "playButton");
            WinByDeal(host, "dealButton");
            Assert.Null(host.Find("maybeLaterButton"));
            Tap(host, "playButton");
            WinByDeal(host, "dealButton");
            Assert.Equal("11", PlayerPrefs.GetString("playCount"));
            Assert.NotNull(host.Find("maybeLaterButton"));
        }
    }

    /// <summary>Holding the $1 case, a deal in round 1 by the button, up to the register popup or the guest home.</summary>
    private static int WinByDeal(Host host, string button)
    {
        Until(host, "hostText");
        int offer = FirstRoundOffer(host, Holding(host, 1));
        Tap(host, button);
        // Waits for either the register popup or the home play button, because whether the popup
        // appears depends on the play count.
        Until(host, "maybeLaterButton", "playButton");
        return offer;
    }

    private static int Entries(GameRun run)
    {
        // Reads the entry count of the first started tournament from the server.
        return (int)Api(run, "GET", "player/tournaments/started")["items"][0]["entry"];
    }

    /// <summary>Picks the case and opens the first six others; the offer.</summary>
    private static int FirstRoundOffer(Host host, int mine)
    {
        Pick(host, mine);
        Open(host, Next(host, mine, 6));
        return Offer(host);
    }
}
