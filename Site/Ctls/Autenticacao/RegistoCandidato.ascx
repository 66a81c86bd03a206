<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Autenticacao_RegistoCandidato" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<table>
    <tr id="trFormRegisto" runat="server">
        <td>
            <table>
                <tr>
                    <td>Nome:</td>
                    <td><asp:TextBox ID="TextNomeCand" runat="server" /></td>
                </tr>
                <tr>
                    <td>Email:</td>
                    <td><asp:TextBox ID="txtEmailCand" runat="server" /></td>
                </tr>
                <tr>
                    <td>Password:</td>
                    <td><asp:TextBox ID="txtPasswordCand" runat="server" TextMode="Password" /></td>
                </tr>
                <tr>
                    <td>Confirmação da Password:</td>
                    <td><asp:TextBox ID="txtPasswordCandConfirm" runat="server" TextMode="Password" /></td>
                </tr>
                <tr>
                    <td colspan="2">
                        <button id="btnGravarRegisto" runat="server" type="submit" onserverclick="btnGravarRegisto_ServerClick">Gravar</button>
                        <asp:Button ID="btnRetroc" runat="server" Text="Retroceder" OnClick="btnRetroc_Click" />
                    </td>
                </tr>
            </table>
        </td>
    </tr>
    <tr id="trFormVoltar" runat="server" visible="false">
        <td><asp:Button ID="btnRedirectLogin" runat="server" Text="Entrar" OnClick="btnRedirectLogin_Click" /></td>
    </tr>
</table>
