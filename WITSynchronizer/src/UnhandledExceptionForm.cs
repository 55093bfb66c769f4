namespace WITSynchronizer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows an exception that no code caught; the program goes on once it is closed.
    /// </summary>
    public class UnhandledExceptionForm : Form
    {
        private TextBox ExceptionText;
        private Button CloseButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnhandledExceptionForm"/> class.
        /// </summary>
        /// <param name="ex">The exception to show.</param>
        public UnhandledExceptionForm(Exception ex)
        {
            this.InitializeComponent();
            this.ExceptionText.Text = ex.ToString();
        }

        private void InitializeComponent()
        {
            this.ExceptionText = new System.Windows.Forms.TextBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ExceptionText
            // 
            this.ExceptionText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ExceptionText.Location = new System.Drawing.Point(12, 12);
            this.ExceptionText.Multiline = true;
            this.ExceptionText.Name = "ExceptionText";
            this.ExceptionText.ReadOnly = true;
            this.ExceptionText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.ExceptionText.Size = new System.Drawing.Size(460, 200);
            this.ExceptionText.TabIndex = 0;
            this.ExceptionText.WordWrap = false;
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseButton.Location = new System.Drawing.Point(397, 220);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "&Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            // 
            // UnhandledExceptionForm
            // 
            this.AcceptButton = this.CloseButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(484, 255);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.ExceptionText);
            this.MinimizeBox = false;
            this.Name = "UnhandledExceptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Work Item Synchronizer: an error occurred";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
