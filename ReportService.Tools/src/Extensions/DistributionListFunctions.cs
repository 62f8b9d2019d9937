/*
 * Splits a distribution list into entries on commas or semicolons; null, empty or whitespace-only
 * input gives an empty list instead of failing.
 */
using System.Collections.Generic;
using QuavoNia.Core.Strings;

namespace ReportService.Tools.Extensions
{
    public static class DistributionListFunctions
    {
        public static List<string> ExplodeDistributionList(this string distributionList) =>
            distributionList.IsNullOrWhiteSpace() ? new List<string>() :
                distributionList.ExplodeCommaSeparatedList();
    }
}
