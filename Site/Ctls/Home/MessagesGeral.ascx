<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Home_MessagesGeral" %>
<table>
    <tr id="trMessages" runat="server">
        <td><asp:Label ID="lblMsgGeral" runat="server" /></td>
    </tr>
</table>
