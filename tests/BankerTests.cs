/*
 * These tests check the Banker's offer and counteroffer against briefcases built as separate
 * GameObjects, with no game scene around them.
 */
using System.Collections.Generic;
using DealOrNoDeal;
using UnityEngine;
using Xunit;

public class BankerTests
{
    /// <summary>
    /// Builds one briefcase per amount in the order given, so list index i holds cash[i].
    /// </summary>
    private static List<Briefcase> cases(params int[] cash)
    {
        var list = new List<Briefcase>();
        foreach (int amount in cash)
        {
            var briefcase = new GameObject("Case").AddComponent<Briefcase>();
            Resources.FillBlanks(briefcase);
            briefcase.Cash = amount;
            list.Add(briefcase);
        }
        return list;
    }

    // Opens the cases through the briefcase's own lid animation, which marks them opened.
    private static void open(List<Briefcase> briefcases, params int[] indexes)
    {
        foreach (int i in indexes)
        {
            briefcases[i].OpenBriefcase(0.2f);
        }
        // Runs the engine long enough for every lid animation to finish, so IsCaseOpened is true
        // once this returns.
        Engine.Run(1.5f);
    }

    [Fact]
    public void OfferIsTheUnopenedAverageTimesTheShareOpened()
    {
        var briefcases = cases(100, 200, 300, 400, 1000);
        open(briefcases, 0, 4);

        Assert.True(briefcases[0].IsCaseOpened);
        // (200 + 300 + 400) / 3 * 2 / 5 = 120
        Assert.Equal(120, new Banker().GetOffer(briefcases));
    }

    [Fact]
    public void CounterofferIsAcceptedOnlyBelowTheOfferPlusFifteenToEighteenPercent()
    {
        var briefcases = cases(10000, 20000, 30000, 40000, 100000);
        open(briefcases, 4);
        var banker = new Banker();
        int offer = banker.GetOffer(briefcases);
        // The four unopened cases average (10000+20000+30000+40000)/4 = 25000, and one case of
        // five has been opened, so the offer is 25000 × 1/5 = 5000.
        Assert.Equal(5000, offer);

        // For each of the 20 seeds, 5749 stays below 5000 plus 15% (5750) and must be accepted,
        // while 5900 equals 5000 plus 18% and must be refused.
        for (int seed = 0; seed < 20; seed++)
        {
            Random.InitState(seed);
            Assert.True(banker.Counteroffer(5749));
            Assert.False(banker.Counteroffer(5900));
        }
    }
}
