/*
 * Connects the embedded RequerimentoZC.rpt layout to a typed Crystal Reports class and provides an
 * ICachedReport factory for it. RequerimentoZC returns constant resource names and reaches the
 * layout's five sections by position. CachedRequerimentoZC gives fixed cache settings and creates
 * a fresh RequerimentoZC, carrying over its own Site, whenever the cache asks for a report.
 */
namespace VELRIVEXReports {
    public class RequerimentoZC : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public RequerimentoZC() {
        }
        public override string ResourceName {
            get {
                // Short resource name without namespace; the longer FullResourceName below
                // identifies the same file inside the assembly.
                return "RequerimentoZC.rpt";
            }
            set {
            }
        }
        public override bool NewGenerator {
            get {
                // Constant true; nothing written to this property is kept.
                return true;
            }
            set {
            }
        }
        public override string FullResourceName {
            get {
                // Must equal the default namespace followed by the .rpt file name, here
                // VELRIVEXReports plus RequerimentoZC.rpt.
                return "VELRIVEXReports.RequerimentoZC.rpt";
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // Reading any section shortcut goes through ReportDefinition, which needs the
                // layout loaded; index 0 is the first section in layout order.
                return this.ReportDefinition.Sections[0];
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                return this.ReportDefinition.Sections[1];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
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
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                // Index 4, the last of the five; a layout with fewer sections would make this
                // lookup fail.
                return this.ReportDefinition.Sections[4];
            }
        }
    }
    /// <summary>
    /// Toolbox icon taken from report.bmp beside the ExportOptions type.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedRequerimentoZC : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedRequerimentoZC() {
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsCacheable {
            get {
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // False: each cached report keeps its own database logon information.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // Cache lifetime is the library default; the setter ignores new values.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // A separate RequerimentoZC is built per call, never a shared one.
            RequerimentoZC rpt = new RequerimentoZC();
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // No custom key is given; the request argument goes unused.
            return key;
        }
    }
}
