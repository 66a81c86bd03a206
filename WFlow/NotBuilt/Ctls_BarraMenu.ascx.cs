/*
 * Fills the public bm array with menu buttons, taken from the session's BarraMenu when one is
 * stored there, or else from a newly loaded one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Ctls_BarraMenu : System.Web.UI.UserControl
{
    public ButtonMenu[] bm;
  
    protected void Page_Load(object sender, EventArgs e)
    {
        BarraMenu BarraMenuItems = (BarraMenu)HttpContext.Current.Session["BarraMenu"];
        // A new BarraMenu must have LoadBarraMenu called before its Menus are read.
        if (BarraMenuItems == null)
        {
            BarraMenuItems = new BarraMenu();
            BarraMenuItems.LoadBarraMenu();
        }
        bm = BarraMenuItems.Menus;
    }

 
}
