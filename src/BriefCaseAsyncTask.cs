/*
 * An AsyncTask with an extra opened notification that is separate from completion.
 */
using DCCommons.Utils;

namespace DealOrNoDeal
{
    public class BriefCaseAsyncTask : AsyncTask
    {
        public delegate void BriefCaseOpenedDelegate();
        private BriefCaseOpenedDelegate onBriefCaseOpened;

        public new AsyncTask OnBriefcaseOpened(BriefCaseOpenedDelegate onOpened)
        {
            onBriefCaseOpened += onOpened;

            // A listener added after the task is done runs at once, so it is not missed.
            if (IsDone && onOpened != null)
            {
                onOpened();
            }

            return this;
        }

        public void Opened()
        {
            // Runs every registered listener each time it is called.
            if (onBriefCaseOpened != null)
            {
                onBriefCaseOpened();
            }
        }
    }
}
