using System.ComponentModel;

namespace ReportDesigner.Forms.Connections
{
    partial class FrmEditConnection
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
            lblConnectionName = new System.Windows.Forms.Label();
            txtConnectionName = new System.Windows.Forms.TextBox();
            lblServerName = new System.Windows.Forms.Label();
            txtServerName = new System.Windows.Forms.TextBox();
            lblDatabaseName = new System.Windows.Forms.Label();
            txtDatabaseName = new System.Windows.Forms.TextBox();
            lblUserName = new System.Windows.Forms.Label();
            txtUserName = new System.Windows.Forms.TextBox();
            lblPassword = new System.Windows.Forms.Label();
            txtPassword = new System.Windows.Forms.TextBox();
            btnOk = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            SuspendLayout();
            // 
            // lblConnectionName
            // 
            lblConnectionName.AutoSize = true;
            lblConnectionName.Location = new System.Drawing.Point(12, 18);
            lblConnectionName.Name = "lblConnectionName";
            lblConnectionName.Size = new System.Drawing.Size(90, 13);
            lblConnectionName.TabIndex = 0;
            lblConnectionName.Text = "Connection name";
            // 
            // txtConnectionName
            // 
            txtConnectionName.Location = new System.Drawing.Point(110, 15);
            txtConnectionName.Name = "txtConnectionName";
            txtConnectionName.Size = new System.Drawing.Size(262, 20);
            txtConnectionName.TabIndex = 1;
            // 
            // lblServerName
            // 
            lblServerName.AutoSize = true;
            lblServerName.Location = new System.Drawing.Point(12, 46);
            lblServerName.Name = "lblServerName";
            lblServerName.Size = new System.Drawing.Size(90, 13);
            lblServerName.TabIndex = 2;
            lblServerName.Text = "Server name";
            // 
            // txtServerName
            // 
            txtServerName.Location = new System.Drawing.Point(110, 43);
            txtServerName.Name = "txtServerName";
            txtServerName.Size = new System.Drawing.Size(262, 20);
            txtServerName.TabIndex = 3;
            // 
            // lblDatabaseName
            // 
            lblDatabaseName.AutoSize = true;
            lblDatabaseName.Location = new System.Drawing.Point(12, 74);
            lblDatabaseName.Name = "lblDatabaseName";
            lblDatabaseName.Size = new System.Drawing.Size(90, 13);
            lblDatabaseName.TabIndex = 4;
            lblDatabaseName.Text = "Database name";
            // 
            // txtDatabaseName
            // 
            txtDatabaseName.Location = new System.Drawing.Point(110, 71);
            txtDatabaseName.Name = "txtDatabaseName";
            txtDatabaseName.Size = new System.Drawing.Size(262, 20);
            txtDatabaseName.TabIndex = 5;
            // 
            // lblUserName
            // 
            lblUserName.AutoSize = true;
            lblUserName.Location = new System.Drawing.Point(12, 102);
            lblUserName.Name = "lblUserName";
            lblUserName.Size = new System.Drawing.Size(90, 13);
            lblUserName.TabIndex = 6;
            lblUserName.Text = "User name";
            // 
            // txtUserName
            // 
            txtUserName.Location = new System.Drawing.Point(110, 99);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new System.Drawing.Size(262, 20);
            txtUserName.TabIndex = 7;
            // 
            // lblPassword
            // 
            lblPassword.AutoSize = true;
            lblPassword.Location = new System.Drawing.Point(12, 130);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(90, 13);
            lblPassword.TabIndex = 8;
            lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(110, 127);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(262, 20);
            txtPassword.TabIndex = 9;
            // 
            // btnOk
            // 
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(216, 163);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 10;
            btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(297, 163);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 11;
            btnCancel.Text = "Cancel";
            // 
            // FrmEditConnection
            // 
            AcceptButton = btnOk;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 198);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(txtConnectionName);
            Controls.Add(lblConnectionName);
            Controls.Add(txtServerName);
            Controls.Add(lblServerName);
            Controls.Add(txtDatabaseName);
            Controls.Add(lblDatabaseName);
            Controls.Add(txtUserName);
            Controls.Add(lblUserName);
            Controls.Add(txtPassword);
            Controls.Add(lblPassword);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmEditConnection";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Connection";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblConnectionName;
        private System.Windows.Forms.TextBox txtConnectionName;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.Label lblDatabaseName;
        private System.Windows.Forms.TextBox txtDatabaseName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}
