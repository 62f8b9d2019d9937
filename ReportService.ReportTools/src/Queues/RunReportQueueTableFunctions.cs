/*
 * Polls the RunReportQueueEntries table forever at the given delay. After a successful license
 * check, it drains every queued entry into a report run. Each entry names a stored report
 * configuration, and its request ID, email recipients, subject, body and pipe-separated parameters
 * override or extend that configuration before it is executed. When the license check fails, the
 * poll only logs and leaves the queue untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.RunReport;
using ReportService.Tools.Extensions;
using ReportService.Utilities.Extensions;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using ReportService.LicenseManager;

namespace ReportService.ReportTools.Queues
{
    public static class RunReportQueueTableFunctions
    {
        public static void MonitorQueue(int queueProcessDelaySeconds)
        {
            AsyncToolFunctions.RunAsyncForever(queueProcessDelaySeconds,
                token =>
                {
                    // The license is checked on every poll, so processing stops or resumes with
                    // its state without a restart.
                    var result = LicenseManager.LicenseManager.ValidateLicenseFunctions.Validate("ReportService");
                    if (!result.IsValid)
                    {
                        LoggingFunctions.LogException("Application registration not valid.\r\n\r\n" + result.FailureMessage);
                    }
                    else
                    LocalDbContextFunctions.WrapInLocalDbContext(context =>
                    {
                        if (!context.RunReportQueueEntries.Any()) return;
                        // ToArray takes a snapshot so removing entries inside the loop does not
                        // alter the sequence being enumerated.
                        var entries = context.RunReportQueueEntries.ToArray();
                        try
                        {
                            foreach (var entry in entries)
                            {
                                // Removed before it is handed on, so an entry that throws is not
                                // run again on every poll.
                                context.RunReportQueueEntries.Remove(entry);
                                EnqueueEntry(entry);
                            }
                        }
                        finally
                        {
                            // One SaveChanges per poll commits the removals so far, also when an
                            // entry throws, so earlier entries are not run again.
                            context.SaveChanges();
                        }
                    });
                });
        }

        static void EnqueueEntry(RunReportQueueEntry entry)
        {
            var descriptor = RunReportFunctions.GetRunReportConfiguration(entry.ReportConfigurationId);
          
            // A null RequestId on the entry keeps the configuration's own.
            descriptor.RequestId = entry.RequestId ?? descriptor.RequestId;

            descriptor
                .ConfigureEmail(entry)
                .AddParameters(entry)
                .ExecuteRunReportDescriptor(false, null);
        }

        static RunReportDescriptor AddParameters(this RunReportDescriptor descriptor, RunReportQueueEntry entry)
        {
            // Blank Parameters leaves the configured parameters untouched.
            if (!entry.Parameters.IsNotNullOrWhiteSpace()) return descriptor;
            descriptor.ReportParameters = descriptor.ReportParameters ?? new List<ReportParameter>();
            var parameters = entry.Parameters.GetPipeSeparatedKeyValuePairs()
                .Select(a => new ReportParameter(a.Item1, a.Item2));
            foreach (var reportParameter in parameters)
            {
                // Names are matched ignoring case. An entry value for "year" replaces the value of
                // a configured "Year" and keeps the configured name, while unknown names are
                // appended.
                var existing = descriptor.ReportParameters.FirstOrDefault(a =>
                    a.Name.Equals(reportParameter.Name, StringComparison.InvariantCultureIgnoreCase));
                if (existing != null)
                    existing.Value = reportParameter.Value;
                else
                    descriptor.ReportParameters.Add(reportParameter);
            }

            return descriptor;
        }

        static RunReportDescriptor ConfigureEmail(this RunReportDescriptor descriptor, RunReportQueueEntry entry)
        {
            // The entry can switch email on by supplying a list but can never switch it off.
            descriptor.Email = descriptor.Email || !entry.EmailDistributionList.IsNullOrWhiteSpace();
            if (!descriptor.Email) return descriptor;
            var emailOutput = descriptor.EmailOutput ?? new EmailOutputDescriptor();
            if (!entry.EmailDistributionList.IsNullOrWhiteSpace())
            {
                var distributionList = entry.EmailDistributionList.ExplodeEmailDistributionList("");
                emailOutput.To.AddRange(distributionList);
                // Entry addresses are appended after the configured ones, so for a duplicate
                // address the configured descriptor is kept.
                emailOutput.To = emailOutput.To.RemoveDuplicateEmailAddresses();
            }
            
            // Blank subject or message keeps the configured value.
            if (!entry.EmailSubject.IsNullOrWhiteSpace()) emailOutput.Subject = entry.EmailSubject;
            if (!entry.EmailMessage.IsNullOrWhiteSpace()) emailOutput.HtmlBody = entry.EmailMessage;
            descriptor.EmailOutput = emailOutput;
            return descriptor;
        }
    }
}
