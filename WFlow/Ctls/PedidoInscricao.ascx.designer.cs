public partial class Ctls_PedidoInscricao {
    
    protected global::Ctls_Home_MessagesGeral Message;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden idtab;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trInfoEntidade;
    
    protected global::System.Web.UI.WebControls.Label lblNomeEntidade;
    
    protected global::System.Web.UI.WebControls.DropDownList cbDistritoExame;
    
    protected global::System.Web.UI.WebControls.GridView GridViewExames;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableCell idtdinfo;
    
    protected global::System.Web.UI.WebControls.Label lblInfoDocNecesarios;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableCell idtdinfo2;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable idTableInscricaoValidacao;
    
    protected global::System.Web.UI.WebControls.GridView gridExamesValidar;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tableDocNecessarios;
    
    protected global::System.Web.UI.WebControls.TextBox txtDocsNecessariosNContribuinte;
    
    protected global::CustomComponents.CC_ComboBox cbDocumentosDocIdentificacao;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDataDocIdent;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataValidadeCC;
    
    protected global::System.Web.UI.WebControls.FileUpload FileDocumentosDocIdentificacao;
    
    protected global::System.Web.UI.WebControls.CheckBox ckDocumentoIdentificacao;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDataRegistoCrimicnal;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataEmissaoRC;
    
    protected global::System.Web.UI.WebControls.FileUpload FileRegistoCriminal;
    
    protected global::System.Web.UI.WebControls.CheckBox ckRegistoCriminal;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDataAtestadoMedico;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataEmissaoAM;
    
    protected global::System.Web.UI.WebControls.FileUpload FileAtestadoMedico;
    
    protected global::System.Web.UI.WebControls.CheckBox ckAtestadoMedico;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable idTableTaxas;
    
    protected global::System.Web.UI.WebControls.Label lbltxtSubTotal;
    
    protected global::System.Web.UI.WebControls.Label lblTaxa;
    
    protected global::System.Web.UI.WebControls.Label lblValorPagar;
    
    protected global::System.Web.UI.WebControls.Label lblGuardarInscricao;
    
    protected global::System.Web.UI.WebControls.Button btnGuardarInscricao;
    
    protected global::System.Web.UI.WebControls.GridView GridViewHistorico;
}
