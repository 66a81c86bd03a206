namespace VELRIVEXReports {
    /// <summary>
    /// Typed wrapper around the embedded rptEmiteGuias.rpt. Its first parameter is the request id.
    /// </summary>
    public class rptEmiteGuias : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public rptEmiteGuias() {
        }
        public override string ResourceName {
            get {
                return "rptEmiteGuias.rpt";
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
                return "VELRIVEXReports.rptEmiteGuias.rpt";
            }
            set {
            }
        }
    }
}
