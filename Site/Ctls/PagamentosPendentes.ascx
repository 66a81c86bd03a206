<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_PagamentosPendentes" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<asp:GridView ID="gvPagamentosPendentes" runat="server" AutoGenerateColumns="true" EmptyDataText="Não existem pagamentos pendentes.">
</asp:GridView>
