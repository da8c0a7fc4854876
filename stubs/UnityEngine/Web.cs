// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest, making real HTTP requests.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>Sends every request to the setting UNITY_SERVER instead of the host the code names, keeping the path; the host named goes in a header.</summary>
    internal static class Http
    {
        /// <summary>
        /// Requests fail after 60 seconds and, like any failure, come back as status 0 with an
        /// empty body; Unity's UnityWebRequest sets no timeout by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        internal static string Redirect(string url)
        {
            if (string.IsNullOrEmpty(Settings.ServerUrl)) return url;
            var u = new Uri(url);
            return Settings.ServerUrl.TrimEnd('/') + u.PathAndQuery;
        }

        internal static Task<(int status, string body)> Send(string url, WWWForm form, CancellationToken cancel)
        {
            Interlocked.Increment(ref Engine.webInFlight);
            return Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
                    if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                    request.Headers.Add("X-Requested-Host", new Uri(url).Host);
                    var reply = await client.SendAsync(request, cancel);
                    var body = await reply.Content.ReadAsStringAsync(cancel);
                    return ((int)reply.StatusCode, body);
                }
                catch (Exception) { return (0, string.Empty); }
                finally { Interlocked.Decrement(ref Engine.webInFlight); }
            });
        }
    }

    public class WWW : IDisposable
    {
        readonly Task<(int status, string body)> task;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        // As in the engine, a request is never done in the frame it was made in.
        readonly float made = Time.time;
        public WWW(string url, WWWForm form) { task = Http.Send(url, form, cancel.Token); }
        public bool isDone { get { return task.IsCompleted && Time.time > made; } }
        public string text { get { return isDone ? task.Result.body : string.Empty; } }
        public void Dispose() { if (!isDone) cancel.Cancel(); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get { return request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        Task<(int status, string body)> task;
        float sent;
        public UnityWebRequest(string url) { this.url = url; }
        public bool isDone { get { return task != null && task.IsCompleted && Time.time > sent; } }
        public bool isNetworkError { get { return isDone && task.Result.status == 0; } }
        public bool isHttpError { get { return isDone && task.Result.status >= 400; } }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            sent = Time.time;
            task = Http.Send(url, null, CancellationToken.None);
            return new UnityWebRequestAsyncOperation { request = this };
        }
        /// <summary>
        /// Does nothing here; Unity's Dispose frees the request's resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>
        /// Gives a plain GET whose reply is kept as text; Unity's version attaches an asset bundle
        /// download handler.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri); }
    }
}
