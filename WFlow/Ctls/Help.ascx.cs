/*
 * User control that looks up help HTML by the Tipo query-string value and shows it in a div, with
 * SetTitles setting fixed page titles.
 */
using System;
using System.Data;

using PriraTec.DAO;

public class Ctls_Help : System.Web.UI.UserControl
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl IDdivHelp;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing Tipo becomes an empty string, so the lookup is skipped and the div is left
        // unchanged.
        string strTipo = Request.QueryString["Tipo"] ?? "";

        if (strTipo != "")
        {
            DataTable dtHelper = InscricoesFactory.EX_GetHelperContext(strTipo, null);
            if (dtHelper.Rows.Count > 0)
            {
                // Only the first returned row's HelperHTML is used, and any further rows are
                // ignored.
                string strHelperTxt = dtHelper.Rows[0]["HelperHTML"].ToString();
                IDdivHelp.InnerHtml = strHelperTxt;
            }
        }

    }

    /// <summary>
    /// Page_Load does not call this, so the titles are set only when other code invokes it.
    /// </summary>
    public void SetTitles()
    {
        Utils.ControlTitle = "Ajuda";
        Utils.ControlSubTitle = "Ecrã de Ajuda";

    }
}
