/*
 * Gives the embedded rptListaInfractoresPorInfraccao.rpt layout a typed Crystal Reports class and
 * a matching ICachedReport factory. The report class supplies constant resource names and five
 * positional section shortcuts, and relies on its ReportClass base for loading. The cached class
 * returns fixed cache settings and constructs a new report, sited like itself, whenever the cache
 * calls CreateReport.
 */
namespace VELRIVEXReports {
    /// <summary>
    /// No fields or logic here; every member either returns a constant or indexes
    /// ReportDefinition.Sections.
    /// </summary>
    public class rptListaInfractoresPorInfraccao : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public rptListaInfractoresPorInfraccao() {
        }
        public override string ResourceName {
            get {
                // File name only; the empty setter discards assignments.
                return "rptListaInfractoresPorInfraccao.rpt";
            }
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
                // Default namespace plus file name; this must match the embedded resource name
                // exactly.
                return "VELRIVEXReports.rptListaInfractoresPorInfraccao.rpt";
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // Index 0, the first section in layout order; Section1 through Section5 use
                // indexes 0 to 4.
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
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section3 {
            get {
                return this.ReportDefinition.Sections[2];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section4 {
            get {
                return this.ReportDefinition.Sections[3];
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                // Expects at least five sections; index 4 is the last one reached.
                return this.ReportDefinition.Sections[4];
            }
        }
    }
    /// <summary>
    /// Toolbox icon from report.bmp next to the ExportOptions type.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptListaInfractoresPorInfraccao : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedrptListaInfractoresPorInfraccao() {
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsCacheable {
            get {
                // Always cacheable; the setter is a no-op.
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Database logon details are kept per instance, not shared.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // Cache lifetime is the library default; nothing here overrides it.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            rptListaInfractoresPorInfraccao rpt = new rptListaInfractoresPorInfraccao();
            // Site is copied so the report shares the factory's container; it is null if the
            // factory is unsited.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Always null; the request parameter is not consulted.
            string key = null;
            return key;
        }
    }
}
