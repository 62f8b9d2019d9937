/*
 * Drives the message dialogs and the progress window without a user. WhileShown starts a WinForms
 * timer, then calls the blocking show method; the modal loop keeps processing timer ticks on this
 * thread, so the tick finds the visible form and hands it to the test's action. ControlsOf walks
 * the form's control tree to find buttons, text boxes and the progress bar. The progress test
 * opens its window without blocking and checks the bar directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuavoNia.WinForms.Dialogs;
using QuavoNia.WinForms.Progress;
using Xunit;

namespace ReportService.Tests.Library
{
    // 003 message dialogs and progress window, driven without a user: a WinForms timer finds the
    // modal form once it is shown and clicks or reads it (run under xvfb-run).
    public class WinFormsDialogTests
    {
        private static IEnumerable<T> ControlsOf<T>(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(ControlsOf<T>(c)));

        // Runs show (which blocks in a modal dialog) and applies act to the TForm it opens; the
        // form is closed after 15 seconds if act did not close it.
        private static T WhileShown<TForm, T>(Func<T> show, Action<TForm> act) where TForm : Form
        {
            var deadline = DateTime.Now.AddSeconds(15);
            var acted = false;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Ticks before the dialog is visible find no form and return without doing
                    // anything.
                    var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    if (DateTime.Now > deadline) form.Close();
                    else if (!acted) { acted = true; act(form); }
                };
                timer.Start();
                // show blocks in the modal loop, and the timer is disposed only once show has
                // returned.
                return show();
            }
        }

        /// <summary>
        /// Retry is the default button and Cancel the cancel button; Ignore returns the int 7, not
        /// a string.
        /// </summary>
        private static readonly MessageBoxButton[] Buttons =
        {
            new MessageBoxButton { Caption = "Retry", IsDefault = true, ReturnValue = "retry" },
            new MessageBoxButton { Caption = "Ignore", ReturnValue = 7 },
            new MessageBoxButton { Caption = "Cancel", IsCancel = true, ReturnValue = "cancel" }
        };

        [Theory]
        [InlineData("Ignore", 7)]
        [InlineData("Cancel", "cancel")]
        [InlineData(null, "cancel")]
        public void UserButtonMessage_ReturnsTheClickedButtonsValue_ClosingGivesTheCancelValue(string click, object expected)
        {
            string caption = null, order = null;
            var result = WhileShown<FrmMessagePrompt, object>(
                () => "Report failed".ShowUserButtonMessage("The printer is offline.", Buttons),
                form =>
                {
                    caption = form.Text;
                    order = string.Join(",", ControlsOf<Button>(form).OrderBy(b => b.Left).Select(b => b.Text));
                    // Closing the form without a click must give the cancel button's value.
                    if (click == null) form.Close();
                    else ControlsOf<Button>(form).Single(b => b.Text == click).PerformClick();
                });

            Assert.Equal(expected, result);
            Assert.Equal("Report failed", caption);
            // The buttons are laid out left to right in the order given.
            Assert.Equal("Retry,Ignore,Cancel", order);
        }

        [Fact]
        public void ExceptionDialog_ShowsTheExceptionChain_OrTheGivenMessage()
        {
            string shown = null;
            void Read(FrmErrorMessage form)
            {
                // The dialog holds exactly one text box, which holds the shown text.
                shown = ControlsOf<TextBox>(form).Single().Text;
                form.Close();
            }

            var ex = new Exception("Report failed", new InvalidOperationException("Printer offline"));
            Assert.Same(ex, WhileShown<FrmErrorMessage, Exception>(ex.ShowExceptionDialog, Read));
            // Each message in the exception chain is followed by "\r\n", and ShowExceptionDialog
            // returns the same exception it was given.
            Assert.Equal("Report failed\r\nPrinter offline\r\n", shown);

            WhileShown<FrmErrorMessage, bool>(() => { "Only this\ntext".ShowExceptionDialog(); return true; }, Read);
            // For plain text, "\n" becomes "\r\n" and no line break is added at the end.
            Assert.Equal("Only this\r\ntext", shown);
        }

        [Fact]
        public void ProgressWindow_FollowsPositionUpdates_WrapsPastTheMaximum_AndCloses()
        {
            // NewProgressData opens the window without blocking, so the form is already listed in
            // OpenForms.
            var progress = "Copying reports".NewProgressData(10, 0);
            var form = Application.OpenForms.OfType<FrmProgress>().Single();
            var bar = ControlsOf<ProgressBar>(form).Single();
            Assert.Equal(10, bar.Maximum);

            progress.IncrementCurrentPosition(4);
            Assert.Equal(4, bar.Value);
            Assert.Equal("Copying reports", form.Text);

            progress.IncrementCurrentPosition(7);
            // 4 + 7 = 11 passes the maximum of 10, and the bar goes back to 0 instead of stopping
            // at 10 or showing the remainder 1.
            Assert.Equal(0, bar.Value);

            progress.SetMaxPosition(20);
            progress.SetCurrentPosition(15);
            Assert.Equal(20, bar.Maximum);
            Assert.Equal(15, bar.Value);

            // Updates from a worker thread reach the bar through the form's message queue.
            Task.Run(() => progress.IncrementCurrentPosition(2)).Wait();
            // 15 + 2 = 17. The worker's update is queued to the form, so DoEvents pumps messages
            // until the bar shows it.
            Assert.True(TestEnvironment.WaitFor(() => { Application.DoEvents(); return bar.Value == 17; }, 10));

            progress.CloseProgressWindow();
            // Closing disposes the form and removes it from OpenForms.
            Assert.True(form.IsDisposed);
            Assert.Empty(Application.OpenForms.OfType<FrmProgress>());
        }
    }
}
