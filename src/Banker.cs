/*
 * Computes the banker's offer and checks counteroffers against the last offer computed.
 */
using System.Collections.Generic;

namespace DealOrNoDeal
{
    public class Banker
    {
        private float openedBriefcasesCount;
        private int offer = default;

        public int GetOffer(List<Briefcase> briefcases)
        {
            // C# evaluates left to right, so calculateAverageSum runs first and sets the float
            // openedBriefcasesCount before it is read. For example, unopened cases of 100 and 300
            // out of 4 give 200 × 2/4 = 100.
            offer = (int)(calculateAverageSum(briefcases) * (openedBriefcasesCount / briefcases.Count));
            return offer;
        }

        private float calculateAverageSum(List<Briefcase> briefcases)
        {
            float count = default;
            float sum = default;
            openedBriefcasesCount = default;

            for (int i = 0; i < briefcases.Count; i++)
            {
                if (!briefcases[i].IsCaseOpened)
                {
                    sum += briefcases[i].Cash;
                    count++;
                }
                else
                {
                    openedBriefcasesCount++;
                }
            }

            // If every case is opened, count is 0 and this float division gives NaN.
            return sum / count;
        }

        public bool Counteroffer(int counteroffer)
        {
            int percentMin = 15;
            int percentMax = 19;
            // The int overload excludes the maximum, so percent is 15 to 18.
            float percent = UnityEngine.Random.Range(percentMin, percentMax);
            int doubleCounteroffer = offer;
            doubleCounteroffer += UnityEngine.Mathf.RoundToInt(doubleCounteroffer * percent / 100);
            // With an offer of 1000 at 17% the limit is 1170, so 1100 returns true.
            return counteroffer < doubleCounteroffer;
        }
    }
}
