using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;

public class Ctls_PopupLoader : System.Web.UI.Page, IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divLoad;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        divLoad.Controls.Add(LoadControl(Request.QueryString["ctrl"]));
    }

}
