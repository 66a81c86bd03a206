/*
 * Shows the control named in the "ctrl" query value only when URL authorization allows the current
 * principal to request that path, framed by a title bar and footer. Any failure is logged and a
 * placeholder control is shown in the same frame.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class Registo : Page
{
    protected HtmlHead Head1;
    protected Image Image1;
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
            string usrCtrl = Request.QueryString["ctrl"];
            // The path is combined with this page's directory and made absolute before the rule
            // check. For example, "~/Ctls/X.ascx" becomes "/app/Ctls/X.ascx" for an application
            // rooted at /app.
            if (usrCtrl != null && UrlAuthorizationModule.CheckUrlAccessForPrincipal(VirtualPathUtility.ToAbsolute(VirtualPathUtility.Combine(AppRelativeTemplateSourceDirectory, usrCtrl)), User, Request.HttpMethod))
            {
                ViewState.Clear();
                Control ctrl = LoadControl(usrCtrl);
                Utils.SetControlTitles(ctrl);
                Body.Controls.Add(ctrl);
                ButtonsMenu.Controls.Add(LoadControl("./Ctls/Home/BarraTitulo.ascx"));
                Footer.Controls.Add(LoadControl("./Ctls/Home/Footer.ascx"));
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
            // The fallback repeats the normal framing so that an error still renders a complete
            // page.
            Control ctrl = LoadControl("./Ctls/Home/em_construcao.ascx");
            Utils.SetControlTitles(ctrl);
            Body.Controls.Add(ctrl);
            ButtonsMenu.Controls.Add(LoadControl("./Ctls/Home/BarraTitulo.ascx"));
            Footer.Controls.Add(LoadControl("./Ctls/Home/Footer.ascx"));
        }
    }    
}
