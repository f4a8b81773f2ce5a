/*
 * Wraps the player tournament REST endpoints. Each public request method creates an AsyncTask,
 * sends a GET or PUT through the shared DCRestClient, and completes that task from the success or
 * failure callback, so the task is returned before any reply arrives. DownloadTournaments and
 * GetFinishedTournaments rebuild the caches exposed by Tournaments and FinishedTournaments. The
 * two selection helpers read the started-tournament cache, so they need a successful download
 * first. PlayForTournament and SubmitResult act on the tournament id held in the shared
 * PlayerInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DCCommons.Networking.Rest;
using DCCommons.Utils;
using DealOrNoDeal.Networking.Rest.Requests;
using DealOrNoDeal.Networking.Rest.Response;
using UnityEngine.Events;

namespace DealOrNoDeal.Networking.Rest.Service
{
   public class TournamentService
   {
       private DCRestClient restClient;
       /// <summary>
       /// Shared player state whose TournamentId picks the tournament for play and submit, and is
       /// the fallback key in GetTournamentWithHighEntry.
       /// </summary>
       private PlayerInfo playerInfo;

       /// <summary>
       /// Started tournaments keyed by tournament id. It is null until DownloadTournaments
       /// succeeds, then replaced as a whole on each later success.
       /// </summary>
       private Dictionary<int, TournamentItem> tournaments;

       /// <summary>
       /// Unseen finished tournaments mapped to the winner's player info, where a value may be
       /// null. It is null until GetFinishedTournaments succeeds.
       /// </summary>
       private Dictionary<TournamentInfo, PlayerInfoResponse> finishedTournaments;
       public  TournamentService(DCRestClient restClient, PlayerInfo playerInfo)
       {
           this.restClient = restClient;
           this.playerInfo = playerInfo;
       }

       public Dictionary<int, TournamentItem> Tournaments
       {
           get => tournaments;
           private set { }
       }

       public Dictionary<TournamentInfo, PlayerInfoResponse> FinishedTournaments
       {
           get => finishedTournaments;
           private set { }
       }

       /// <summary>
       /// The cache is rebuilt before the task succeeds, so continuations attached to the returned
       /// task already see the new tournaments.
       /// </summary>
       public AsyncTask DownloadTournaments()
       {
           AsyncTask result = new AsyncTask();
           restClient.Get<TournamentResponse, RestError>("player/tournaments/started")
               .OnSuccess(response =>
               {
                   initializeTournaments(response.Body.items);

                   result.Success();
               })
               .OnFail((error) =>
               {
                   // A status of 0 is reported as a connection error rather than a server message,
                   // and the status is also stored under the "Status" key of exception.Data so
                   // callers can branch on it.
                   Exception exception = new Exception(error.Status == 0 ? 
                       "Network Connection Error" : error.ExceptionMessage);
                   exception.Data.Add("Status", error.Status);
                   UnityEngine.Debug.Log("Tournament ERROR " + error.ExceptionMessage);
                   result.Fail(exception);
               })
               .Send();
           return result;
       }

       private void initializeTournaments(List<TournamentItem> tournamentItems)
       {
           // A fresh dictionary per call drops tournaments the server no longer lists. Add throws
           // ArgumentException if two items share a tournament id.
           tournaments = new Dictionary<int, TournamentItem>();
           foreach (var item in tournamentItems)
           {
               tournaments.Add(item.tournament.id, item);
           }
       }

       public AsyncTask PlayForTournament()
       {
           AsyncTask result = new AsyncTask();
           // Reads the id from PlayerInfo at call time, so it must be set before calling.
           string url = String.Format("player/tournaments/{0}/play", playerInfo.TournamentId);
           restClient.Get<string, RestError>(url).OnSuccess((response) =>
           {
               UnityEngine.Debug.Log("Play response "+response.Body);
               result.Success();
           }).OnFail((error) =>
           {
               Exception exception = new Exception(error.Status == 0
                   ? "Network Connection Error"
                   : error.ExceptionMessage);
               exception.Data.Add("Status", error.Status);
               result.Fail(exception);
           }).Send();
           
           return result;
       }

       public AsyncTask SubmitResult(int reward)
       {
           AsyncTask result = new AsyncTask();
           // The reward travels with the current TournamentId in the body of a PUT rather than in
           // the path.
           EntryRequest request = new EntryRequest(playerInfo.TournamentId, reward);
           restClient.Put<string>("player/tournaments/submit/result", request).OnSuccess((response) =>
           {
               UnityEngine.Debug.Log("submit result "+ response);
               result.Success();
           }).OnFail((error) =>
           {
               // This failure keeps only the message, with no status in exception.Data, unlike the
               // calls that check for status 0.
               result.Fail(new Exception(error.ExceptionMessage));
           }).Send();
           return result;
       }

       public AsyncTask GetFinishedTournaments()
       {
           AsyncTask result = new AsyncTask();
           restClient.Get<List<TournamentWinnerResponse>>("player/tournaments/unseen").OnSuccess(response =>
           {
               initializeFinishedTournaments(response.Body);
               result.Success();
           }).OnFail((error) =>
           {
               result.Fail(new Exception(error.ExceptionMessage));
               UnityEngine.Debug.Log("Finished tournament ERROR " + error.ExceptionMessage);
           }).Send();
           return result;
       }

       public AsyncTask TournamentSeen(long id)
       {
           AsyncTask result = new AsyncTask();
           // Marks one finished tournament as seen on the server; the local FinishedTournaments
           // cache is left as it is.
           restClient.Get<string>("player/tournaments/" + id + "/seen").OnSuccess(response =>
           {
               result.Success();
           }).OnFail((error) =>
           {
               UnityEngine.Debug.Log(error.ExceptionMessage);
               result.Fail(new Exception(error.ExceptionMessage));
           }).Send();
           return result;
       }

       public TournamentItem GetTournamentWithHighEntry()
       {
           TournamentItem highEntry = null;
           // Starting at -1 lets any non-negative entry win. With entries 5, 20 and 20, the first
           // 20 met in dictionary order is kept, because the comparison is strictly greater.
           long entryValue = -1;
           // If no download has succeeded yet, tournaments is still null and this line throws
           // NullReferenceException.
           if (tournaments.Count < 1)
           {
               return null;
           }
           foreach (var item in tournaments.Values)
           {
               long entry = Convert.ToInt64(item.entry);

               if (entry > entryValue)
               {
                   highEntry = item;
                   entryValue = entry;

               }
           }

           // The PlayerInfo fallback is reached only when no entry is above -1, and the indexer
           // throws KeyNotFoundException if that id is not cached.
           return highEntry ?? tournaments[playerInfo.TournamentId];
       }

       private void initializeFinishedTournaments(List<TournamentWinnerResponse> response)
       {
           finishedTournaments = new Dictionary<TournamentInfo, PlayerInfoResponse>();
           foreach (var record in response)
           {
               // Add throws on a repeated myInfo key. A missing wonPlayerInfo stores a null value
               // instead of failing.
               finishedTournaments.Add(record.myInfo, record.wonPlayerInfo?.player);
           }
       }

       public TournamentItem GetTournamentWithHighRetailValue()
       {
           // Uses the same strictly-greater scan as the entry search, here on the prize retail
           // value, with ties again keeping the first item met.
           int highValue = -1;
           TournamentItem value = null;
           foreach (var item in tournaments.Values)
           {
               if (item.tournament.prize.retailValue > highValue)
               {
                   highValue = item.tournament.prize.retailValue;
                   value = item;
               }
           }

           // An empty dictionary gives null, as the entry search does.
           return value ?? tournaments.FirstOrDefault().Value;
       }

       public AsyncTask<List<WinnerListItemInfo>> GetTournamentWinnerList(int page, int size)
       {
           AsyncTask<List<WinnerListItemInfo>> result = new AsyncTask<List<WinnerListItemInfo>>();
           // Page and size go straight into the query string, and the body list is handed to the
           // task unchanged.
           restClient.Get<List<WinnerListItemInfo>, RestError>("player/tournaments/last?page=" + page + "&size=" + size)
               .OnSuccess(response =>
               {
                   result.Success(response.Body);
               })
               .OnFail((error) =>
               {
                   Exception exception = new Exception(error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage);
                   exception.Data.Add("Status", error.Status);
                   result.Fail(exception);
               })
               .Send();
           return result;

    }

    public AsyncTask<List<WinnerListItemInfo>> GetMyTournamentList(int page, int size)
    {
        AsyncTask<List<WinnerListItemInfo>> result = new AsyncTask<List<WinnerListItemInfo>>();
        // Uses the same paging and error handling as the winner list, on the player's own recent
        // tournaments.
        restClient.Get<List<WinnerListItemInfo>, RestError>("player/tournaments/last/mine?page=" + page + "&size=" + size)
            .OnSuccess(response =>
            {
                result.Success(response.Body);
            })
            .OnFail((error) =>
            {
                Exception exception = new Exception(error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage);
                exception.Data.Add("Status", error.Status);
                result.Fail(exception);
            })
            .Send();
        return result;

    }

    public AsyncTask<long> GetTournamentTotalAmount()
    {
        AsyncTask<long> result = new AsyncTask<long>();
        // The 100 is a fixed path segment that callers cannot set; the long body is passed to the
        // task as it arrives.
        restClient.Get<long, RestError>("player/tournaments/last/" + 100 + "/won/sum/value")
            .OnSuccess(response =>
            {
                result.Success(response.Body);
            })
            .OnFail((error) =>
            {
                Exception exception = new Exception(error.Status == 0 ? "Network Connection Error" : error.ExceptionMessage);
                exception.Data.Add("Status", error.Status);
                result.Fail(exception);
            })
            .Send();
        return result;

    }
   }
}
