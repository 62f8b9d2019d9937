using System.IO;
using System.Windows.Forms;

using Newtonsoft.Json;
using ReportService.LocalDataAccess.Models;
using ReportService.Tools.Extensions;

namespace ReportDesigner.Extensions
{
    public static class ExportConnectionFunctions
    {
        /// <summary>
        /// Writes the descriptor to a JSON file the user picks. User name and password are written
        /// as stored, still encrypted. A null descriptor (no focused row) does nothing.
        /// </summary>
        public static void Export(ReportSqlDataConnectionDescriptor descriptor)
        {
            if (descriptor == null)
                return;

            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Export connection";
                saveFileDialog.Filter = "Connection files (*.json)|*.json|All files (*.*)|*.*";
                saveFileDialog.DefaultExt = "json";

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                ReportExceptionHandlerFunctions
                   .WrapInExceptionHandler(() => File.WriteAllText(saveFileDialog.FileName, JsonConvert.SerializeObject(descriptor, Formatting.Indented)));
            }
        }
    }
}
