/*
 * Ties the embedded ListaZonasCaca.rpt layout to a typed Crystal Reports class and pairs it with a
 * cache-aware factory. ListaZonasCaca supplies fixed resource names and exposes the layout's five
 * sections by position. CachedListaZonasCaca implements ICachedReport so a report cache can
 * request new instances through CreateReport. The classes share no state beyond the component Site
 * that the factory copies onto each report.
 */
namespace VELRIVEXReports {
    public class ListaZonasCaca : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public ListaZonasCaca() {
        }
        public override string ResourceName {
            get {
                return "ListaZonasCaca.rpt";
            }
            // Empty setter: assigned values are dropped, so the getter always yields the same
            // name.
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
        /// <summary>
        /// Namespace-qualified name of the embedded .rpt resource; it has to match the assembly's
        /// default namespace plus the file name for the layout to be located.
        /// </summary>
        public override string FullResourceName {
            get {
                return "VELRIVEXReports.ListaZonasCaca.rpt";
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // Sections are numbered from zero in layout order, so Section1 reads index 0 and
                // Section5 reads index 4; this relies on the layout keeping at least five
                // sections.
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
    /// The toolbox icon comes from the report.bmp resource looked up beside the ExportOptions type.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedListaZonasCaca : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedListaZonasCaca() {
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
                // Database logon details are not shared between cached report instances.
                return false;
            }
            set {
            }
        }
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Builds a new report on every call, so no instance is shared between callers.
            ListaZonasCaca rpt = new ListaZonasCaca();
            // Passes on this component's Site, which stays null when the factory was not placed in
            // a container.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Null supplies no request-specific key; the request argument is never read.
            string key = null;
            return key;
        }
    }
}
