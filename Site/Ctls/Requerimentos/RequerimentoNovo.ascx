<%@ Control Language="C#" AutoEventWireup="true" Inherits="Ctls_Requerimentos_RequerimentoNovo" %>
<%@ Register TagPrefix="uc" TagName="MessagesGeral" Src="~/Ctls/Home/MessagesGeral.ascx" %>
<%@ Register TagPrefix="uc" TagName="AlteracaoDadosEntidade" Src="~/Ctls/Entidades/AlteracaoDadosEntidade.ascx" %>
<%@ Register TagPrefix="uc" TagName="Observacoes" Src="~/Ctls/Requerimentos/Observacoes.ascx" %>
<%@ Register TagPrefix="uc" TagName="RequerimentoJustificacaoMotivo" Src="~/Ctls/Requerimentos/RequerimentoJustificacaoMotivo.ascx" %>
<table>
    <tr id="trHeader" runat="server">
        <td><asp:Image ID="Image1" runat="server" /></td>
    </tr>
    <tr>
        <td><uc:MessagesGeral ID="Message" runat="server" /></td>
    </tr>
    <tr id="trDadosEntidade_Motivo" runat="server">
        <td>
            <table>
                <tr>
                    <td>Nome</td>
                    <td><asp:Label ID="lblNome" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Tipo de Documento</td>
                    <td><asp:Label ID="lblTipoDocumento" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>N.º Documento</td>
                    <td><asp:Label ID="lblNDcocumento" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>N.º Contribuinte</td>
                    <td><asp:Label ID="lblNContribuinte" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Motivo do Requerimento</td>
                    <td>
                        <asp:DropDownList ID="cbMotivoRequerimento" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbMotivoRequerimento_SelectedIndexChanged"></asp:DropDownList>
                        <asp:RadioButtonList ID="rbMotivo2Via" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonMotivos_OnChange">
                            <asp:ListItem Text="Extravio ou Roubo" Value="Extravio"></asp:ListItem>
                            <asp:ListItem Text="Outros" Value="Outros"></asp:ListItem>
                        </asp:RadioButtonList>
                        <asp:Label ID="lblMotivoRenovacao" runat="server" Text="Vai entregar a carta de caçador actual?"></asp:Label>
                        <asp:RadioButtonList ID="rbMotivoRenovacao" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonMotivos_OnChange">
                            <asp:ListItem Text="Sim" Value="S"></asp:ListItem>
                            <asp:ListItem Text="Não" Value="N"></asp:ListItem>
                        </asp:RadioButtonList>
                    </td>
                </tr>
                <tr>
                    <td colspan="2"><uc:RequerimentoJustificacaoMotivo ID="RequerimentoJustificacaoMotivo1" runat="server" /></td>
                </tr>
            </table>
        </td>
    </tr>
    <tr id="trEditarDadosEntidade_InfoPagamento" runat="server">
        <td>
            <uc:AlteracaoDadosEntidade ID="AlteracaoDadosEntidade" runat="server" />
            <table>
                <tr>
                    <td>Valor do Requerimento</td>
                    <td><asp:Label ID="lblValorReq" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Valor do Cartão</td>
                    <td><asp:Label ID="lblValorCartao" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Total</td>
                    <td><asp:Label ID="lblValorTotal" runat="server"></asp:Label></td>
                </tr>
            </table>
        </td>
    </tr>
    <tr id="trDocumentos" runat="server">
        <td>
            <table>
                <tr>
                    <td>Documentos Obrigatórios</td>
                </tr>
                <asp:Repeater ID="RpDocumentosObrigatorios" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td>
                                <asp:Label ID="FileId" runat="server" Text='<%# Eval("IdTipoDocumento") %>' Visible="false"></asp:Label>
                                <asp:Label ID="DocType" runat="server" Text='<%# Eval("Obrigatorio") %>' Visible="false"></asp:Label>
                                <asp:Label ID="lblDatahidden" runat="server" Text='<%# Eval("PedeData") %>' Visible="false"></asp:Label>
                                <asp:Label ID="FileName" runat="server" Text='<%# Eval("Nome") %>'></asp:Label>
                            </td>
                            <td>
                                <asp:Label ID="lblTitleData" runat="server" Text="Data de emissão" Visible='<%# Eval("PedeData") %>'></asp:Label>
                                <input type="text" id="txtDataEmissao" runat="server" visible='<%# Eval("PedeData") %>' />
                                <img id="imgCalendar" runat="server" alt="" visible='<%# Eval("PedeData") %>' />
                                <asp:FileUpload ID="fileUpload" runat="server" />
                                <asp:Button ID="btnHidenFU" runat="server" Text="Anexar" OnClick="btnHidenFU_click" />
                                <asp:CheckBox ID="ckfileUpload" runat="server" Visible="false" AutoPostBack="true" OnCheckedChanged="ckfileUpload_OnCheckedChanged" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
                <tr>
                    <td>Documentos Opcionais</td>
                </tr>
                <asp:Repeater ID="RpDocumentosOpcionais" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td>
                                <asp:Label ID="FileId" runat="server" Text='<%# Eval("IdTipoDocumento") %>' Visible="false"></asp:Label>
                                <asp:Label ID="DocType" runat="server" Text='<%# Eval("Obrigatorio") %>' Visible="false"></asp:Label>
                                <asp:Label ID="lblDatahidden" runat="server" Text='<%# Eval("PedeData") %>' Visible="false"></asp:Label>
                                <asp:Label ID="FileName" runat="server" Text='<%# Eval("Nome") %>'></asp:Label>
                            </td>
                            <td>
                                <asp:Label ID="lblTitleData" runat="server" Text="Data de emissão" Visible='<%# Eval("PedeData") %>'></asp:Label>
                                <input type="text" id="txtDataEmissao" runat="server" visible='<%# Eval("PedeData") %>' />
                                <img id="imgCalendar" runat="server" alt="" visible='<%# Eval("PedeData") %>' />
                                <asp:FileUpload ID="fileUpload" runat="server" />
                                <asp:Button ID="btnHidenFU" runat="server" Text="Anexar" OnClick="btnHidenFU_click" />
                                <asp:CheckBox ID="ckfileUpload" runat="server" Visible="false" AutoPostBack="true" OnCheckedChanged="ckfileUpload_OnCheckedChanged" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </td>
    </tr>
    <tr id="trObservacoes" runat="server">
        <td>
            Observações<br />
            <uc:Observacoes ID="Observacoes1" runat="server" />
        </td>
    </tr>
    <tr id="trNavegacao" runat="server">
        <td><asp:Button ID="btnFinalizar" runat="server" Text="Finalizar" OnClick="btnFinalizar_Click" /></td>
    </tr>
</table>
