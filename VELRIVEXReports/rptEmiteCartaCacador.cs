namespace VELRIVEXReports {
    /// <summary>
    /// Typed wrapper around the embedded rptEmiteCartaCacador.rpt. Its first parameter is the request id.
    /// </summary>
    public class rptEmiteCartaCacador : CrystalDecisions.CrystalReports.Engine.ReportClass {
        public rptEmiteCartaCacador() {
        }
        public override string ResourceName {
            get {
                return "rptEmiteCartaCacador.rpt";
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
                return "VELRIVEXReports.rptEmiteCartaCacador.rpt";
            }
            set {
            }
        }
    }
}
