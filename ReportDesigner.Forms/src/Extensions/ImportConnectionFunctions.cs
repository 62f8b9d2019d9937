using System.IO;
using System.Windows.Forms;

using Newtonsoft.Json;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.Tools.Extensions;

namespace ReportDesigner.Extensions
{
    public static class ImportConnectionFunctions
    {
        /// <summary>
        /// Reads a file written by ExportConnectionFunctions.Export and adds it as a new connection.
        /// The user name and password are kept as stored in the file, still encrypted.
        /// </summary>
        public static void Import()
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = "Import connection";
                openFileDialog.Filter = "Connection files (*.json)|*.json|All files (*.*)|*.*";

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                ReportExceptionHandlerFunctions
                   .WrapInExceptionHandler(() =>
                                           {
                                               var descriptor = JsonConvert.DeserializeObject<ReportSqlDataConnectionDescriptor>(File.ReadAllText(openFileDialog.FileName));
                                               // The exported Id belongs to the source database; a
                                               // zero Id lets the database assign a new one.
                                               descriptor.Id = 0;

                                               LocalDbContextFunctions
                                                  .WrapInLocalDbContext(context =>
                                                                        {
                                                                            context.ReportSqlDataConnectionDescriptors.Add(descriptor);
                                                                            context.SaveChanges();
                                                                        }, "");
                                           });
            }
        }
    }
}
