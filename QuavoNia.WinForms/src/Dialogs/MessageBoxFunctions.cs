/*
 * Wraps standard message boxes, the custom button prompt and the error form in extension methods
 * on strings and exceptions. Every dialog here is modal, so each call blocks until the user closes
 * it. The logging variants write the exception first and only then show it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using QuavoNia.Core.Logging;

namespace QuavoNia.WinForms.Dialogs
{
    public static class MessageBoxFunctions
    {
        public static void ShowInformationMessage(this string message)
        {
            MessageBox.Show(message, @"Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Only a Yes result gives Yes; any other dialog result gives No.
        /// </summary>
        public static YesNoResponse ShowAskYesNo(this string caption, string message) =>
            MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes
                ? YesNoResponse.Yes
                : YesNoResponse.No;

        public static object ShowUserButtonMessage(this string caption, string message, MessageBoxButton[] buttons) =>
            FrmMessagePromptFunctions.ShowUserButtonMessage(caption, message, buttons);

        public static void ShowErrorMessage(this string message)
        {
            MessageBox.Show(message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowErrorMessage(this Exception ex)
        {
            // The text comes from GetExceptionMessages rather than ex.Message.
            MessageBox.Show(ex.GetExceptionMessages(), @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        public static void LogAndShowErrorMessage(this Exception ex)
        {
            ex.LogException();
            ex.ShowErrorMessage();
        }

        /// <summary>
        /// Returns the same exception, so a caller can write throw ex.ShowExceptionDialog().
        /// </summary>
        public static Exception ShowExceptionDialog(this Exception ex)
        {
            using (var frmErrorMessage = new FrmErrorMessage())
            {
                frmErrorMessage.Exception = ex;
                frmErrorMessage.ShowDialog();
            }

            return ex;
        }

        /// <summary>
        /// All exceptions go into one dialog, one AppendLine entry each, through the string
        /// overload; an empty array opens it with empty text.
        /// </summary>
        public static void ShowExceptionDialog(this Exception[] exceptions)
        {
            var sb = new StringBuilder();
            foreach (var exception in exceptions) sb.AppendLine(exception.GetExceptionMessages());
            sb.ToString().ShowExceptionDialog();
        }

        public static void ShowExceptionDialog(this string errorMessage)
        {
            using (var frmErrorMessage = new FrmErrorMessage())
            {
                frmErrorMessage.ErrorMessage = errorMessage;
                frmErrorMessage.ShowDialog();
            }
        }

        /// <summary>
        /// The exception is logged before the dialog opens, so the log entry exists even while the
        /// dialog is still waiting on the user.
        /// </summary>
        public static Exception LogAndShowExceptionDialog(this Exception ex)
        {
            ex.LogException();
            ex.ShowExceptionDialog();
            return ex;
        }
    }
}
