/*
 * Creates a progress window with its data and opens it without blocking the caller. The caller
 * then drives it through the delegates on the returned ProgressData.
 */
using System;

namespace QuavoNia.WinForms.Progress
{
    public static class ProgressWindowFunctions
    {
        public static ProgressData NewProgressData(this string caption,
            int maxPosition, int startingPosition)
        {
            var form = new FrmProgress();
            // The initializer sets the positions directly, so the form is not updated and
            // startingPosition is not checked against maxPosition.
            var progressData = new ProgressData(form)
            {
                Caption = caption,
                MaxPosition = maxPosition,
                CurrentPosition = startingPosition
            };
            progressData.IncrementCurrentPosition = IncrementCurrentPosition(progressData);
            progressData.SetMaxPosition = SetMaxPosition(progressData);
            progressData.SetCurrentPosition = SetCurrentPosition(progressData);
            progressData.CloseProgressWindow = CloseProgressWindow(progressData);
            // The delegates and form.ProgressData are set before Show, so they are in place when
            // the form appears.
            form.ProgressData = progressData;
            form.Show();
            return progressData;
        }

        private static Action<int> IncrementCurrentPosition(this ProgressData progressData) =>
            progressData.incrementCurrentPosition;

        private static Action<int> SetMaxPosition(this ProgressData progressData) =>
            progressData.setMaxPosition;

        private static Action<int> SetCurrentPosition(this ProgressData progressData) =>
            progressData.setCurrentPosition;

        /// <summary>
        /// The lambda captures progressData, so closing acts on the form that instance was built
        /// with.
        /// </summary>
        private static Action CloseProgressWindow(this ProgressData progressData) =>
            () => { progressData.Form.Close(); };
    }
}
