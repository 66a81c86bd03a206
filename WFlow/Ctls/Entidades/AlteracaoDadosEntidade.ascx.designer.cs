public partial class Ctls_Entidades_AlteracaoDadosEntidade {
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trMessages;
    
    protected global::System.Web.UI.WebControls.Label lblMsgGeral;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trNome;
    
    protected global::System.Web.UI.WebControls.CheckBox ckNome;
    
    protected global::System.Web.UI.WebControls.Label lblNome;
    
    protected global::System.Web.UI.WebControls.TextBox txtNome;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trNIF;
    
    protected global::System.Web.UI.WebControls.CheckBox ckNIF;
    
    protected global::System.Web.UI.WebControls.Label lblNIF;
    
    protected global::System.Web.UI.WebControls.TextBox txtNIF;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trPais;
    
    protected global::System.Web.UI.WebControls.CheckBox ckPais;
    
    protected global::System.Web.UI.WebControls.Label lblPais;
    
    protected global::CustomComponents.CC_ComboBox cbPais;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trMorada;
    
    protected global::System.Web.UI.WebControls.CheckBox ckMorada;
    
    protected global::System.Web.UI.WebControls.Label lblMorada;
    
    protected global::System.Web.UI.WebControls.TextBox txtMorada;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trLocalidade;
    
    protected global::System.Web.UI.WebControls.CheckBox ckLocalidade;
    
    protected global::System.Web.UI.WebControls.Label lblLocalidade;
    
    protected global::System.Web.UI.WebControls.TextBox txtLocalidade;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trCodPostal;
    
    protected global::System.Web.UI.WebControls.CheckBox ckCodigoPostal;
    
    protected global::System.Web.UI.WebControls.Label lblCodigoPostal;
    
    protected global::System.Web.UI.WebControls.TextBox txtCodigoPostal;
    
    protected global::System.Web.UI.WebControls.Button btnVerLugarCP;
    
    protected global::System.Web.UI.WebControls.Label lblLugarCP;
    
    protected global::System.Web.UI.WebControls.TextBox txtLugarCP;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trDistrito;
    
    protected global::System.Web.UI.WebControls.CheckBox ckDistrito;
    
    protected global::System.Web.UI.WebControls.Label lblDistrito;
    
    protected global::CustomComponents.CC_ComboBox cbDistrito;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trConcelho;
    
    protected global::System.Web.UI.WebControls.Label lblConcelho;
    
    protected global::System.Web.UI.WebControls.DropDownList cbConcelho;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trFreguesia;
    
    protected global::System.Web.UI.WebControls.Label lblFreguesia;
    
    protected global::System.Web.UI.WebControls.DropDownList cbFreguesia;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trDataNascimento;
    
    protected global::System.Web.UI.WebControls.CheckBox ckDataNascimento;
    
    protected global::System.Web.UI.WebControls.Label lblDataNascimento;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataNascimento;
    
    protected global::System.Web.UI.WebControls.ImageButton ImgBtnDataNascimento;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trDataEmissaoCarta;
    
    protected global::System.Web.UI.WebControls.CheckBox ckDataEmissaoCarta;
    
    protected global::System.Web.UI.WebControls.Label lblDataEmissaoCarta;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataEmissaoCarta;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trDataValidadeCarta;
    
    protected global::System.Web.UI.WebControls.CheckBox ckDataValidadeCarta;
    
    protected global::System.Web.UI.WebControls.Label lblDataValidadeCarta;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDataValidadeCarta;
    
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trButtonSave;
}
