/*
 * Copies every key/value pair from an import file into system options, printing each pair before
 * it is written. A missing file throws before any output.
 */
using System;
using System.IO;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Strings;
using QuavoNia.Core.DataAccess;
using ReportService.Utilities.Extensions;

namespace ReportService.ReportTools.Import
{
	public static class ImportSystemOptionsFunctions
	{
		public static void ImportSystemOptions(this string systemOptionsImportFileName)
		{
			if (!File.Exists(systemOptionsImportFileName)) throw new Exception($"Import file '{systemOptionsImportFileName}' not found.");

			PrintFunctions.PrintHeading("Import System Options");
			KeyValueFileFunctions.ForEachKeyValuePair(systemOptionsImportFileName, pair =>
			{
				PrintFunctions.PrintText($"{pair.Key}: {pair.Value}");
				// Each pair is stored as soon as it is read, so a failure part-way leaves the
				// earlier pairs in place.
				KeyValueFunctions.SetKeyValue(pair.Key, pair.Value);
			});
		}		
	}
}
