<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_EditarDadosUtilizador" %>
<table>
    <tr>
        <td>Login:</td>
        <td><asp:TextBox ID="txtLogin" runat="server" /></td>
    </tr>
    <tr>
        <td>Nome de Utilizador:</td>
        <td><asp:TextBox ID="txtNome" runat="server" /></td>
    </tr>
    <tr>
        <td>E-Mail:</td>
        <td><asp:TextBox ID="txtEMail" runat="server" /></td>
    </tr>
    <tr>
        <td colspan="2">
            <asp:Button ID="btnGravar2" runat="server" Text="Gravar" OnClick="btnGravar2_Click" />
            <asp:Label ID="lblInfo2" runat="server" />
        </td>
    </tr>
    <tr>
        <td>Nova Password:</td>
        <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td>Confirmar Password:</td>
        <td><asp:TextBox ID="txtPassword2" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td colspan="2">
            <asp:Button ID="btnGravar" runat="server" Text="Gravar" OnClick="btnGravar_Click" />
            <asp:Label ID="lblInfo" runat="server" />
        </td>
    </tr>
</table>
