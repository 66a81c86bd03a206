<%@ Page Language="C#" AutoEventWireup="true" Inherits="Layout" %>
<%@ Register TagPrefix="uc" TagName="BarraTitulo" Src="~/Ctls/Home/BarraTitulo.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Portal Inscrições</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table width="100%">
            <tr>
                <td><asp:Image ID="Image1" runat="server" AlternateText="" /></td>
                <td>Utilizador: <asp:Label ID="lblNameUser" runat="server" />
                    <asp:LinkButton ID="BtnLogout" runat="server" Text="Sair" OnClick="OnClick_Logout" /></td>
                <td><asp:Image ID="Image2" runat="server" AlternateText="" /></td>
            </tr>
            <tr>
                <td colspan="3" id="ButtonsMenu" runat="server"></td>
            </tr>
            <tr>
                <td colspan="3"><uc:BarraTitulo ID="BarraTitulo" runat="server" /></td>
            </tr>
        </table>
        <div id="BarraMenu" runat="server"></div>
        <asp:Image ID="Image3" runat="server" AlternateText="" />
        <div id="Body" runat="server"></div>
        <div id="Footer" runat="server"></div>
    </form>
</body>
</html>
