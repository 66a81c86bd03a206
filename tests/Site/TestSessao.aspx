<%@ Page Language="C#" %>
<script runat="server">
    // Test-only page, copied into the site by the test run (never shipped): it puts into the
    // session what the login would after the licence check (the user and the entity), then goes on
    // to Layout.aspx with the screen named in ctrl. Query: ide (IDEntidade), idu (IDUser), ctrl.
    void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var user = (LorsaNia.User.User)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LorsaNia.User.User));
        Set(user, "idAccount", int.Parse(Request["idu"] ?? "1"));
        Set(user, "account", Request["account"] ?? "candidato@teste.pt");
        Set(user, "description", "Candidato de Teste");
        Set(user, "email", Request["account"] ?? "candidato@teste.pt");
        Set(user, "idEmpresa", 1);
        Set(user, "idFilial", 1);
        Session["User"] = user;
        Session["IDEntidade"] = int.Parse(Request["ide"] ?? "1");
        VELRIVEXUtils.UtilsDB.GetConnection();
        Response.Redirect("~/Layout.aspx?ctrl=" + Server.UrlEncode(Request["ctrl"] ?? "~/Ctls/Home/Home.ascx"));
    }
</script>
