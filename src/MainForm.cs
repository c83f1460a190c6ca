/*
 * Runs a three-step OAuth exchange in a window. Clicking Request PIN gets an authorization URL
 * from TwitterUtility, which also fills _requestToken by reference, and tries to open that URL.
 * Clicking Request Tokens sends the stored request token and the typed PIN to get an access token;
 * its token and secret fill read-only boxes that can be copied together to the clipboard. Request
 * PIN must come first, because the shown code sets _requestToken only there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TweetSharp.Model;
using Prirador.Sharepoint.Activities.Net.Twitter;

namespace WakTwitter
{
    /// <summary>
    /// MainForm to manage Twitter Auth protocol
    /// </summary>
    public class MainForm : Form
    {
        private IContainer components;
        /// <summary>
        /// Shared between the two steps: written by btnGetPin_Click and read by btnGetTokens_Click,
        /// and null until a PIN is requested.
        /// </summary>
        protected string _requestToken;
        private Button btnCopyToClipboard;
        private Button btnGetPin;
        private Button btnGetTokens;
        private GroupBox groupBoxStep1;
        private GroupBox groupBoxStep2;
        private GroupBox groupBoxStep3;
        private Label label1;
        private Label label2;
        private TextBox textBoxPin;
        private TextBox textBoxSecretToken;
        private TextBox textBoxToken;
        private TextBox textBoxUrl;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        #region Event handlers

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            // Puts "Token:", the token, "Secret Token:" and the secret each on its own line,
            // separated by CRLF.
            Clipboard.SetText(string.Format("Token:\r\n{0}\r\nSecret Token:\r\n{1}", textBoxToken.Text, textBoxSecretToken.Text));
        }

        private void btnGetPin_Click(object sender, EventArgs e)
        {
            textBoxUrl.Text = TwitterUtility.GetAuthorizationUrl(ref _requestToken);

            // Open Link
            try
            {
                // Help.ShowHelp passes the URL to the system to open; any failure is ignored, and
                // the URL stays in the box to copy by hand.
                Help.ShowHelp(this, textBoxUrl.Text);
            }
            catch (Exception) {}
        }

        private void btnGetTokens_Click(object sender, EventArgs e)
        {
            // Sends the PIN box text exactly as typed, with no trimming or check that it is filled
            // in.
            OAuthToken accessToken = TwitterUtility.GetAccessToken(_requestToken, textBoxPin.Text);

            textBoxToken.Text       = accessToken.Token;
            textBoxSecretToken.Text = accessToken.TokenSecret;
        }

        #endregion Event handlers

        #region Methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            groupBoxStep1 = new GroupBox();
            btnGetPin = new Button();
            textBoxUrl = new TextBox();
            
            groupBoxStep2 = new GroupBox();
            btnGetTokens = new Button();
            textBoxPin = new TextBox();
            
            groupBoxStep3 = new GroupBox();
            btnCopyToClipboard = new Button();
            label2 = new Label();
            label1 = new Label();
            textBoxSecretToken = new TextBox();
            textBoxToken = new TextBox();
            
            groupBoxStep1.SuspendLayout();
            
            groupBoxStep2.SuspendLayout();
            
            groupBoxStep3.SuspendLayout();
            SuspendLayout();
            
            // groupBoxStep1
            groupBoxStep1.Controls.Add(btnGetPin);
            groupBoxStep1.Controls.Add(textBoxUrl);
            groupBoxStep1.Dock     = DockStyle.Top;
            groupBoxStep1.Location = new Point(3, 3);
            groupBoxStep1.Name     = "groupBoxStep1";
            groupBoxStep1.Size     = new Size(504, 82);
            
            groupBoxStep1.TabIndex = 0;
            
            groupBoxStep1.TabStop = false;
            groupBoxStep1.Text    = "Step 1. Open Authorization URL to grant Prirador Workflow Application Kit permission";
            
            // btnGetPin
            btnGetPin.Anchor   = AnchorStyles.Top | AnchorStyles.Right;
            btnGetPin.Location = new Point(362, 45);
            btnGetPin.Name     = "btnGetPin";
            btnGetPin.Size     = new Size(130, 23);
            
            btnGetPin.TabIndex = 1;
            
            btnGetPin.Text     = "Request PIN";
            btnGetPin.UseVisualStyleBackColor = true;
            btnGetPin.Click += btnGetPin_Click;
            
            // textBoxUrl
            textBoxUrl.Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxUrl.Location = new Point(12, 19);
            textBoxUrl.Name     = "textBoxUrl";
            textBoxUrl.ReadOnly = true;
            textBoxUrl.Size     = new Size(480, 20);
            
            textBoxUrl.TabIndex = 0;
            
            // groupBoxStep2
            groupBoxStep2.Controls.Add(btnGetTokens);
            groupBoxStep2.Controls.Add(textBoxPin);
            groupBoxStep2.Dock     = DockStyle.Top;
            groupBoxStep2.Location = new Point(3, 85);
            groupBoxStep2.Name     = "groupBoxStep2";
            groupBoxStep2.Size     = new Size(504, 81);
            
            groupBoxStep2.TabIndex = 1;
            
            groupBoxStep2.TabStop = false;
            
            groupBoxStep2.Text    = "Step 2. Set OAuth PIN";
            
            // btnGetTokens
            btnGetTokens.Anchor   = AnchorStyles.Top | AnchorStyles.Right;
            btnGetTokens.Location = new Point(362, 45);
            btnGetTokens.Name     = "btnGetTokens";
            btnGetTokens.Size     = new Size(130, 23);
            
            btnGetTokens.TabIndex = 2;
            
            btnGetTokens.Text     = "Request Tokens";
            btnGetTokens.UseVisualStyleBackColor = true;
            btnGetTokens.Click += btnGetTokens_Click;
            
            // textBoxPin
            textBoxPin.Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPin.Location = new Point(12, 19);
            textBoxPin.Name     = "textBoxPin";
            textBoxPin.Size     = new Size(480, 20);
            
            textBoxPin.TabIndex = 0;
            
            // groupBoxStep3
            groupBoxStep3.Controls.Add(btnCopyToClipboard);
            groupBoxStep3.Controls.Add(label2);
            groupBoxStep3.Controls.Add(label1);
            groupBoxStep3.Controls.Add(textBoxSecretToken);
            groupBoxStep3.Controls.Add(textBoxToken);
            
            groupBoxStep3.Dock     = DockStyle.Fill;
            groupBoxStep3.Location = new Point(3, 166);
            groupBoxStep3.Name     = "groupBoxStep3";
            groupBoxStep3.Size     = new Size(504, 167);
            
            groupBoxStep3.TabIndex = 2;
            
            groupBoxStep3.TabStop = false;
            groupBoxStep3.Text    = "Step 3. Copy Token and Token Secret";
            
            // btnCopyToClipboard
            btnCopyToClipboard.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            
            btnCopyToClipboard.Location = new Point(362, 119);
            btnCopyToClipboard.Name     = "btnCopyToClipboard";
            
            btnCopyToClipboard.Size      = new Size(130, 23);
            btnCopyToClipboard.TabIndex  = 5;
            btnCopyToClipboard.Text      = "Copy To Clipboard";
            btnCopyToClipboard.UseVisualStyleBackColor = true;
            btnCopyToClipboard.Click += btnCopyToClipboard_Click;
            
            // label2
            label2.AutoSize     = true;
            label2.Location     = new Point(12, 77);
            label2.Name         = "label2";
            label2.Size         = new Size(75, 13);
            label2.TabIndex     = 4;
            label2.Text         = "Secret Token:";
            
            // label1
            label1.AutoSize     = true;
            label1.Location     = new Point(12, 28);
            label1.Name         = "label1";
            label1.Size         = new Size(41, 13);
            label1.TabIndex     = 3;
            label1.Text         = "Token:";
            
            // textBoxSecretToken
            textBoxSecretToken.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxSecretToken.Location = new Point(12, 93);
            textBoxSecretToken.Name     = "textBoxSecretToken";
            textBoxSecretToken.ReadOnly = true;
            
            textBoxSecretToken.Size     = new Size(480, 20);
            textBoxSecretToken.TabIndex = 2;
            
            // textBoxToken
            textBoxToken.Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxToken.Location = new Point(12, 44);
            textBoxToken.Name     = "textBoxToken";
            textBoxToken.ReadOnly = true;
            textBoxToken.Size     = new Size(480, 20);
            
            textBoxToken.TabIndex = 1;
            
            // MainForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode       = AutoScaleMode.Font;
            ClientSize          = new Size(510, 336);
            Controls.Add(groupBoxStep3);
            Controls.Add(groupBoxStep2);
            Controls.Add(groupBoxStep1);
            Name    = "MainForm";
            Padding = new Padding(3);
            Text    = "Prirador Workflow Activities Kit Utility for Twitter OAuth";
            groupBoxStep1.ResumeLayout(false);

            groupBoxStep1.PerformLayout();
            
            groupBoxStep2.ResumeLayout(false);

            groupBoxStep2.PerformLayout();
            
            groupBoxStep3.ResumeLayout(false);
            groupBoxStep3.PerformLayout();
            
            ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
