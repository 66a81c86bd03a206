/*
 * Runs a candidate sign-up form inside a user control. The save button clears any shown message
 * and checks the five inputs. Only if every check passes does it store a provisional user and swap
 * the form row for a "back" row. Validation, saving and the click handler each catch exceptions,
 * log them through Utils.LogError and show the exception text as an error message. Two other
 * buttons redirect to Registo.aspx, whose ctrl query value names the control to load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PriraTec.DAO;

public partial class Ctls_Autenticacao_RegistoCandidato : System.Web.UI.UserControl
{
    /// <summary>
    /// Hides the general message on every load, including postbacks, so a message from an earlier
    /// request does not stay on screen.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Message.HideMessageGeral();
    }

    public void SetTitles()
    {
        Utils.ControlTitle = "Registo Candidato";
        Utils.ControlSubTitle = "Ecrã para Registo do utilizador.";
    }

    protected void btnGravarRegisto_ServerClick(object sender, EventArgs e)
    {
        try
        {
            Message.HideMessageGeral();

            // Saving runs only when validation returns true; on false, validaCampos has already
            // shown the reason.
            if (validaCampos())
            {
                GuardarRegisto();
            }
        }
        catch (Exception E)
        {
            Utils.LogError(E);
            Message.ShowMessageGeral(E.Message, Convert.ToInt16(MessageContextEnumerator.Error));
        }
    }

    private void GuardarRegisto()
    {

        try
        {
            // The unencrypted password and its encrypted form, both taken from the raw textbox
            // text, are each passed to the insert.
            string nomeCand = TextNomeCand.Text.ToString();
            string emailCand = txtEmailCand.Text.ToString();
            string txtNotEncryptPassword = txtPasswordCand.Text.ToString();
            string passwordCand = Utilidades.Main.LorsaNiaSecEncryptTripleDES(txtPasswordCand.Text.ToString());

            UtilizadoresFactory.InsereUserProvisorio(17, nomeCand, passwordCand, txtNotEncryptPassword, emailCand);
    
            // The success message is reached only if the insert returned without throwing;
            // otherwise the catch below shows the error instead.
            Message.ShowMessageGeral("Registo Criado.<br />Verifique se recebeu mensagem no seu e-mail para poder Entrar na aplicação", Convert.ToInt16(MessageContextEnumerator.Success));

            // Emptying the fields and hiding the registration row leaves only the "back" row
            // visible after a successful save.
            LimpaDados();
            trFormVoltar.Visible = true;
            trFormRegisto.Visible = false;

           

        }
        catch (Exception E)
        {
            Utils.LogError(E);
            Message.ShowMessageGeral(E.Message, Convert.ToInt16(MessageContextEnumerator.Error));
        }
    }

    private bool validaCampos()
    {
        try
        {
            // Checks run in order and stop at the first failure, so only one warning shows. For
            // example, an empty name and an empty email show only the name warning.
            if (TextNomeCand.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo do Nome é obrigatório!", Convert.ToInt16(MessageContextEnumerator.Warning));
                return false;
            }

            if (txtEmailCand.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo do Email é obrigatório!", Convert.ToInt16(MessageContextEnumerator.Warning));
                return false;
            }

            if (txtPasswordCand.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo da Password é obrigatório!", Convert.ToInt16(MessageContextEnumerator.Warning));
                return false;
            }

            if (txtPasswordCandConfirm.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo da Confirmação da Password é obrigatório!", Convert.ToInt16(MessageContextEnumerator.Warning));
                return false;
            }

            // The comparison is exact and case-sensitive, so "Abc" against "abc" fails here.
            if (txtPasswordCand.Text != txtPasswordCandConfirm.Text)
            {
                Message.ShowMessageGeral("A Password inserida não é igual á da Confirmação!", Convert.ToInt16(MessageContextEnumerator.Warning));
                return false;
            }

            return true;
            
        }
        catch (Exception E)
        {
            Utils.LogError(E);
            Message.ShowMessageGeral(E.Message, Convert.ToInt16(MessageContextEnumerator.Error));
            // An exception counts as failed validation, so no save is attempted.
            return false;
        }
    }

    private void LimpaDados()
    {
        TextNomeCand.Text = "";
        txtEmailCand.Text = "";
        txtPasswordCand.Text = "";
        txtPasswordCandConfirm.Text = "";
    }

    protected void btnRetroc_Click(object sender, EventArgs e)
    {
        // Passing true ends the current response once the redirect is sent, so nothing after this
        // line runs.
        HttpContext.Current.Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx", true);
    }
    protected void btnRedirectLogin_Click(object sender, EventArgs e)
    {
        // Targets the same page as the back button but loads the login control.
        HttpContext.Current.Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx", true);
    }
}
