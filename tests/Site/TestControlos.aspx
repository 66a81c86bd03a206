<%@ Page Language="C#" %>
<%@ Import Namespace="CustomComponents" %>
<%@ Register Assembly="CustomComponents" Namespace="CustomComponents" TagPrefix="cc" %>
<script runat="server">
    // Test-only page, copied into the site by tests/ReferenciaTests.cs (never shipped): the custom
    // controls of CustomComponents on one form (a district combo with its municipality combo, months, a list box,
    // a form builder) and a report exported to PDF by VELRIVEXUtils' Utilidades and WFlow's Utils.
    protected void Page_Load(object sender, EventArgs e)
    {
        VELRIVEXUtils.UtilsDB.GetConnection();
        Seccao dados = new Seccao { Nome = "Dados do candidato" };
        dados.SeccaoItems.Add(new SeccaoItem { Description = "Nome", DataField = "txtNome", Control_Type = ControlType.TextBox, Obrigatorio = true });
        dados.SeccaoItems.Add(new SeccaoItem { Description = "Sabe ler", DataField = "chkSabeLer", Control_Type = ControlType.CheckBox });
        dados.SeccaoItems.Add(new SeccaoItem { Description = "Documento", DataField = "cbDocumento", Control_Type = ControlType.CC_ComboBox,
                                               TipoDadosCC = "DocumentosIdentificacao", LinhaBrancoCC = true });
        fbFicha.Seccoes = new System.Collections.Generic.List<Seccao> { dados };
    }

    protected void btnRelatorio_Click(object sender, EventArgs e)
    {
        VELRIVEXReports.rptListaInfractoresPorInfraccao rep = new VELRIVEXReports.rptListaInfractoresPorInfraccao();
        rep.SetParameterValue(0, txtParametro.Text);
        if (Request["utils"] == "WFlow")
            Utils.WebReportResponse(this, "Infractores", rep);
        else
            VELRIVEXUtils.Utilidades.WebReportResponse(this, "Infractores", rep);
    }
</script>
<html>
<body>
    <form id="form1" runat="server">
        <cc:CC_ComboBox ID="cbDistrito" runat="server" TipoDados="Distritos" LinhaEmBranco="Sim" AutoPostBack="true"></cc:CC_ComboBox>
        <cc:CC_ComboBox ID="cbConcelho" runat="server" TipoDados="Concelhos" ComboPai="cbDistrito"></cc:CC_ComboBox>
        <cc:CC_ComboBox ID="cbMes" runat="server" TipoDados="Meses"></cc:CC_ComboBox>
        <cc:CC_ListBox ID="lbPaises" runat="server" TipoDados="Paises"></cc:CC_ListBox>
        <cc:CC_ListBox ID="lbMeses" runat="server" TipoDados="Meses"></cc:CC_ListBox>
        <cc:FormBuilder ID="fbFicha" runat="server" Text="Ficha do candidato"></cc:FormBuilder>
        <asp:TextBox ID="txtParametro" runat="server"></asp:TextBox>
        <asp:Button ID="btnOk" runat="server" Text="OK" />
        <asp:Button ID="btnRelatorio" runat="server" Text="Relatório" OnClick="btnRelatorio_Click" />
    </form>
</body>
</html>
