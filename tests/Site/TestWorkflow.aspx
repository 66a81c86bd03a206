<%@ Page Language="C#" %>
<script runat="server">
    // Test-only page (copied into the site by scripts/test.sh): the workflow calls that need the
    // site's paths (~/Bin/WFAccoes.dll, ~/Upload/), for the session user idu. Writes "ok" or the
    // exception's type name. Query: idu, pedido, para (transition) or nome (attach from ~/Upload/).
    protected void Page_Load(object sender, EventArgs e)
    {
        var user = (LorsaNia.User.User)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LorsaNia.User.User));
        user.GetType().GetField("idAccount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(user, int.Parse(Request["idu"] ?? "101"));
        Session["User"] = user;
        VELRIVEXUtils.UtilsDB.GetConnection();
        long pedido = long.Parse(Request["pedido"]);
        string resultado = "ok";
        try
        {
            if (Request["para"] != null)
            {
                int de = WFlow.WF.PedidoGetIDPassoActual(pedido);
                WFlow.WF.ExecutaTransicao(pedido, int.Parse(Request["para"]));
                WFlow.WF.ExecutaAccoesAutomaticasCodigo(pedido, de, int.Parse(Request["para"]));
            }
            else
            {
                var anexo = new WFlow.WFAnexo();
                anexo.FicheiroNome = Request["nome"];
                anexo.FicheiroDescricao = Request["nome"];
                WFlow.WF.AnexaFicheirosPedido(pedido, new System.Collections.Generic.List<WFlow.WFAnexo> { anexo });
            }
        }
        catch (Exception ex)
        {
            resultado = ex.GetType().Name + ": " + ex.Message;
        }
        Response.ContentType = "text/plain";
        Response.Write(resultado);
    }
</script>
