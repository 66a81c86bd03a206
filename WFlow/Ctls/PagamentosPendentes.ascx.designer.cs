public partial class Ctls_PagamentosPendentes {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// gvPagamentosPendentes control.
    /// </summary>
    protected global::System.Web.UI.WebControls.GridView gvPagamentosPendentes;
}
