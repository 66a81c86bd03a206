/*
 * Login control that checks that email and password are filled in, then validates the credentials
 * against the application and the company and branch looked up for "Portal Inscrições". On success
 * it stores the user and its entity id in session. It then redirects either to new-entity
 * registration or to the main home page. The other handlers only redirect between authentication
 * controls hosted by Registo.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PriraTec.DAO;
using System.Data.Linq;
using VELRIVEXUtils;
using LorsaNia.Data;
using LorsaNia.User;
using PriraTec;
using Utilidades;

public partial class Ctls_LoginUser : System.Web.UI.UserControl
{
    public void SetTitles()
    {
        Utils.ControlTitle = "Login";
        Utils.ControlSubTitle = "Ecrã de Login.";
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        // Clears any message left from a previous request so stale warnings do not show.
        Message.HideMessageGeral();
    }

    protected void btnRetroc_Click(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx");
    }

    protected void linkPedirPass_OnClick(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/ResetPassword.ascx");
    }

    protected void LinkAlterarPass_OnClick(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/AlterarPassword.ascx");
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        // Declared outside the try so the finally block can log off any connection opened before
        // an exception.
        LorsaNia.Data.Data oData = null;
        try
        {
            Message.HideMessageGeral();
            if (ValidaForm())
            {
                UtilsDB.GetConnection();
                Utilidades.Main oMain = new Main();
                // The data object is created and logged on before UserValidate, which receives it
                // by ref.
                oData = oMain.NewLorsaNiaData(LorsaNia.Data.DataBaseType.SqlClient, Utils.GetConnection());
                oData.LogOn();

                // Only the first returned row is used, supplying IDEmpresa and IDFilial; an empty
                // table makes Rows[0] throw, which ends in the generic failure message.
                var lstApplication = InscricoesFactory.EX_GetIDEmpresa("Portal Inscrições");

                // A null result means the credentials were rejected.
                LorsaNia.User.User oUser = Main.UserValidate(ref oData, txtLogin.Text, txtPassword.Text, Utils.GetIDApplication(), Convert.ToInt32(lstApplication.Rows[0]["IDEmpresa"]), Convert.ToInt32(lstApplication.Rows[0]["IDFilial"]));

                if (oUser != null)
                {
                    Session["User"] = oUser;

                    // A value of -1 means no entity is linked to the user; it is stored in session
                    // either way.
                    int iVar = EntidadesCustomFactory.ValidaUserEntidade(oUser.IDUser);

                    Session["IDEntidade"] = iVar;

                    if (iVar == -1)
                    {
                        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Entidades/NovaEntidade.ascx");
                    }
                    else
                    {
                        Response.Redirect("~/Layout.aspx?ctrl=~/Ctls/Home/Home.ascx");
                    }

                }
                else
                {
                    // Failed attempts are logged with the account name that was entered.
                    Utils.LogInfo(Context, "Tentativa de login inválido com account: " + txtLogin.Text);
                    Message.ShowMessageGeral("Login inválido", (int)Utils.TipoMensagem.Erro);
                }

            }

        }
        catch (Exception ex)
        {
            Utils.LogError(ex, Context);
            Message.ShowMessageGeral("Não foi possível efectuar o login" + Environment.NewLine + "Tente mais tarde, por favor", (int)Utils.TipoMensagem.Erro);
        }
        finally
        {
            // Logs off only when a data object exists and reports a connection, so nothing runs
            // when ValidaForm fails first.
            if (oData != null && oData.Connected)
            {
                oData.LogOff();
            }
        }
    }

    /// <summary>
    /// Exact-empty checks only, so whitespace-only input passes; email is checked before password.
    /// </summary>
    private bool ValidaForm()
    {
        if (txtLogin.Text == string.Empty)
        {
            Message.ShowMessageGeral("O Email é obrigatorio!!!", (int)Utils.TipoMensagem.Aviso);
            return false;
        }

        if (txtPassword.Text == string.Empty)
        {
            Message.ShowMessageGeral("A Passord é obrigatoria!!!", (int)Utils.TipoMensagem.Aviso);
            return false;
        }

        return true;
    }
}
