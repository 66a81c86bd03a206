<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_em_construcao" %>
<table>
    <tr>
        <td>O conteúdo deste ecran encontra-se ainda em construção.</td>
    </tr>
</table>
