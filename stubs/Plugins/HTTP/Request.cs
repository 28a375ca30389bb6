// Stands in for UnityHTTP's HTTP.Request (namespace HTTP), used by FHttpRequest, FDownloadEntry and FComboServer.
// Send starts a real request (with the body bytes, if given) through HttpClient in the background; isDone turns true
// when it has finished, with either response (status and body bytes) or exception set. It sends no headers of its
// own (no content type) and has no cookies, caching or synchronous mode. It reaches whatever host the URL names:
// runs and tests must only give it 127.0.0.1 URLs.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        private static readonly HttpClient mClient = new HttpClient();

        private readonly string mMethod;
        private readonly string mUri;
        private readonly byte[] mBody;
        private volatile bool mIsDone;

        public Request(string method, string uri)
        {
            mMethod = method;
            mUri = uri;
        }

        public Request(string method, string uri, byte[] bytes) : this(method, uri)
        {
            mBody = bytes;
        }

        /// <summary>The answer, once isDone (null if the request failed).</summary>
        public Response response { get; private set; }

        /// <summary>Why the request failed, once isDone (null if it got an answer).</summary>
        public Exception exception { get; private set; }

        public bool isDone
        {
            get { return mIsDone; }
        }

        public void Send()
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(mMethod), mUri))
                    {
                        if (mBody != null)
                        {
                            message.Content = new ByteArrayContent(mBody);
                        }
                        using (HttpResponseMessage answer = await mClient.SendAsync(message))
                        {
                            byte[] body = await answer.Content.ReadAsByteArrayAsync();
                            response = new Response((int)answer.StatusCode, body);
                        }
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
                mIsDone = true;
            });
        }
    }
}
