// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers) and WWW/WWWForm: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        public byte[] data;
        public string contentType;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data;
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }

        public override bool isDone { get { return Http.Settled(task); } }
        /// <summary>
        /// Progress jumps from 0 to 1, whereas Unity reports fractional progress while the transfer
        /// runs.
        /// </summary>
        public override float progress { get { return isDone ? 1f : 0f; } }
    }

    public class UnityWebRequest
    {
        readonly string url;
        public string method = "GET";
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url) { this.url = url; }

        /// <summary>True when the request failed to reach the server (HTTP error codes are not errors, as in Unity).</summary>
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation Send()
        {
            UploadHandler up = uploadHandler;
            Task task = Http.Send(method, url, headers, up?.data, up?.contentType, CancellationToken.None).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    isError = true;
                    error = t.Exception.GetBaseException().Message;
                    return;
                }
                responseCode = t.Result.status;
                if (downloadHandler != null) downloadHandler.data = t.Result.body;
            });
            return new UnityWebRequestAsyncOperation(task);
        }
    }

    static class Http
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>Simulated frames run far faster than real time, so a poll waits (up to 10 s) for the reply.</summary>
        internal static bool Settled(Task task)
        {
            try { task.Wait(10000); } catch (AggregateException) { }
            return task.IsCompleted;
        }

        internal static async Task<(long status, byte[] body)> Send(string method, string url, List<KeyValuePair<string, string>> headers,
            byte[] body, string contentType, CancellationToken cancel)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                if (contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            foreach (var h in headers)
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using (HttpResponseMessage response = await client.SendAsync(request, cancel).ConfigureAwait(false))
            {
                return ((long)response.StatusCode, await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false));
            }
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }

    /// <summary>Posts the form when constructed; as a yield instruction it waits until the answer is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task<(long status, byte[] body)> task;

        public WWW(string url, WWWForm form)
        {
            task = Networking.Http.Send("POST", url, new List<KeyValuePair<string, string>>(), form.data,
                "application/x-www-form-urlencoded", cancel.Token);
        }

        public bool isDone { get { return Networking.Http.Settled(task); } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return task.IsCompletedSuccessfully ? Encoding.UTF8.GetString(task.Result.body) : ""; } }

        public void Dispose() { cancel.Cancel(); }
    }
}
