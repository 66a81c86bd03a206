/*
 * Loads the user control named by the ctrl query value into divLoad, but only when URL
 * authorization grants the current user access to that control's path, resolved against this
 * page's folder, for the request's HTTP method.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.SessionState;

public class Ctls_PopupLoader : System.Web.UI.Page, IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divLoad;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        string usrCtrl = Request.QueryString["ctrl"];
        if (UrlAuthorizationModule.CheckUrlAccessForPrincipal(VirtualPathUtility.ToAbsolute(VirtualPathUtility.Combine(AppRelativeTemplateSourceDirectory, usrCtrl)), User, Request.HttpMethod))
            divLoad.Controls.Add(LoadControl(usrCtrl));
    }

}
