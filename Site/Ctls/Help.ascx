<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Help" %>
<div id="IDdivHelp" runat="server"></div>
