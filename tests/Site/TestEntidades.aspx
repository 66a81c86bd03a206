<%@ Page Language="C#" %>
<script runat="server">
    // Test-only page (copied into the site by scripts/test.sh): puts the request being edited
    // (Session["IdRequerimento"], a long, as a request screen would) into the session primed by
    // TestSessao.aspx, then opens the entity data change screen. Query: idr, ide.
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["IdRequerimento"] = long.Parse(Request["idr"]);
        Response.Redirect("~/Layout.aspx?ctrl=~/Ctls/Entidades/AlteracaoDadosEntidade.ascx&ide=" + Request["ide"]);
    }
</script>
