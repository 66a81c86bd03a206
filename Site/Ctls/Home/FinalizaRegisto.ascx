<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Home_FinalizaRegisto" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<uc:MessagesGeral ID="Message" runat="server" />
<asp:Timer ID="Timer1" runat="server" Enabled="false" OnTick="Timer1_Tick" />
