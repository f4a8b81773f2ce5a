// Stand-in for the maker's AsyncTask (DCCommons.Utils); a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DCCommons.Utils
{
    /// <summary>
    /// A one-shot result: ends once with Success or Fail; handlers run in the order they were added,
    /// and a handler added after the end runs at once. Later Success/Fail calls are ignored.
    /// </summary>
    public class AsyncTask
    {
        private List<Action<Exception>> handlers = new List<Action<Exception>>();

        public bool IsDone { get; private set; }

        public Exception Error { get; private set; }

        public void Success()
        {
            complete(null);
        }

        public void Fail(Exception error)
        {
            complete(error ?? new Exception("Task failed"));
        }

        public AsyncTask OnSuccess(Action onSuccess)
        {
            return OnComplete(error =>
            {
                if (error == null)
                {
                    onSuccess();
                }
            });
        }

        public AsyncTask OnFail(Action<Exception> onFail)
        {
            return OnComplete(error =>
            {
                if (error != null)
                {
                    onFail(error);
                }
            });
        }

        /// <summary>The handler gets null on success, the error on failure.</summary>
        public AsyncTask OnComplete(Action<Exception> onComplete)
        {
            if (IsDone)
            {
                onComplete(Error);
            }
            else
            {
                handlers.Add(onComplete);
            }
            return this;
        }

        /// <summary>Succeeds when every task has succeeded; fails with the first failure.</summary>
        public static AsyncTask All(params AsyncTask[] tasks)
        {
            return All((IEnumerable<AsyncTask>)tasks);
        }

        public static AsyncTask All(IEnumerable<AsyncTask> tasks)
        {
            AsyncTask all = new AsyncTask();
            List<AsyncTask> list = tasks.ToList();
            int left = list.Count;
            if (left == 0)
            {
                all.Success();
            }
            foreach (AsyncTask task in list)
            {
                task.OnComplete(error =>
                {
                    if (error != null)
                    {
                        all.Fail(error);
                    }
                    else if (--left == 0)
                    {
                        all.Success();
                    }
                });
            }
            return all;
        }

        protected void complete(Exception error)
        {
            if (IsDone)
            {
                return;
            }
            IsDone = true;
            Error = error;
            List<Action<Exception>> toRun = handlers;
            handlers = null;
            foreach (Action<Exception> handler in toRun)
            {
                handler(error);
            }
        }
    }

    /// <summary>An AsyncTask that carries a result value.</summary>
    public class AsyncTask<T> : AsyncTask
    {
        public T Result { get; private set; }

        public void Success(T result)
        {
            if (!IsDone)
            {
                Result = result;
            }
            complete(null);
        }

        public AsyncTask<T> OnSuccess(Action<T> onSuccess)
        {
            OnComplete(error =>
            {
                if (error == null)
                {
                    onSuccess(Result);
                }
            });
            return this;
        }

        public new AsyncTask<T> OnFail(Action<Exception> onFail)
        {
            base.OnFail(onFail);
            return this;
        }
    }
}
