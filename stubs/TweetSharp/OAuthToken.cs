// Stands in for the TweetSharp library's OAuthToken: only the members WakTwitter reads.
namespace TweetSharp.Model
{
    /// <summary>
    /// An OAuth token and its secret
    /// </summary>
    public class OAuthToken
    {
        /// <summary>
        /// The token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The token's secret
        /// </summary>
        public string TokenSecret { get; set; }
    }
}
