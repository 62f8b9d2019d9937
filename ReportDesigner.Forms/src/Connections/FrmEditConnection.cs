/*
 * A fixed-size dialog whose five string properties have no fields of their own. Each property
 * reads or writes a text box, so values set before the dialog is shown appear in the fields, and
 * the text typed there is what the properties return.
 */
using DevExpress.XtraEditors;

namespace ReportDesigner.Forms.Connections
{
    /// <summary>
    /// Edits one connection's fields; the caller reads them back after OK.
    /// </summary>
    public partial class FrmEditConnection : XtraForm
    {
        public FrmEditConnection()
        {
            // Creates the text boxes that every property uses, so it must run before any property
            // is touched.
            InitializeComponent();
        }

        public string ConnectionName
        {
            get => txtConnectionName.Text;
            set => txtConnectionName.Text = value;
        }

        public string ServerName
        {
            get => txtServerName.Text;
            set => txtServerName.Text = value;
        }

        public string DatabaseName
        {
            get => txtDatabaseName.Text;
            set => txtDatabaseName.Text = value;
        }

        public string UserName
        {
            get => txtUserName.Text;
            set => txtUserName.Text = value;
        }

        public string Password
        {
            get => txtPassword.Text;
            set => txtPassword.Text = value;
        }
    }
}
