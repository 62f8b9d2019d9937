// Stand-in for DevExpress (XtraEditors): a plain Form and a Button with a tool tip.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class SimpleButton : Button
    {
        private ToolTip _toolTip;
        private string _toolTipText;

        /// <summary>Text shown in a tool tip while the pointer rests on the button.</summary>
        public string ToolTip
        {
            get => _toolTipText;
            set
            {
                _toolTipText = value;
                if (_toolTip == null) _toolTip = new ToolTip();
                _toolTip.SetToolTip(this, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip?.Dispose();
            base.Dispose(disposing);
        }
    }
}
