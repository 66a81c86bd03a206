public partial class Ctls_Autenticacao_ResetPassword {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// TxtBoxMail control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TxtBoxMail;
    
    /// <summary>
    /// btnOK control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnOK;
    
    /// <summary>
    /// Timer1 control.
    /// </summary>
    protected global::System.Web.UI.Timer Timer1;
}
