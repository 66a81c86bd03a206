/*
 * Builds the page for a signed-in user. It reads the user from session and sends anyone without
 * one to the registration page's login control. Otherwise it loads the control named in the "ctrl"
 * query value into the body, with a menu bar and footer. Logout clears the session state through
 * Utils and redirects to the registration home control.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LorsaNia.User;

public partial class Layout : Page
{
    protected Image Image1;
    protected Label lblNameUser;
    protected LinkButton BtnLogout;
    protected Image Image2;
    protected HtmlTableCell ButtonsMenu;
    protected Image Image3;
    protected HtmlGenericControl BarraMenu;
    protected HtmlGenericControl Body;
    protected HtmlGenericControl Footer;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The cast yields null when the session has no "User" entry. Response.Redirect then
            // ends the request with a ThreadAbortException, so the next line is not reached, and
            // that exception is swallowed below.
            User UtilizadorSessao = (User)Session["User"];
            if (UtilizadorSessao == null)
                Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/loginUser.ascx");

            lblNameUser.Text = UtilizadorSessao.Account;

            string usrCtrl = Request.QueryString["ctrl"];
            if (usrCtrl != null)
            {
                ViewState.Clear();
                Control ctrl = LoadControl(usrCtrl);
                Utils.SetControlTitles(ctrl);
                Body.Controls.Add(ctrl);
                // The menu and footer are added only when a control is requested, so without
                // "ctrl" the page shows just the user name.
                ButtonsMenu.Controls.Add(LoadControl("./Ctls/Home/BarraMenu.ascx"));
                Footer.Controls.Add(LoadControl("./Ctls/Home/Footer.ascx"));
            }
            
        }
        catch (System.Threading.ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
        }
    }

    protected void OnClick_Logout(object sender, EventArgs e)
    {
        try
        {
            Utils.LogOff(System.Web.HttpContext.Current);
            Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx", true);
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
        }
    }
}
