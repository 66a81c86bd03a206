/*
 * Holds a request's observations text: on first load it fills the box from
 * Requerimento.GetObservacoes when the query string has a positive id, else empties it; afterwards
 * callers read the trimmed text, overwrite it or lock it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class Ctls_Requerimentos_Observacoes : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;
        long id = 0;
        if (Request.QueryString["id"] != null)
            id = Convert.ToInt64(Request.QueryString["id"]);
        if (id > 0)
            txtObservacoes.Text = Requerimento.GetObservacoes(id);
        else
            txtObservacoes.Text = String.Empty;
    }

    public string GetObservacoes()
    {
        return txtObservacoes.Text.Trim();
    }

    public void SetObservacoes(string obs)
    {
        txtObservacoes.Text = obs;
    }
    
    public void ObservacoesEnabled(bool enable)
    {
        txtObservacoes.Enabled = enable;
    }
}
