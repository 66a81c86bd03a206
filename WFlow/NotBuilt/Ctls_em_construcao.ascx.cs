/*
 * A control for screens still under construction, whose SetTitles fills the shared Utils title and
 * subtitle.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Ctls_em_construcao : System.Web.UI.UserControl
{
    
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void SetTitles()
    {
        // Ctls_BarraTitulo shows this value and sends it as the help Tipo.
        Utils.ControlTitle = "Em Construção";
        Utils.ControlSubTitle = "O conteúdo deste ecran encontra-se ainda em construção.";
    }
}
