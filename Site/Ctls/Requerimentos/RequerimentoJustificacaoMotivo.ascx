<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Requerimentos_RequerimentoJustificacaoMotivo" %>
<asp:GridView ID="GridViewJustificacoes" runat="server" AutoGenerateColumns="true">
</asp:GridView>
