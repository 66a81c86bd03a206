/*
 * Finishes a candidate's registration when the page is opened with a user query value and shows
 * the outcome in the general message area. After about eight seconds a timer sends the browser to
 * the registration page hosting the authentication control. On every load, a data object built
 * from the SQL Server connection is stored in the session under "myData", before the registration
 * step runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using PriraTec;
using PriraTec.DAO;

public partial class Ctls_Home_FinalizaRegisto : System.Web.UI.UserControl
{
    #region "Properties"



    #endregion

    #region "PageLoad"

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Message.HideMessageGeral();

        Utilidades.Main lorsaNiaUtilities = new Utilidades.Main();
        LorsaNia.Data.Data myData = lorsaNiaUtilities.NewLorsaNiaData(LorsaNia.Data.DataBaseType.SqlServer, Utils.GetConnection());
        Session.Add("myData", myData);

        string user = Request.QueryString["user"];

        // Without a user value nothing is finalized and no message is shown, but the timer still
        // starts and the redirect still follows.
        if (!(user == null))
        {
            try
            {
                UtilizadoresFactory.FinalizaRegistoCandidato(user);

                Message.ShowMessageGeral("Registo Finalizado com Sucesso", MessageType_Geral.Sucesso);
            }
            catch (Exception err)
            {
                Utils.LogError(err);

                Message.ShowMessageGeral("Registo não finalizado. Tente mais tarde por favor.", MessageType_Geral.Erro);
            }

        }

        Timer1.Enabled = true;
        // The interval is in milliseconds, so the redirect in Timer1_Tick fires about eight
        // seconds after the message appears.
        Timer1.Interval = 8000;
    }

    #endregion

    #region "Methods"

    public void SetTitles()
    {
        Utils.ControlTitle = "Finalização Registo Candidato";
        Utils.ControlSubTitle = "Ecrã para Finalização de Registo do utilizador.";
    }

    #endregion

    #region "Actions"

    protected void Timer1_Tick(object sender, EventArgs e)
    {
        Response.Redirect("~/Registo.aspx?ctrl=" + "~/Ctls/Autenticacao/Home.ascx");
    }

    #endregion

}
