/*
 * Describes one caller-defined prompt button and the value it returns.
 */
namespace QuavoNia.WinForms.Dialogs
{
    public struct MessageBoxButton
    {
        public string Caption { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }
        public object ReturnValue { get; set; }
    }
}
