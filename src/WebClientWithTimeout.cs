using System;
using System.IO;
using System.Net;

namespace GalvoNex.DotNetExtensions {
    public class WebClientWithTimeout : WebClient {

        public TimeSpan Timeout { get; set; }
        public TimeSpan ReadWriteTimeout { get; set; }
        public int MaxLength { get; set;  }

        static WebClientWithTimeout() {
            // Applies process-wide to every ServicePointManager user, once, when the type is first
            // used.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls13
                   | SecurityProtocolType.Tls12; // .NET 4.5+ only
        }

        /// <summary>
        /// Zero (default) timeouts select the 100 s / 300 s fallbacks in SetTimeouts. The default
        /// maxLength is 10 MiB, that is 10,485,760 bytes.
        /// </summary>
        public WebClientWithTimeout(TimeSpan timeout = default(TimeSpan), TimeSpan readWriteTimeout = default(TimeSpan), int maxLength = 10 * 1024 * 1024) {
            if (timeout != default(TimeSpan) && !timeout.TotalMilliseconds.IsInRange(0, int.MaxValue))
                throw new ArgumentOutOfRangeException(nameof(timeout), timeout, "too big");
            
            this.Timeout = timeout;
            this.ReadWriteTimeout = readWriteTimeout;
            this.MaxLength = maxLength;
        }
        /// <summary>
        /// The cast assumes http or https URIs.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri) {
            HttpWebRequest httpWebRequest = (HttpWebRequest)base.GetWebRequest(uri);
            SetTimeouts(httpWebRequest);
            return httpWebRequest;
        }

        /// <summary>
        /// Hides the base method, so the limit applies only to calls made through this type. It is
        /// checked before each write: exactly MaxLength bytes pass, and one more throws
        /// InvalidDataException. Content-Length is not consulted.
        /// </summary>
        public new byte[] DownloadData(string uri) {
            var request = GetWebRequest(string.IsNullOrEmpty(BaseAddress) ? new Uri(uri) : new Uri(new Uri(BaseAddress), uri));
            using (var response = request.GetResponse()) {
                using (var rs = response.GetResponseStream()) {
                    var data = new MemoryStream();
                    var buffer = new byte[1024 * 64];
                    while (true) {
                        int actual = rs.Read(buffer, 0, buffer.Length);
                        if (actual == 0) {
                            break;
                        }
                        if (data.Length + actual > this.MaxLength) {
                            throw new InvalidDataException(Translator.T("Data at '{0}' is longer than the allowed maximum of {1}", uri, this.MaxLength));
                        }
                        data.Write(buffer, 0, actual);
                    }
                    rs.Dispose();
                    response.Dispose();
                    return data.ToArray();
                }
            }
        }

        void SetTimeouts(HttpWebRequest httpWebRequest) {
            // HttpWebRequest takes milliseconds as an int; the constructor keeps Timeout within
            // int range.
            if (this.Timeout != default(TimeSpan)) httpWebRequest.Timeout = (int)this.Timeout.TotalMilliseconds; else httpWebRequest.Timeout = 100000; // 100 seconds
            if (this.ReadWriteTimeout != default(TimeSpan)) httpWebRequest.ReadWriteTimeout = (int)this.ReadWriteTimeout.TotalMilliseconds; else httpWebRequest.ReadWriteTimeout = 300000; // three minutes
        }

    }
}
