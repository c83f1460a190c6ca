using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using TweetSharp.Model;

namespace Prirador.Sharepoint.Activities.Net.Twitter
{
    /// <summary>
    /// Twitter's OAuth 1.0a PIN ("oob") flow, against the TwitterUrl of the application settings
    /// </summary>
    public static class TwitterUtility
    {
        /// <summary>
        /// Secret of the request token from GetAuthorizationUrl, which signs GetAccessToken.
        /// </summary>
        private static string _requestTokenSecret = "";

        #region Methods

        /// <summary>
        /// Gets a request token and returns the URL where the user grants access and reads the PIN.
        /// </summary>
        public static string GetAuthorizationUrl(ref string requestToken)
        {
            Dictionary<string, string> answer = Post("oauth/request_token", new Dictionary<string, string> { { "oauth_callback", "oob" } }, "");

            requestToken        = answer["oauth_token"];
            _requestTokenSecret = answer["oauth_token_secret"];

            return ConfigurationManager.AppSettings["TwitterUrl"] + "oauth/authorize?oauth_token=" + Encode(requestToken);
        }

        /// <summary>
        /// Trades the request token and the PIN the user read for an access token and its secret.
        /// </summary>
        public static OAuthToken GetAccessToken(string requestToken, string pin)
        {
            var parameters = new Dictionary<string, string> { { "oauth_token", requestToken }, { "oauth_verifier", pin } };
            Dictionary<string, string> answer = Post("oauth/access_token", parameters, _requestTokenSecret);

            return new OAuthToken { Token = answer["oauth_token"], TokenSecret = answer["oauth_token_secret"] };
        }

        /// <summary>
        /// POSTs to an endpoint with the parameters signed by HMAC-SHA1 (RFC 5849) in the Authorization
        /// header, and returns the form-encoded answer.
        /// </summary>
        private static Dictionary<string, string> Post(string endpoint, Dictionary<string, string> parameters, string tokenSecret)
        {
            string url = ConfigurationManager.AppSettings["TwitterUrl"] + endpoint;

            parameters["oauth_consumer_key"]     = ConfigurationManager.AppSettings["TwitterConsumerKey"];
            parameters["oauth_nonce"]            = Guid.NewGuid().ToString("N");
            parameters["oauth_signature_method"] = "HMAC-SHA1";
            parameters["oauth_timestamp"]        = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            parameters["oauth_version"]          = "1.0";

            string normalized = string.Join("&", parameters.OrderBy(p => Encode(p.Key), StringComparer.Ordinal).Select(p => Encode(p.Key) + "=" + Encode(p.Value)));
            string baseString = "POST&" + Encode(url) + "&" + Encode(normalized);
            string key        = Encode(ConfigurationManager.AppSettings["TwitterConsumerSecret"]) + "&" + Encode(tokenSecret);

            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
            {
                parameters["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }

            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "OAuth " + string.Join(", ", parameters.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));

                return client.UploadString(url, "").Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            }
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of a value, all but the unreserved characters (RFC 5849 3.6).
        /// </summary>
        private static string Encode(string value)
        {
            var encoded = new StringBuilder();

            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                encoded.Append(b < 128 && (char.IsLetterOrDigit((char)b) || "-._~".IndexOf((char)b) >= 0) ? ((char)b).ToString() : "%" + b.ToString("X2"));
            }

            return encoded.ToString();
        }

        #endregion Methods
    }
}
