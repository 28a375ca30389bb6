// Stands in for UnityHTTP's HTTP.Response: the status code and body of a finished HTTP.Request.
// It has no headers or text decoding.
namespace HTTP
{
    public class Response
    {
        internal Response(int status, byte[] bytes)
        {
            this.status = status;
            Bytes = bytes;
        }

        public int status { get; private set; }

        public byte[] Bytes { get; private set; }
    }
}
