<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_BarraTitulo" %>
<table>
    <tr>
        <td><asp:Label ID="lblTitulo" runat="server" /></td>
        <td><asp:Button ID="btnHelp" runat="server" Text="Ajuda" OnClick="btnHelp_OnClick" /></td>
    </tr>
</table>
