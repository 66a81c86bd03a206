/*
 * Looks up the requerimento report rows for an id and stores the resulting DataTable in session
 * under "dtsrc". A report object is created for each control instance and is closed and disposed
 * at unload.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using VELRIVEXReports;

public partial class Ctls_Requerimentos_RequerimentoImpressao : System.Web.UI.UserControl
{
    public VELRIVEXReports.Requerimento rep2 = new VELRIVEXReports.Requerimento();

    protected void Page_Unload(object sender, EventArgs e)
    {
        rep2.Close();
        rep2.Dispose();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The id stays 0 when neither the query string nor session holds one, and that 0 is still
        // passed to the lookup.
        long id = 0;
        if (Request.QueryString["id"] != null)
        {
            // The query string takes precedence over session, and non-numeric text makes
            // Convert.ToInt64 throw.
            id = Convert.ToInt64(Request.QueryString["id"]);
        }
        else if (Session["IDRequerimento"] != null)
        {
            id = Convert.ToInt64(Session["IDRequerimento"]);
        }

        DataTable dt = Requerimento.RptRequerimento(id);
        Session["dtsrc"] = dt;
    }

    public void SetTitles()
    {
        Utils.ControlTitle      = "Impressão do Requerimento";
        Utils.ControlSubTitle   = "Processo de requerimento para obtenção da carta de caçador";
    }
}
