/*
 * Shows or hides one message row: ShowMessageGeral colours and prefixes the text by type and makes
 * the label and row visible, while HideMessageGeral clears the text and hides both.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Ctls_Home_MessagesGeral : System.Web.UI.UserControl
{

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void HideMessageGeral()
    {
        lblMsgGeral.Text = String.Empty;
        lblMsgGeral.Visible = false;

        trMessages.Visible = false;
    }

    public void ShowMessageGeral(string msg, int typeMsg)
    {
        // -1 gives red ERRO, 1 gives green SUCESSO and 0 gives blue INFORMACÃO. Any other value
        // keeps the previous colour and shows the bare text, e.g. type 2 with "x" shows "x".
        switch (typeMsg)
        {
            case -1:
                lblMsgGeral.ForeColor = System.Drawing.Color.Red;
                msg = "ERRO: " + msg;
                break;
            case 1:
                lblMsgGeral.ForeColor = System.Drawing.Color.Green;
                msg = "SUCESSO: " + msg;
                break;
            case 0:
                lblMsgGeral.ForeColor = System.Drawing.Color.Blue;
                msg = "INFORMACÃO: " + msg;
                break;

        }
        lblMsgGeral.Text = msg;
        lblMsgGeral.Visible = true;

        trMessages.Visible = true;
    }   

}
