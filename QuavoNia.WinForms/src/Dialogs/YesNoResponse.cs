/*
 * Two-valued answer that ShowAskYesNo returns to its callers.
 */
namespace QuavoNia.WinForms.Dialogs
{
    public enum YesNoResponse
    {
        Yes,No
    }
}
