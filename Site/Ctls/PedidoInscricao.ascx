<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_PedidoInscricao" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<%@ Register Assembly="CustomComponents" Namespace="CustomComponents" TagPrefix="cc" %>
<script type="text/javascript">
    function ConfirmaInscricaoComInfracao() {
        if (confirm("Existem avisos de infrações associados à entidade. Pretende prosseguir com a inscrição?")) {
            document.getElementById("<%= btnProsseguirInscricao.ClientID %>").click();
        }
    }
    function ConfirmaCancelamento() {
        var confirm_value = document.createElement("input");
        confirm_value.type = "hidden";
        confirm_value.name = "confirm_value";
        confirm_value.value = confirm("Pretende cancelar a inscrição por validar?") ? "Sim" : "Não";
        document.forms[0].appendChild(confirm_value);
    }
</script>
<uc:MessagesGeral ID="Message" runat="server" />
<input type="hidden" id="idtab" runat="server" value="1" />
<table>
    <tr id="trInfoEntidade" runat="server">
        <td>Entidade: <asp:Label ID="lblNomeEntidade" runat="server"></asp:Label></td>
    </tr>
</table>
<h3>Nova Inscrição</h3>
<table>
    <tr>
        <td>
            Distrito
            <asp:DropDownList ID="cbDistritoExame" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbDistritoExame_SelectedIndexChanged"></asp:DropDownList>
        </td>
    </tr>
    <tr>
        <td>
            <asp:GridView ID="GridViewExames" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
                DataKeyNames="DataHora,DataExameInf,DataExameSup,Morada,Localidade"
                OnPageIndexChanging="GridViewExames_PageIndexChanging" OnRowCommand="GridViewExames_RowCommand" OnRowCreated="GridViewExames_OnRowCreated">
                <Columns>
                    <asp:BoundField DataField="IDPlanoExame" HeaderText="N.º" />
                    <asp:BoundField DataField="Distrito" HeaderText="Distrito" />
                    <asp:BoundField DataField="Localidade" HeaderText="Localidade" />
                    <asp:BoundField DataField="Morada" HeaderText="Morada" />
                    <asp:BoundField DataField="DataHora" HeaderText="Data / Hora" DataFormatString="{0:dd-MM-yyyy HH:mm}" />
                    <asp:BoundField DataField="DataExameSup" HeaderText="Inscrições desde" DataFormatString="{0:dd-MM-yyyy}" />
                    <asp:BoundField DataField="DataExameInf" HeaderText="Inscrições até" DataFormatString="{0:dd-MM-yyyy}" />
                    <asp:BoundField DataField="Vagas" HeaderText="Vagas" />
                    <asp:BoundField DataField="VagasPendentes" HeaderText="Inscrições por pagar" />
                    <asp:BoundField DataField="Ano" HeaderText="Ano" />
                    <asp:BoundField DataField="Epoca" HeaderText="Época" />
                    <asp:BoundField DataField="Chamada" HeaderText="Chamada" />
                    <asp:BoundField DataField="TipoProva" HeaderText="Prova" />
                    <asp:BoundField DataField="IDEpoca" HeaderText="Id Época" />
                    <asp:CommandField ShowSelectButton="true" SelectText="Seleccionar" />
                </Columns>
            </asp:GridView>
        </td>
    </tr>
    <tr>
        <td id="idtdinfo" runat="server"><asp:Label ID="lblInfoDocNecesarios" runat="server"></asp:Label></td>
        <td id="idtdinfo2" runat="server"></td>
    </tr>
</table>
<table id="idTableInscricaoValidacao" runat="server">
    <tr>
        <td>Inscrições por validar</td>
    </tr>
    <tr>
        <td><asp:GridView ID="gridExamesValidar" runat="server" AutoGenerateColumns="true"></asp:GridView></td>
    </tr>
    <tr>
        <td><asp:Button ID="btnCancelarInscricao" runat="server" Text="Cancelar Inscrição" OnClientClick="ConfirmaCancelamento();" OnClick="OnConfirm" /></td>
    </tr>
</table>
<table id="tableDocNecessarios" runat="server">
    <tr>
        <td>N.º Contribuinte</td>
        <td><asp:TextBox ID="txtDocsNecessariosNContribuinte" runat="server" ReadOnly="true"></asp:TextBox></td>
    </tr>
    <tr>
        <td>Documento de Identificação</td>
        <td>
            <cc:CC_ComboBox ID="cbDocumentosDocIdentificacao" runat="server" TipoDados="EX_DocumentosIdentificacao"></cc:CC_ComboBox>
            <div id="divDataDocIdent" runat="server">
                Data de Validade <input type="text" id="txtDataValidadeCC" runat="server" />
            </div>
            <asp:FileUpload ID="FileDocumentosDocIdentificacao" runat="server" />
            <asp:Button ID="btnAnexarDocIdent" runat="server" Text="Anexar" OnClick="ChangeFileDocIdent" />
            <asp:CheckBox ID="ckDocumentoIdentificacao" runat="server" Visible="false" AutoPostBack="true" OnCheckedChanged="ckDocumentoIdentificacao_OnCheckedChanged" />
        </td>
    </tr>
    <tr>
        <td>Registo Criminal</td>
        <td>
            <div id="divDataRegistoCrimicnal" runat="server">
                Data de Emissão <input type="text" id="txtDataEmissaoRC" runat="server" />
            </div>
            <asp:FileUpload ID="FileRegistoCriminal" runat="server" />
            <asp:Button ID="btnAnexarRC" runat="server" Text="Anexar" OnClick="ChangeFileRC" />
            <asp:CheckBox ID="ckRegistoCriminal" runat="server" Visible="false" AutoPostBack="true" OnCheckedChanged="ckRegistoCriminal_OnCheckedChanged" />
        </td>
    </tr>
    <tr>
        <td>Atestado Médico</td>
        <td>
            <div id="divDataAtestadoMedico" runat="server">
                Data de Emissão <input type="text" id="txtDataEmissaoAM" runat="server" />
            </div>
            <asp:FileUpload ID="FileAtestadoMedico" runat="server" />
            <asp:Button ID="btnAnexarAM" runat="server" Text="Anexar" OnClick="ChangeFileAT" />
            <asp:CheckBox ID="ckAtestadoMedico" runat="server" Visible="false" AutoPostBack="true" OnCheckedChanged="ckAtestadoMedico_OnCheckedChanged" />
        </td>
    </tr>
</table>
<table id="idTableTaxas" runat="server">
    <tr>
        <td>Subtotal</td>
        <td><asp:Label ID="lbltxtSubTotal" runat="server"></asp:Label></td>
    </tr>
    <tr>
        <td>IVA</td>
        <td><asp:Label ID="lblTaxa" runat="server"></asp:Label></td>
    </tr>
    <tr>
        <td>Valor a Pagar</td>
        <td><asp:Label ID="lblValorPagar" runat="server"></asp:Label></td>
    </tr>
</table>
<p>
    <asp:Label ID="lblGuardarInscricao" runat="server" Text="Confirme os dados e guarde a inscrição."></asp:Label>
    <asp:Button ID="btnGuardarInscricao" runat="server" Text="Guardar Inscrição" OnClick="btnGuardarInscricao_Click" />
    <asp:Button ID="btnProsseguirInscricao" runat="server" Text="Prosseguir" OnClick="OnClickProsseguirIncricao" style="display:none" />
</p>
<h3>Histórico de Inscrições</h3>
<asp:GridView ID="GridViewHistorico" runat="server" AutoGenerateColumns="false">
    <Columns>
        <asp:BoundField DataField="Ano" HeaderText="Ano" />
        <asp:BoundField DataField="Epoca" HeaderText="Época" />
        <asp:BoundField DataField="Chamada" HeaderText="Chamada" />
        <asp:BoundField DataField="TipoExame" HeaderText="Tipo de Exame" />
        <asp:BoundField DataField="TipoProva" HeaderText="Prova" />
        <asp:BoundField DataField="Data" HeaderText="Data" />
        <asp:BoundField DataField="Estado" HeaderText="Estado" />
    </Columns>
</asp:GridView>
