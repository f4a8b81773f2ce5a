// Stand-in for the maker's REST client (DCCommons.Networking.Rest); a plain replacement so the game's scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using DCCommons.Networking.Rest.Config;
using DCCommons.Networking.Rest.Converter;
using UnityEngine;

namespace DCCommons.Networking.Rest
{
    /// <summary>
    /// Sends JSON requests over HTTP to config.BaseUrl + a relative path. Each request runs on a
    /// background task; its reply is handed back on the frame loop (Engine.Await).
    /// </summary>
    public class DCRestClient
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly DCRestConfig config;
        private readonly Dictionary<string, string> globalHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public DCRestClient(DCRestConfig config, DCRestObjectConverter converter)
        {
            this.config = config;
            Converter = converter;
        }

        internal DCRestObjectConverter Converter { get; private set; }

        public void AddGlobalHeader(string name, string value)
        {
            globalHeaders[name] = value;
        }

        public DCRestRequest<T, DCRestError> Get<T>(string url)
        {
            return Get<T, DCRestError>(url);
        }

        public DCRestRequest<T, TError> Get<T, TError>(string url) where TError : DCRestError, new()
        {
            return new DCRestRequest<T, TError>(this, HttpMethod.Get, url, null);
        }

        public DCRestRequest<T, DCRestError> Post<T>(string url, object body = null)
        {
            return Post<T, DCRestError>(url, body);
        }

        public DCRestRequest<T, TError> Post<T, TError>(string url, object body = null) where TError : DCRestError, new()
        {
            return new DCRestRequest<T, TError>(this, HttpMethod.Post, url, body);
        }

        public DCRestRequest<T, DCRestError> Put<T>(string url, object body = null)
        {
            return Put<T, DCRestError>(url, body);
        }

        public DCRestRequest<T, TError> Put<T, TError>(string url, object body = null) where TError : DCRestError, new()
        {
            return new DCRestRequest<T, TError>(this, HttpMethod.Put, url, body);
        }

        internal Task<HttpReply> Send(HttpMethod method, string url, object body, Dictionary<string, string> headers)
        {
            HttpRequestMessage message = new HttpRequestMessage(method, buildUrl(url));
            if (body != null)
            {
                message.Content = new ByteArrayContent(Converter.ToRawData(body));
            }
            foreach (KeyValuePair<string, string> header in globalHeaders.Where(h => !headers.ContainsKey(h.Key)).Concat(headers))
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return Task.Run(() => exchange(message));
        }

        private string buildUrl(string url)
        {
            string full = config.BaseUrl + url;
            Dictionary<string, object> query = config.GlobalQueryParams;
            if (query == null || query.Count == 0)
            {
                return full;
            }
            return full + (full.Contains("?") ? "&" : "?") + string.Join("&", query.Select(p =>
                Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        private static async Task<HttpReply> exchange(HttpRequestMessage message)
        {
            HttpReply reply = new HttpReply();
            try
            {
                using (HttpResponseMessage response = await http.SendAsync(message).ConfigureAwait(false))
                {
                    reply.Status = (int)response.StatusCode;
                    reply.Reason = response.ReasonPhrase;
                    reply.Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                    {
                        string name = header.Key.ToLowerInvariant();
                        if (!reply.Headers.ContainsKey(name))
                        {
                            reply.Headers[name] = new List<string>();
                        }
                        reply.Headers[name].AddRange(header.Value);
                    }
                }
            }
            catch (Exception e)
            {
                reply.Error = e;
            }
            finally
            {
                message.Dispose();
            }
            return reply;
        }
    }

    internal class HttpReply
    {
        public int Status;
        public string Reason;
        public string Text;
        public Dictionary<string, List<string>> Headers = new Dictionary<string, List<string>>();
        public Exception Error;
    }

    /// <summary>A successful reply: the converted body and the headers by lower-case name.</summary>
    public class DCRestResponse<T>
    {
        internal DCRestResponse(T body, Dictionary<string, List<string>> headers)
        {
            Body = body;
            Headers = headers;
        }

        public T Body { get; private set; }

        public Dictionary<string, List<string>> Headers { get; private set; }
    }

    /// <summary>
    /// One request: add headers and handlers, then Send. A 2xx reply goes to OnSuccess with the
    /// body converted to T (a string T gets the raw text); anything else goes to OnFail.
    /// </summary>
    public class DCRestRequest<T, TError> where TError : DCRestError, new()
    {
        private readonly DCRestClient client;
        private readonly HttpMethod method;
        private readonly string url;
        private readonly object body;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Action<DCRestResponse<T>> onSuccess;
        private Action<TError> onFail;

        internal DCRestRequest(DCRestClient client, HttpMethod method, string url, object body)
        {
            this.client = client;
            this.method = method;
            this.url = url;
            this.body = body;
        }

        public DCRestRequest<T, TError> AddHeader(string name, string value)
        {
            headers[name] = value;
            return this;
        }

        public DCRestRequest<T, TError> OnSuccess(Action<DCRestResponse<T>> handler)
        {
            onSuccess += handler;
            return this;
        }

        public DCRestRequest<T, TError> OnFail(Action<TError> handler)
        {
            onFail += handler;
            return this;
        }

        public void Send()
        {
            Task<HttpReply> task = client.Send(method, url, body, headers);
            Engine.Await(task, () => deliver(task.Result));
        }

        private void deliver(HttpReply reply)
        {
            if (reply.Error != null)
            {
                onFail?.Invoke(new TError { ExceptionMessage = reply.Error.Message });
                return;
            }
            if (reply.Status >= 200 && reply.Status < 300)
            {
                T result;
                try
                {
                    result = convert<T>(reply.Text);
                }
                catch (Exception e)
                {
                    onFail?.Invoke(new TError { ExceptionMessage = e.Message });
                    return;
                }
                onSuccess?.Invoke(new DCRestResponse<T>(result, reply.Headers));
                return;
            }
            TError error = null;
            try
            {
                error = convert<TError>(reply.Text);
            }
            catch (Exception)
            {
            }
            error = error ?? new TError();
            error.ExceptionMessage = messageOf(reply.Text) ?? (reply.Status + " " + reply.Reason).Trim();
            onFail?.Invoke(error);
        }

        private TValue convert<TValue>(string text)
        {
            if (typeof(TValue) == typeof(string))
            {
                return (TValue)(object)text;
            }
            return string.IsNullOrWhiteSpace(text) ? default(TValue) : client.Converter.ToObject<TValue>(text);
        }

        private static string messageOf(string text)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    JsonElement message;
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("message", out message)
                        && message.ValueKind == JsonValueKind.String
                        && message.GetString().Length > 0)
                    {
                        return message.GetString();
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
