public partial class Ctls_LoginUser {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// txtLogin control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtLogin;
    
    /// <summary>
    /// txtPassword control.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
}
