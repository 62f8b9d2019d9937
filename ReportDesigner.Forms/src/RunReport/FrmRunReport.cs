/*
 * Edits a RunReportDescriptor in a property grid, runs the report it describes, and saves or loads
 * it as a named configuration in the local database. The descriptor is built with default outputs
 * on Load and replaced when a configuration is loaded; the property grid edits that object in
 * place. Saving a configuration keeps the entity, so later saves update the same record. Before
 * each run and on Close, the current descriptor is also stored as JSON under a fixed key.
 */
using System;

using DevExpress.XtraEditors;
using Newtonsoft.Json;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Tools;
using QuavoNia.WinForms.Dialogs;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.RunReport;
using ReportService.Tools.Extensions;

namespace ReportDesigner.Forms.RunReport
{
    public partial class FrmRunReport : XtraForm
    {
        /// <summary>
        /// Stays null until a configuration is loaded or first saved; it decides between inserting
        /// and updating in SaveConfiguration.
        /// </summary>
        private RunReportConfiguration _runReportConfiguration;
        /// <summary>
        /// The object the property grid edits; every run, save and option store reads its current
        /// values.
        /// </summary>
        private RunReportDescriptor _runReportDescriptor;

        public FrmRunReport()
        {
            InitializeComponent();
        }

        private void FrmRunReport_Load(object sender, EventArgs e)
        {
            // The output descriptors are created up front so each appears in the property grid as
            // an expandable row; printing starts switched on.
            _runReportDescriptor = new RunReportDescriptor
                                   {
                                       EmailOutput = new EmailOutputDescriptor(),
                                       Print = true,
                                       PrintOutput = new PrintOutputDescriptor(),
                                       SaveToFileOutput = new SaveToFileOutputDescriptor()
                                   };

            SetSelectedObject(_runReportDescriptor);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // The current options are stored before the form closes.
            SaveReportOptions();
            Close();
        }

        private void btnRunReport_Click(object sender, EventArgs e)
        {
            RunReport();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveConfiguration();
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            LoadConfiguration();
        }

        private void DisableButtons()
        {
            SetButtonsEnabledState(false);
        }

        private void EnableButtons()
        {
            SetButtonsEnabledState(true);
        }

        private void SaveReportOptions()
        {
            // The JSON is stored under the same key each time, so only the latest options are
            // kept.
            KeyValueFunctions.SetKeyValue("last-run-report-options", RunReportDescriptorJson(_runReportDescriptor));
        }

        private void SetButtonsEnabledState(bool enabled)
        {
            btnClose.Enabled = enabled;
            btnRunReport.Enabled = enabled;
            btnSave.Enabled = enabled;
            btnLoad.Enabled = enabled;
        }

        private void SetSelectedObject(RunReportDescriptor reportDescriptor)
        {
            // Rows are generated from the descriptor's properties, and setting SelectedObject
            // again rebuilds them for a replaced descriptor.
            propertyGrid.AutoGenerateRows = true;
            propertyGrid.SelectedObject = reportDescriptor;
        }

        private void RunReport()
        {
            try
            {
                // Buttons stay disabled during the run and are re-enabled in finally, whether the
                // run succeeds or fails.
                DisableButtons();
                // Options are stored before running, so they are kept even if the run throws.
                SaveReportOptions();
                _runReportDescriptor.LogInfo("Run report");

                // Errors passed to the callback are shown to the user, and so are exceptions thrown
                // out of the call, which are also logged below.
                _runReportDescriptor.ExecuteRunReportDescriptor(true, error => error.ShowErrorMessage());
                _runReportDescriptor.LogInfo("SUCCESS");

                "Run complete.".ShowInformationMessage();
            }
            catch (Exception exception)
            {
                exception.LogException();
                _runReportDescriptor.LogInfo("FAILED. See error log.");
                exception.ShowErrorMessage();
            }
            finally
            {
                _runReportDescriptor.LogInfo("COMPLETE");
                EnableButtons();
            }
        }

        private string RunReportDescriptorJson(RunReportDescriptor runReportDescriptor) => JsonConvert.SerializeObject(runReportDescriptor);

        private void LoadConfiguration()
        {
            using (var frmLoadConfiguration = new FrmLoadReportConfiguration())
            {
                if (frmLoadConfiguration.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

                // Keeping the loaded entity makes a later Save update that record instead of
                // adding a new one.
                _runReportConfiguration = frmLoadConfiguration.RunReportConfiguration;
                // The stored Settings JSON becomes a new descriptor, which replaces the one in the
                // grid.
                _runReportDescriptor = _runReportConfiguration.Settings.Deserialize();
                SetSelectedObject(_runReportDescriptor);
            }
        }

        private void SaveConfiguration()
        {
            LocalDbContextFunctions
               .WrapInLocalDbContext(context =>
                                     {
                                         // On the first save a new entity is added and kept in the
                                         // field; afterwards it is attached, so its changed
                                         // properties are written as an update to the same row.
                                         if (_runReportConfiguration == null)
                                         {
                                             _runReportConfiguration = new RunReportConfiguration();
                                             context.RunReportConfigurations.Add(_runReportConfiguration);
                                         }
                                         else
                                             context.RunReportConfigurations.Attach(_runReportConfiguration);

                                         _runReportConfiguration.Description = _runReportDescriptor.Description;
                                         _runReportConfiguration.RequestId = _runReportDescriptor.RequestId.ToString();
                                         // Settings holds the same JSON that is stored as the
                                         // last-run options.
                                         _runReportConfiguration.Settings = RunReportDescriptorJson(_runReportDescriptor);
                                         context.SaveChanges();
                                     }, "");
        }

        private void FrmRunReport_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // With KeyPreview set, the form receives these keys before the focused control;
            // Ctrl+L, Ctrl+S and Ctrl+R do what the Load, Save and Run buttons do.
            if (e is { Control: true, KeyCode: System.Windows.Forms.Keys.L })
                LoadConfiguration();

            if (e is { Control: true, KeyCode: System.Windows.Forms.Keys.S })
                SaveConfiguration();

            if (e is { Control: true, KeyCode: System.Windows.Forms.Keys.R })
                RunReport();
        }
    }
}
