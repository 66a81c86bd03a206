<%@ Page Language="C#" AutoEventWireup="true" Inherits="Registo" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Portal Inscrições</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table width="100%">
            <tr>
                <td><asp:Image ID="Image1" runat="server" AlternateText="" /></td>
                <td id="ButtonsMenu" runat="server"></td>
                <td><asp:Image ID="Image2" runat="server" AlternateText="" /></td>
            </tr>
        </table>
        <div id="BarraMenu" runat="server"></div>
        <asp:Image ID="Image3" runat="server" AlternateText="" />
        <div id="Body" runat="server"></div>
        <div id="Footer" runat="server"></div>
    </form>
</body>
</html>
