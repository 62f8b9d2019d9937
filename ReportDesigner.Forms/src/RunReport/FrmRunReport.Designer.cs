using System.ComponentModel;

namespace ReportDesigner.Forms.RunReport
{
    partial class FrmRunReport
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRunReport));
            btnRunReport = new DevExpress.XtraEditors.SimpleButton();
            propertyGrid = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            propertyDescriptionControl = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            btnSave = new DevExpress.XtraEditors.SimpleButton();
            btnLoad = new DevExpress.XtraEditors.SimpleButton();
            ((ISupportInitialize)(propertyGrid)).BeginInit();
            SuspendLayout();
            // 
            // btnRunReport
            // 
            btnRunReport.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnRunReport.Location = new System.Drawing.Point(12, 518);
            btnRunReport.Name = "btnRunReport";
            btnRunReport.Size = new System.Drawing.Size(75, 23);
            btnRunReport.TabIndex = 1;
            btnRunReport.Text = "Run";
            btnRunReport.ToolTip = "Run report (Ctrl+R)";
            btnRunReport.Click += btnRunReport_Click;
            // 
            // propertyGrid
            // 
            propertyGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            propertyGrid.Location = new System.Drawing.Point(12, 12);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Padding = new System.Windows.Forms.Padding(5);
            propertyGrid.Size = new System.Drawing.Size(591, 394);
            propertyGrid.TabIndex = 0;
            // 
            // propertyDescriptionControl
            // 
            propertyDescriptionControl.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            propertyDescriptionControl.Location = new System.Drawing.Point(12, 413);
            propertyDescriptionControl.Name = "propertyDescriptionControl";
            propertyDescriptionControl.PropertyGrid = propertyGrid;
            propertyDescriptionControl.Size = new System.Drawing.Size(591, 98);
            propertyDescriptionControl.TabIndex = 2;
            propertyDescriptionControl.TabStop = false;
            // 
            // btnClose
            // 
            btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnClose.Location = new System.Drawing.Point(528, 518);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(75, 23);
            btnClose.TabIndex = 4;
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;
            // 
            // btnSave
            // 
            btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnSave.Location = new System.Drawing.Point(93, 518);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(85, 23);
            btnSave.TabIndex = 2;
            btnSave.Text = "Save";
            btnSave.ToolTip = "Save configuration (Ctrl+S)";
            btnSave.Click += btnSave_Click;
            // 
            // btnLoad
            // 
            btnLoad.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnLoad.Location = new System.Drawing.Point(184, 518);
            btnLoad.Name = "btnLoad";
            btnLoad.Size = new System.Drawing.Size(85, 23);
            btnLoad.TabIndex = 3;
            btnLoad.Text = "Load";
            btnLoad.ToolTip = "Load configuration (Ctrl+L)";
            btnLoad.Click += btnLoad_Click;
            // 
            // FrmRunReport
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(615, 552);
            Controls.Add(btnLoad);
            Controls.Add(btnSave);
            Controls.Add(btnClose);
            Controls.Add(propertyDescriptionControl);
            Controls.Add(propertyGrid);
            Controls.Add(btnRunReport);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MinimizeBox = false;
            Name = "FrmRunReport";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Run Report";
            Load += FrmRunReport_Load;
            KeyUp += FrmRunReport_KeyUp;
            ((ISupportInitialize)(propertyGrid)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnRunReport;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGrid;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.SimpleButton btnSave;
        private DevExpress.XtraEditors.SimpleButton btnLoad;
    }
}
