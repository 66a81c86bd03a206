/*
 * Lets a user change their password, or reset it when the page is opened with a "user" query
 * value. Page_Load runs on every request before the button handler and sets Estado and ResetMail
 * from that query value, so reset mode lasts only while the URL still carries it. On save,
 * validaCampos checks the fields in order. GuardarRegisto then transforms the old and new
 * passwords and passes them, the plain new password, the email and the mode to
 * UtilizadoresFactory.AlterarPassword. After a successful save it clears the form and starts
 * Timer1, which redirects to the login control.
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

public partial class Ctls_Autenticacao_AlterarPassword : System.Web.UI.UserControl
{
    /// <summary>
    /// Mode flag: "Reset" when the request has a user query value, otherwise empty; it is set again
    /// in each Page_Load because the control instance lives for one request only.
    /// </summary>
    string Estado = "";
    /// <summary>
    /// Address looked up from the query value in reset mode; GuardarRegisto uses it in place of the
    /// textbox.
    /// </summary>
    string ResetMail = "";
    
    public void SetTitles()
    {
        Utils.ControlTitle = "Alterar Password";
        Utils.ControlSubTitle = "Ecrã para Alterar Password.";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Null when the query has no "user" key; any present value, even an empty one, switches to
        // reset mode.
        string ProtectedMail = (Request.QueryString["user"]);

        UtilsDB.GetConnection();

        if (ProtectedMail != null)
        { 
            Estado = "Reset";
            string Mail = UtilizadoresFactory.getUserMail(ProtectedMail);
            ResetMail = Mail.ToString();
            TxtBoxMail.Text = ResetMail;
            // In reset mode the old-password input and its label are hidden, matching
            // validaCampos, which skips that check when Estado is "Reset".
            this.spanPassAntiga.Visible = false;
            TxtBoxOldPass.Visible = false;
        }
    }


    protected void btnGravarRegisto_ServerClick(object sender, EventArgs e)
    {
        try
        {
            // validaCampos shows its own warning on failure, so a false result simply skips the
            // save.
            if (validaCampos())
            {
                GuardarRegisto();

            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
            Message.ShowMessageGeral(ex.Message, (int)Utils.TipoMensagem.Erro);
        }
    }


    private bool validaCampos()
    {
        try
        {
            // The checks run in order and stop at the first failure, so only one warning shows;
            // for example, an empty email hides a password mismatch.
            if (TxtBoxMail.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo do Email é obrigatório!", (int)Utils.TipoMensagem.Aviso);
               
                return false;
            }

            if ((Estado != "Reset") && (TxtBoxOldPass.Text.Length <= 0))
            {
                Message.ShowMessageGeral("O campo da Password Antiga é obrigatório!", (int)Utils.TipoMensagem.Aviso);
               
                return false;
            }

            if (TxtBoxNewPass.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo da Password Nova é obrigatório!", (int)Utils.TipoMensagem.Aviso);
                
                return false;
            }

            if (TxtBoxNewPassConfirm.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo da Confirmação da Password é obrigatório!", (int)Utils.TipoMensagem.Aviso);
                
                return false;
            }
            // Case-sensitive ordinal comparison, so "Abc" and "abc" count as different.
            if (TxtBoxNewPass.Text != TxtBoxNewPassConfirm.Text)
            {
                Message.ShowMessageGeral("A Password Nova não é igual á de Confirmação!", (int)Utils.TipoMensagem.Aviso);
               
                return false;
            }

            return true;
        }

        catch (Exception e)
        {
            Utils.LogError(e);
            Message.ShowMessageGeral(e.Message, (int)Utils.TipoMensagem.Erro);
            return false;
        }

        
    }

    private void GuardarRegisto()
    {
        String OldPass ="";
        try
        {
            // In reset mode the looked-up address takes precedence over whatever is typed in the
            // textbox.
            String Mail = (Estado == "Reset") ? ResetMail : TxtBoxMail.Text.ToString();

            if (Estado != "Reset")
            {
                // Both passwords go through the same LorsaNiaSecEncryptTripleDES call; in reset
                // mode an empty old value is sent instead.
                OldPass = Utilidades.Main.LorsaNiaSecEncryptTripleDES((TxtBoxOldPass.Text.ToString()));
            }
            else
            {
                OldPass = "";
            }


            // The new password is also passed on untransformed, next to its transformed form.
            String NewPassNoEncry = TxtBoxNewPass.Text.ToString();

            String NewPass = Utilidades.Main.LorsaNiaSecEncryptTripleDES((TxtBoxNewPass.Text.ToString()));

            // If this call throws, the success message and form clearing are skipped and the catch
            // shows the error.
            UtilizadoresFactory.AlterarPassword(OldPass, NewPass, NewPassNoEncry, Mail, Estado);


            Message.ShowMessageGeral("Alteração de Password efectuada com Sucesso.", (int)Utils.TipoMensagem.Info);
            TxtBoxMail.Text = "";
            TxtBoxOldPass.Text = "";
            TxtBoxNewPass.Text = "";
            TxtBoxNewPassConfirm.Text = "";
            // Hiding btnOK during the wait stops a second submit.
            this.btnOK.Visible = false;


            // The timer fires after 6000 ms, or 6 seconds, and Timer1_Tick then redirects to the
            // login control.
            Timer1.Enabled = true;
            Timer1.Interval = 6000;
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
            Message.ShowMessageGeral(ex.Message, (int)Utils.TipoMensagem.Erro);
        }
    }

    
    protected void Timer1_Tick(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx");
    
    }
    protected void btnRetroc_Click(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx");
    }
}
