/*
 * Fills {param:Name} placeholders in a template, first with the built-in timestamp token and then
 * with each report parameter's value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ReportService.Api.Models;

namespace ReportService.ReportTools.RunReport
{
	public static class ReportParameterReplacementTokensFunctions
	{
		private class SystemTokenProvider
		{
			public string Token { get; }
			public Func<string> ValueProvider { get; }

			public SystemTokenProvider(string token, Func<string> valueProvider)
			{
				Token = token;
				ValueProvider = valueProvider;
			}
		}

		public static string MergeTokens(List<ReportParameter> reportParameters, string template)
		{
			// Null or whitespace-only input becomes empty. A template with no {param:...} inside a
			// single line is returned unchanged.
			template = string.IsNullOrWhiteSpace(template) ? string.Empty : template;
			if (Regex.IsMatch(template, @"\{param:.*\}") is false)
			{
				return template;
			}

			// The timestamp is local time in yyyyMMdd_HHmmss form and is replaced before the
			// parameters, so a parameter named timestamp never reaches that placeholder.
			SystemTokenProvider[] providers =
			{
				new SystemTokenProvider("{param:timestamp}", () => $"{DateTime.Now:yyyyMMdd_HHmmss}")
			};
			foreach (SystemTokenProvider provider in providers)
			{
				template = template.Replace(provider.Token, provider.ValueProvider());
			}

			foreach (ReportParameter reportParameter in reportParameters)
			{
				// This is a plain ordinal, case-sensitive replace: Name Region with Value East
				// turns R_{param:Region} into R_East. Placeholders with no matching parameter stay
				// in the text.
				template = template.Replace($"{{param:{reportParameter.Name}}}", reportParameter.Value);
			}

			return template;
		}
	}
}
