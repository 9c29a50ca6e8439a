// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// An HTTP request started when made: GET for a URL, POST of a form's fields. A coroutine that
    /// yields it goes on once the reply (or the error) is in.
    /// </summary>
    public sealed class WWW
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task _request;
        string _text = string.Empty;
        string _error;

        public WWW(string url)
        {
            _request = Run(() => Client.GetAsync(url));
        }

        public WWW(string url, WWWForm form)
        {
            _request = Run(() => Client.PostAsync(url, new FormUrlEncodedContent(form._fields)));
        }

        async Task Run(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send().ConfigureAwait(false))
                {
                    _text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        internal void WaitUntilDone()
        {
            _request.Wait();
        }

        public bool isDone { get { return _request.IsCompleted; } }

        /// <summary>The reply's body as text (empty until done).</summary>
        public string text { get { return isDone ? _text : string.Empty; } }

        /// <summary>Null on success; else what went wrong (e.g. "404 Not Found").</summary>
        public string error { get { return isDone ? _error : null; } }

        /// <summary>The reply as an image: a placeholder texture (no pixels are decoded).</summary>
        public Texture2D texture { get { return new Texture2D(); } }
    }

    /// <summary>Fields to POST with a WWW, sent form-encoded.</summary>
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
