using System;
using System.Windows.Forms;

namespace QuavoNia.WinForms.Progress
{
    /// <summary>
    /// Modeless progress window driven by ProgressData; its updates may come from worker threads.
    /// </summary>
    public partial class FrmProgress : Form
    {
        private ProgressData _progressData;

        public FrmProgress()
        {
            InitializeComponent();
        }

        public ProgressData ProgressData
        {
            set
            {
                _progressData = value;
                UpdateProgressBarMaximum();
            }
        }

        public void UpdateProgress()
        {
            // BeginInvoke, not Invoke: the caller holds ProgressData's lock, and waiting here for
            // the UI thread could deadlock when the UI thread also drives the progress.
            if (InvokeRequired)
            {
                if (!IsDisposed) BeginInvoke(new Action(UpdateProgress));
                return;
            }

            if (_progressData == null || IsDisposed) return;

            Text = _progressData.Caption;
            lblCaption.Text = _progressData.Caption;
            // The position is not range checked by ProgressData, so it is kept within the bar here.
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, _progressData.CurrentPosition));
        }

        public void UpdateProgressBarMaximum()
        {
            if (InvokeRequired)
            {
                if (!IsDisposed) BeginInvoke(new Action(UpdateProgressBarMaximum));
                return;
            }

            if (_progressData == null || IsDisposed) return;

            progressBar.Maximum = Math.Max(progressBar.Minimum, _progressData.MaxPosition);
            UpdateProgress();
        }
    }
}
