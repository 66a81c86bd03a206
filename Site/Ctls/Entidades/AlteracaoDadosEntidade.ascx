<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Entidades_AlteracaoDadosEntidade" %>
<%@ Register Assembly="CustomComponents" Namespace="CustomComponents" TagPrefix="cc" %>
<table>
    <tr id="trMessages" runat="server">
        <td colspan="3"><asp:Label ID="lblMsgGeral" runat="server"></asp:Label></td>
    </tr>
    <tr id="trNome" runat="server">
        <td><asp:CheckBox ID="ckNome" runat="server" AutoPostBack="true" OnCheckedChanged="ckNome_CheckedChanged" /></td>
        <td>Nome</td>
        <td>
            <asp:Label ID="lblNome" runat="server"></asp:Label>
            <asp:TextBox ID="txtNome" runat="server" Visible="false"></asp:TextBox>
        </td>
    </tr>
    <tr id="trNIF" runat="server">
        <td><asp:CheckBox ID="ckNIF" runat="server" AutoPostBack="true" OnCheckedChanged="ckNIF_CheckedChanged" /></td>
        <td>N.º Contribuinte</td>
        <td>
            <asp:Label ID="lblNIF" runat="server"></asp:Label>
            <asp:TextBox ID="txtNIF" runat="server" Visible="false" MaxLength="9"></asp:TextBox>
        </td>
    </tr>
    <tr id="trPais" runat="server">
        <td><asp:CheckBox ID="ckPais" runat="server" AutoPostBack="true" OnCheckedChanged="ckPais_CheckedChanged" /></td>
        <td>País</td>
        <td>
            <asp:Label ID="lblPais" runat="server"></asp:Label>
            <cc:CC_ComboBox ID="cbPais" runat="server" TipoDados="Paises" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cbPaises_SelectedIndexChanged"></cc:CC_ComboBox>
        </td>
    </tr>
    <tr id="trMorada" runat="server">
        <td><asp:CheckBox ID="ckMorada" runat="server" AutoPostBack="true" OnCheckedChanged="ckMorada_CheckedChanged" /></td>
        <td>Morada</td>
        <td>
            <asp:Label ID="lblMorada" runat="server"></asp:Label>
            <asp:TextBox ID="txtMorada" runat="server" Visible="false"></asp:TextBox>
        </td>
    </tr>
    <tr id="trLocalidade" runat="server">
        <td><asp:CheckBox ID="ckLocalidade" runat="server" AutoPostBack="true" OnCheckedChanged="ckLocalidade_CheckedChanged" /></td>
        <td>Localidade</td>
        <td>
            <asp:Label ID="lblLocalidade" runat="server"></asp:Label>
            <asp:TextBox ID="txtLocalidade" runat="server" Visible="false"></asp:TextBox>
        </td>
    </tr>
    <tr id="trCodPostal" runat="server">
        <td><asp:CheckBox ID="ckCodigoPostal" runat="server" AutoPostBack="true" OnCheckedChanged="ckCodigoPostal_CheckedChanged" /></td>
        <td>Código Postal</td>
        <td>
            <asp:Label ID="lblCodigoPostal" runat="server"></asp:Label>
            <asp:TextBox ID="txtCodigoPostal" runat="server" Visible="false"></asp:TextBox>
            <asp:Button ID="btnVerLugarCP" runat="server" Text="Ver" Visible="false" OnClick="btnVerLugarCP_Click" />
            <asp:Label ID="lblLugarCP" runat="server"></asp:Label>
            <asp:TextBox ID="txtLugarCP" runat="server" Visible="false"></asp:TextBox>
        </td>
    </tr>
    <tr id="trDistrito" runat="server">
        <td><asp:CheckBox ID="ckDistrito" runat="server" AutoPostBack="true" OnCheckedChanged="ckDistrito_CheckedChanged" /></td>
        <td>Distrito</td>
        <td>
            <asp:Label ID="lblDistrito" runat="server"></asp:Label>
            <cc:CC_ComboBox ID="cbDistrito" runat="server" TipoDados="Distritos" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cbDistrito_SelectedIndexChanged"></cc:CC_ComboBox>
        </td>
    </tr>
    <tr id="trConcelho" runat="server">
        <td></td>
        <td>Concelho</td>
        <td>
            <asp:Label ID="lblConcelho" runat="server"></asp:Label>
            <asp:DropDownList ID="cbConcelho" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cbConcelho_SelectedIndexChanged"></asp:DropDownList>
        </td>
    </tr>
    <tr id="trFreguesia" runat="server">
        <td></td>
        <td>Freguesia</td>
        <td>
            <asp:Label ID="lblFreguesia" runat="server"></asp:Label>
            <asp:DropDownList ID="cbFreguesia" runat="server" Visible="false"></asp:DropDownList>
        </td>
    </tr>
    <tr id="trDataNascimento" runat="server">
        <td><asp:CheckBox ID="ckDataNascimento" runat="server" AutoPostBack="true" OnCheckedChanged="ckDataNascimento_CheckedChanged" /></td>
        <td>Data de Nascimento</td>
        <td>
            <asp:Label ID="lblDataNascimento" runat="server"></asp:Label>
            <input type="text" id="txtDataNascimento" runat="server" visible="false" />
            <asp:ImageButton ID="ImgBtnDataNascimento" runat="server" Visible="false" OnClientClick="return false;" />
        </td>
    </tr>
    <tr id="trDataEmissaoCarta" runat="server">
        <td><asp:CheckBox ID="ckDataEmissaoCarta" runat="server" AutoPostBack="true" OnCheckedChanged="ckDataEmissaoCarta_CheckedChanged" /></td>
        <td>Data de Emissão da Carta</td>
        <td>
            <asp:Label ID="lblDataEmissaoCarta" runat="server"></asp:Label>
            <input type="text" id="txtDataEmissaoCarta" runat="server" visible="false" />
        </td>
    </tr>
    <tr id="trDataValidadeCarta" runat="server">
        <td><asp:CheckBox ID="ckDataValidadeCarta" runat="server" AutoPostBack="true" OnCheckedChanged="ckDataValidadeCarta_CheckedChanged" /></td>
        <td>Data de Validade da Carta</td>
        <td>
            <asp:Label ID="lblDataValidadeCarta" runat="server"></asp:Label>
            <input type="text" id="txtDataValidadeCarta" runat="server" visible="false" />
        </td>
    </tr>
    <tr id="trButtonSave" runat="server">
        <td colspan="3"><asp:Button ID="BtnSave" runat="server" Text="Gravar" OnClick="BtnSave_Click" /></td>
    </tr>
</table>
