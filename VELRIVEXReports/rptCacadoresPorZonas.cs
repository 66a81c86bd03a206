/*
 * Maps the embedded rptCacadoresPorZonas.rpt layout onto a typed Crystal Reports class and offers
 * a cache-facing factory for it. The layout carries one group header and one group footer, so the
 * seven section shortcuts index ReportDefinition.Sections in layout order, and their names do not
 * line up with their positions. CachedrptCacadoresPorZonas returns fixed cache settings and
 * creates a separate report, sited like itself, per request.
 */
namespace VELRIVEXReports {
    /// <summary>
    /// The ReportClass base does the loading and rendering; this class contributes resource names
    /// and section shortcuts only.
    /// </summary>
    public class rptCacadoresPorZonas : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public rptCacadoresPorZonas() {
        }
        public override string ResourceName {
            get {
                return "rptCacadoresPorZonas.rpt";
            }
            // Empty setter, so the resource name cannot be changed at run time.
            set {
            }
        }
        public override bool NewGenerator {
            get {
                return true;
            }
            set {
            }
        }
        public override string FullResourceName {
            get {
                // Full name of the embedded resource: default namespace, a dot, then the .rpt file
                // name.
                return "VELRIVEXReports.rptCacadoresPorZonas.rpt";
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // First section in layout order; every shortcut here reads through
                // ReportDefinition.
                return this.ReportDefinition.Sections[0];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                return this.ReportDefinition.Sections[1];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1 {
            get {
                // Group header at index 2 shifts all later plain sections by one, so Section3
                // reads index 3 rather than 2.
                return this.ReportDefinition.Sections[2];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section3 {
            get {
                return this.ReportDefinition.Sections[3];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1 {
            get {
                // Group footer at index 4; with it, Section4 lands on index 5 and Section5 on
                // index 6.
                return this.ReportDefinition.Sections[4];
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section4 {
            get {
                return this.ReportDefinition.Sections[5];
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                // Index 6 is the seventh and last section this class expects.
                return this.ReportDefinition.Sections[6];
            }
        }
    }
    /// <summary>
    /// Toolbox icon is the report.bmp resource beside ExportOptions.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptCacadoresPorZonas : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedrptCacadoresPorZonas() {
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Always cacheable; assignments are ignored.
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Cached instances do not share database logon information.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // Uses the library default timeout; no per-report lifetime is configured.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            rptCacadoresPorZonas rpt = new rptCacadoresPorZonas();
            // Copies the factory's Site so both sit in one container.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // No request-specific key is returned; request goes unused.
            return key;
        }
    }
}
