using System;
using System.Windows.Forms;
using QuavoNia.Core.Logging;

namespace QuavoNia.WinForms.Dialogs
{
    /// <summary>
    /// Shows ErrorMessage, or when it is unset the messages of Exception and its inner exceptions.
    /// </summary>
    public partial class FrmErrorMessage : Form
    {
        private Exception _exception;
        private string _errorMessage;

        public FrmErrorMessage()
        {
            InitializeComponent();
        }

        public Exception Exception
        {
            set
            {
                _exception = value;
                ShowMessage();
            }
        }

        public string ErrorMessage
        {
            set
            {
                _errorMessage = value;
                ShowMessage();
            }
        }

        private void ShowMessage()
        {
            var message = string.IsNullOrEmpty(_errorMessage) ? _exception?.GetExceptionMessages() : _errorMessage;
            // A multi-line text box needs Windows line breaks; the messages may carry bare ones.
            txtMessage.Text = (message ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            txtMessage.Select(0, 0);
        }
    }
}
