using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DealOrNoDeal;
using DealOrNoDeal.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AccountSteps;

/// <summary>
/// Steps of the game tests: a guest's first (tutorial) game and the next one from the guest home, waits on the
/// game manager's state, the cases on the table, the banker's offer and the money board.
/// </summary>
public static class GameSteps
{
    public static readonly int[] OpensPerRound = { 6, 5, 4, 3, 2, 1, 1, 1, 1 };

    /// <summary>The first start plays the tutorial game, taken by a deal in round 1; maybe later opens the guest home
    /// and play starts a game outside the tutorial, with the host's first line.</summary>
    public static Host GuestGame(GameRun run, int seed = 1)
    {
        Host host = run.Start(seed);
        Pick(host, 1);
        DealAndPlayAgain(host, 1, 6);
        Until(host, "hostText");
        return host;
    }

    public static GameState State(Host host)
    {
        return (GameState)typeof(GameManager).GetField("currentGameState", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(host.Scene.GameManager);
    }

    /// <summary>Runs the game in steps of 0.1 s until done holds (a minute at most).</summary>
    public static void Until(Host host, Func<bool> done, float seconds = 60f)
    {
        for (float t = 0f; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out");
            host.Wait(0.1f);
        }
    }

    public static void Until(Host host, params string[] names)
    {
        Until(host, () => names.Any(name => host.Find(name) != null));
    }

    public static bool Shows(Host host, string text)
    {
        return host.Screen().Contains(text);
    }

    public static void UntilState(Host host, GameState state)
    {
        Until(host, () => State(host) == state);
    }

    public static Briefcase Case(Host host, int number)
    {
        return Case(host, "Case " + number);
    }

    public static Briefcase Case(Host host, string name)
    {
        return host.Find(name, true).GetComponent<Briefcase>();
    }

    public static List<Briefcase> Cases(Host host)
    {
        return Enumerable.Range(1, 26).Select(n => Case(host, n)).ToList();
    }

    public static int Holding(Host host, int cash)
    {
        return Cases(host).First(c => c.Cash == cash).CaseIndex;
    }

    public static void Pick(Host host, int number)
    {
        UntilState(host, GameState.InitialChoice);
        Tap(host, "Case " + number);
    }

    /// <summary>Opens the cases in turn.</summary>
    public static void Open(Host host, params int[] numbers)
    {
        foreach (int number in numbers)
        {
            UntilState(host, GameState.OpenCases);
            Tap(host, "Case " + number);
            Until(host, () => State(host) != GameState.Idle);
        }
    }

    /// <summary>The unopened cases on the table but the player's and the million's, the first count of them.</summary>
    public static int[] Next(Host host, int mine, int count)
    {
        return Enumerable.Range(1, 26).Where(n => n != mine && !Case(host, n).IsCaseOpened && Case(host, n).Cash != 1000000)
            .Take(count).ToArray();
    }

    /// <summary>Rounds from..to without a deal: each opened amount marked on the board and its case off the table, each
    /// offer Banker.GetOffer of the cases.</summary>
    public static void NoDealRounds(Host host, int mine, int from, int to)
    {
        for (int round = from; round <= to; round++)
        {
            foreach (int number in Next(host, mine, OpensPerRound[round - 1]))
            {
                Open(host, number);
                Assert.True(Marked(host, Case(host, number).Cash));
                Assert.False(Case(host, number).gameObject.activeSelf);
            }
            Assert.Equal(new Banker().GetOffer(Cases(host)), Offer(host));
            Tap(host, "noDealButton");
            Until(host, () => State(host) == GameState.OpenCases || State(host) == GameState.KeepOrSwapBriefcases);
        }
    }

    /// <summary>Opens the round's last cases, a deal, then (maybe later and) play from the guest home.</summary>
    public static void DealAndPlayAgain(Host host, int mine, int cases)
    {
        Open(host, Next(host, mine, cases));
        Offer(host);
        Tap(host, "dealButton");
        PlayAgain(host);
    }

    public static void PlayAgain(Host host)
    {
        Until(host, "maybeLaterButton", "playButton");
        if (host.Find("maybeLaterButton") != null) Tap(host, "maybeLaterButton");
        Tap(host, "playButton");
    }

    public static int Offer(Host host)
    {
        Until(host, () => State(host) == GameState.BankerOffer && host.Find("dealButton") != null);
        return Amount(host.Screen(), "bankerOfferText");
    }

    public static int Amount(string screen, string text)
    {
        return int.Parse(Regex.Match(screen, text + @": \$([\d,]+)").Groups[1].Value.Replace(",", ""));
    }

    /// <summary>Whether the amount's cell on the money board is dimmed.</summary>
    public static bool Marked(Host host, int cash)
    {
        Text cell = host.Find("GameView(Clone)").GetComponentsInChildren<Text>(true).First(t => t.text == "$" + cash.ToString("N0"));
        return cell.color.a < 1f;
    }
}
