/*
 * Lets the signed-in user edit their own account; the id always comes from the User object in
 * session. Page_Load fills login, name and e-mail from Admin.GetUsers on the first load. Two
 * independent buttons save either the password (reporting in lblInfo) or the account data
 * (reporting in lblInfo2) through UtilizadoresFactory. Errors are only logged.
 */
using System;
using System.Data;

using Utilidades;
using PriraTec.DAO;

public class Ctls_EditarDadosUtilizador : System.Web.UI.UserControl
{
    protected System.Web.UI.WebControls.TextBox txtLogin;
    protected System.Web.UI.WebControls.TextBox txtNome;
    protected System.Web.UI.WebControls.TextBox txtEMail;
    protected System.Web.UI.WebControls.Button btnGravar2;
    protected System.Web.UI.WebControls.Label lblInfo2;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.TextBox txtPassword2;
    protected System.Web.UI.WebControls.Button btnGravar;
    protected System.Web.UI.WebControls.Label lblInfo;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            long idUser;
            DataTable dt;

            // Session["User"] must hold the logged-in user; otherwise the cast throws and the
            // catch only logs it.
            idUser = ((LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"]).IDUser;

            dt = Admin.GetUsers(idUser);

            // The query runs on every request, but the boxes are filled only on the first load so
            // a postback keeps what the user typed.
            if (!IsPostBack && dt.Rows.Count > 0)
            {
                txtLogin.Text = dt.Rows[0]["Account"].ToString();
                txtNome.Text = dt.Rows[0]["description"].ToString();
                txtEMail.Text = dt.Rows[0]["Email"].ToString();
            }


        }
            
        catch (Exception excptn)
        {
            Utils.LogError(excptn);

        }
    }


    public void SetTitles()
    {
        Utils.ControlTitle = "Alteração de dados do Utilizador";
        Utils.ControlSubTitle = "Aqui pode proceder à alteração dos seus dados de Utilizador do sistema.";

    }
    protected void btnGravar_Click(object sender, EventArgs e)
    {
        try
        {
            long idUser;
            string txtPass1;
            string txtPass2;

            idUser = ((LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"]).IDUser;
            // Both values are trimmed, so a password of spaces only counts as empty.
            txtPass1 = txtPassword.Text.Trim(); //password nova
            txtPass2 = txtPassword2.Text.Trim(); // repetir a password para confirmacao

            //verificar se as passwords coicidem...caso contrario dar erro na password....
            if (txtPass2 != txtPass1)
            {
                lblInfo.ForeColor = System.Drawing.Color.Red;
                lblInfo.Text = "O campo \"Confirmar Password\" não coincide com o campo \"Nova Password\".";
                return;
            }
            else
            {
                // A non-empty password is encrypted with Main.LorsaNiaSecEncryptTripleDES before
                // saving; an empty one is passed on as the empty string. A false result writes no
                // message, so the label keeps its previous text.
                if (txtPass1.Length > 0)
                {
                    if (UtilizadoresFactory.AlterarPassword(idUser, Main.LorsaNiaSecEncryptTripleDES(txtPass1)))
                    {
                        lblInfo.ForeColor = System.Drawing.Color.Green;
                        lblInfo.Text = "Actualização de Password efectuada com sucesso!";
                    }

                }
                else
                {
                    if (UtilizadoresFactory.AlterarPassword(idUser, txtPass1))//se for password em branco passa diretamente.....
                    {
                        lblInfo.ForeColor = System.Drawing.Color.Green;
                        lblInfo.Text = "Actualização de Password efectuada com sucesso!";
                    }


                }

            }

        }

        catch (Exception excptn)
        {
            Utils.LogError(excptn);
        }
    }

    protected void btnGravar2_Click(object sender, EventArgs e)
    {

        try
        {
            long idUser;
            string txtLogin2;
            string txtNome2;
            string txtEMail2;

            idUser = ((LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"]).IDUser;
            txtLogin2 = txtLogin.Text.Trim();
            txtNome2 = txtNome.Text.Trim();
            txtEMail2 = txtEMail.Text.Trim();

            // Name and e-mail are required, while login is sent even when empty; only the first
            // failing check is reported.
            if (txtNome2.Length <= 0)
            {
                lblInfo2.ForeColor = System.Drawing.Color.Red;
                lblInfo2.Text = "O campo \"Nome de Utilizador\" é de preenchimento obrigatório.";
                return;
            }

            if (txtEMail2.Length <= 0)
            {
                lblInfo2.ForeColor = System.Drawing.Color.Red;
                lblInfo2.Text = "O campo \"E-Mail\" é de preenchimento obrigatório.";
                return;
            }

            // When UpdateUser returns false no message is written, so lblInfo2 keeps its previous
            // text.
            if (UtilizadoresFactory.UpdateUser(idUser, txtLogin2, txtNome2, txtEMail2))
            {
                lblInfo2.ForeColor = System.Drawing.Color.Green;
                lblInfo2.Text = "Actualização do utilizador realizada com sucesso!";

            }
        }

        catch (Exception excptn)
        {
            Utils.LogError(excptn);
        }
    }
}
