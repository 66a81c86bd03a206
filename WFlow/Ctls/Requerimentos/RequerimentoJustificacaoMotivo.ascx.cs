/*
 * Binds the grid on every load to the DataTable held in session under "JustificacoesMotivo". A
 * missing entry binds null, so the grid shows no rows.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

public partial class Ctls_Requerimentos_RequerimentoJustificacaoMotivo : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {   
        DataTable dt = (DataTable)Session["JustificacoesMotivo"];
        GridViewJustificacoes.DataSource = dt;
        GridViewJustificacoes.DataBind();
    }
}
