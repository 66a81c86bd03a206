/*
 * Marks a screen as under construction: SetTitles writes a title and subtitle into Utils, where
 * the title bar reads the title.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Ctls_em_construcao : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public void SetTitles()
    {
        Utils.ControlTitle = "Em Construção";
        Utils.ControlSubTitle = "O conteúdo deste ecran encontra-se ainda em construção.";
    }
}
