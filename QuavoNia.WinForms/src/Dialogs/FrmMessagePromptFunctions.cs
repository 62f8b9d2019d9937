/*
 * Shows a modal prompt whose buttons come from the caller, then hands back the return value of the
 * button the user chose.
 */
namespace QuavoNia.WinForms.Dialogs
{
    public static class FrmMessagePromptFunctions
    {
        public static object ShowUserButtonMessage(string caption, string message, MessageBoxButton[] buttons)
        {
            using (var frm = new FrmMessagePrompt())
            {
                frm.Init(caption, message, buttons);
                frm.ShowDialog();
                // Result is read before the using block disposes the form.
                return frm.Result;
            }
        }
    }
}
