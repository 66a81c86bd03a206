<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Autenticacao_AlterarPassword" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<asp:Timer ID="Timer1" runat="server" Enabled="false" OnTick="Timer1_Tick" />
<table>
    <tr>
        <td>Email:</td>
        <td><asp:TextBox ID="TxtBoxMail" runat="server" /></td>
    </tr>
    <tr>
        <td><span id="spanPassAntiga" runat="server">Password Antiga:</span></td>
        <td><asp:TextBox ID="TxtBoxOldPass" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td>Password Nova:</td>
        <td><asp:TextBox ID="TxtBoxNewPass" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td>Confirmação da Password:</td>
        <td><asp:TextBox ID="TxtBoxNewPassConfirm" runat="server" TextMode="Password" /></td>
    </tr>
    <tr>
        <td colspan="2">
            <button id="btnOK" runat="server" type="submit" onserverclick="btnGravarRegisto_ServerClick">OK</button>
            <asp:Button ID="btnRetroc" runat="server" Text="Retroceder" OnClick="btnRetroc_Click" />
        </td>
    </tr>
</table>
