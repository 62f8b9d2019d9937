using System;

namespace ReportService.Tools.Extensions
{
    public static class CopyRightFunctions
    {
        public static string CopyRightNotice()
        {
            // In 2018 the notice shows only "2018"; in 2025 it reads "2018-2025".
            var yearRange = DateTime.Today.Year == 2018
                ? ""
                : string.Format("-{0:yyyy}", DateTime.Today);
    
            return string.Format("(c) {0}{1} Example Software Ltd. All rights reserved.", 2018, yearRange);
        }
    }
}
