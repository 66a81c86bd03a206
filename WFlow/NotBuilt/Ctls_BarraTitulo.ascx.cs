/*
 * Shows Utils.ControlTitle as the title, and on a help click opens a popup window whose help
 * content is picked by that same title.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Ctls_BarraTitulo : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        lblTitulo.Text = Utils.ControlTitle;
    }
    protected void btnHelp_OnClick(object sender, EventArgs e)
    {
        // An empty title registers no script, so the click then shows nothing.
        if (Utils.ControlTitle != string.Empty)
        {
            // Escaping keeps spaces or ampersands in the title inside the Tipo value, e.g. "Em
            // Construção" becomes Em%20Constru%C3%A7%C3%A3o.
            string url = "Ctls/PopupLoader.aspx?ctrl=~/ctls/Help.ascx&Tipo=" + Uri.EscapeDataString(Utils.ControlTitle ?? string.Empty);
            string popup = "window.open('" + url + "', '_blank', 'fullscreen=no,scrollbars=yes,width=1024,height=568,left=100,top=100,resizable=yes');";

            Page.ClientScript.RegisterStartupScript(this.GetType(), "script", popup, true);
        }
    }
}
