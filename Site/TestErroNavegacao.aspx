<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        WFlow.WF.RunClass(Server.MapPath("~/bin/WFAccoes.dll"), "WFAccoes.Accoes", Request["accao"]);
    }
</script>
