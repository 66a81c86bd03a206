/*
 * Login-area landing control: SetTitles sets an empty title with a login subtitle, and Page_Load
 * calls UtilsDB.GetConnection on every request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PriraTec.DAO;
using System.Data.Linq;
using VELRIVEXUtils;

public partial class Ctls_Autenticacao_Home : System.Web.UI.UserControl
{
    
    public void SetTitles()
    {
        Utils.ControlTitle = "";
        Utils.ControlSubTitle = "Ecrã de Login.";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        UtilsDB.GetConnection();
    }
    
}
