<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_LoginUser" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<table>
    <tr>
        <td>Email:</td>
        <td><asp:TextBox ID="txtLogin" runat="server" /></td>
    </tr>
    <tr>
        <td>Password:</td>
        <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td colspan="2">
            <asp:Button ID="btnOK" runat="server" Text="Entrar" OnClick="btnOK_Click" />
            <asp:Button ID="btnRetroc" runat="server" Text="Retroceder" OnClick="btnRetroc_Click" />
        </td>
    </tr>
    <tr>
        <td colspan="2">
            <asp:LinkButton ID="linkPedirPass" runat="server" Text="Pedir nova password" OnClick="linkPedirPass_OnClick" />
            <asp:LinkButton ID="LinkAlterarPass" runat="server" Text="Alterar password" OnClick="LinkAlterarPass_OnClick" />
        </td>
    </tr>
</table>
