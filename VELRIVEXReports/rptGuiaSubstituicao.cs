/*
 * Links the embedded rptGuiaSubstituicao.rpt layout to a typed Crystal Reports class and gives a
 * report cache a factory for it. rptGuiaSubstituicao names its resource and reaches five sections
 * by position. CachedrptGuiaSubstituicao reports fixed cache settings and builds a new
 * rptGuiaSubstituicao each time CreateReport is called, carrying its own Site.
 */
namespace VELRIVEXReports {
    public class rptGuiaSubstituicao : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public rptGuiaSubstituicao() {
        }
        public override string ResourceName {
            get {
                // Short resource name; FullResourceName adds the namespace prefix for the same
                // embedded file.
                return "rptGuiaSubstituicao.rpt";
            }
            set {
            }
        }
        public override bool NewGenerator {
            get {
                // Constant true; values written here are thrown away.
                return true;
            }
            set {
            }
        }
        public override string FullResourceName {
            get {
                return "VELRIVEXReports.rptGuiaSubstituicao.rpt";
            }
            set {
            }
        }
        /// <summary>
        /// Kept out of the property grid and out of designer serialization; reach it from code
        /// only.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                return this.ReportDefinition.Sections[0];
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                // SectionN maps to index N minus 1, so Section2 reads index 1; the five shortcuts
                // cover indexes 0 to 4.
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
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                // Last shortcut, index 4; a layout with fewer than five sections breaks it.
                return this.ReportDefinition.Sections[4];
            }
        }
    }
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptGuiaSubstituicao : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedrptGuiaSubstituicao() {
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsCacheable {
            get {
                // Always true; caching cannot be turned off here.
                return true;
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Each cached report keeps its own database logon details.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                // Default cache lifetime from the library; the setter changes nothing.
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Fresh instance per call, never reused between requests.
            rptGuiaSubstituicao rpt = new rptGuiaSubstituicao();
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Null regardless of the request, so no custom key is supplied.
            string key = null;
            return key;
        }
    }
}
