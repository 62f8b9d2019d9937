/*
 * Holds the maximum and current position for one progress window and pushes every change to that
 * window. Each update takes a shared lock, changes the numbers and then asks the form to redraw.
 * The public delegates are filled in by NewProgressData.
 */
using System;
using System.Windows.Forms;

namespace QuavoNia.WinForms.Progress
{
    public class ProgressData
    {
        internal readonly Form Form;
        /// <summary>
        /// The cast only works because NewProgressData always passes a FrmProgress.
        /// </summary>
        private FrmProgress ProgressForm => (FrmProgress) Form;
        public string Caption { get; set; } = "Progress";
        /// <summary>
        /// Static, so updates to every ProgressData instance take the same lock, not just those of
        /// one window.
        /// </summary>
        private static readonly object LockObject = new object();
        internal int MaxPosition;
        internal int CurrentPosition = 0;
        public Action<int> IncrementCurrentPosition { get; internal set; }
        public Action<int> SetMaxPosition { get; internal set; }
        public Action<int> SetCurrentPosition { get; internal set; }
        public Action CloseProgressWindow { get; internal set; }
        
        internal ProgressData(Form form)
        {
            Form = form;
        }

        internal void incrementCurrentPosition(int delta)
        {
            lock (LockObject)
            {
                CurrentPosition += delta;
                // Going past the maximum wraps to zero rather than clamping; max 10, current 8,
                // delta 5 gives 13, which resets to 0. Landing exactly on the maximum is kept.
                if (CurrentPosition > MaxPosition)
                {
                    CurrentPosition = 0;
                }
                ProgressForm.UpdateProgress();                
            }
        }
        
        internal void setMaxPosition(int newMaxPosition)
        {
            lock (LockObject)
            {
                MaxPosition = newMaxPosition;
                ProgressForm.UpdateProgressBarMaximum();                                   
            }
        }

        internal void setCurrentPosition(int newCurrentPosition)
        {
            lock (LockObject)
            {
                // No range check here, unlike incrementCurrentPosition.
                CurrentPosition = newCurrentPosition; 
                ProgressForm.UpdateProgress();
            }
        }
    }
}
