// Stand-in for the report engine's CrystalDecisions.Shared and CrystalDecisions.ReportSource
// namespaces: only the members this project uses.
using System;

namespace CrystalDecisions.Shared
{
    public enum ExportDestinationType
    {
        NoDestination = 0,
        DiskFile = 1
    }

    /// <summary>
    /// The real ExportFormatType has more formats, such as Excel and Word. This stub declares only
    /// these two.
    /// </summary>
    public enum ExportFormatType
    {
        NoFormat = 0,
        PortableDocFormat = 5
    }

    public class ExportOptions
    {
        public ExportDestinationType ExportDestinationType { get; set; }

        public ExportFormatType ExportFormatType { get; set; }

        public object DestinationOptions { get; set; }
    }

    public class DiskFileDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    public class RequestContext
    {
    }
}

namespace CrystalDecisions.ReportSource
{
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;

    public interface ICachedReport
    {
        bool IsCacheable { get; set; }
        bool ShareDBLogonInfo { get; set; }
        TimeSpan CacheTimeOut { get; set; }
        ReportDocument CreateReport();
        string GetCustomizedCacheKey(RequestContext request);
    }

    public static class CachedReportConstants
    {
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(6);
    }
}
