<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Requerimentos_Observacoes" %>
<asp:TextBox ID="txtObservacoes" runat="server" TextMode="MultiLine" Rows="4" Columns="60"></asp:TextBox>
