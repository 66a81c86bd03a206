<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Requerimentos_RequerimentoImpressao" %>
<h3>Impressão do Requerimento</h3>
