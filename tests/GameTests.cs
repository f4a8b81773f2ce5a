using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using DCCommons;
using DealOrNoDeal;
using DealOrNoDeal.Player;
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
            Tap(host, "hostText");
            Assert.Contains("hostText: First, pick a briefcase", host.Screen());
            UntilState(host, GameState.InitialChoice);
            host.Wait(1);
            Tap(host, "hostText");
            Assert.DoesNotContain("hostText", host.Screen());

            int mine = Holding(host, 1000000) == 1 ? 2 : 1;
            Pick(host, mine);
            NoDealRounds(host, mine, 1, 9);
            Assert.Contains("[keepButton]", host.Screen());
            Tap(host, "LastBriefcase");
            Until(host, () => host.Find("maybeLaterButton") != null);
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Contains("rewardText: $1,000,000", host.Screen());
            Assert.True(host.Find("InitialChosenBriefcase").GetComponent<Briefcase>().IsCaseOpened);
            Assert.True(host.Find("LastBriefcase").GetComponent<Briefcase>().IsCaseOpened);

            PlayAgain(host);
            Pick(host, mine = Holding(host, 1000000) == 1 ? 2 : 1);
            NoDealRounds(host, mine, 1, 9);
            Tap(host, "keepButton");
            Until(host, () => host.Find("rewardText") != null);
            Assert.Contains("rewardTitleText: Better luck next time!", host.Screen());
            Assert.Contains("rewardText: $1,000,000", host.Screen());
            Until(host, () => host.Find("playButton") != null);
            Assert.Equal("HomeView", TopView(host));
            Assert.Equal(1, Resolve<DealOrNoDeal.PlayerInfo>().WinCount);
        }
    }

    [Fact]
    public void ADealByTheViewsOrThe3DButtonWinsWhenTheOfferIsAboveThePlayersCaseAndShuttingTheLidIsNoDeal()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 3);
            int offer = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "dealButton");
            Until(host, () => host.Find("rewardText") != null);
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Equal(offer, Amount(host.Screen(), "rewardText"));
            Assert.True(host.Find("InitialChosenBriefcase").GetComponent<Briefcase>().IsCaseOpened);

            PlayAgain(host);
            FirstRoundOffer(host, Holding(host, 1000000));
            Tap(host, "DealButton");
            Until(host, () => host.Find("rewardText") != null);
            Assert.Contains("rewardTitleText: Better luck next time!", host.Screen());
            Assert.Contains("rewardText: $0", host.Screen());

            PlayAgain(host);
            FirstRoundOffer(host, Holding(host, 5));
            Assert.True(host.Swipe("DealButtonLid", 300));
            host.Wait(2);
            Assert.Equal(GameState.BankerOffer, State(host));
            Assert.True(host.Swipe("DealButtonLid", -1500));
            UntilState(host, GameState.OpenCases);
            Assert.Contains("hostText: Time for the next round", host.Screen());
            Assert.False(host.Find("InitialChosenBriefcase").GetComponent<Briefcase>().IsCaseOpened);
        }
    }

    [Fact]
    public void ACounterofferOncePerGameIsADealAtItsAmountWhenAcceptedAndNoDealWhenRefused()
    {
        using (var run = new GameRun())
        {
            Host host = GuestGame(run, 5);
            int offer = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "counterofferButton");
            host.Type("counterofferInputField", ((int)(offer * 1.14)).ToString());
            Tap(host, "submitCounterofferButton");
            Assert.Contains("hostText: The banker accepted your counteroffer!", host.Screen());
            Until(host, () => host.Find("rewardText") != null);
            Assert.Contains("rewardTitleText: You Win!", host.Screen());
            Assert.Equal((int)(offer * 1.14), Amount(host.Screen(), "rewardText"));

            PlayAgain(host);
            offer = FirstRoundOffer(host, 1);
            Tap(host, "counterofferButton");
            Assert.DoesNotContain("[dealButton]", host.Screen());
            foreach (string notWhole in new[] { "", "12.5", "-5", "1,000" })
            {
                host.Type("counterofferInputField", notWhole);
                Tap(host, "submitCounterofferButton");
                Assert.Contains("[submitCounterofferButton]", host.Screen());
            }
            host.Type("counterofferInputField", ((int)(offer * 1.19) + 1).ToString());
            Tap(host, "submitCounterofferButton");
            Assert.Contains("hostText: The banker declined your counteroffer.", host.Screen());
            UntilState(host, GameState.OpenCases);
            Open(host, Next(host, 1, 5));
            Offer(host);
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
            int ads = IronSource.Agent.ShownCount;
            Tap(host, "Case " + million);
            Until(host, () => host.Find("watchNowButton") != null);
            Assert.True(Marked(host, 1000000));
            Tap(host, "watchNowButton");
            UntilState(host, GameState.OpenCases);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.False(Marked(host, 1000000));
            Assert.Contains("casesToOpenText: 6", host.Screen());
            Assert.True(Case(host, million).gameObject.activeSelf);
            Assert.False(Case(host, million).IsCaseOpened);
            int moved = Holding(host, 1000000);
            Assert.NotEqual(million, moved);
            Assert.NotEqual(mine, moved);

            Tap(host, "Case " + moved);
            Until(host, () => State(host) == GameState.OpenCases || host.Find("watchNowButton") != null);
            Assert.Null(host.Find("watchNowButton"));
            Assert.Contains("casesToOpenText: 5", host.Screen());
            Assert.True(Marked(host, 1000000));

            DealAndPlayAgain(host, mine, 5);
            million = Holding(host, 1000000);
            Pick(host, mine = million == 1 ? 2 : 1);
            UntilState(host, GameState.OpenCases);
            Tap(host, "Case " + million);
            Until(host, () => host.Find("noThanksButton") != null);
            Tap(host, "noThanksButton");
            UntilState(host, GameState.OpenCases);
            Assert.Contains("casesToOpenText: 5", host.Screen());
            Assert.True(Marked(host, 1000000));
            Assert.True(Case(host, million).IsCaseOpened);
            Assert.DoesNotContain("ThrowBackPopup", host.Screen());
        }
    }

    [Fact]
    public void AnAdFollowsRoundFourOnlyOutsideTheTutorialForAPlayerNotSubscribed()
    {
        using (var run = new GameRun())
        {
            Host host = run.Start(11);
            Pick(host, 1);
            NoDealRounds(host, 1, 1, 3);
            int ads = IronSource.Agent.ShownCount;
            NoDealRounds(host, 1, 4, 4);
            Assert.Equal(ads, IronSource.Agent.ShownCount);
            DealAndPlayAgain(host, 1, 2);

            int mine = Holding(host, 1000000) == 1 ? 2 : 1;
            Pick(host, mine);
            NoDealRounds(host, mine, 1, 3);
            ads = IronSource.Agent.ShownCount;
            NoDealRounds(host, mine, 4, 4);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            NoDealRounds(host, mine, 5, 5);
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);

            Api(run, "PUT", "players/subscription/date", new { subscriptionExpireDate = System.DateTime.UtcNow.AddDays(30) });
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
            Host host = run.Start(13);
            Until(host, () => host.Screen().Contains("hostText: Welcome to the game"));
            Tap(host, "hostText");
            Assert.Contains("hostText: Welcome to the game", host.Screen());
            host.Wait(3);
            Tap(host, "hostText");
            Assert.Contains("hostText: Hidden inside each of 26", host.Screen());
            Until(host, () => host.Screen().Contains("hostText: Pick one case to keep."));
            Until(host, () => host.Screen().Contains("hostText: You can also accept an offer"));

            int million = Holding(host, 1000000);
            int mine = million == 1 ? 2 : 1;
            int cash = Case(host, mine).Cash;
            Pick(host, mine);
            Assert.Equal(1000000, host.Find("InitialChosenBriefcase").GetComponent<Briefcase>().Cash);
            Assert.Equal(cash, Case(host, million).Cash);
            NoDealRounds(host, mine, 1, 9);
            Tap(host, "swapButton");
            Until(host, () => host.Find("rewardText") != null);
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
            int notifications = NotificationManager.Pending.Count;
            Tap(host, "playButton", "prizeButton");
            int offer = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "dealButton");
            Until(host, () => host.Find("boostButton") != null);
            Assert.Contains("totalEntriesText: " + offer.ToString("N0"), host.Screen());
            Assert.Contains("prizeNameText: $1,000 Cash", host.Screen());
            Assert.Contains("prizeEntriesText: None Yet! Entries", host.Screen());
            Assert.Contains("prizeFinishText: Winner Picked " + System.DateTime.Now.AddDays(1).ToString("MM/dd/yy"), host.Screen());
            Assert.Equal(offer, Entries(run));
            Assert.Equal(notifications + 1, NotificationManager.Pending.Count);
            Assert.Contains("$1,000 Cash", NotificationManager.Pending.Last().Message);

            int ads = IronSource.Agent.ShownCount;
            Tap(host, "boostButton");
            Until(host, () => host.Screen().Contains("prizeEntriesText: " + (2 * offer).ToString("N0") + " Entries"));
            Assert.Equal(ads + 1, IronSource.Agent.ShownCount);
            Assert.Equal(2 * offer, Entries(run));
            int shared = NativeShare.Shared.Count;
            Tap(host, "fbShareButton", "twitterShareButton");
            Assert.Equal(shared + 2, NativeShare.Shared.Count);
            Tap(host, "continueButton");
            Until(host, () => host.Find("playButton") != null);
            Assert.Equal("HomeView", TopView(host));
            Assert.Equal(1, Resolve<PlayerInfo>().WinCount);
            Assert.False(Resolve<PlayerInfo>().IsTutorialEnabled);

            Tap(host, "playButton", "prizeButton");
            int second = FirstRoundOffer(host, Holding(host, 1));
            Tap(host, "dealButton");
            Until(host, () => host.Find("claimButton") != null);
            Assert.Contains("prizeEntriesText: " + (2 * offer).ToString("N0") + " Entries", host.Screen());
            Tap(host, "claimButton");
            Until(host, () => host.Screen().Contains("prizeEntriesText: " + (2 * offer + second).ToString("N0") + " Entries"));
            Assert.Equal(2 * offer + second, Entries(run));
            Assert.Equal(notifications + 1, NotificationManager.Pending.Count);
        }
    }

    private static int Entries(GameRun run)
    {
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
