/*
 * Loads the pending payments of the entity held in the session on every page load and binds them
 * to the grid; any failure is logged and a general error message is shown instead.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PriraTec;
using System.Data.Common;
using PriraTec.DAO;
using System.Data.SqlClient;
using System.Net.Mail;

public partial class Ctls_PagamentosPendentes : System.Web.UI.UserControl
{
    
    #region Propriedades
    

    #endregion


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A missing or non-numeric IDEntidade session value throws here and lands in the catch
            // block, leaving the grid unbound.
            DataTable result = InscricoesFactory.GetPagamentosPendentes(Convert.ToInt32(Session["IDEntidade"].ToString()));

            gvPagamentosPendentes.DataSource = result;
            gvPagamentosPendentes.DataBind();
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, HttpContext.Current);
            Message.ShowMessageGeral("A carrear informação. Tente mais tarde", MessageType_Geral.Erro);
        }

    }

    /// <summary>
    /// Page_Load never calls this, so a caller must invoke it to set the title and subtitle.
    /// </summary>
    public void SetTitles()
    {
        Utils.ControlTitle = "Pagamentos Pendentes";
        Utils.ControlSubTitle = "Ecrã para Lista de Pagamentos Pendentes.";
    }
}
