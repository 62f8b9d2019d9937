using System;
using System.Linq;

using DevExpress.XtraEditors;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.Tools.Extensions;

namespace ReportDesigner.Forms.RunReport
{
    /// <summary>
    /// Lists the saved run report configurations; OK hands back the focused one.
    /// </summary>
    public partial class FrmLoadReportConfiguration : XtraForm
    {
        public FrmLoadReportConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only when OK is pressed on a focused row.
        /// </summary>
        public RunReportConfiguration RunReportConfiguration { get; private set; }

        private void FrmLoadReportConfiguration_Shown(object sender, EventArgs e)
        {
            gcMain.DataSource = LoadRunReportConfigurations();
        }

        private static RunReportConfiguration[] LoadRunReportConfigurations() =>
            ReportExceptionHandlerFunctions
               .WrapInExceptionHandler(() => LocalDbContextFunctions
                                            .WrapInLocalDbContext(context => context.RunReportConfigurations.ToArray(), ""));

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With no row focused the dialog stays open, so the caller never gets a null
            // configuration with an OK result.
            RunReportConfiguration = (RunReportConfiguration)gvMain.GetFocusedRow();

            if (RunReportConfiguration != null)
                DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
