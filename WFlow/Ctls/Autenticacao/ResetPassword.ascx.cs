/*
 * Lets a user request a new password by e-mail. The save button checks that an address was typed,
 * and UtilizadoresFactory.ResetPassword then stores a token and mails the link. The page then
 * hides the button and starts Timer1, whose tick sends the browser to the home control six seconds
 * later. Failures are logged, and those from the save step are also shown through Message.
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

public partial class Ctls_Autenticacao_ResetPassword : System.Web.UI.UserControl
{
    
    public void SetTitles()
    {
        Utils.ControlTitle = "Pedido Nova Password";
        Utils.ControlSubTitle = "Ecrã para Pedido de Nova Password.";
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Saves only when validaCampos passes; anything thrown outside the inner handlers is logged
    /// without telling the user.
    /// </summary>
    protected void btnGravarRegisto_ServerClick(object sender, EventArgs e)
    {
        try
        {
            if (validaCampos())
            {
                GuardarRegisto();

            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
        }
    }

    

    private bool validaCampos()
    {
        try
        {
            // Only emptiness is checked; the address format and whether an account exists are left
            // to the stored procedure.
            if (TxtBoxMail.Text.Length <= 0)
            {
                Message.ShowMessageGeral("O campo do Email é obrigatório!", (int)Utils.TipoMensagem.Aviso);
                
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
        try
        {



            String Mail = TxtBoxMail.Text.ToString();

          
            // Any error from the procedure or the mail jumps to the catch below, so the success
            // message, button hiding and timer are all skipped.
            UtilizadoresFactory.ResetPassword(Mail);
            


            Message.ShowMessageGeral("Reset de Password efectuado com Sucesso, password enviada para  mail.", (int)Utils.TipoMensagem.Info);
            TxtBoxMail.Text = "";

            // Hiding btnOK keeps the user from sending a second request, and so a second token,
            // while waiting for the redirect.
            btnOK.Visible = false;


            // Interval is in milliseconds: 6000 is six seconds before Timer1_Tick redirects.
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
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx");
    
    }
    protected void btnRetroc_Click(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx");
    }
}
