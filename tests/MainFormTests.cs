using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TwitterStub;
using Xunit;

namespace WakTwitter.Tests
{
    /// <summary>
    /// The form's three steps, clicked through against the Twitter stand-in on the configured TwitterUrl
    /// </summary>
    public class MainFormTests : IClassFixture<TwitterServer>, IDisposable
    {
        private readonly MainForm _form = new MainForm();

        /// <summary>
        /// Shows the form, as Program does, so that its buttons can be clicked.
        /// </summary>
        public MainFormTests()
        {
            _form.Show();
        }

        /// <summary>
        /// Closes the form.
        /// </summary>
        public void Dispose()
        {
            _form.Dispose();
        }

        #region Tests

        [Fact]
        public void RequestPinShowsTheAuthorizationUrlOfAnIssuedToken()
        {
            string pin = RequestPin();

            Assert.Matches("^" + Regex.Escape(ConfigurationManager.AppSettings["TwitterUrl"] + "oauth/authorize?oauth_token=") + "\\w+$", Box("textBoxUrl").Text);
            Assert.Matches("^\\d+$", pin);
        }

        [Fact]
        public void RequestTokensTradesThePinForAnAccessTokenAndSecret()
        {
            Box("textBoxPin").Text = RequestPin();
            Click("btnGetTokens");

            Assert.NotEmpty(Box("textBoxToken").Text);
            Assert.NotEmpty(Box("textBoxSecretToken").Text);
            // The access token is a new token, not the request token shown in the URL.
            Assert.False(Box("textBoxUrl").Text.EndsWith("=" + Box("textBoxToken").Text));
        }

        [Fact]
        public void RequestTokensWithAWrongPinThrowsAndLeavesTheTokensEmpty()
        {
            Box("textBoxPin").Text = RequestPin() + "0";

            var error = Assert.Throws<WebException>(() => Click("btnGetTokens"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
            // The form must leave the token boxes unfilled when the access-token call throws.
            Assert.Empty(Box("textBoxToken").Text);
            Assert.Empty(Box("textBoxSecretToken").Text);
        }

        [Fact]
        public void CopyToClipboardCopiesTheTokenAndSecret()
        {
            Box("textBoxToken").Text       = "token";
            Box("textBoxSecretToken").Text = "secret";
            Click("btnCopyToClipboard");

            Assert.Equal("Token:\r\ntoken\r\nSecret Token:\r\nsecret", Clipboard.GetText());
        }

        #endregion Tests

        #region Methods

        /// <summary>
        /// Clicks Request PIN and reads the PIN off the authorization page, as a user does.
        /// </summary>
        private string RequestPin()
        {
            Click("btnGetPin");

            using (var client = new WebClient())
            {
                // The authorize page shows the PIN inside <b> after the word "PIN". An unknown
                // token gives a 404 and a WebException instead.
                return Regex.Match(client.DownloadString(Box("textBoxUrl").Text), "PIN[^<]*<b>(\\d*)</b>").Groups[1].Value;
            }
        }

        private TextBox Box(string name)
        {
            // The true argument searches nested containers too, and Single throws unless exactly
            // one control has the name.
            return (TextBox)_form.Controls.Find(name, true).Single();
        }

        private void Click(string name)
        {
            ((Button)_form.Controls.Find(name, true).Single()).PerformClick();
        }

        #endregion Methods
    }
}
