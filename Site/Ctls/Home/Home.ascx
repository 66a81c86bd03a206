<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Home_Home" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<table>
    <tr id="trInfoEntidade" runat="server" visible="false">
        <td colspan="2"><asp:Label ID="lblNomeEntidade" runat="server" /></td>
    </tr>
    <tr>
        <th colspan="2">Dados Gerais</th>
    </tr>
    <tr>
        <td>Documento:</td>
        <td><asp:Label ID="lblDGeraisDocumento" runat="server" /></td>
    </tr>
    <tr>
        <td>N.º Documento:</td>
        <td><asp:Label ID="lblDGeraisNDocumento" runat="server" /></td>
    </tr>
    <tr>
        <td>Data de Emissão:</td>
        <td><asp:Label ID="lblDGeraisDataEmissao" runat="server" /></td>
    </tr>
    <tr>
        <td>Local de Emissão:</td>
        <td><asp:Label ID="lblDGeraisLocalEmissao" runat="server" /></td>
    </tr>
    <tr>
        <td>Data de Validade:</td>
        <td><asp:Label ID="lblDGeraisDataValidade" runat="server" /></td>
    </tr>
    <tr>
        <td>N.º Contribuinte:</td>
        <td><asp:Label ID="lblDGeraisNContribuinte" runat="server" /></td>
    </tr>
    <tr>
        <td>Data de Nascimento:</td>
        <td><asp:Label ID="lblDGeraisDataNascimento" runat="server" /></td>
    </tr>
    <tr>
        <td>Nome:</td>
        <td><asp:Label ID="lblDGeraisNome" runat="server" /></td>
    </tr>
    <tr>
        <td>Nacionalidade:</td>
        <td><asp:Label ID="lblDGeraisNacionalidade" runat="server" /></td>
    </tr>
    <tr>
        <th colspan="2">Endereço</th>
    </tr>
    <tr>
        <td>Núcleo:</td>
        <td><asp:Label ID="lblEnderecoNucleo" runat="server" /></td>
    </tr>
    <tr>
        <td>País:</td>
        <td><asp:Label ID="lblEnderecoPais" runat="server" /></td>
    </tr>
    <tr>
        <td>Morada:</td>
        <td><asp:Label ID="lblEnderecoMorada" runat="server" /></td>
    </tr>
    <tr>
        <td>Localidade:</td>
        <td><asp:Label ID="lblEnderecoLocalidade" runat="server" /></td>
    </tr>
    <tr>
        <td>Código Postal:</td>
        <td><asp:Label ID="lblEnderecoCPostal" runat="server" /></td>
    </tr>
    <tr>
        <td>Concelho:</td>
        <td><asp:Label ID="lblEnderecoConcelho" runat="server" /></td>
    </tr>
    <tr>
        <td>Distrito:</td>
        <td><asp:Label ID="lblEnderecoDistrito" runat="server" /></td>
    </tr>
    <tr>
        <td>Freguesia:</td>
        <td><asp:Label ID="lblEnderecoFreguesia" runat="server" /></td>
    </tr>
    <tr>
        <th colspan="2">Contactos</th>
    </tr>
    <tr>
        <td>País:</td>
        <td><asp:Label ID="lblContactoPais" runat="server" /></td>
    </tr>
    <tr>
        <td>Morada:</td>
        <td><asp:Label ID="lblContactoMorada" runat="server" /></td>
    </tr>
    <tr>
        <td>Localidade:</td>
        <td><asp:Label ID="lblContactoLocalidade" runat="server" /></td>
    </tr>
    <tr>
        <td>Código Postal:</td>
        <td><asp:Label ID="lblContactoCodPostal" runat="server" /></td>
    </tr>
    <tr>
        <td>Concelho:</td>
        <td><asp:Label ID="lblContactoConcelho" runat="server" /></td>
    </tr>
    <tr>
        <td>Distrito:</td>
        <td><asp:Label ID="lblContactoDistrito" runat="server" /></td>
    </tr>
    <tr>
        <td>Freguesia:</td>
        <td><asp:Label ID="lblContactoFreguesia" runat="server" /></td>
    </tr>
    <tr>
        <td>Nome Contacto 1:</td>
        <td><asp:Label ID="lblContactoNome1" runat="server" /></td>
    </tr>
    <tr>
        <td>Telefone 1:</td>
        <td><asp:Label ID="lblContactoTelef1" runat="server" /></td>
    </tr>
    <tr>
        <td>Nome Contacto 2:</td>
        <td><asp:Label ID="lblContactoNome2" runat="server" /></td>
    </tr>
    <tr>
        <td>Telefone 2:</td>
        <td><asp:Label ID="lblContactoTelef2" runat="server" /></td>
    </tr>
    <tr>
        <td>Fax:</td>
        <td><asp:Label ID="lblContactoFax" runat="server" /></td>
    </tr>
    <tr>
        <td>Email:</td>
        <td><asp:Label ID="lblContactoEmail" runat="server" /></td>
    </tr>
</table>
