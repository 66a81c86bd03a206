/*
 * Shows the title from Utils.ControlTitle, and on a help click registers a startup script that
 * opens the help popup for that title in a new 1024 by 568 window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Ctls_BarraTitulo : System.Web.UI.UserControl
{
    protected Label lblTitulo;
    protected Button btnHelp;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblTitulo.Text = Utils.ControlTitle;
    }

    protected void btnHelp_OnClick(object sender, EventArgs e)
    {
        // With no title set, the click does nothing.
        if (Utils.ControlTitle != string.Empty)
        {
            string link = "Ctls/PopupLoader.aspx?ctrl=~/ctls/Help.ascx&Tipo=" + HttpUtility.UrlEncode(Utils.ControlTitle);
            // The title is URL-encoded into the query value, and the link is then
            // JavaScript-encoded to stay inside the quoted window.open argument.
            string script = "window.open('" + HttpUtility.JavaScriptStringEncode(link) + "', '_blank', 'fullscreen=no,scrollbars=yes,width=" + 1024 + ",height=" + 568 + ",left=" + 100 + ",top=" + 100 + ",resizable=yes');";
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "script", script, true);
        }
    }
}
