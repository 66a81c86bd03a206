public partial class Ctls_Home_FinalizaRegisto {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// Timer1 control.
    /// </summary>
    protected global::System.Web.UI.Timer Timer1;
}
