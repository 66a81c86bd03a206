/*
 * Shows or hides a general message row: ShowMessageGeral colours and prefixes the text by its type
 * and makes label and row visible, while HideMessageGeral clears the text and hides both.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Ctls_Home_MessagesGeral : System.Web.UI.UserControl
{
    protected Label lblMsgGeral;
    protected HtmlTableRow trMessages;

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
        switch (typeMsg)
        {
            case MessageType_Geral.Erro:
                lblMsgGeral.ForeColor = System.Drawing.Color.Red;
                msg = "ERRO: " + msg;
                break;
            case MessageType_Geral.Sucesso:
                lblMsgGeral.ForeColor = System.Drawing.Color.Green;
                msg = "SUCESSO: " + msg;
                break;
            // Type 0 shows as information in blue; an unmatched type keeps the label's earlier
            // colour and shows the text with no prefix.
            case 0:
                lblMsgGeral.ForeColor = System.Drawing.Color.Blue;
                msg = "INFORMACÃO: " + msg;
                break;
            default:
                break;
        }

        lblMsgGeral.Text = msg;
        lblMsgGeral.Visible = true;
        trMessages.Visible = true;
    }
}
