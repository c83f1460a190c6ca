// Stands in for Twitter's OAuth endpoints (request_token, authorize, access_token) on the TwitterUrl
// of src/App.config, so that WakTwitter's steps run on this machine. Tokens are kept in memory.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TwitterStub
{
    /// <summary>
    /// Twitter's OAuth 1.0a PIN endpoints, listening from construction until disposed
    /// </summary>
    public class TwitterServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string       _url      = ConfigurationManager.AppSettings["TwitterUrl"];
        /// <summary>
        /// Each request token not yet traded, to its secret and its PIN.
        /// </summary>
        private readonly Dictionary<string, string[]> _requestTokens = new Dictionary<string, string[]>();
        private readonly Random                       _random        = new Random();

        /// <summary>
        /// Starts listening on TwitterUrl.
        /// </summary>
        public TwitterServer()
        {
            _listener.Prefixes.Add(_url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        #region Methods

        private static void Main()
        {
            using (new TwitterServer())
            {
                Console.WriteLine("Twitter stand-in listening on " + ConfigurationManager.AppSettings["TwitterUrl"]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Answers one request at a time until the listener closes.
        /// </summary>
        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                string endpoint = context.Request.Url.AbsolutePath.Substring(new Uri(_url).AbsolutePath.Length);
                string answer   = Answer(endpoint, context.Request);

                context.Response.StatusCode = answer != null ? 200 : endpoint == "oauth/authorize" ? 404 : 401;
                byte[] body = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The answer's body for an endpoint, or null where the request is refused.
        /// </summary>
        private string Answer(string endpoint, HttpListenerRequest request)
        {
            Dictionary<string, string> oauth = Regex.Matches(request.Headers["Authorization"] ?? "", "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
            string   token;
            string   verifier;
            string[] issued;

            if (endpoint == "oauth/authorize" && _requestTokens.TryGetValue(request.QueryString["oauth_token"] ?? "", out issued))
            {
                return "<html><body>You granted access. Enter this PIN in the application: <b>" + issued[1] + "</b></body></html>";
            }

            if (request.HttpMethod == "POST" && endpoint == "oauth/request_token" && IsSigned(endpoint, oauth, ""))
            {
                token                 = NewToken();
                _requestTokens[token] = new[] { NewToken(), _random.Next(1000000, 10000000).ToString() };

                return "oauth_token=" + token + "&oauth_token_secret=" + _requestTokens[token][0] + "&oauth_callback_confirmed=true";
            }

            if (request.HttpMethod == "POST" && endpoint == "oauth/access_token"
                && oauth.TryGetValue("oauth_token", out token) && _requestTokens.TryGetValue(token, out issued)
                && IsSigned(endpoint, oauth, issued[0]) && oauth.TryGetValue("oauth_verifier", out verifier) && verifier == issued[1])
            {
                _requestTokens.Remove(token);

                return "oauth_token=" + NewToken() + "&oauth_token_secret=" + NewToken();
            }

            return null;
        }

        /// <summary>
        /// Whether the consumer key is the configured one and oauth_signature is the HMAC-SHA1 signature
        /// of the other parameters (RFC 5849 3.4), keyed by the consumer secret and the token secret.
        /// </summary>
        private bool IsSigned(string endpoint, Dictionary<string, string> oauth, string tokenSecret)
        {
            string consumerKey;
            string signature;
            if (!oauth.TryGetValue("oauth_consumer_key", out consumerKey) || consumerKey != ConfigurationManager.AppSettings["TwitterConsumerKey"]
                || !oauth.TryGetValue("oauth_signature", out signature))
            {
                return false;
            }

            IEnumerable<string> pairs = oauth.Where(p => p.Key != "oauth_signature")
                .Select(p => new[] { Uri.EscapeDataString(p.Key), Uri.EscapeDataString(p.Value) })
                .OrderBy(p => p[0], StringComparer.Ordinal).Select(p => p[0] + "=" + p[1]);
            string text = "POST&" + Uri.EscapeDataString(_url + endpoint) + "&" + Uri.EscapeDataString(string.Join("&", pairs));
            string key  = Uri.EscapeDataString(ConfigurationManager.AppSettings["TwitterConsumerSecret"]) + "&" + Uri.EscapeDataString(tokenSecret);

            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))) == signature;
            }
        }

        /// <summary>
        /// A new random token or secret.
        /// </summary>
        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        #endregion Methods
    }
}
