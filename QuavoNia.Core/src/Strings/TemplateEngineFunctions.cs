/*
 * Fills placeholders in a template string, or in a file's text, by plainly replacing each key with
 * its value.
 */
using System.Collections.Generic;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.FlowControl;

namespace QuavoNia.Core.Strings
{
	public static class TemplateEngineFunctions
	{
		public static string SetPlaceHolderValues(this string template, Dictionary<string, string> placeHolderValues)
		{
			var newString = template;
			foreach (var placeHolderValue in placeHolderValues)
			{
				// Keys are looked up in the original template, so a key that only appears after an
				// earlier replacement is left as is.
				template.Contains(placeHolderValue.Key).IfTrueThen(() =>
				{
					newString = newString.Replace(placeHolderValue.Key, placeHolderValue.Value);
				});
			}

			return newString;
		}


		public static string SetPlaceHolderValuesFromFileTemplate(
			this string fileName, Dictionary<string, string> placeHolderValues)
		{
			return fileName.FileNotExists() 
				? string.Empty 
				: fileName.ReadTextFromFile().SetPlaceHolderValues(placeHolderValues);
		}
	}
}
