public partial class Ctls_Home_Home {
    
    /// <summary>
    /// Message control.
    /// </summary>
    protected global::Ctls_Home_MessagesGeral Message;
    
    /// <summary>
    /// trInfoEntidade control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trInfoEntidade;
    
    /// <summary>
    /// lblNomeEntidade control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblNomeEntidade;
    
    /// <summary>
    /// lblDGeraisDocumento control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisDocumento;
    
    /// <summary>
    /// lblDGeraisNDocumento control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisNDocumento;
    
    /// <summary>
    /// lblDGeraisDataEmissao control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisDataEmissao;
    
    /// <summary>
    /// lblDGeraisLocalEmissao control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisLocalEmissao;
    
    /// <summary>
    /// lblDGeraisDataValidade control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisDataValidade;
    
    /// <summary>
    /// lblDGeraisNContribuinte control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisNContribuinte;
    
    /// <summary>
    /// lblDGeraisDataNascimento control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisDataNascimento;
    
    /// <summary>
    /// lblDGeraisNome control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisNome;
    
    /// <summary>
    /// lblDGeraisNacionalidade control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblDGeraisNacionalidade;
    
    /// <summary>
    /// lblEnderecoNucleo control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoNucleo;
    
    /// <summary>
    /// lblEnderecoPais control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoPais;
    
    /// <summary>
    /// lblEnderecoMorada control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoMorada;
    
    /// <summary>
    /// lblEnderecoLocalidade control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoLocalidade;
    
    /// <summary>
    /// lblEnderecoCPostal control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoCPostal;
    
    /// <summary>
    /// lblEnderecoConcelho control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoConcelho;
    
    /// <summary>
    /// lblEnderecoDistrito control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoDistrito;
    
    /// <summary>
    /// lblEnderecoFreguesia control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblEnderecoFreguesia;
    
    /// <summary>
    /// lblContactoPais control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoPais;
    
    /// <summary>
    /// lblContactoMorada control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoMorada;
    
    /// <summary>
    /// lblContactoLocalidade control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoLocalidade;
    
    /// <summary>
    /// lblContactoCodPostal control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoCodPostal;
    
    /// <summary>
    /// lblContactoConcelho control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoConcelho;
    
    /// <summary>
    /// lblContactoDistrito control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoDistrito;
    
    /// <summary>
    /// lblContactoFreguesia control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoFreguesia;
    
    /// <summary>
    /// lblContactoNome1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoNome1;
    
    /// <summary>
    /// lblContactoTelef1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoTelef1;
    
    /// <summary>
    /// lblContactoNome2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoNome2;
    
    /// <summary>
    /// lblContactoTelef2 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoTelef2;
    
    /// <summary>
    /// lblContactoFax control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoFax;
    
    /// <summary>
    /// lblContactoEmail control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label lblContactoEmail;
}
