<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ctls_PopupLoader" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Portal Inscrições</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divLoad" runat="server"></div>
    </form>
</body>
</html>
