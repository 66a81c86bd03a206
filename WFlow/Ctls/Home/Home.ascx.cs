/*
 * Shows the signed-in user's entity data. On the first load it finds the entity id, either from
 * the session or by matching the current account. It then loads the entity into the session and
 * fills the header name and the general, address and contact labels from it. ShowInfoCabecalho and
 * LoadInfoTabDadosGerais both read the entity back from the session, so they depend on
 * LoadVariavelSessionEntidade storing it first. Postbacks skip the load and keep what the labels
 * already show.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using PriraTec;
using PriraTec.DAO;

public partial class Ctls_Home_Home : System.Web.UI.UserControl
{
    #region "Properties"



    #endregion

    #region "Methods"

    public void SetTitles()
    {
        Utils.ControlTitle = "Home";
        Utils.ControlSubTitle = "Dados do Utilizador";
    }

    #endregion
   
    #region "PageLoad"

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Message.HideMessageGeral();

        if (!Page.IsPostBack)
        {
            if (Session["IDEntidade"] != null)
                LoadVariavelSessionEntidade(Convert.ToInt64(Session["IDEntidade"]));
            else
            {
                // ValidaUserEntidade returns -1 when the account has no entity; in that case
                // nothing is loaded and the header and labels are left as they are.
                int idEntidade = EntidadesCustomFactory.ValidaUserEntidade(Convert.ToInt32(Utils.GetIDAccount()));
                if (idEntidade != -1)
                    LoadVariavelSessionEntidade(idEntidade);
            }

        }
    }

    #endregion

    #region "Methods"

    /// <summary>
    /// Método que esconde a informação do cabeçalho
    /// </summary>
    private void HideInfoCabecalho()
    {
        this.trInfoEntidade.Visible = false;
    }

    /// <summary>
    /// Método que mostra a informação do cabeçalho
    /// </summary>
    private void ShowInfoCabecalho()
    {
        // Expects Session["Entidade"] to hold a loaded Entidade; if it is null, reading the name
        // throws, and the caller's catch shows the error.
        Entidade entidade = ((Entidade)Session["Entidade"]);

        //configura a visibilidade do título da entidade
        this.trInfoEntidade.Visible = true;
        this.lblNomeEntidade.Text = entidade.dados_entidade.Nome;

    }

    /// <summary>
    /// Método que actualiza a variável de sessão através do id entidade
    /// </summary>
    private void LoadVariavelSessionEntidade(long idEntidade)
    {
        // Any failure while loading or filling the labels is caught, and its exception message is
        // shown in the general message area instead of ending the request.
        try
        {
            Session["IdEntidade"] = idEntidade;  
            // The entity must be stored before the next two calls, because they read it from the
            // session rather than taking it as an argument.
            Session["Entidade"] = Entidade.EX_LoadDados(idEntidade);
            ShowInfoCabecalho();
            LoadInfoTabDadosGerais();
        }
        catch (Exception ex)
        {
            Message.ShowMessageGeral(ex.Message, MessageType_Geral.Erro);
        }
    }


    /// <summary>
    /// Método que carrega a informação no separador dos dados gerais
    /// </summary>
   private void LoadInfoTabDadosGerais()
    {
        Entidade entidade = ((Entidade)Session["Entidade"]);

         //carrega e mostra os dados pessoais da entidade, porque têm de ser refrescados
        this.lblDGeraisDocumento.Text = entidade.dados_entidade.Documento;
        // NDoc2 is appended only when it is zero or more, directly after NDoc1 with no separator;
        // for example NDoc1 "123" with NDoc2 4 gives "1234", while NDoc2 -1 gives just "123".
        this.lblDGeraisNDocumento.Text = entidade.dados_entidade.NDoc1 + (entidade.dados_entidade.NDoc2 >= 0 ? entidade.dados_entidade.NDoc2.ToString() : "");
        // A null date leaves the label empty; otherwise the date is shown in the current culture's
        // short date format, and the same rule applies to the validity and birth dates below.
        this.lblDGeraisDataEmissao.Text = entidade.dados_entidade.DataEmissao != null ? Convert.ToDateTime(entidade.dados_entidade.DataEmissao).ToShortDateString() : "";
        this.lblDGeraisLocalEmissao.Text = entidade.dados_entidade.LocalEmissao;
        this.lblDGeraisDataValidade.Text = entidade.dados_entidade.DataValidade != null ? Convert.ToDateTime(entidade.dados_entidade.DataValidade).ToShortDateString() : "";
        this.lblDGeraisNContribuinte.Text = entidade.dados_entidade.NContribuinte;
        this.lblDGeraisDataNascimento.Text = entidade.dados_entidade.DataNascimento != null ? Convert.ToDateTime(entidade.dados_entidade.DataNascimento).ToShortDateString() : "";
        this.lblDGeraisNome.Text = entidade.dados_entidade.Nome;
        this.lblDGeraisNacionalidade.Text = entidade.dados_entidade.Nacionalidade;

        this.lblEnderecoNucleo.Text = entidade.dados_entidade.Nucleo;
        this.lblEnderecoPais.Text = entidade.dados_entidade.PaisMoradaP;
        this.lblEnderecoMorada.Text = entidade.dados_entidade.MoradaP;
        this.lblEnderecoLocalidade.Text = entidade.dados_entidade.LocalidadeP;
        // The postal code and its description are joined with one space, so an empty description
        // still leaves a trailing space.
        this.lblEnderecoCPostal.Text = entidade.dados_entidade.CPostalP + " " + entidade.dados_entidade.CodPostalDescP;
        this.lblEnderecoConcelho.Text = entidade.dados_entidade.ConcelhoP;
        this.lblEnderecoDistrito.Text = entidade.dados_entidade.DistritoP;
        this.lblEnderecoFreguesia.Text = entidade.dados_entidade.FreguesiaP;

        // The contact section reads from the entity's contacto object, whose address fields are
        // separate from the main address shown above.
        this.lblContactoPais.Text = entidade.contacto.PaisMoradaA;
        this.lblContactoMorada.Text = entidade.contacto.MoradaA;
        this.lblContactoLocalidade.Text = entidade.contacto.LocalidadeA;
        this.lblContactoCodPostal.Text = entidade.contacto.CPostalA;
        this.lblContactoConcelho.Text = entidade.contacto.ConcelhoA;
        this.lblContactoDistrito.Text = entidade.contacto.DistritoA;
        this.lblContactoFreguesia.Text = entidade.contacto.FreguesiaA;

       this.lblContactoNome1.Text = entidade.contacto.NomeContacto1;
        this.lblContactoTelef1.Text = entidade.contacto.Telefone1;
        this.lblContactoNome2.Text = entidade.contacto.NomeContacto2;
        this.lblContactoTelef2.Text = entidade.contacto.Telefone2;
        this.lblContactoFax.Text = entidade.contacto.Fax;
        this.lblContactoEmail.Text = entidade.contacto.Email;
    }

    #endregion


}
