using System.Windows.Forms;

namespace QuavoNia.WinForms.Dialogs
{
    /// <summary>
    /// Modal prompt with one button per MessageBoxButton; Result is the chosen button's ReturnValue.
    /// </summary>
    public partial class FrmMessagePrompt : Form
    {
        public FrmMessagePrompt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing the window without a click gives the cancel button's value, as Escape does;
        /// without a cancel button it stays null.
        /// </summary>
        public object Result { get; private set; }

        public void Init(string caption, string message, MessageBoxButton[] buttons)
        {
            Text = caption;
            lblMessage.Text = message;

            // The panel flows right to left, so the buttons are added in reverse to keep the
            // caller's order on screen.
            for (var i = buttons.Length - 1; i >= 0; i--)
            {
                var messageBoxButton = buttons[i];
                var button = new Button
                             {
                                 AutoSize = true,
                                 MinimumSize = new System.Drawing.Size(75, 23),
                                 Text = messageBoxButton.Caption
                             };
                button.Click += (sender, e) =>
                                {
                                    Result = messageBoxButton.ReturnValue;
                                    DialogResult = messageBoxButton.IsCancel ? DialogResult.Cancel : DialogResult.OK;
                                };
                pnlButtons.Controls.Add(button);

                if (messageBoxButton.IsDefault) AcceptButton = button;

                if (messageBoxButton.IsCancel)
                {
                    CancelButton = button;
                    Result = messageBoxButton.ReturnValue;
                }
            }

            if (AcceptButton is Control acceptButton) ActiveControl = acceptButton;
        }
    }
}
