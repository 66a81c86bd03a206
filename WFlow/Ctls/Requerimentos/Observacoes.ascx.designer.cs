public partial class Ctls_Requerimentos_Observacoes {
    
    protected global::System.Web.UI.WebControls.TextBox txtObservacoes;
}
