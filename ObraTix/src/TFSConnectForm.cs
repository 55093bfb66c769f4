/*
 * Asks for a server URL and checks it before the dialog may close. The button's Tag holds its
 * state: a successful check stores the server in TFS and turns the button into Connect with
 * DialogResult OK, so the next click closes the dialog, and any URL edit reverts it to Check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;

namespace ObraTix
{
	public class TFSConnectForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Label label1;
		private TextBox TFSURL;
		private Button CheckNConnect;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel StatusLabel;

		public TeamFoundationServer TFS;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.TFSURL = new System.Windows.Forms.TextBox();
			this.CheckNConnect = new System.Windows.Forms.Button();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(98, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enter the TFS URL";
			// 
			// TFSURL
			// 
			this.TFSURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.TFSURL.Location = new System.Drawing.Point(16, 40);
			this.TFSURL.Name = "TFSURL";
			this.TFSURL.Size = new System.Drawing.Size(426, 20);
			this.TFSURL.TabIndex = 1;
			this.TFSURL.TextChanged += new System.EventHandler(this.TFSURL_TextChanged);
			// 
			// CheckNConnect
			// 
			this.CheckNConnect.Location = new System.Drawing.Point(190, 67);
			this.CheckNConnect.Name = "CheckNConnect";
			this.CheckNConnect.Size = new System.Drawing.Size(75, 23);
			this.CheckNConnect.TabIndex = 2;
			this.CheckNConnect.Text = "&Check";
			this.CheckNConnect.UseVisualStyleBackColor = true;
			this.CheckNConnect.Click += new System.EventHandler(this.CheckNConnect_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 103);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(454, 22);
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// StatusLabel
			// 
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(235, 17);
			this.StatusLabel.Text = "Enter a valid URL (i.e. \"HTTP://TFS01:8080\")";
			// 
			// TFSConnectForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(454, 125);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.CheckNConnect);
			this.Controls.Add(this.TFSURL);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TFSConnectForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Connect to a Team Foundation Server";
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		public TFSConnectForm()
		{
            InitializeComponent();
            CheckNConnect.Tag = "Check";
		}

        private void CheckNConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // A click in the Connect state does nothing here; the button's DialogResult closes
                // the form.
                if ((string)CheckNConnect.Tag == "Check")
                {
                    TFS = DirectTFSConnect(TFSURL.Text);

                    CheckNConnect.Tag = "Connect";
                    CheckNConnect.Text = "Connect";
                    CheckNConnect.DialogResult = DialogResult.OK;

                    StatusLabel.Text = "Connexion correct, click the Connect button";
                }
            }
            catch (Exception)
            {
                StatusLabel.Text = "Connexion failed, verify the URL...";
            }
        }

		/// <summary>
		/// Tries the current credentials first; if that fails it retries with a UI credentials
		/// provider that can prompt the user, and only the second failure is thrown, wrapped.
		/// </summary>
		static public TeamFoundationServer DirectTFSConnect(string url)
		{
			TeamFoundationServer TFS = null;
			try
			{
				TFS = TeamFoundationServerFactory.GetServer(url);
				TFS.EnsureAuthenticated();
			}
			catch (Exception)
			{
				try
				{
					TFS = TeamFoundationServerFactory.GetServer(url, new UICredentialsProvider());
					TFS.EnsureAuthenticated();
				}
				catch (Exception ex2)
				{
					throw new Exception("Connexion failed", ex2);
				}
			}
			return TFS;
		}

        private void TFSURL_TextChanged(object sender, EventArgs e)
        {
            // The chained assignment sets both Text and Tag back to Check; TFS keeps any server
            // found earlier.
            CheckNConnect.Tag = CheckNConnect.Text = "Check";
            CheckNConnect.DialogResult = DialogResult.None;
            StatusLabel.Text = "Enter a valid URL (i.e. \"HTTP://TFS01:8080\")";
        }
	}
}
