// Engine stand-in: WWW and WWWForm doing real HTTP through the framework's HttpClient; a
// coroutine that yields a WWW resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data
        {
            get
            {
                StringBuilder b = new StringBuilder();
                foreach (KeyValuePair<string, string> f in _fields)
                {
                    if (b.Length > 0) b.Append('&');
                    b.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(b.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// Requests here give up after 30 seconds and report the timeout through error; Unity's WWW
        /// has no timeout.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        byte[] _bytes = new byte[0];

        public string url { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            _task = Send(postData, headers);
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    if (headers != null && headers.ContainsKey("Content-Type"))
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", headers["Content-Type"]);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                        if (h.Key != "Content-Type") request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
                if (string.IsNullOrEmpty(error)) error = "Request failed";
            }
        }

        public bool isDone { get { return _task.IsCompleted; } }
        /// <summary>
        /// Progress here jumps from 0 to 1 on completion; Unity's WWW reports fractions of the
        /// download in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        /// <summary>
        /// An image from the response; its pixels are not decoded here.
        /// </summary>
        public Texture2D textureNonReadable
        {
            get
            {
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(_bytes);
                return texture;
            }
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose also aborts a download still in progress.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Spaces come out as %20 here; Unity's EscapeURL writes them as +.
        /// </summary>
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
