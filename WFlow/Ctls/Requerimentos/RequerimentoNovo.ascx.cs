/*
 * Runs a single-screen web form where the signed-in user files a hunting-licence request for an
 * entity: picks a reason, sees the fees, uploads documents, writes observations and submits. All
 * step state lives in Session: the entity id, navigation step, product id, fees, uploaded file
 * list and observations. Page_Load clears and reloads that state on first display, then the reason
 * drop-down and radio handlers reveal the later sections. btnFinalizar_Click validates, saves
 * through ModelRequerimento.Save, sends an e-mail and advances the step so the reason controls
 * lock. The order matters, because each later handler casts Session values that an earlier one
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using PriraTec;
using PriraTec.DAO;

public class Ctls_Requerimentos_RequerimentoNovo : System.Web.UI.UserControl
{
    #region Propriedades

    /// <summary>
    /// Shared message area; most handlers hide it first so an old error does not stay on screen.
    /// </summary>
    protected Ctls_Home_MessagesGeral Message;

    protected HtmlTableRow trHeader;
    protected Image Image1;
    protected Label lblNome;
    protected Label lblTipoDocumento;
    protected Label lblNDcocumento;
    protected Label lblNContribuinte;

    /// <summary>
    /// Reason list bound from the first table of the reasons DataSet; a blank item with value -1 is
    /// inserted at index 0.
    /// </summary>
    protected DropDownList cbMotivoRequerimento;
    /// <summary>
    /// Second-copy sub-reason, shown only for reason "2"; its value "Outros" makes the request need
    /// the card handed in.
    /// </summary>
    protected RadioButtonList rbMotivo2Via;

    protected Label lblMotivoRenovacao;
    /// <summary>
    /// Renewal sub-reason, shown for reason "3" only when the card-state table says a handover
    /// applies; its value "S" makes the request need the card handed in.
    /// </summary>
    protected RadioButtonList rbMotivoRenovacao;

    protected HtmlTableRow trDadosEntidade_Motivo;

    /// <summary>
    /// Embedded entity-data editor; its XML is sent with the request on save, and its own date
    /// fields and save button are disabled here.
    /// </summary>
    protected Ctls_Entidades_AlteracaoDadosEntidade AlteracaoDadosEntidade;

    protected Label lblValorReq;
    protected Label lblValorCartao;
    protected Label lblValorTotal;

    protected HtmlTableRow trEditarDadosEntidade_InfoPagamento;
    /// <summary>
    /// Required documents; each row must end with its checkbox ticked or validation stops the save.
    /// </summary>
    protected Repeater RpDocumentosObrigatorios;
    /// <summary>
    /// Optional documents, bound like the required ones but never checked by validation.
    /// </summary>
    protected Repeater RpDocumentosOpcionais;
    protected HtmlTableRow trDocumentos;

    protected Ctls_Requerimentos_Observacoes Observacoes1;

    protected HtmlTableRow trObservacoes;
    protected Button btnFinalizar;
    protected HtmlTableRow trNavegacao;


    #endregion
    #region Metodos Publicos

    protected void Page_Load(Object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // State from an earlier request is cleared before loading, so stale fees, files or ids
            // are not carried over. The entity id set by another page is read first.
            object idEntidadeSessao = Session["IDEntidade"];
            ClearVariavelSession();

            if (idEntidadeSessao != null)
            {
                LoadVariavelSession(Convert.ToInt64(idEntidadeSessao));            
            }
            else
            {
                // ValidaUserEntidade is treated as returning the user's owning entity id, or -1
                // when there is none; with -1 nothing loads and the form stays at its markup
                // defaults.
                int existeEntidadeProprietaria = EntidadesCustomFactory.ValidaUserEntidade(Convert.ToInt32(((LorsaNia.User.User)HttpContext.Current.Session["User"]).IDUser));

                // The id is stored as text, so the next first load reaches the Convert.ToInt64
                // branch above instead of querying again.
                Session["IDEntidade"] = existeEntidadeProprietaria.ToString();

                if (existeEntidadeProprietaria != -1)
                {
                    LoadVariavelSession(existeEntidadeProprietaria);       
                }
            }
        }
    }

    public void SetTitles()
    {
        Utils.ControlTitle = "Novo Requerimento";
        Utils.ControlSubTitle = "Processo de requerimento para obtenção da carta de caçador";
    }
    #endregion
    #region Metodos Privados

    private void ClearVariavelSession()
    {

        Session.Remove("IdEntidade");

        Session.Remove("IdNavigationDe");
        Session.Remove("IdNavigationPara");

        Session.Remove("IdProdutoRequerimento");

        Session.Remove("ValorRequerimento");
        Session.Remove("ValorCartaoRequerimento");

        Session.Remove("ListFilesRequerimento");

        Session.Remove("Observacoes");

        Session.Remove("DataDropDownMotivo");
        Session.Remove("JustificacoesMotivo");

        Session.Remove("IDRequerimento");

        Session.Remove("dataRequerimentoCamara");
    }

    private void LoadVariavelSession(long idEntidade)
    {
        // Stored as long; later code unboxes it with (long), so it must not be stored as another
        // type.
        Session["IdEntidade"] = idEntidade;

        // Navigation starts at from 0 to 1, the only pair for which LoadNavigation sets up the
        // first screen.
        Session["IdNavigationDe"] = 0;
        Session["IdNavigationPara"] = 1;

        //Filltable
        DataSet ds = RequerimentoFactory.GetMotivosRequerimentoPorEntidade(idEntidade, Utils.GetIDApplication(), Utils.GetIDAccount());
        // The DataSet must hold three tables: reasons with Text, Value and IdProduto columns,
        // justifications, and card state with an EntregaCarta column.
        Session["DataDropDownMotivo"] = ds.Tables[0];
        Session["JustificacoesMotivo"] = ds.Tables[1];
        // EstadoCarta is not removed by ClearVariavelSession but is overwritten here on every
        // load.
        Session["EstadoCarta"] = ds.Tables[2];

        // An empty file list is created so the upload handler and the save always find one.
        Session["ListFilesRequerimento"] = new ListDocumentosRequerimento();

        Session["dataRequerimentoCamara"] = null;

        //Load entidade e motivo
        LoadEntidadeEMotivo();

        //load nagevação
        LoadNavigation();
    }

    private void LoadNavigation()
    {
        // Only steps 1 and 2 are handled; any other value leaves the controls as they are.
        switch ((int)Session["IdNavigationPara"])
        {
            case 1:
                {
                    // The screen is reset only when coming from step 0, so a reload at step 1 from
                    // elsewhere does not wipe the user's choices.
                    if ((int)Session["IdNavigationDe"] == 0)
                    {
                        LoadNavigation1Next();
                    }

                    btnFinalizar.Visible = true;

                    break;
                }
            case 2:
                {
                    // Step 2 follows a successful save: the sections are hidden and the reason
                    // controls locked, leaving only the success message and the button.
                    if ((int)Session["IdNavigationDe"] == 1)
                    {
                        LoadNavigation2Next();
                    }

                    btnFinalizar.Visible = true;

                    break;
                }
        }
    }

    private void LoadNavigation1Next()
    {
        // Clears any message, hides every section after the reason, and unselects both sub-reason
        // lists so the user starts from the drop-down.
        Message.HideMessageGeral();

        trNavegacao.Visible = false;

        trDadosEntidade_Motivo.Visible = true;
        trEditarDadosEntidade_InfoPagamento.Visible = false;

        trDocumentos.Visible = false;
        trObservacoes.Visible = false;

        rbMotivo2Via.Visible = false;
        rbMotivo2Via.SelectedIndex = -1;

        lblMotivoRenovacao.Visible = false;
        rbMotivoRenovacao.Visible = false;
        rbMotivoRenovacao.SelectedIndex = -1;

        cbMotivoRequerimento.Enabled = true;
    }

    private void LoadNavigation2Next()
    {
        // Unlike the first screen, this keeps the selections but disables the reason and both
        // radio lists, so the saved request's reason cannot be changed.
        trNavegacao.Visible = false;

        trDadosEntidade_Motivo.Visible = true;
        trEditarDadosEntidade_InfoPagamento.Visible = false;

        trDocumentos.Visible = false;
        trObservacoes.Visible = false;

        cbMotivoRequerimento.Enabled = false;
        rbMotivo2Via.Enabled = false;
        rbMotivoRenovacao.Enabled = false;
    }

    /// <summary>
    /// Order is validate, save, notify, advance; a failed validation or save leaves the step
    /// unchanged so the user can correct and retry.
    /// </summary>
    protected void btnFinalizar_Click(object sender, EventArgs e)
    {
        try
        {
            Message.HideMessageGeral();

            if (ValidaEcra())
            {
                if (GravarRequerimento())
                {
                    EnviaNotificacao();

                    // Example: from 0 to 1 becomes from 1 to 2, which LoadNavigation shows as the
                    // locked post-save screen.
                    Session["IdNavigationDe"] = (int)Session["IdNavigationPara"];
                    Session["IdNavigationPara"] = (int)Session["IdNavigationPara"] + 1;
                    LoadNavigation();
                }
            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, System.Web.HttpContext.Current);
            Message.ShowMessageGeral(ex.Message, MessageType_Geral.Erro);
        }
    }

    private bool ValidaEcra()
    {
        // Only step 1 has checks; at step 2 this returns false, so a further click on Finalizar
        // does not save a second request.
        bool ret = false;

        int ecra = (int)Session["IdNavigationPara"];

        if (ecra == 1)
        {
            ret = ValidaEcra1();
        }

        return ret;
    }

    private bool GravarRequerimento()
    {
        try
        {
            ModelPagamento modelPgt = GetPagamento();
            ModelRequerimento modelRQ = new ModelRequerimento();
            modelRQ.IdApplication = Utils.GetIDApplication();
            // The selected value is the reason id; validation does not check it, and the blank
            // item's -1 would reach here if the form were submitted with no reason.
            modelRQ.IdTipoRequerimento = Convert.ToInt32(cbMotivoRequerimento.SelectedValue);
            modelRQ.IdEntidade = (long)Session["IdEntidade"];
            // Set when a reason was chosen; the unbox to int needs GetIdProduto's result to be in
            // Session.
            modelRQ.IdProduto = (int)Session["IdProdutoRequerimento"];
            modelRQ.ValorTaxa = modelPgt.ValorTaxa;
            modelRQ.ValorCartao = modelPgt.ValorCartao;
            modelRQ.ValorLiquidar = modelPgt.ValorLiquidar;
            modelRQ.ValorTaxaCamara = modelPgt.ValorTaxaCamara;
            modelRQ.ValorCartaoCamara = modelPgt.ValorCartaoCamara;
            modelRQ.IdMetodoPagamento = modelPgt.IdMetodoPagamento;
            modelRQ.Liquidado = modelPgt.Liquidado;
            modelRQ.PagamentoJaContabilizado = modelPgt.PagamentoJaContabilizado;
            modelRQ.IdFilialCamara = modelPgt.IdFilialCamara;
            modelRQ.DataPedido = modelPgt.DataPedido;
            // Set by ValidaEcra1 just before this save, so it holds the text that passed the
            // non-empty check.
            modelRQ.Observacoes = (string)Session["Observacoes"];
            modelRQ.TemEntregarCarta = TemEntregarCarta();
            // A new request always starts with the card not handed in and a false status.
            modelRQ.EntregouCarta = false;
            modelRQ.Status = false;

            long id = 0;

            // Saves the request together with the uploaded files and the entity XML from the
            // editor; the returned id is kept for the notification e-mail.
            id = ModelRequerimento.Save(modelRQ, (ListDocumentosRequerimento)Session["ListFilesRequerimento"], AlteracaoDadosEntidade.GetXmlDataEntidade());

            Session["IDRequerimento"] = id;

            Message.ShowMessageGeral("Requerimento Gravado com Sucesso", MessageType_Geral.Sucesso);

            return true;
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, System.Web.HttpContext.Current);
            Message.ShowMessageGeral(ex.Message, MessageType_Geral.Erro);
            return false;
        }
    }

    private bool TemEntregarCarta()
    {
        // True when the second-copy reason is "Outros" or the renewal answer is "S"; either means
        // the old card must be handed in, which also picks the e-mail sent.
        return (rbMotivo2Via.SelectedValue == "Outros" || rbMotivoRenovacao.SelectedValue == "S");
    }

    private void EnviaNotificacao()
    {
        // Runs after a successful save, so a failing e-mail only shows a message and the request
        // stays saved.
        try
        {
            if (TemEntregarCarta())
            {
                RequerimentoFactory.SendEmail_EntregaCartaCacador((long)Session["IDRequerimento"]);
            }
            else
            {
                RequerimentoFactory.SendEmail_SubmitSucess((long)Session["IDRequerimento"]);
            }
        }
        catch
        {
            Message.ShowMessageGeral("Ao Enviar Notificação - Contactar a sede do GARVOTIA", MessageType_Geral.Erro);
        }
    }

    private void LoadEntidadeEMotivo()
    {
        try
        {
            // Fills the header labels from the entity record and binds the reason list; any
            // failure is logged and shown rather than stopping the page.
            Entidade entidade = Entidade.LoadDados((long)Session["IdEntidade"]);
            lblNome.Text = entidade.dados_entidade.Nome;
            lblTipoDocumento.Text = entidade.dados_entidade.Documento;
            lblNDcocumento.Text = entidade.dados_entidade.NDoc1;
            // The second document number is appended only when zero or more; example: NDoc1 "123"
            // and NDoc2 4 give "123 4".
            if (entidade.dados_entidade.NDoc2 >= 0)
            {
                lblNDcocumento.Text = lblNDcocumento.Text + " " + entidade.dados_entidade.NDoc2.ToString();
            }
            lblNContribuinte.Text = entidade.dados_entidade.NContribuinte;

            //Motivo
            cbMotivoRequerimento.DataTextField = "Text";
            cbMotivoRequerimento.DataValueField = "Value";
            cbMotivoRequerimento.DataSource = (DataTable)Session["DataDropDownMotivo"];
            cbMotivoRequerimento.DataBind();
            // Inserted after DataBind so binding does not replace it; selecting it counts as no
            // reason.
            cbMotivoRequerimento.Items.Insert(0, new ListItem(string.Empty, "-1"));
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, System.Web.HttpContext.Current);
            Message.ShowMessageGeral("Ocorreu um erro interno: " + ex.Message, MessageType_Geral.Erro);
        }
    }

    protected void cbMotivoRequerimento_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Every reason change first resets the later sections, observations and sub-reasons, so
        // nothing from the earlier reason stays.
        ClearWithChangeMotivo();

        // Index 0 is the blank item, so picking it leaves the form cleared with nothing more
        // loaded.
        if (cbMotivoRequerimento.SelectedIndex > 0)
        {
            Session["IdProdutoRequerimento"] = GetIdProduto(cbMotivoRequerimento.SelectedValue);
            switch (cbMotivoRequerimento.SelectedValue)
            {
                // For a second copy the fees and documents wait until a sub-reason is picked in
                // RadioButtonMotivos_OnChange.
                case "2":
                    {
                        rbMotivo2Via.Visible = true;
                        break;
                    }
                case "3":
                    {
                        DataTable dt = (DataTable)Session["EstadoCarta"];
                        // Reads only the first card-state row; when a handover applies the renewal
                        // answer is asked first, otherwise the sections load right away as in
                        // default.
                        bool isEntrega = Convert.ToBoolean(dt.Rows[0]["EntregaCarta"]);

                        if (isEntrega)
                        {
                            lblMotivoRenovacao.Visible = true;
                            rbMotivoRenovacao.Visible = true;
                        }
                        else
                        {
                            LoadChangeEntidade();

                            LoadDadosPagamentoInfo();

                            trEditarDadosEntidade_InfoPagamento.Visible = true;

                            LoadDocumentos();

                            trDocumentos.Visible = true;
                            trObservacoes.Visible = true;

                            trNavegacao.Visible = true;
                        }

                        break;
                    }
                default:
                    {
                        // Other reasons need no sub-reason, so the entity editor, fees, documents,
                        // observations and navigation row appear at once.
                        LoadChangeEntidade();

                        LoadDadosPagamentoInfo();

                        trEditarDadosEntidade_InfoPagamento.Visible = true;

                        LoadDocumentos();

                        trDocumentos.Visible = true;
                        trObservacoes.Visible = true;

                        trNavegacao.Visible = true;

                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Linear search of the cached reason table by the Value column compared as text; returns that
    /// row's IdProduto, or -1 when no row matches.
    /// </summary>
    private int GetIdProduto(string idTipoRequerimento)
    {
        DataTable dt = (DataTable)Session["DataDropDownMotivo"];

        foreach (DataRow dr in dt.Rows)
        {
            if (dr["Value"].ToString() == idTipoRequerimento)
            {
                return Convert.ToInt32(dr["IdProduto"]);
            }
        }
        return -1;
    }

    private void ClearWithChangeMotivo()
    {
        // Besides hiding sections, this empties the observations box, so text typed for another
        // reason is lost.
        Message.HideMessageGeral();

        trDocumentos.Visible = false;
        trObservacoes.Visible = false;
        Observacoes1.SetObservacoes(string.Empty);
        trNavegacao.Visible = false;

        trEditarDadosEntidade_InfoPagamento.Visible = false;

        rbMotivo2Via.Visible = false;
        rbMotivo2Via.SelectedIndex = -1;

        lblMotivoRenovacao.Visible = false;
        rbMotivoRenovacao.Visible = false;
        rbMotivoRenovacao.SelectedIndex = -1;
    }

    /// <summary>
    /// Shared by both sub-reason lists; fees and document lists are loaded with the current
    /// selection of each.
    /// </summary>
    protected void RadioButtonMotivos_OnChange(object sender, EventArgs e)
    {
        LoadChangeEntidade();

        LoadDadosPagamentoInfo();

        trEditarDadosEntidade_InfoPagamento.Visible = true;

        LoadDocumentos();

        trDocumentos.Visible = true;
        trObservacoes.Visible = true;

        trNavegacao.Visible = true;

    }
    private void LoadChangeEntidade()
    {
        // The emission and validity dates and the editor's own save are disabled; edited entity
        // data reaches the database only through the request save.
        AlteracaoDadosEntidade.SetDataEmissaoEnabled(false);
        AlteracaoDadosEntidade.SetDataValidadeEnabled(false);
        AlteracaoDadosEntidade.SetButtonSaveVisivel(false);
    }

    private void LoadDadosPagamentoInfo()
    {
        int idProdutoReq = (int)Session["IdProdutoRequerimento"];
        long idEntidade = (long)Session["IdEntidade"];
        // Request fee depends on the product, entity, today's date and both sub-reason selections;
        // the result is kept in Session for GetPagamento.
        decimal valorReq = Licencas.SELECT_ValorAPagar(idProdutoReq, idEntidade, DateTime.Now, rbMotivo2Via.SelectedValue, rbMotivoRenovacao.SelectedValue);
        Session["ValorRequerimento"] = valorReq;
        // The card fee uses the same query with fixed product 16 and the same inputs.
        decimal valorCartao = Licencas.SELECT_ValorAPagar(16, idEntidade, DateTime.Now, rbMotivo2Via.SelectedValue, rbMotivoRenovacao.SelectedValue);
        Session["ValorCartaoRequerimento"] = valorCartao;

        // Example: 12.5 prints as "12.50 €" and 0 as "0.00 €", with the current culture's decimal
        // separator; the total adds both fees before formatting.
        lblValorReq.Text = string.Format("{0:###############0.00}", valorReq) + " €";
        lblValorCartao.Text = string.Format("{0:###############0.00}", valorCartao) + " €";
        lblValorTotal.Text = string.Format("{0:###############0.00}", (valorReq + valorCartao)) + " €";

    }

    private void LoadDocumentos()
    {
        try
        {
            // A new empty list drops files uploaded for an earlier reason, since the required
            // documents may differ.
            Session["ListFilesRequerimento"] = new ListDocumentosRequerimento();

            // Table 0 lists required documents and table 1 optional ones, both for the chosen
            // reason, entity and sub-reasons.
            DataSet ds = Requerimento.GetDocumentosPorTipoRequerimento(Convert.ToInt32(cbMotivoRequerimento.SelectedValue), (long)Session["IdEntidade"], rbMotivo2Via.SelectedValue, rbMotivoRenovacao.SelectedValue);

            RpDocumentosObrigatorios.DataSource = ds.Tables[0];
            RpDocumentosObrigatorios.DataBind();

            RpDocumentosOpcionais.DataSource = ds.Tables[1];
            RpDocumentosOpcionais.DataBind();
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, System.Web.HttpContext.Current);
            Message.ShowMessageGeral("Ocorreu um erro interno: " + ex.Message, MessageType_Geral.Erro);
        }
    }

    /// <summary>
    /// Handles the hidden upload button in a document row; NamingContainer gives the RepeaterItem
    /// so each FindControl reads that row's own controls.
    /// </summary>
    protected void btnHidenFU_click(object sender, EventArgs e)
    {
        Message.HideMessageGeral();

        if (Session["ListFilesRequerimento"] == null)
        {
            Session["ListFilesRequerimento"] = new ListDocumentosRequerimento();
        }

        ListDocumentosRequerimento lDocs = (ListDocumentosRequerimento)Session["ListFilesRequerimento"];

        Button hidenFileUpload = sender as Button;

        RepeaterItem ri = (RepeaterItem)hidenFileUpload.NamingContainer;

        FileUpload fu = (FileUpload)ri.FindControl("fileUpload");
        Label lblIDdoc = (Label)ri.FindControl("FileId");
        Label lblDocName = (Label)ri.FindControl("FileName");
        Label lblDocType = (Label)ri.FindControl("DocType");

        Label lblDatatype = (Label)ri.FindControl("lblTitleData");
        CheckBox ckSelFile = (CheckBox)ri.FindControl("ckfileUpload");
        HtmlInputText txtDatadoDoc = (HtmlInputText)ri.FindControl("txtDataEmissao");
        HtmlImage imgCalender = (HtmlImage)ri.FindControl("imgCalendar");
        Label lblDataHidden = (Label)ri.FindControl("lblDatahidden");

        // lblDatahidden holds "True" or "False" and tells whether the document needs an issue
        // date; other text makes Convert.ToBoolean throw.
        if (Convert.ToBoolean(lblDataHidden.Text))
        {
            // The date is checked before the file, so a row needing a date can't gain a file
            // without one.
            if (txtDatadoDoc.Value == string.Empty)
            {
                Message.ShowMessageGeral("Inserir primeiro uma data só depois o Documento ", MessageType_Geral.Erro);
                return;
            }
            else
            {
                // DateTime.TryParse parses with the current culture; text that is not a date is
                // rejected like an invalid date.
                DateTime dataDoc;
                if (!DateTime.TryParse(txtDatadoDoc.Value, out dataDoc) || !Validacoes.ValidaDataEmissaoDocumentoRequerimento(dataDoc, lblIDdoc.Text))
                {
                    Message.ShowMessageGeral("Inserir data válida e depois o Documento ", MessageType_Geral.Erro);
                    return;
                }
            }
        }

        if (fu.HasFile)
        {
            DocumentoRequerimento doc = new DocumentoRequerimento();

            // Rows needing a date use the overload that also stores the date text; both start with
            // id 0 and carry the document type, name, file and the DocType flag.
            if (Convert.ToBoolean(lblDataHidden.Text))
            {
                doc = DocumentoRequerimento.GetNewDocRequerimento(0, Convert.ToInt32(lblIDdoc.Text),
                                                                  lblDocName.Text, fu,
                                                                  Convert.ToBoolean(lblDocType.Text),
                                                                  txtDatadoDoc.Value);
            }
            else
            {
                doc = DocumentoRequerimento.GetNewDocRequerimento(0, Convert.ToInt32(lblIDdoc.Text),
                                                                  lblDocName.Text, fu,
                                                                  Convert.ToBoolean(lblDocType.Text));

            }
            // A document type keeps only one entry: uploading again replaces the earlier file.
            int index = fileExists(Convert.ToInt32(lblIDdoc.Text), lDocs.lista);
            if (index > -1)
                lDocs.lista[index] = doc;
            else
                lDocs.lista.Add(doc);

            // After an upload the upload and date controls are hidden and a ticked checkbox shows
            // instead, which ValidaDocumentos reads as document supplied.
            fu.Visible = false;
            lblDatatype.Visible = false;
            txtDatadoDoc.Visible = false;
            imgCalender.Visible = false;
            ckSelFile.Visible = true;
            ckSelFile.Checked = true;
        }
        else
        {
            // HasFile is false when no file or an empty file was posted; this message is then
            // shown for that case too.
            Message.ShowMessageGeral("FICHEIRO INVALIDO\n Por favor inserir apenas ficheiros com extensão:\n\n gif, png, jpg, jpeg e pdf", MessageType_Geral.Erro);
        }

    }

    /// <summary>
    /// Returns the first index whose document type equals id, or -1; example: types [3, 7] and id 7
    /// give 1.
    /// </summary>
    private int fileExists(int id, List<DocumentoRequerimento> lista)
    {
        for (int i = 0; i < lista.Count; i++)
        {
            if (lista[i].IdTipoDocumento == id)
                return i;
        }

        return -1;
    }

    protected void ckfileUpload_OnCheckedChanged(object sender, EventArgs e)
    {

        CheckBox cb = sender as CheckBox;

        // Unchecking brings back the upload controls (the date only where the row asks one) and
        // clears the date. The box stays hidden and unchecked, so the required-document check fails
        // until a new upload.
        if (!cb.Checked)
        {
            // Only unchecking is handled; the file stays in the Session list and is replaced by
            // the next upload for the same type.
            RepeaterItem ri = (RepeaterItem)cb.NamingContainer;

            FileUpload fu = (FileUpload)ri.FindControl("fileUpload");
            Label lblDatatype = (Label)ri.FindControl("lblTitleData");
            HtmlInputText txtDatadoDoc = (HtmlInputText)ri.FindControl("txtDataEmissao");
            HtmlImage imgCalender = (HtmlImage)ri.FindControl("imgCalendar");

            bool pedeData = Convert.ToBoolean(((Label)ri.FindControl("lblDatahidden")).Text);
            lblDatatype.Visible = pedeData;
            fu.Visible = true;
            txtDatadoDoc.Visible = pedeData;
            txtDatadoDoc.Value = string.Empty;
            imgCalender.Visible = pedeData;
            cb.Visible = false;
        }
    }

    /// <summary>
    /// Walks only the required repeater and stops at the first row whose checkbox is not ticked,
    /// naming that document in the error.
    /// </summary>
    private bool ValidaDocumentos()
    {
        foreach (RepeaterItem ri in RpDocumentosObrigatorios.Items)
        {
            // Header, footer and separator rows are skipped because they have no checkbox.
            if (ri.ItemType == ListItemType.Item ||
                ri.ItemType == ListItemType.AlternatingItem)
            {
                CheckBox cbx = (CheckBox)ri.FindControl("ckfileUpload");
                Label lblName = (Label)ri.FindControl("FileName");

                if (!cbx.Checked)
                {
                    Message.ShowMessageGeral("Falta o Documento " + lblName.Text, MessageType_Geral.Erro);

                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Fees come from the Session values set by LoadDadosPagamentoInfo; example: 20.00 and 5.00
    /// give 25.00 to settle.
    /// </summary>
    private ModelPagamento GetPagamento()
    {
        ModelPagamento modelPgt = new ModelPagamento();
        modelPgt.ValorTaxa = (decimal)Session["ValorRequerimento"];
        modelPgt.ValorCartao = (decimal)Session["ValorCartaoRequerimento"];
        modelPgt.ValorLiquidar = modelPgt.ValorTaxa + modelPgt.ValorCartao;
        // The payment method is fixed at 6 and the payment starts unsettled and not yet accounted;
        // the other fields keep the values a new ModelPagamento holds.
        modelPgt.IdMetodoPagamento = Convert.ToInt32("6");
        modelPgt.Liquidado = false;
        modelPgt.PagamentoJaContabilizado = false;

        return modelPgt;
    }

    private bool ValidaEcra1()
    {
        // Checks run in order documents, entity data, observations; the first failure shows its
        // message and stops.
        if (!ValidaDocumentos())
        {
            return false;
        }

        string ret = AlteracaoDadosEntidade.ValidaDataPublic();

        if (ret != string.Empty)
        {
            Message.ShowMessageGeral(ret, MessageType_Geral.Erro);
            return false;
        }

        string obs = Observacoes1.GetObservacoes();
        // Stored before the empty check so GravarRequerimento reads the same text from Session.
        Session["Observacoes"] = obs;

        if (obs == string.Empty)
        {
            Message.ShowMessageGeral("Descreva por breves palavras o motivo do requerimento no campo Observações", MessageType_Geral.Erro);
            return false;
        }

        return true;
    }
    #endregion
}
