public partial class Ctls_Requerimentos_RequerimentoJustificacaoMotivo {
    
    protected global::System.Web.UI.WebControls.GridView GridViewJustificacoes;
}
