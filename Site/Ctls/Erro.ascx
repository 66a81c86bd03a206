<%@ Control Language="C#" AutoEventWireup="true" %>
<script runat="server">
    public void SetTitles()
    {
        Utils.ControlTitle = "Erro";
        Utils.ControlSubTitle = "Ocorreu um erro.";
    }
</script>
<% Exception erro = Session["Exception"] as Exception; %>
<table>
    <tr>
        <td>Ocorreu um erro: <%= HttpUtility.HtmlEncode(erro != null ? erro.Message : "erro desconhecido") %></td>
    </tr>
</table>
