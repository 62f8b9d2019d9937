using System.ComponentModel;

namespace ReportDesigner.Forms.Connections
{
    partial class FrmConnections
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConnections));
            gcMain = new DevExpress.XtraGrid.GridControl();
            gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
            colConnectionName = new DevExpress.XtraGrid.Columns.GridColumn();
            colDatabaseName = new DevExpress.XtraGrid.Columns.GridColumn();
            colServerName = new DevExpress.XtraGrid.Columns.GridColumn();
            btnEdit = new DevExpress.XtraEditors.SimpleButton();
            btnAdd = new DevExpress.XtraEditors.SimpleButton();
            btnDelete = new DevExpress.XtraEditors.SimpleButton();
            btnExport = new DevExpress.XtraEditors.SimpleButton();
            btnImport = new DevExpress.XtraEditors.SimpleButton();
            ((ISupportInitialize)(gcMain)).BeginInit();
            ((ISupportInitialize)(gvMain)).BeginInit();
            SuspendLayout();
            // 
            // gcMain
            // 
            gcMain.Location = new System.Drawing.Point(12, 12);
            gcMain.MainView = gvMain;
            gcMain.Name = "gcMain";
            gcMain.Size = new System.Drawing.Size(776, 269);
            gcMain.TabIndex = 0;
            gcMain.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvMain });
            // 
            // gvMain
            // 
            gvMain.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colConnectionName, colDatabaseName, colServerName });
            gvMain.GridControl = gcMain;
            gvMain.Name = "gvMain";
            gvMain.OptionsBehavior.Editable = false;
            gvMain.OptionsView.ShowGroupPanel = false;
            gvMain.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colConnectionName, DevExpress.Data.ColumnSortOrder.Ascending) });
            // 
            // colConnectionName
            // 
            colConnectionName.Caption = "Connection name";
            colConnectionName.FieldName = "ConnectionName";
            colConnectionName.Name = "colConnectionName";
            colConnectionName.Visible = true;
            colConnectionName.VisibleIndex = 0;
            // 
            // colDatabaseName
            // 
            colDatabaseName.Caption = "Database name";
            colDatabaseName.FieldName = "DatabaseName";
            colDatabaseName.Name = "colDatabaseName";
            colDatabaseName.Visible = true;
            colDatabaseName.VisibleIndex = 1;
            // 
            // colServerName
            // 
            colServerName.Caption = "Server name";
            colServerName.FieldName = "ServerName";
            colServerName.Name = "colServerName";
            colServerName.Visible = true;
            colServerName.VisibleIndex = 2;
            // 
            // btnEdit
            // 
            btnEdit.Location = new System.Drawing.Point(12, 287);
            btnEdit.Name = "btnEdit";
            btnEdit.Size = new System.Drawing.Size(77, 23);
            btnEdit.TabIndex = 1;
            btnEdit.Text = "Edit";
            btnEdit.Click += btnEdit_Click;
            // 
            // btnAdd
            // 
            btnAdd.Location = new System.Drawing.Point(95, 287);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(77, 23);
            btnAdd.TabIndex = 2;
            btnAdd.Text = "Add";
            btnAdd.Click += btnAdd_Click;
            // 
            // btnDelete
            // 
            btnDelete.Location = new System.Drawing.Point(194, 287);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(77, 23);
            btnDelete.TabIndex = 3;
            btnDelete.Text = "Delete";
            btnDelete.Click += btnDelete_Click;
            // 
            // btnExport
            // 
            btnExport.Location = new System.Drawing.Point(628, 287);
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(77, 23);
            btnExport.TabIndex = 4;
            btnExport.Text = "Export";
            btnExport.Click += btnExport_Click;
            // 
            // btnImport
            // 
            btnImport.Location = new System.Drawing.Point(711, 287);
            btnImport.Name = "btnImport";
            btnImport.Size = new System.Drawing.Size(77, 23);
            btnImport.TabIndex = 5;
            btnImport.Text = "Import";
            btnImport.Click += btnImport_Click;
            // 
            // FrmConnections
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 322);
            Controls.Add(btnImport);
            Controls.Add(btnExport);
            Controls.Add(btnDelete);
            Controls.Add(btnAdd);
            Controls.Add(btnEdit);
            Controls.Add(gcMain);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmConnections";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Database connections";
            Load += FrmConnections_Load;
            Shown += FrmConnections_Shown;
            ((ISupportInitialize)(gcMain)).EndInit();
            ((ISupportInitialize)(gvMain)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraGrid.GridControl gcMain;
        private DevExpress.XtraGrid.Views.Grid.GridView gvMain;
        private DevExpress.XtraEditors.SimpleButton btnEdit;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnDelete;
        private DevExpress.XtraGrid.Columns.GridColumn colConnectionName;
        private DevExpress.XtraGrid.Columns.GridColumn colDatabaseName;
        private DevExpress.XtraGrid.Columns.GridColumn colServerName;
        private DevExpress.XtraEditors.SimpleButton btnExport;
        private DevExpress.XtraEditors.SimpleButton btnImport;
    }
}
