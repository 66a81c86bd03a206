<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Autenticacao_Home" %>
<table>
    <tr>
        <td><a href="Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx">Entrar</a></td>
    </tr>
    <tr>
        <td><a href="Registo.aspx?ctrl=~/Ctls/Autenticacao/RegistoCandidato.ascx">Registo de Candidato</a></td>
    </tr>
</table>
