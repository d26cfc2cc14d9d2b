// Stand-in for the Unity engine (not Unity's code): WWW and WWWForm, real GET and POST requests
// over HTTP, and reads of file:// addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>A coroutine that yields it resumes when it is done.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly Task<byte[]> request;
        string failure;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Fetch(form);
        }

        public bool isDone => request.IsCompleted;
        public string error => isDone ? failure : null;
        public string text => isDone && failure == null ? Encoding.UTF8.GetString(request.Result) : string.Empty;
        /// <summary>
        /// The texture is named after the file in the address and takes none of the downloaded
        /// bytes, whereas Unity decodes the downloaded image.
        /// </summary>
        public Texture texture => new Texture(Path.GetFileName(new Uri(url).AbsolutePath));

        async Task<byte[]> Fetch(WWWForm form)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                    return await File.ReadAllBytesAsync(uri.LocalPath);
                using HttpResponseMessage response = form == null
                    ? await client.GetAsync(uri)
                    : await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e)
            {
                failure = e.Message;
                return Array.Empty<byte>();
            }
        }
    }
}
