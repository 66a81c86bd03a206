public partial class Ctls_Autenticacao_RegistoCandidato {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// trFormRegisto control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trFormRegisto;
    
    /// <summary>
    /// TextNomeCand control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TextNomeCand;
    
    /// <summary>
    /// txtEmailCand control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtEmailCand;
    
    /// <summary>
    /// txtPasswordCand control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtPasswordCand;
    
    /// <summary>
    /// txtPasswordCandConfirm control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtPasswordCandConfirm;
    
    /// <summary>
    /// trFormVoltar control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trFormVoltar;
}
