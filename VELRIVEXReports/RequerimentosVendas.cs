/*
 * Binds the embedded RequerimentosVendas.rpt layout to a typed Crystal Reports class and supplies
 * an ICachedReport factory for it. Unlike layouts with five plain sections, this one has a group
 * header and footer, so its seven section shortcuts follow layout order rather than their names.
 * CachedRequerimentosVendas answers the cache with fixed settings and returns a new report on each
 * CreateReport call, carrying over its own Site.
 */
namespace VELRIVEXReports {
    public class RequerimentosVendas : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public RequerimentosVendas() {
        }
        public override string ResourceName {
            get {
                return "RequerimentosVendas.rpt";
            }
            set {
            }
        }
        /// <summary>
        /// Always true; the empty setter leaves it unchangeable.
        /// </summary>
        public override bool NewGenerator {
            get {
                return true;
            }
            set {
            }
        }
        public override string FullResourceName {
            get {
                // Namespace plus file name of the embedded layout; renaming either without
                // updating this breaks the match.
                return "VELRIVEXReports.RequerimentosVendas.rpt";
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // Shortcuts are positional: index 0 is the first section in layout order.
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
                // The group header sits at index 2, between Section2 and Section3, so names and
                // indexes part ways from here: Section3 is index 3.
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
                // Group footer at index 4, which pushes Section4 to index 5 and Section5 to index
                // 6; the layout needs seven sections.
                return this.ReportDefinition.Sections[4];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section4 {
            get {
                // Index 5, not 3, because both group sections come earlier.
                return this.ReportDefinition.Sections[5];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                return this.ReportDefinition.Sections[6];
            }
        }
    }
    /// <summary>
    /// Toolbox icon loaded from report.bmp beside the ExportOptions type.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedRequerimentosVendas : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedRequerimentosVendas() {
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsCacheable {
            get {
                // Caching stays enabled; values assigned through the setter are dropped.
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Database logon details are not shared across cached instances.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // The library's default cache timeout applies.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            RequerimentosVendas rpt = new RequerimentosVendas();
            // The factory's Site is handed to the report; it is null when the factory is unsited.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Null every time; the request is not inspected.
            string key = null;
            return key;
        }
    }
}
