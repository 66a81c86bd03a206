/*
 * Wraps the embedded Requerimento.rpt layout in a typed Crystal Reports class and adds a factory
 * that a report cache can call. Requerimento returns constant resource names and five positional
 * section shortcuts. CachedRequerimento answers the ICachedReport questions with fixed values and
 * builds a new Requerimento for each CreateReport call, copying its own Site onto it.
 */
namespace VELRIVEXReports {
    /// <summary>
    /// All loading and rendering happens in the ReportClass base; this class only names its
    /// resource and offers section shortcuts.
    /// </summary>
    public class Requerimento : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public Requerimento() {
        }
        public override string ResourceName {
            get {
                return "Requerimento.rpt";
            }
            set {
            }
        }
        /// <summary>
        /// Fixed to true; the empty setter discards any value assigned to it.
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
                return "VELRIVEXReports.Requerimento.rpt";
            }
            set {
            }
        }
        /// <summary>
        /// Hidden from the property grid and skipped by designer serialization, so it is used only
        /// from code.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                return this.ReportDefinition.Sections[0];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                // Index 1 is the layout's second section; every shortcut here maps SectionN to
                // index N minus 1, from 0 up to 4.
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
                return this.ReportDefinition.Sections[4];
            }
        }
    }
    /// <summary>
    /// Being a Component lets the factory be sited in a container, which is where the Site used in
    /// CreateReport comes from.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedRequerimento : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedRequerimento() {
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Always true, and the empty setter cannot switch caching off.
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool ShareDBLogonInfo {
            get {
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // The library's default cache lifetime is used; assigning a timeout has no effect.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            Requerimento rpt = new Requerimento();
            // Site is copied before returning so the new report belongs to the same container as
            // the factory.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Returns null every time, whatever request is passed in.
            string key = null;
            return key;
        }
    }
}
