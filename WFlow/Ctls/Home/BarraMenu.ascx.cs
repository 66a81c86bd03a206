/*
 * Gives the page the menu buttons of a BarraMenu kept in the session, so the menu is built and
 * loaded only when the session has none and is reused on later requests.
 */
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
        BarraMenu barraMenu = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        if (barraMenu == null)
        {
            // Without one, a new menu is built, loaded and kept in the session.
            barraMenu = new BarraMenu();
            barraMenu.LoadBarraMenu();
            HttpContext.Current.Session["BarraMenu"] = barraMenu;
        }

        // bm is set anew on each load, so it holds the session's menus only once Page_Load has
        // run.
        bm = barraMenu.Menus;
    }
}
