<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_BarraMenu" %>
<table>
    <tr>
<% foreach (ButtonMenu b in bm) {
       if (b.Visible) {
           MenuLateralItem item = MenuLoader.GetMenuLateralTodos(b.Nome_SubMenu).Grupos[0].Items[0]; %>
        <td><a href="<%= ResolveUrl("~/Layout.aspx?ctrl=" + item.Ctrl) %>" title="<%= HttpUtility.HtmlAttributeEncode(b.Alt) %>"><%= HttpUtility.HtmlEncode(b.Nome) %></a></td>
<%     }
   } %>
    </tr>
</table>
