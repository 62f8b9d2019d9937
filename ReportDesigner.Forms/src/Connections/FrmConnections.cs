/*
 * Shows the stored SQL connection descriptors in a read-only grid and adds, edits, deletes,
 * exports and imports them. The grid is filled when the form is first shown, and filled again
 * after adds, deletes and imports. Each database change runs in its own WrapInLocalDbContext call
 * and re-reads the row by Id instead of saving the object the grid holds. User name and password
 * are stored encrypted, decrypted only to fill the edit dialog, and encrypted again before saving.
 */
using System;
using System.Linq;

using DevExpress.XtraEditors;
using QuavoNia.Core.Tools;
using QuavoNia.WinForms.Dialogs;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.Tools.Extensions;

namespace ReportDesigner.Forms.Connections
{
    public partial class FrmConnections : XtraForm
    {
        public FrmConnections()
        {
            InitializeComponent();
        }

        private void FrmConnections_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The first query runs here, after the form is displayed, so the grid is empty until it
        /// returns.
        /// </summary>
        private void FrmConnections_Shown(object sender, EventArgs e)
        {
            ReloadData();
        }

        /// <summary>
        /// Assigning a new array rebinds the whole grid, so rows added or removed in the database
        /// appear.
        /// </summary>
        private void ReloadData()
        {
            gcMain.DataSource = LoadConnectionDescriptors();
        }

        /// <summary>
        /// ToArray runs the query inside the context wrapper, so the grid binds to a finished array
        /// rather than to a query that would run later.
        /// </summary>
        private static ReportSqlDataConnectionDescriptor[] LoadConnectionDescriptors() =>
            ReportExceptionHandlerFunctions
               .WrapInExceptionHandler(() => LocalDbContextFunctions
                                            .WrapInLocalDbContext(context => context.ReportSqlDataConnectionDescriptors.ToArray(), ""));

        private void btnEdit_Click(object sender, EventArgs e)
        {
            var descriptor = GetFocusedConnectionDescriptor();
            // Nothing is focused when the grid is empty, and a null would add a connection.
            if (descriptor == null)
                return;

            EditConnection(descriptor);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // A null descriptor makes EditConnection build a new descriptor and insert it rather
            // than update one.
            EditConnection(connectionDescriptor: null);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var descriptor = GetFocusedConnectionDescriptor();
            if (descriptor == null)
                return;

            var response = MessageBoxFunctions.ShowAskYesNo("Confirm", $"Delete connection '{descriptor.ConnectionName}' [ID:{descriptor.Id}].\r\n\r\nAre you sure?");

            // Only an explicit No stops the delete here.
            if (response == YesNoResponse.No)
                return;

            LocalDbContextFunctions
               .WrapInLocalDbContext(context =>
                                     {
                                         // The row is looked up again by Id because the grid's
                                         // object came from an earlier wrapper call; if it was
                                         // removed meanwhile, an error is shown and nothing is
                                         // deleted.
                                         var dbDescriptor = context.ReportSqlDataConnectionDescriptors.FirstOrDefault(a => a.Id == descriptor.Id);

                                         if (dbDescriptor == null)
                                         {
                                             $"Cannot find connection for ID:{descriptor.Id}"
                                                .ShowErrorMessage();
                                         }
                                         else
                                         {
                                             context.ReportSqlDataConnectionDescriptors.Remove(dbDescriptor);
                                             context.SaveChanges();
                                             // Reloading rebinds the grid so the deleted row
                                             // disappears.
                                             ReloadData();
                                         }
                                     }, "");
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            ReportDesigner.Extensions.ExportConnectionFunctions.Export(GetFocusedConnectionDescriptor());
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            ReportDesigner.Extensions.ImportConnectionFunctions.Import();
            // Imported connections only appear once the grid is refilled here.
            ReloadData();
        }

        /// <summary>
        /// Edits the given descriptor, or a new one when it is null, through FrmEditConnection,
        /// then writes the result to the database and updates the grid.
        /// </summary>
        private void EditConnection(ReportSqlDataConnectionDescriptor connectionDescriptor)
        {
            var isNew = connectionDescriptor == null;
            // A fresh descriptor supplies empty fields to the dialog and later stands in for the
            // grid row when its values are copied back.
            if (isNew) connectionDescriptor = new ReportSqlDataConnectionDescriptor();

            using (var frmEditConnection = new FrmEditConnection())
            {
                frmEditConnection.ConnectionName = connectionDescriptor.ConnectionName;
                frmEditConnection.DatabaseName = connectionDescriptor.DatabaseName;
                frmEditConnection.ServerName = connectionDescriptor.ServerName;
                // Stored user name and password are encrypted strings, so they are decrypted
                // before being shown for editing.
                frmEditConnection.UserName = PasswordEncryptor.DecryptString(connectionDescriptor.UserName);
                frmEditConnection.Password = PasswordEncryptor.DecryptString(connectionDescriptor.Password);

                // Cancel returns before any database access, so nothing changes; any other result
                // saves.
                if (frmEditConnection.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

                LocalDbContextFunctions
                   .WrapInLocalDbContext(context =>
                                         {
                                             // A new entity is created for inserts; for edits the
                                             // stored row is re-read by Id, and null means it was
                                             // deleted meanwhile.
                                             var dbDescriptor = isNew ? new ReportSqlDataConnectionDescriptor() : context.ReportSqlDataConnectionDescriptors.FirstOrDefault(a => a.Id == connectionDescriptor.Id);

                                             if (dbDescriptor == null)
                                             {
                                                 $"Cannot find connection for ID:{connectionDescriptor.Id}"
                                                    .ShowErrorMessage();
                                             }
                                             else
                                             {
                                                 dbDescriptor.ConnectionName = frmEditConnection.ConnectionName;
                                                 dbDescriptor.DatabaseName = frmEditConnection.DatabaseName;
                                                 dbDescriptor.ServerName = frmEditConnection.ServerName;
                                                 // The dialog does not edit the type, so it comes
                                                 // from the original descriptor: a new one has none
                                                 // and gets "MSSqlServer", while an existing one
                                                 // keeps the type loaded into the grid.
                                                 dbDescriptor.DatabaseType = connectionDescriptor.DatabaseType ?? "MSSqlServer";
                                                 dbDescriptor.UserName = PasswordEncryptor.EncryptString(frmEditConnection.UserName);
                                                 dbDescriptor.Password = PasswordEncryptor.EncryptString(frmEditConnection.Password);

                                                 // Only new rows need Add; an existing row was read
                                                 // through the context, so changing its properties is
                                                 // enough for SaveChanges.
                                                 if(isNew)
                                                    context.ReportSqlDataConnectionDescriptors.Add(dbDescriptor);
                                                 
                                                 context.SaveChanges();
                                                 // Values are copied back onto the grid's object so
                                                 // an edit shows without another query; user name and
                                                 // password are copied still encrypted, the same form
                                                 // the grid loaded.
                                                 connectionDescriptor.ConnectionName = dbDescriptor.ConnectionName;
                                                 connectionDescriptor.DatabaseName = dbDescriptor.DatabaseName;
                                                 connectionDescriptor.ServerName = dbDescriptor.ServerName;
                                                 connectionDescriptor.UserName = dbDescriptor.UserName;
                                                 connectionDescriptor.Password = dbDescriptor.Password;

                                                 // A new descriptor is not in the grid's array, so
                                                 // the grid is refilled; for an edit, redrawing the
                                                 // existing rows is enough.
                                                 if (isNew)
                                                     ReloadData();
                                                 else
                                                     gvMain.RefreshData();
                                             }
                                         }, "");
            }
        }

        /// <summary>
        /// Yields null when no row is focused, such as when the grid is empty.
        /// </summary>
        private ReportSqlDataConnectionDescriptor GetFocusedConnectionDescriptor() => (ReportSqlDataConnectionDescriptor)gvMain.GetFocusedRow();
    }
}
