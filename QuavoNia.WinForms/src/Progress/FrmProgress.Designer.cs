using System.ComponentModel;

namespace QuavoNia.WinForms.Progress
{
    partial class FrmProgress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblCaption = new System.Windows.Forms.Label();
            progressBar = new System.Windows.Forms.ProgressBar();
            SuspendLayout();
            // 
            // lblCaption
            // 
            lblCaption.AutoEllipsis = true;
            lblCaption.Location = new System.Drawing.Point(12, 9);
            lblCaption.Name = "lblCaption";
            lblCaption.Size = new System.Drawing.Size(376, 20);
            lblCaption.TabIndex = 0;
            lblCaption.Text = "Progress";
            // 
            // progressBar
            // 
            progressBar.Location = new System.Drawing.Point(12, 32);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(376, 23);
            progressBar.TabIndex = 1;
            // 
            // FrmProgress
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(400, 67);
            Controls.Add(progressBar);
            Controls.Add(lblCaption);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProgress";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Progress";
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
