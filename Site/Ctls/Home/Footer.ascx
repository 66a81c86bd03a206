<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Footer" %>
<table>
    <tr>
        <td>Portal Inscrições</td>
    </tr>
</table>
