// Stand-in for the game's server: a plain HTTP server on 127.0.0.1 that keeps players, plays,
// delivery info and tournaments in memory and answers the REST calls of UserService and TournamentService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The game's server: players known by their X-AUTH-TOKEN, free plays that refill after a wait,
    /// and a few running tournaments that end after a set time, pick the player with most entries
    /// as winner and are replaced by new ones. Everything lives in memory.
    /// </summary>
    public class Server
    {
        private const string ApiPath = "/api/";
        private const string BlankPng =
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";
        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly string[] deliveryFields =
            { "country", "shippingAddress", "city", "state", "zip", "usStates", "caProvinces", "firstName", "lastName" };

        /// <summary>The prizes of the running tournaments, one per slot; the prize id is the slot + 1.</summary>
        private static readonly (string Name, int RetailValue, bool Cash)[] prizes =
        {
            ("$1,000 Cash", 1000, true),
            ("Smart TV", 800, false),
            ("Wireless Headphones", 250, false)
        };

        private readonly object sync = new object();
        private readonly int tournamentSeconds;
        private readonly int startPlays;
        private readonly int refillSeconds;
        private readonly List<Player> players = new List<Player>();
        private readonly Dictionary<string, Player> tokens = new Dictionary<string, Player>();
        private readonly List<Entry> entries = new List<Entry>();
        private readonly List<Round> finished = new List<Round>();
        private readonly Round[] running = new Round[prizes.Length];
        private int lastPlayerId;
        private int lastRoundId;
        private int lastEntryId;
        private int lastDeliveryId;
        private HttpListener listener;
        private Thread acceptThread;

        public Server(int tournamentSeconds = 86400, int plays = 3, int refillSeconds = 3600)
        {
            this.tournamentSeconds = tournamentSeconds;
            startPlays = plays;
            this.refillSeconds = refillSeconds;
            DateTime now = DateTime.UtcNow;
            for (int slot = 0; slot < running.Length; slot++)
            {
                running[slot] = newRound(slot, now);
            }
        }

        /// <summary>For example http://127.0.0.1:8093/api/ once started.</summary>
        public string BaseUrl { get; private set; }

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1 at the port; port 0 picks a free one.</summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port + ApiPath;
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "GameServer" };
            acceptThread.Start();
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            acceptThread.Join();
            listener = null;
        }

        private void acceptLoop()
        {
            HttpListener current = listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => handle(context));
            }
        }

        private void handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            Call call = null;
            int status = 200;
            string contentType = "application/json";
            byte[] data;
            try
            {
                string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                object result;
                lock (sync)
                {
                    DateTime now = DateTime.UtcNow;
                    updateTournaments(now);
                    call = new Call(request, text, now);
                    result = route(call);
                }
                if (result is byte[] bytes)
                {
                    data = bytes;
                    contentType = "image/png";
                }
                else
                {
                    data = Encoding.UTF8.GetBytes(((JToken)result).ToString(Formatting.None));
                }
            }
            catch (Exception e)
            {
                status = e is HttpError error ? error.Status : isBadInput(e) ? 400 : 500;
                JObject body = new JObject
                {
                    ["timestamp"] = DateTime.UtcNow,
                    ["status"] = status,
                    ["error"] = reason(status),
                    ["message"] = e.Message,
                    ["path"] = request.Url.AbsolutePath
                };
                data = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            }
            try
            {
                response.StatusCode = status;
                if (status == 200 && call.IssuedToken != null)
                {
                    response.AddHeader("X-AUTH-TOKEN", call.IssuedToken);
                }
                response.ContentType = contentType;
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The connection is gone (or the listener already answered it); nothing to send.
            }
        }

        private static bool isBadInput(Exception e)
        {
            return e is JsonException || e is FormatException || e is ArgumentException || e is InvalidCastException
                || e is OverflowException;
        }

        private static string reason(int status)
        {
            switch (status)
            {
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 404: return "Not Found";
                default: return "Internal Server Error";
            }
        }

        private object route(Call call)
        {
            if (!call.Path.StartsWith(ApiPath))
            {
                throw new HttpError(404, "No endpoint " + call.Path);
            }
            string endpoint = call.Method + " " + call.Path.Substring(ApiPath.Length).TrimEnd('/');
            switch (endpoint)
            {
                case "GET player/auth/check/email": return checkEmail(call);
                case "POST player/auth/register-guest": return registerGuest(call);
                case "PUT player/auth/transform-guest": return transformGuest(call);
                case "POST player/auth/register": return register(call);
                case "POST player/login": return login(call);
                case "POST player/auth/facebook/login": return facebookLogin(call);
                case "GET players/me": return playerJson(currentPlayer(call), true, call.Now);
                case "GET player/profile/deliver/info": return currentPlayer(call).Delivery ?? new JObject { ["id"] = null };
                case "POST player/profile/deliver/info": return saveDelivery(call, false);
                case "PUT player/profile/deliver/info": return saveDelivery(call, true);
                case "PUT player/profile/password/change": return changePassword(call);
                case "GET player/auth/password/reset": return resetPassword(call);
                case "PUT players/subscription/date": return subscribe(call);
                case "GET player/tournaments/started": return startedTournaments(call);
                case "PUT player/tournaments/submit/result": return submitResult(call);
                case "GET player/tournaments/unseen": return unseenTournaments(call);
                case "GET player/tournaments/last": return lastTournaments(call);
                case "GET player/tournaments/last/mine": return myLastTournaments(call);
            }
            Match match = Regex.Match(endpoint, @"^GET player/tournaments/(\d+)/(play|seen)$");
            if (match.Success)
            {
                int id = int.Parse(match.Groups[1].Value);
                return match.Groups[2].Value == "play" ? play(call, id) : seen(call, id);
            }
            match = Regex.Match(endpoint, @"^GET player/tournaments/last/(\d+)/won/sum/value$");
            if (match.Success)
            {
                return wonSum(int.Parse(match.Groups[1].Value));
            }
            match = Regex.Match(endpoint, @"^GET images/prize-(\d+)\.png$");
            if (match.Success && int.TryParse(match.Groups[1].Value, out int prizeId) && prizeId >= 1
                && prizeId <= prizes.Length)
            {
                return Convert.FromBase64String(BlankPng);
            }
            throw new HttpError(404, "No endpoint " + call.Method + " " + call.Path);
        }

        // ---- players

        private object checkEmail(Call call)
        {
            string email = call.Query("email");
            checkEmailFree(email, null, 404);
            return new JValue(email);
        }

        private void checkEmailFree(string email, Player self, int takenStatus)
        {
            if (string.IsNullOrEmpty(email) || !emailPattern.IsMatch(email))
            {
                throw new HttpError(400, "Invalid email: " + email);
            }
            if (players.Any(p => p != self && string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase)))
            {
                throw new HttpError(takenStatus, "Email already exists: " + email);
            }
        }

        private object registerGuest(Call call)
        {
            Player player = newPlayer();
            player.Guest = true;
            player.Username = "Guest" + player.Id;
            return signedIn(call, player);
        }

        private object register(Call call)
        {
            Player player = newPlayer();
            try
            {
                setAccount(call.Body, player);
            }
            catch (HttpError)
            {
                players.Remove(player);
                throw;
            }
            return signedIn(call, player);
        }

        private object transformGuest(Call call)
        {
            Player player = currentPlayer(call);
            if (!player.Guest)
            {
                throw new HttpError(400, "Player " + player.Id + " is not a guest");
            }
            setAccount(call.Body, player);
            player.Guest = false;
            return signedIn(call, player);
        }

        /// <summary>Checks a SignUpRequest body and sets email, password and user name from it.</summary>
        private void setAccount(JObject body, Player player)
        {
            string email = (string)body["email"];
            string password = (string)body["password"];
            string username = (string)body["username"];
            checkEmailFree(email, player, 400);
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new HttpError(400, "User name is required");
            }
            if (players.Any(p => p != player && string.Equals(p.Username, username, StringComparison.OrdinalIgnoreCase)))
            {
                throw new HttpError(404, "User name already exists: " + username);
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new HttpError(400, "Password is required");
            }
            player.Email = email;
            player.Password = password;
            player.Username = username;
            player.Newsletter = (bool?)body["newsletter"] ?? false;
        }

        private object login(Call call)
        {
            string email = (string)call.Body["email"];
            string password = (string)call.Body["password"];
            Player player = players.FirstOrDefault(p => p.Password != null && p.Password == password
                && string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase));
            if (player == null)
            {
                throw new HttpError(401, "Invalid login or password");
            }
            return signedIn(call, player);
        }

        /// <summary>The Facebook access token stands for the Facebook account: a new token makes a new player.</summary>
        private object facebookLogin(Call call)
        {
            string token = call.Request.Headers["token"];
            if (string.IsNullOrEmpty(token))
            {
                throw new HttpError(401, "Missing Facebook token");
            }
            Player player = players.FirstOrDefault(p => p.FacebookToken == token);
            if (player == null)
            {
                player = newPlayer();
                player.FacebookToken = token;
                player.FbId = 100000000000L + player.Id;
                player.FirstName = "Player" + player.Id;
                player.LastName = "Facebook";
                player.Username = player.FirstName;
                player.Newsletter = (bool?)call.Body["newsletter"] ?? false;
            }
            return signedIn(call, player);
        }

        private Player newPlayer()
        {
            Player player = new Player { Id = ++lastPlayerId, Plays = startPlays };
            players.Add(player);
            return player;
        }

        private JToken signedIn(Call call, Player player)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = player;
            call.IssuedToken = token;
            return playerJson(player, true, call.Now);
        }

        private Player currentPlayer(Call call)
        {
            Player player = findPlayer(call);
            if (player == null)
            {
                throw new HttpError(500, "Unknown or missing X-AUTH-TOKEN");
            }
            return player;
        }

        /// <summary>The token's player, with plays refilled when the wait has passed; null for no token.</summary>
        private Player findPlayer(Call call)
        {
            string token = call.Request.Headers["X-AUTH-TOKEN"];
            if (token == null || !tokens.TryGetValue(token, out Player player))
            {
                return null;
            }
            if (player.NextPlay.HasValue && player.NextPlay.Value <= call.Now)
            {
                player.Plays = startPlays;
                player.NextPlay = null;
            }
            return player;
        }

        /// <summary>A PlayerInfoResponse; only the player's own reply carries email, plays and dates.</summary>
        private static JObject playerJson(Player player, bool own, DateTime now)
        {
            JObject json = new JObject
            {
                ["id"] = player.Id,
                ["username"] = player.Username,
                ["firstName"] = player.FirstName,
                ["lastName"] = player.LastName,
                ["fbID"] = player.FbId,
                ["totalWinAmount"] = player.TotalWin
            };
            if (own)
            {
                json["email"] = player.Email;
                json["newsletter"] = player.Newsletter;
                json["availablePlays"] = player.Plays;
                json["availablePlaysNextUpdateTime"] = player.NextPlay ?? now;
                json["subscriptionExpireDate"] = player.SubscriptionExpire;
            }
            return json;
        }

        private object saveDelivery(Call call, bool update)
        {
            Player player = currentPlayer(call);
            JObject delivery = new JObject
            {
                ["id"] = update && player.Delivery != null ? player.Delivery["id"] : ++lastDeliveryId
            };
            foreach (string field in deliveryFields)
            {
                delivery[field] = call.Body[field]?.Type == JTokenType.String ? call.Body[field] : null;
            }
            player.Delivery = delivery;
            return delivery;
        }

        /// <summary>Answers a PlayerInfo body; fbID is left out, since the game's PlayerInfo stores it.</summary>
        private object changePassword(Call call)
        {
            Player player = currentPlayer(call);
            if (player.Password == null)
            {
                throw new HttpError(400, "This account has no password");
            }
            if ((string)call.Body["oldPassword"] != player.Password)
            {
                throw new HttpError(400, "Old password is incorrect");
            }
            string newPassword = (string)call.Body["newPassword"];
            if (string.IsNullOrEmpty(newPassword))
            {
                throw new HttpError(400, "New password is required");
            }
            player.Password = newPassword;
            JObject json = playerJson(player, true, call.Now);
            json.Remove("fbID");
            return json;
        }

        private object resetPassword(Call call)
        {
            string email = call.Query("email");
            Player player = players.FirstOrDefault(p => string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase));
            if (player == null)
            {
                throw new HttpError(404, "No player with email " + email);
            }
            return new JValue("Password reset instructions sent to " + player.Email);
        }

        private object subscribe(Call call)
        {
            Player player = currentPlayer(call);
            JToken date = call.Body["subscriptionExpireDate"];
            if (date == null || date.Type == JTokenType.Null)
            {
                throw new HttpError(400, "subscriptionExpireDate is required");
            }
            player.SubscriptionExpire = ((DateTime)date).ToUniversalTime();
            return playerJson(player, true, call.Now);
        }

        // ---- tournaments

        private Round newRound(int slot, DateTime now)
        {
            return new Round
            {
                Id = ++lastRoundId, Slot = slot, Start = now, End = now.AddSeconds(tournamentSeconds)
            };
        }

        /// <summary>Ends every tournament whose time is over, names its winner and starts a new one in its slot.</summary>
        private void updateTournaments(DateTime now)
        {
            for (int slot = 0; slot < running.Length; slot++)
            {
                Round round = running[slot];
                if (round.End > now)
                {
                    continue;
                }
                round.Finished = true;
                foreach (Entry entry in entries.Where(e => e.Round == round))
                {
                    if (entry.Value > 0 && (round.Winner == null || entry.Value > round.Winner.Value))
                    {
                        round.Winner = entry;
                    }
                }
                if (round.Winner != null)
                {
                    round.Winner.Player.TotalWin += prizes[slot].RetailValue;
                }
                finished.Add(round);
                running[slot] = newRound(slot, now);
            }
        }

        private Round runningRound(int id)
        {
            Round round = running.FirstOrDefault(r => r.Id == id);
            if (round != null)
            {
                return round;
            }
            if (finished.Any(r => r.Id == id))
            {
                throw new HttpError(400, "Tournament " + id + " has finished");
            }
            throw new HttpError(404, "No tournament " + id);
        }

        private Entry entryOf(Player player, Round round, bool create)
        {
            Entry entry = entries.FirstOrDefault(e => e.Player == player && e.Round == round);
            if (entry == null && create)
            {
                entry = new Entry { Id = ++lastEntryId, Player = player, Round = round };
                entries.Add(entry);
            }
            return entry;
        }

        private object startedTournaments(Call call)
        {
            Player player = findPlayer(call);
            JArray items = new JArray();
            foreach (Round round in running)
            {
                Entry entry = player == null ? null : entryOf(player, round, false);
                JObject tournament = tournamentJson(round, call);
                items.Add(new JObject
                {
                    ["entry"] = (entry == null ? 0 : entry.Value).ToString(),
                    ["estimatedTime"] = TimeSpan.FromSeconds((int)tournament["leftTime"]).ToString(@"d\.hh\:mm\:ss"),
                    ["availablePlays"] = player == null ? "0" : player.Plays.ToString(),
                    ["tournament"] = tournament
                });
            }
            return new JObject
            {
                ["items"] = items, ["totalPages"] = 1, ["totalItems"] = items.Count, ["page"] = 0, ["size"] = items.Count
            };
        }

        private JObject tournamentJson(Round round, Call call)
        {
            var prize = prizes[round.Slot];
            int prizeId = round.Slot + 1;
            return new JObject
            {
                ["id"] = round.Id,
                ["startDate"] = round.Start,
                ["endDate"] = round.End,
                ["duration"] = (int)(round.End - round.Start).TotalSeconds,
                ["status"] = round.Finished ? "FINISHED" : "STARTED",
                ["leftTime"] = round.Finished ? 0 : (int)Math.Ceiling((round.End - call.Now).TotalSeconds),
                ["prize"] = new JObject
                {
                    ["id"] = prizeId,
                    ["name"] = prize.Name,
                    ["imageUrl"] = "http://" + call.Request.UserHostName + ApiPath + "images/prize-" + prizeId + ".png",
                    ["cost"] = prize.RetailValue * 3 / 4,
                    ["retailValue"] = prize.RetailValue,
                    ["descriptiveText"] = "Win the " + prize.Name + " with the most entries",
                    ["fulfillmentUrl"] = null,
                    ["enabled"] = true
                },
                ["prizeCash"] = prize.Cash,
                ["fulfilled"] = false
            };
        }

        /// <summary>Uses a play unless the player is subscribed; the last play starts the wait for a refill.</summary>
        private object play(Call call, int id)
        {
            Player player = currentPlayer(call);
            Round round = runningRound(id);
            if (player.SubscriptionExpire <= call.Now)
            {
                if (player.Plays <= 0)
                {
                    throw new HttpError(400, "No plays left" + (player.NextPlay.HasValue
                        ? " until " + player.NextPlay.Value.ToString("o") : ""));
                }
                player.Plays--;
                if (player.Plays == 0)
                {
                    player.NextPlay = call.Now.AddSeconds(refillSeconds);
                }
            }
            entryOf(player, round, true);
            return new JValue(player.Plays.ToString());
        }

        private object submitResult(Call call)
        {
            Player player = currentPlayer(call);
            Round round = runningRound(call.Int("tournamentId"));
            int value = call.Int("entry");
            if (value < 0)
            {
                throw new HttpError(400, "Entry must not be negative");
            }
            Entry entry = entryOf(player, round, true);
            entry.Value += value;
            return new JValue(entry.Value.ToString());
        }

        /// <summary>Finished tournaments with a winner that the player entered and has not seen, newest first.</summary>
        private object unseenTournaments(Call call)
        {
            Player player = currentPlayer(call);
            JArray list = new JArray();
            foreach (Round round in Enumerable.Reverse(finished).Where(r => r.Winner != null))
            {
                Entry entry = entryOf(player, round, false);
                if (entry == null || entry.Seen)
                {
                    continue;
                }
                list.Add(new JObject
                {
                    ["myInfo"] = new JObject { ["entry"] = entry.Value, ["tournament"] = tournamentJson(round, call) },
                    ["wonPlayerInfo"] = round.Winner == entry ? null
                        : new JObject { ["player"] = playerJson(round.Winner.Player, false, call.Now) }
                });
            }
            return list;
        }

        private object seen(Call call, int id)
        {
            Player player = currentPlayer(call);
            Entry entry = entries.FirstOrDefault(e => e.Player == player && e.Round.Id == id);
            if (entry == null)
            {
                throw new HttpError(404, "No entry in tournament " + id);
            }
            entry.Seen = true;
            return new JValue("Tournament " + id + " seen");
        }

        /// <summary>The winning entries of finished tournaments, newest first, one page.</summary>
        private object lastTournaments(Call call)
        {
            currentPlayer(call);
            return page(call, Enumerable.Reverse(finished).Where(r => r.Winner != null).Select(r => r.Winner));
        }

        /// <summary>The player's own entries in finished tournaments, newest first, one page.</summary>
        private object myLastTournaments(Call call)
        {
            Player player = currentPlayer(call);
            return page(call, Enumerable.Reverse(finished).Select(r => entryOf(player, r, false)).Where(e => e != null));
        }

        private JArray page(Call call, IEnumerable<Entry> rows)
        {
            int page = call.Query("page") == null ? 0 : int.Parse(call.Query("page"));
            int size = call.Query("size") == null ? 10 : int.Parse(call.Query("size"));
            if (page < 0 || size < 1)
            {
                throw new HttpError(400, "Invalid page " + page + " or size " + size);
            }
            JArray list = new JArray();
            foreach (Entry entry in rows.Skip(page * size).Take(size))
            {
                list.Add(new JObject
                {
                    ["id"] = entry.Id,
                    ["entry"] = (int)Math.Min(entry.Value, int.MaxValue),
                    ["winner"] = entry.Round.Winner == entry,
                    ["seenFinish"] = entry.Seen,
                    ["tournament"] = tournamentJson(entry.Round, call),
                    ["player"] = playerJson(entry.Player, false, call.Now)
                });
            }
            return list;
        }

        private object wonSum(int count)
        {
            long sum = Enumerable.Reverse(finished).Take(count).Where(r => r.Winner != null)
                .Sum(r => (long)prizes[r.Slot].RetailValue);
            return new JValue(sum);
        }

        // ---- state and request types

        private class Player
        {
            public int Id;
            public string Email;
            public string Password;
            public string Username;
            public string FirstName;
            public string LastName;
            public string FacebookToken;
            public long FbId;
            public bool Guest;
            public bool Newsletter;
            public int Plays;
            public DateTime? NextPlay;
            public long TotalWin;
            public DateTime SubscriptionExpire = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            public JObject Delivery;
        }

        private class Round
        {
            public int Id;
            public int Slot;
            public DateTime Start;
            public DateTime End;
            public bool Finished;
            public Entry Winner;
        }

        /// <summary>A player's entries in one tournament (made by a play or a submitted result).</summary>
        private class Entry
        {
            public int Id;
            public Player Player;
            public Round Round;
            public long Value;
            public bool Seen;
        }

        private class Call
        {
            public readonly HttpListenerRequest Request;
            public readonly string Method;
            public readonly string Path;
            public readonly DateTime Now;
            public string IssuedToken;
            private readonly string text;
            private JObject body;

            public Call(HttpListenerRequest request, string text, DateTime now)
            {
                Request = request;
                Method = request.HttpMethod;
                Path = request.Url.AbsolutePath;
                Now = now;
                this.text = text;
            }

            /// <summary>The JSON request body; a missing or non-object body is a 400.</summary>
            public JObject Body
            {
                get
                {
                    if (body == null)
                    {
                        body = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text) as JObject;
                        if (body == null)
                        {
                            throw new HttpError(400, "A JSON object body is required");
                        }
                    }
                    return body;
                }
            }

            public int Int(string name)
            {
                JToken value = Body[name];
                if (value == null || value.Type == JTokenType.Null)
                {
                    throw new HttpError(400, name + " is required");
                }
                return (int)value;
            }

            public string Query(string name)
            {
                return Request.QueryString[name];
            }
        }

        private class HttpError : Exception
        {
            public readonly int Status;

            public HttpError(int status, string message) : base(message)
            {
                Status = status;
            }
        }
    }
}
