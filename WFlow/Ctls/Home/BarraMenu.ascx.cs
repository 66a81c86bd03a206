using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Ctls_BarraMenu : System.Web.UI.UserControl
{
    public ButtonMenu[] bm;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A BarraMenu already held in the session is reused as is.
        BarraMenu bmenu = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        if (bmenu == null)
        {
            // Without one, a new menu is built, loaded and kept in the session.
            bmenu = new BarraMenu();
            bmenu.LoadBarraMenu();
            HttpContext.Current.Session["BarraMenu"] = bmenu;
        }

        bm = bmenu.Menus;
    }
}
