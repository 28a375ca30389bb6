// Stand-in for Unity's WWW: file:// addresses are read at once, http(s) ones fetched with HttpClient
// in the background; a coroutine yielding the WWW waits until it is done. error is null on success,
// else the failure (an HTTP status such as "404 Not Found"). No POST, headers, caching or streaming.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient sClient = new HttpClient();
        readonly string mUrl;
        readonly Task mTask;
        byte[] mBytes = new byte[0];
        string mError;

        public WWW(string url)
        {
            mUrl = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    mBytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length)));
                }
                catch (Exception e)
                {
                    mError = "Couldn't open file " + url + ": " + e.Message;
                }
            }
            else
                mTask = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await sClient.GetAsync(mUrl))
                {
                    mBytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                mError = e.Message;
            }
        }

        internal bool isDone { get { return mTask == null || mTask.IsCompleted; } }
        public string url { get { return mUrl; } }
        public byte[] bytes { get { return mBytes; } }
        public string error { get { return mError; } }

        /// <summary>A new texture sized from the downloaded image.</summary>
        public Texture2D textureNonReadable
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                texture.LoadImage(mBytes);
                return texture;
            }
        }
    }
}
