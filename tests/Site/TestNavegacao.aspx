<%-- Test-only page (copied into the site by scripts/test.sh, never shipped): the calls that read App_Data through Server.MapPath (side menu of the session's menu bar, Navegacao.xml), and a workflow action run by name, as plain text. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "text/plain";
        if (Request["op"] == "menu")
        {
            MenuLoader ldr = new MenuLoader();
            ldr.InitializeMenuLateral(Request["nome"]);
            Response.Write(ldr.DefaultLoadedMenu + "|" + ldr.Menu.Grupos[0].Items[0].Visivel + "\n");
            foreach (MenuLateralGrupo g in MenuLoader.GetMenuLateral(Request["nome"]).Grupos)
                foreach (MenuLateralItem i in g.Items)
                    Response.Write(g.Nome + "|" + g.Visivel + "|" + i.Ctrl + "|" + i.Visivel + "\n");
        }
        else if (Request["op"] == "nav")
        {
            VELRIVEXUtils.Modulo modulo = VELRIVEXUtils.Modulo.ReadInfoOwnModule();
            Response.Write(modulo.Abrev + "|" + modulo.Perms + "\n");
            foreach (VELRIVEXUtils.NavegMenu m in VELRIVEXUtils.Navegacao.GetNavigation().MNS)
                foreach (VELRIVEXUtils.ItemMenu i in m.Items)
                    Response.Write(m.ID + "|" + i.ID + "|" + i.Controlo + "\n");
        }
        else
            WFlow.WF.RunClass(Server.MapPath("~/bin/WFAccoes.dll"), "WFAccoes.Accoes", Request["accao"]);
    }
</script>
