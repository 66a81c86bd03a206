public partial class Ctls_Autenticacao_AlterarPassword {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// spanPassAntiga control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPassAntiga;
    
    /// <summary>
    /// TxtBoxMail control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TxtBoxMail;
    
    /// <summary>
    /// TxtBoxOldPass control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TxtBoxOldPass;
    
    /// <summary>
    /// TxtBoxNewPass control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TxtBoxNewPass;
    
    /// <summary>
    /// TxtBoxNewPassConfirm control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox TxtBoxNewPassConfirm;
    
    /// <summary>
    /// btnOK control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnOK;
    
    /// <summary>
    /// Timer1 control.
    /// </summary>
    protected global::System.Web.UI.Timer Timer1;
}
