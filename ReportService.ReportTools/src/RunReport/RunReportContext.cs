/*
 * Mutable struct holding a report, its descriptor and a preview flag; copies are independent, so
 * changes need reassignment.
 */
using DevExpress.XtraReports.UI;
using ReportService.Api.Models;

namespace ReportService.ReportTools.RunReport
{
    public struct RunReportContext
    {
        public bool                         Preview;
        public XtraReport                   Report;
        public RunReportDescriptor ReportDescriptor;
    }

}
