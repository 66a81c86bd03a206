<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Requerimentos_RequerimentoImpressao" %>
<%@ Register TagPrefix="uc" TagName="Observacoes" Src="~/Ctls/Requerimentos/Observacoes.ascx" %>
<script runat="server">
    // O relatório (rep2) recebe as colunas de Session["dtsrc"] e é exportado em PDF para ~/Upload/Reports.
    protected void Page_PreRender(object sender, EventArgs e)
    {
        System.Data.DataTable dt = (System.Data.DataTable)Session["dtsrc"];
        lblSemDados.Visible = dt == null || dt.Rows.Count == 0;
        if (lblSemDados.Visible)
            return;
        for (int i = 0; i < dt.Columns.Count; i++)
            rep2.SetParameterValue(i, dt.Columns[i].ColumnName + " = " + Convert.ToString(dt.Rows[0][i]));
        System.IO.Directory.CreateDirectory(Server.MapPath("~/Upload/Reports/"));
        Utils.WebReportResponse(Page, "Requerimento", rep2);
    }
</script>
<h3>Impressão do Requerimento</h3>
<asp:Label ID="lblSemDados" runat="server" Text="O requerimento não existe." />
<p>Observações<br /><uc:Observacoes ID="Observacoes1" runat="server" /></p>
