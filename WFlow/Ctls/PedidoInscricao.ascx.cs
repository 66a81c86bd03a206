/*
 * Lets a user register an entity for a hunting-licence exam and view that entity's past exam
 * registrations. On the first load it finds the entity id, either from session or from the
 * logged-in user. It caches the entity, its current address and the exam list in session, then
 * fills the header, the registration tab and the history tab. The user can filter exams by
 * district, select an exam row (checked against its date window and then priced), and attach three
 * documents, each accepted only after its date passes validation. Saving checks the form and asks
 * for the entity's infraction status, then inserts the registration with the files and attaches it
 * to a workflow process. The session keys for the entity, exam list and uploaded files carry state
 * between postbacks, so later handlers depend on earlier ones having filled them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using PriraTec;
using LorsaNia.User;
using PriraTec.DAO;
using System.Data.SqlTypes;

public partial class Ctls_PedidoInscricao : System.Web.UI.UserControl
{
    #region Variables

    /// <summary>
    /// Exam type and test type filters passed to every exam-list query here; being public fields
    /// they can be assigned by the hosting page, but only values set before the first Page_Load
    /// reach the initial load.
    /// </summary>
    public int IdTipoExame = 11;
    public int IdTipoProva = 1;
    #endregion

    #region events

    /// <summary>
    /// Writes the heading and subheading text into Utils' static title properties; nothing in this
    /// control calls it.
    /// </summary>
    public void SetTitles()
    {
        Utils.ControlTitle = "Nova Inscrição";
        Utils.ControlSubTitle = "Nova Inscrição em Exame para Carta de Caçador";
    }

    /// <summary>
    /// Hides any general message on every request, but resolves the entity and fills the session
    /// cache only on the first, non-postback request, so later postbacks rely on what that first
    /// load stored.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Message.HideMessageGeral();

        if (!Page.IsPostBack)
        {
            // Cached currency symbol, later appended as a literal suffix to the price format
            // strings in CalcularTotais.
            Session["SimboloMoeda"] = TiposMoedaCustomFactory.GetSimboloMoedaByTipo(Convert.ToInt16(Functions.GetValorDefault("IDTIPOMOEDA")));

            //verificar se existe algum id de entidade
            if (Session["IDEntidade"] != null)
                LoadVariavelSessionEntidade(Convert.ToInt64(Session["IDEntidade"]));

            //caso seja um ut.ent
            else
            {
                // Requires a logged-in User in session. A value of -1 means the user is not linked
                // to an entity, and nothing is loaded.
                int idEntidade = EntidadesCustomFactory.ValidaUserEntidade(Convert.ToInt32(((User)HttpContext.Current.Session["User"]).IDUser));
                // An entity id found in session takes priority; the logged-in user's entity is
                // used only when none is stored.
                if (idEntidade != -1)
                    LoadVariavelSessionEntidade(idEntidade);
            }
        }
    }

    /// <summary>
    /// Keeps the first row for each value of colName and removes every later row with the same
    /// value, editing and returning the same table. For example, with IDDistrito values 5, 7, 5 the
    /// third row is removed and 5, 7 remain.
    /// </summary>
    public DataTable RemoveDuplicateRows(DataTable dTable, string colName)
    {
        System.Collections.Hashtable hTable = new System.Collections.Hashtable();
        System.Collections.ArrayList duplicateList = new System.Collections.ArrayList();

        foreach (DataRow drow in dTable.Rows)
        {
            // The Hashtable serves only as a set of values already seen; the stored value is
            // unused.
            if (hTable.Contains(drow[colName]))
                duplicateList.Add(drow);
            else
                hTable.Add(drow[colName], string.Empty);
        }
        // Rows are removed only after the first loop ends, because removing from dTable.Rows while
        // enumerating it would break the enumeration.
        foreach (DataRow dRow in duplicateList)
            dTable.Rows.Remove(dRow);
        return dTable;
    }

    #endregion

    #region methods

    /// <summary>
    /// Hides the entity header row and sets idtab to the same "1" that ShowInfoCabecalho sets.
    /// </summary>
    private void HideInfoCabecalho()
    {
        idtab.Value = "1";
        trInfoEntidade.Visible = false;
    }
    
    /// <summary>
    /// Requires Session["Entidade"] to be loaded already; with it missing, reading dados_entidade
    /// throws.
    /// </summary>
    private void ShowInfoCabecalho()
    {
        Entidade entidade = (Entidade)Session["Entidade"];
        trInfoEntidade.Visible = true;
        lblNomeEntidade.Text = entidade.dados_entidade.Nome;
        idtab.Value = "1";
    }

    /// <summary>
    /// Drops the three cached entity values but leaves the stored entity id in session.
    /// </summary>
    private void ClearVariavelSessionEntidade()
    {
        HideInfoCabecalho();
        Message.HideMessageGeral();
        Session.Remove("Entidade");
        Session.Remove("Endereco");
        Session.Remove("ListaExames");
    }

    /// <summary>
    /// Stores the id and the entity data before the three loaders run, because each of them reads
    /// the entity from session. The exam list is loaded with district -1, the same value the blank
    /// entry of the district combo sends.
    /// </summary>
    private void LoadVariavelSessionEntidade(long idEntidade)
    {
        //Passar id entidade para sessao
        Session["IdEntidade"] = idEntidade;

        Session["Entidade"] = Entidade.EX_LoadDados(idEntidade);
        // Requires at least one current-address row; an empty result throws here.
        Session["Endereco"] = Entidade.GetMoradaActual(idEntidade).Rows[0];
        Session["ListaExames"] = InscricoesFactory.GetExamesList(-1, IdTipoExame, IdTipoProva, Utils.GetIDApplication());

        ShowInfoCabecalho();
        LoadInfoTabInscricoes();
        LoadInfoTabHistorico();
    }

    #region Inscrições

    /// <summary>
    /// Loads panel Nova Inscrição by default
    /// </summary>
    private void LoadInfoTabInscricoes()
    {
        // Short-circuits: the pending-registration lookup runs only when the entity passes
        // validation, so on a failed validation the else branch tests whatever rows
        // gridExamesValidar still holds.
        if (ValidaEntidadeParaInscricao() && !VerificaInscricoesPorValidar())
        {
            CarregarComboDistritosInscricoes(IdTipoExame, IdTipoProva);
            GridViewExames.DataSource = (DataTable)Session["ListaExames"];
            GridViewExames.DataBind();
            // Clears any earlier selection, since the rebound data may place a different exam at
            // that index.
            GridViewExames.SelectedIndex = -1;

            // info adicional ao exame
            idtdinfo.Visible = true;
            idTableInscricaoValidacao.Visible = false;
            tableDocNecessarios.Visible = true;

            //doc. necessarios
            cbDocumentosDocIdentificacao.SelectedIndex = 0;
            txtDataEmissaoAM.Value = "";
            txtDataEmissaoRC.Value = "";
            txtDataValidadeCC.Value = "";
            ckAtestadoMedico.Visible = false;
            ckDocumentoIdentificacao.Visible = false;
            ckRegistoCriminal.Visible = false;
            // Discards earlier uploads; CheckForm requires all three, so a reloaded tab needs
            // fresh uploads before saving.
            Session["FileDocIdentificacao"] = null;
            Session["FileRegistoCriminal"] = null;
            Session["FileAtestadoMedico"] = null;

            idTableTaxas.Visible = true;
            lblValorPagar.Text = "";

        }
        else
        {
            GridViewExames.DataSource = null;
            GridViewExames.DataBind();

            // info adicional ao exame
            idtdinfo.Visible = false;
            idTableInscricaoValidacao.Visible = gridExamesValidar.Rows.Count > 0;
            tableDocNecessarios.Visible = false;
            idTableTaxas.Visible = false;
        
        }
        // The save button stays hidden in both branches until GridViewExames_RowCommand accepts a
        // selected exam.
        btnGuardarInscricao.Visible = false;
        lblGuardarInscricao.Visible = false;

        GridViewExames.Visible = true;
        lblInfoDocNecesarios.Text = "Não existe exame seleccionado.";
        idtdinfo2.Visible = false;
    }

    /// <summary>
    /// Verifica se a entidade tem um estado que impeça de fazer a inscrição
    /// </summary>
    /// <returns></returns>
    private bool ValidaEntidadeParaInscricao()
    {
        // The factory signals a blocked entity by throwing; its message is shown to the user and
        // the method returns false instead of propagating the error.
        try
        {
            Message.HideMessageGeral();
            InscricoesFactory.ValidaEntidadeParaInscricao((long)Session["IdEntidade"]);
            return true;
        }
        catch (Exception ex)
        {
            Message.ShowMessageGeral(ex.Message, 0);
            return false;
        }
    }

    private bool VerificaInscricoesPorValidar()
    {

        // verificar se existem inscrições por validar
        // para o exame pretendido 
        Entidade entidade = (Entidade)Session["Entidade"];
        DataTable dt;
        // Only the entity id filters the search; the empty strings, null and -1 values leave the
        // other criteria open. Convert.ToInt32 throws an OverflowException for an id above the
        // Int32 range.
        dt = InscricoesFactory.PesquisarInscricoesaValidar(Convert.ToInt32(entidade.IDEntidade), "", "", null, -1, -1, -1);
        // se existrem mostar gridview e escodner a pagina de doc.necessarioss
        if (dt.Rows.Count > 0)
        {
            // Any pending registration makes this grid the only visible section, hiding the
            // documents and fees tables.
            gridExamesValidar.DataSource = dt;
            gridExamesValidar.DataBind();
            gridExamesValidar.Visible = true;
            idTableInscricaoValidacao.Visible = true;

            //docs necessarios
            tableDocNecessarios.Visible = false;
            idTableTaxas.Visible = false;

            // retornar a true para nao deixar o utilizador entrar no exame
            // e fazer a inscrição
            return true;
        }
        else
        {
            idTableInscricaoValidacao.Visible = false;
            tableDocNecessarios.Visible = true;
            idTableTaxas.Visible = true;
            // Prefills the taxpayer number from the cached entity when registration is allowed.
            txtDocsNecessariosNContribuinte.Text = entidade.dados_entidade.NContribuinte;
            return false;
        }

    }

    /// <summary>
    /// Builds the district list from the same exam query as the grid, so only districts that have
    /// matching exams are offered.
    /// </summary>
    private void CarregarComboDistritosInscricoes(int idTipoExam, int idTipoProv)
    {
        //Carregar dropdowlist de distritos
        DataTable dT = InscricoesFactory.GetExamesList(-1, idTipoExam, idTipoProv, Utils.GetIDApplication());

        if (dT != null)
        {
            // retirar linhas duplicadas
            DataView dv = dT.DefaultView;
            // Keeps only the two district columns; ToTable with false keeps every row, and
            // duplicates are removed in the next step by id alone.
            DataTable backupDistritos = dv.ToTable(false, "IDDistrito", "Distrito");
            DataTable distritos = RemoveDuplicateRows(backupDistritos, "IDDistrito");

            try
            {
                cbDistritoExame.DataTextField = "Distrito";
                cbDistritoExame.DataValueField = "IDDistrito";
                cbDistritoExame.DataSource = distritos;
                cbDistritoExame.DataBind();
                // Inserted after DataBind because binding replaces the combo's items; the blank
                // entry uses "-1", which the change handler turns into the unfiltered district -1.
                cbDistritoExame.Items.Insert(0, new ListItem(string.Empty, "-1"));
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Replaces the cached exam list with the filtered one, so paging and price calculation index
    /// into the same rows the grid now shows.
    /// </summary>
    protected void cbDistritoExame_SelectedIndexChanged(object sender, EventArgs e)
    {
        int idDistrito = cbDistritoExame.SelectedValue != "" ? Convert.ToInt32(cbDistritoExame.SelectedValue) : -1;
        Session["ListaExames"] = InscricoesFactory.GetExamesList(idDistrito, IdTipoExame, IdTipoProva, Utils.GetIDApplication());

        GridViewExames.DataSource = (DataTable)Session["ListaExames"];
        GridViewExames.DataBind();

        // Resets the selection and the shown price, because the old row index no longer matches
        // the filtered list.
        GridViewExames.SelectedIndex = -1;
        GridViewExames.Visible = true;

        lblInfoDocNecesarios.Text = "Não existe exame seleccionado.";

        lblValorPagar.Text = "";
        idtdinfo.Visible = true;
        idtdinfo2.Visible = false;
    }

    /// <summary>
    /// Rebinds from the cached list, since the grid keeps no data source across postbacks, and
    /// clears the selection because indexes refer to rows on a page.
    /// </summary>
    protected void GridViewExames_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        try
        {
            GridViewExames.PageIndex = e.NewPageIndex;
            GridViewExames.SelectedIndex = -1;
            GridViewExames.DataSource = (DataTable)Session["ListaExames"];
            GridViewExames.DataBind();
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
            Message.ShowMessageGeral("Ocorreu um erro: " + ex.Message, MessageType_Geral.Erro);
        }
    }

    /// <summary>
    /// Handles the Select postbacks built in GridViewExames_OnRowCreated; CommandArgument is the
    /// row index within the current page, which also indexes DataKeys.
    /// </summary>
    protected void GridViewExames_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            if (e.CommandName == "Select")
            {
                var index = Convert.ToInt32(e.CommandArgument);

                DateTime dataInicio = Convert.ToDateTime(GridViewExames.DataKeys[index]["DataHora"]);
                DateTime dataFecho = Convert.ToDateTime(GridViewExames.DataKeys[index]["DataExameInf"]);

                // Data Limite para Inscrição
                DateTime dataExameSuperior = Convert.ToDateTime(GridViewExames.DataKeys[index]["DataExameSup"]);
                
                DateTime dataActual = DateTime.Now;
            
                btnGuardarInscricao.Visible = false;
                lblGuardarInscricao.Visible = false;

                // Registration is accepted only when DataExameSup <= today < DataExameInf. If
                // DataExameSup falls tomorrow, the first check refuses; if DataExameInf is today
                // at midnight, the second check refuses. The current date is truncated to midnight
                // but DataExameSup keeps its time, so an opening value later than midnight blocks
                // its whole opening day.
                if (dataActual.Date < dataExameSuperior)
                {
                    Message.ShowMessageGeral("Apenas possivel inscrever no exame seleccionado a partir do dia " + dataExameSuperior.ToShortDateString() + "." , MessageType_Geral.Erro);
                    GridViewExames.SelectedIndex = -1;
                    lblValorPagar.Text = "";
                    return;
                }
                else if (dataActual.Date >= dataFecho)
                {
                    Message.ShowMessageGeral("Data limite de inscrição no exame pretendido terminou a " + dataFecho.ToShortDateString() + ".", MessageType_Geral.Erro);
                    GridViewExames.SelectedIndex = -1;
                    lblValorPagar.Text = "";
                    return;
                }

                // Reached only when the date window allows registration.
                btnGuardarInscricao.Visible = true;
                lblGuardarInscricao.Visible = true;
                string morada = Convert.ToString(GridViewExames.DataKeys[index]["Morada"]);
                string localidade = Convert.ToString(GridViewExames.DataKeys[index]["Localidade"]);
                dataInicio.ToString("d");
                dataInicio.ToString("HH:mm");

                // Turns the page-relative index into an index on the full cached list. For
                // example, PageIndex 1, PageSize 10 and row 3 give 13. This holds because the grid
                // is always bound from Session["ListaExames"] in the same order.
                CalcularTotais(GridViewExames.PageIndex * GridViewExames.PageSize + index);
            }
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            Message.ShowMessageGeral("Ocorreu um erro: " + exc.Message, MessageType_Geral.Erro);
        }
    }

    /// <summary>
    /// Makes every cell of a data row clickable, posting back "Select$n", which the GridView turns
    /// into a Select command with argument n for GridViewExames_RowCommand.
    /// </summary>
    protected void GridViewExames_OnRowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            foreach (TableCell tc in e.Row.Cells)
            {
                tc.Attributes.Add("onclick", Page.ClientScript.GetPostBackEventReference(GridViewExames, "Select$" + e.Row.RowIndex.ToString()));
                tc.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
                tc.Attributes.Add("title", "Select");
            }
        }
    }

    /// <summary>
    /// Follows the same order as the other two upload handlers: a date is required, it must parse
    /// and pass validation, and only then is the posted file accepted. Success stores an
    /// ObjectSaveFile in session, hides the inputs and shows a checked checkbox in their place.
    /// </summary>
    protected void ChangeFileDocIdent(object sender, EventArgs e)
    {
        Message.HideMessageGeral();
        //Verificar se a data escrita é valida
        if(txtDataValidadeCC.Value == string.Empty)
        {
            Message.ShowMessageGeral("Inserir primeiro data de Validade só depois inserir o documento.", MessageType_Geral.Erro);
            return;
        }
        DateTime data;
        // TryParse uses the current culture. The || short-circuits, so the validation call only
        // sees a parsed date, and here it also gets the document type chosen in the combo. A
        // rejected date is cleared so it must be typed again.
        if(!DateTime.TryParse(txtDataValidadeCC.Value, out data) || !Validacoes.ValidaDataValidadeDocumentoIdentificacao(data,Convert.ToInt32(cbDocumentosDocIdentificacao.SelectedValue)))
        {
            Message.ShowMessageGeral("Data do Documento de identificação Invalida!", MessageType_Geral.Erro);
            txtDataValidadeCC.Value = "";
            return;
        }
        // HasFile is false when nothing or an empty file was posted; that is the only case routed
        // to the invalid-file message.
        if(FileDocumentosDocIdentificacao.HasFile)
        {
            // Unlike the other two uploads, which pass fixed type numbers, this one takes its
            // document type from the combo.
            ObjectSaveFile file = ObjectSaveFile.getNewObjectSaveFile((long)Session["IdEntidade"], FileDocumentosDocIdentificacao, Convert.ToInt32(cbDocumentosDocIdentificacao.SelectedValue), "DocumentosIdentificacao", data);
            Session["FileDocIdentificacao"] = file;
            cbDocumentosDocIdentificacao.Visible = false;
            FileDocumentosDocIdentificacao.Visible = false;
            divDataDocIdent.Visible = false;
            ckDocumentoIdentificacao.Visible = true;
            ckDocumentoIdentificacao.Checked = true;            
        }
        else
        {
            Message.ShowMessageGeral("FICHEIRO INVALIDO\n Por favor inserir apenas ficheiros com extensão:\n\n gif, png, jpg, jpeg e pdf", MessageType_Geral.Erro);
            Session["FileDocIdentificacao"] = null;
        }
    }

    /// <summary>
    /// Unchecking discards the stored file and restores the inputs; checking does nothing, because
    /// the checkbox is hidden once it is unchecked.
    /// </summary>
    protected void ckDocumentoIdentificacao_OnCheckedChanged(object sender, EventArgs e)
    {
        if (!ckDocumentoIdentificacao.Checked)
        {
            FileDocumentosDocIdentificacao.Visible = true;
            cbDocumentosDocIdentificacao.Visible = true;
            divDataDocIdent.Visible = true;
            ckDocumentoIdentificacao.Visible = false;
            Session["FileDocIdentificacao"] = null;
        }
    }

    /// <summary>
    /// Follows the same steps as ChangeFileDocIdent, with a date check that takes no document type
    /// and a fixed type number 3.
    /// </summary>
    protected void ChangeFileRC(object sender, EventArgs e)
    {
        Message.HideMessageGeral();
        //Verificar se a data escrita é valida
        if(txtDataEmissaoRC.Value == string.Empty)
        {
            Message.ShowMessageGeral("Inserir primeiro a data só depois inserir o documento!", 0);
            return;
        }
        DateTime data;
        if(!DateTime.TryParse(txtDataEmissaoRC.Value, out data) || !Validacoes.ValidaDataEmissaoRegistoCriminal(data))
        {
            Message.ShowMessageGeral("Data do Registo Criminal Invalida!", MessageType_Geral.Erro);
            txtDataEmissaoRC.Value = "";
            return;
        }
        if(FileRegistoCriminal.HasFile)
        {
            // Stored in session for CheckForm and UploadFiles; reaching this point requires a
            // valid date.
            ObjectSaveFile file = ObjectSaveFile.getNewObjectSaveFile((long)Session["IdEntidade"], FileRegistoCriminal, 3, "GCC_DocumentosRequerimento", data);
            Session["FileRegistoCriminal"] = file;
            FileRegistoCriminal.Visible = false;
            divDataRegistoCrimicnal.Visible = false;
            ckRegistoCriminal.Visible = true;
            ckRegistoCriminal.Checked = true;
        }
        else
        {
            Message.ShowMessageGeral("FICHEIRO INVALIDO\n Por favor inserir apenas ficheiros com extensão:\n\n gif, png, jpg, jpeg e pdf", MessageType_Geral.Erro);
            Session["FileRegistoCriminal"] = null;
        }
    }
    /// <summary>
    /// Undoes ChangeFileRC: the upload inputs return and the stored criminal record is discarded.
    /// </summary>
    protected void ckRegistoCriminal_OnCheckedChanged(object sender, EventArgs e)
    {
        if (!ckRegistoCriminal.Checked)
        {
            FileRegistoCriminal.Visible = true;
            divDataRegistoCrimicnal.Visible = true;
            ckRegistoCriminal.Visible = false;
            Session["FileRegistoCriminal"] = null;
        }
    }
    /// <summary>
    /// Follows the same steps as ChangeFileRC, with the medical certificate date check and fixed
    /// type number 2.
    /// </summary>
    protected void ChangeFileAT(object sender, EventArgs e)
    {
        Message.HideMessageGeral();
        //Verificar se a data escrita é valida
        if(txtDataEmissaoAM.Value == string.Empty)
        {
            Message.ShowMessageGeral("Inserir primeiro a data só depois inserir o documento!", 0);
            return;
        }
        DateTime data;
        if(!DateTime.TryParse(txtDataEmissaoAM.Value, out data) || !Validacoes.ValidaDataEmissaoAtestadoMedico(data))
        {
            Message.ShowMessageGeral("Data do Atestado Médico Invalida!", MessageType_Geral.Erro);
            txtDataEmissaoAM.Value = "";
            return;
        }
        if (FileAtestadoMedico.HasFile)
        {
            // Stored in session for CheckForm and UploadFiles.
            ObjectSaveFile file = ObjectSaveFile.getNewObjectSaveFile((long)Session["IdEntidade"], FileAtestadoMedico, 2, "GCC_DocumentosRequerimento", data);
            Session["FileAtestadoMedico"] = file;
            FileAtestadoMedico.Visible = false;
            divDataAtestadoMedico.Visible = false;
            ckAtestadoMedico.Visible = true;
            ckAtestadoMedico.Checked = true;
        }
        else
        {
            Message.ShowMessageGeral("FICHEIRO INVALIDO\n Por favor inserir apenas ficheiros com extensão:\n\n gif, png, jpg, jpeg e pdf", MessageType_Geral.Erro);
            Session["FileAtestadoMedico"] = null;
        }
    }
    /// <summary>
    /// Undoes ChangeFileAT: the upload inputs return and the stored certificate is discarded.
    /// </summary>
    protected void ckAtestadoMedico_OnCheckedChanged(object sender, EventArgs e)
    {
        if (!ckAtestadoMedico.Checked)
        {
            FileAtestadoMedico.Visible = true;
            divDataAtestadoMedico.Visible = true;
            ckAtestadoMedico.Visible = false;
            Session["FileAtestadoMedico"] = null;
        }
    }

    /// <summary>
    /// Nothing is saved unless CheckForm passes; the infraction status then decides whether to
    /// save, ask for confirmation or refuse.
    /// </summary>
    protected void btnGuardarInscricao_Click(object sender, EventArgs e)
    {
        //Efectua o CheckForm e carregue da DB as varíaveis de sessão
        if(!CheckForm())
            return;

        long idEntidade = (long)Session["IdEntidade"];
        // The infraction status code selects the branch; any value other than 1 to 4 reaches the
        // default error message.
        int codInfracao = InscricoesFactory.GetStatusInfracaoParaInscricao(idEntidade);

        //Totalmente Regular com ou Sem Validade, Cassado com caça permitida
        switch (codInfracao)
        {
            case 1: //Totalmente Regular s/ bloqueios
            case 4: //Cassado, caçador pode caçar
                {
                    SaveInscricao();
                    break;
                }
            case 2: //Totalmente Regular c/ avisos bloqueios
                {
                    // Only registers the client function to run after this response loads; nothing
                    // is saved in this request.
                    Page.ClientScript.RegisterStartupScript(GetType(), "click", "ConfirmaInscricaoComInfracao();", true);
                    break;
                }
            case 3: //Cassado, caçador não pode caçar
                {
                    Message.ShowMessageGeral("Existem Infrações que impedem a sua inscrição em exame para Carta de Caçador", MessageType_Geral.Erro);
                    break;
                }
            default:
                {
                    Message.ShowMessageGeral("Ocorreu um erro interno, contactar serviços tecnicos", MessageType_Geral.Erro);
                    break;
                }
        }
    }

    /// <summary>
    /// Calls SaveInscricao without CheckForm or the status check, so it relies on the selected row
    /// and the session files from the earlier postback still being present.
    /// </summary>
    protected void OnClickProsseguirIncricao(object sender, EventArgs e)
    {
        SaveInscricao();
    }

    /// <summary>
    /// Reads exam data from the selected row by fixed cell positions 0, 9 and 13, so reordering the
    /// grid's columns changes what is saved. These conversions run outside the try block, so
    /// non-numeric cell text throws out of the method.
    /// </summary>
    private void SaveInscricao()
    {
        //Load variaveis para a despoletar o wf
        Entidade entidade = (Entidade)Session["Entidade"];
        GridViewRow selectedRow = GridViewExames.SelectedRow;

        Entidade.Inscricao inscricaoExame = new Entidade.Inscricao();
        inscricaoExame.Ano = Convert.ToInt32(selectedRow.Cells[9].Text);
        inscricaoExame.IDEpoca = Convert.ToInt32(selectedRow.Cells[13].Text);

        // "N/A" marks an entity with no licence number; in that case both the licence number and
        // its status are left null.
        inscricaoExame.CartaCacador = entidade.dados_entidade.NumeroCarta != "N/A" ? entidade.dados_entidade.NumeroCarta : null;
        inscricaoExame.StatusCarta = entidade.dados_entidade.NumeroCarta != "N/A" ? entidade.dados_entidade.EstadoCarta : null;

        inscricaoExame.DataRecepcao = DateTime.Now;
        inscricaoExame.DataRegisto = DateTime.Now;

        inscricaoExame.EntidadeEmissora = "";
        inscricaoExame.IDEntidadeEmissora = Convert.ToInt64(Session["IDEntidade"].ToString());
        inscricaoExame.IDEntidadeReceptora = 1;

        inscricaoExame.IDMetodo = 4;
        inscricaoExame.Metodo = "Multibanco";
        inscricaoExame.ValorPagar = 0d;

        inscricaoExame.SabeLer = true;

        try
        {
            // A single call inserts the registration together with the three session files, packed
            // in the fixed order built by UploadFiles, and returns the new id.
            long idInscricaoGUID = ExameInscricao.InsertInscricaoWithFiles(entidade.IDEntidade, Convert.ToInt64(selectedRow.Cells[0].Text), inscricaoExame, UploadFiles(entidade.IDEntidade), entidade.dados_entidade.IDServiçoNucleo);

            // A non-positive id counts as failure; the files stay in session, so the user can
            // retry without uploading again.
            if (idInscricaoGUID <= 0)
            {
                Message.ShowMessageGeral("Ocorreu um erro interno, contactar serviços tecnicos", MessageType_Geral.Erro);
                return;
            }

            // Cleared only after a successful insert, so a second save needs new uploads, which
            // CheckForm enforces.
            Session["FileDocIdentificacao"] = null;
            Session["FileRegistoCriminal"] = null;
            Session["FileAtestadoMedico"] = null;

            btnGuardarInscricao.Visible = false;
            lblGuardarInscricao.Visible = false;

            Message.ShowMessageGeral("Operação efectuada com sucesso.", MessageType_Geral.Sucesso);

            try
            {
                // Runs only after the insert succeeded; if attaching fails, the inserted
                // registration is kept and only the error is reported.
                long wfAttachedIDProcess = WFlow.WF.AttatchToProcess("Inscrição Exame", idInscricaoGUID);
                Session["IDPedido"] = wfAttachedIDProcess;
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, HttpContext.Current);
                Message.ShowMessageGeral("Ocorreu um erro interno: " + ex.Message, MessageType_Geral.Erro);
                return;
            }

        }
        catch (Exception ex)
        {
            // The insert reports known refusals through the exception message prefix: "100" for an
            // existing registration in the exam and "200" for a candidate under 16. Only other
            // errors are logged.
            if (ex.Message.StartsWith("100"))
                Message.ShowMessageGeral("O Candidato já está inscrito no exame pretendido.", MessageType_Geral.Erro);
            else if (ex.Message.StartsWith("200"))
                Message.ShowMessageGeral("Atenção: O Candidato tem menos de 16 anos.", MessageType_Geral.Erro);
            else
            {
                Message.ShowMessageGeral("Ocorreu um erro interno, contacte o suporte.", MessageType_Geral.Erro);
                Utils.LogError(ex, HttpContext.Current);
                return;
            }
        }
    }

    /// <summary>
    /// Uploads nothing itself; it wraps the three session objects in the fixed order
    /// identification, criminal record, medical certificate.
    /// </summary>
    private ListObjectSaveFile UploadFiles(long idEntidade)
    {
        ObjectSaveFile fileIdentificacao = (ObjectSaveFile)Session["FileDocIdentificacao"];
        ObjectSaveFile fileRegistoCriminal = (ObjectSaveFile)Session["FileRegistoCriminal"];
        ObjectSaveFile fileAtestadoMedico = (ObjectSaveFile)Session["FileAtestadoMedico"];

        List<ObjectSaveFile> list = new List<ObjectSaveFile>();
        list.Add(fileIdentificacao);
        list.Add(fileRegistoCriminal);
        list.Add(fileAtestadoMedico);

        ListObjectSaveFile files = new ListObjectSaveFile();
        files.lista = list;

        return files;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure with its message. The entity and a
    /// selected exam come first, then the three uploads, then the vacancy cells. For example, cells
    /// 7 and 8 as 3 and 0 pass; 0 and 2 show the pending-payments message; 0 and 0 show the
    /// no-vacancies message.
    /// </summary>
    private bool CheckForm()
    {
        if (Session["IDEntidade"] == null)
        {
            Message.ShowMessageGeral("Tem de selecionar a entidade!", MessageType_Geral.Erro);
            return false;
        }

        GridViewRow rowSelected = GridViewExames.SelectedRow;
        if (rowSelected == null)
        {
            Message.ShowMessageGeral("Tem de selecionar o exame pretendido!", MessageType_Geral.Erro);
            return false;
        }

        //Verificar se existem ficheiros para adicionar à DB
        if(Session["FileDocIdentificacao"] == null)
        {
            Message.ShowMessageGeral("Tem de adicionar o documento de identificação!", MessageType_Geral.Erro);
            return false;
        }
        if(Session["FileRegistoCriminal"] == null)
        {
            Message.ShowMessageGeral("Tem de adicionar o Registo Criminal!", MessageType_Geral.Erro);
            return false;
        }
        if(Session["FileAtestadoMedico"] == null)
        {
            Message.ShowMessageGeral("Tem de adicionar o Atestado Médico!", MessageType_Geral.Erro);
            return false;
        }

        int lgMax = Convert.ToInt32(rowSelected.Cells[7].Text);
        int lgPossiveis = Convert.ToInt32(rowSelected.Cells[8].Text);

        if (lgMax > 0)
            return true;
        else if (lgPossiveis > 0)
            Message.ShowMessageGeral("Ocorreu um erro:  Nesta data não existem vagas, porem há inscrições prévias (ainda não pagas). Tente posteriormente.", MessageType_Geral.Erro);
        else
            Message.ShowMessageGeral("Ocorreu um erro: Lamentamos informar, mas não existem vagas disponíveis.", MessageType_Geral.Erro);

        return false;
    }

    /// <summary>
    /// index must address the full cached list, not the visible page; an index outside it makes
    /// SplitRow throw.
    /// </summary>
    private void CalcularTotais(int index)
    {
        DataTable dt = (DataTable)Session["ListaExames"];
        // Only the selected exam's row is sent, as XML, to price the tax product.
        DataSet ds = SplitRow(dt, index);

        // taxa iva produto
        int idProduto = Convert.ToInt32(Defaults.get(ValoresDefault.TAXABILHETE));

        long idEntidade = (long)Session["IdEntidade"];

        Double valorPagar = InscricoesFactory.CalculaValorItems(ds.GetXml(), idProduto, idEntidade);
        double iva_produto = InscricoesFactory.GetTaxaProduto(idProduto);

        // valorPagar is the amount to pay, tax included, and the tax is taken out of it. For
        // example, 61.50 at 23% gives iva 11.50 and subTotal 50.00. lblValorPagar shows the 61.50
        // and lbltxtSubTotal shows the 50.00.
        double iva = Math.Round(valorPagar - valorPagar / (1 + iva_produto / 100), 2);
        double subTotal = valorPagar - iva;

        // The currency symbol sits inside the format string, so it prints as literal text unless
        // it contains format characters. "###,###.00" drops the leading zero, so 0.5 shows as
        // ".50".
        lblValorPagar.Text = ((double) Math.Round(valorPagar, 2)).ToString("###,###.00" + (String)Session["SimboloMoeda"]);

        // The rate is shown as a percentage, as returned by GetTaxaProduto.
        lblTaxa.Text = iva_produto.ToString() + "%";
        lbltxtSubTotal.Text = ((double)Math.Round(subTotal, 2)).ToString("###,###.00" + (String)Session["SimboloMoeda"]);
    }

    /// <summary>
    /// Clone copies only the schema, and LoadDataRow adds a copy of the chosen row marked
    /// unchanged. The names give GetXml the shape ROOT containing one ItemsExame element.
    /// </summary>
    private System.Data.DataSet SplitRow(System.Data.DataTable source, int index)
    {
        System.Data.DataSet ds = new System.Data.DataSet("ROOT");
        System.Data.DataTable dt = source.Clone();
        dt.LoadDataRow(source.Rows[index].ItemArray, true);
        ds.Tables.Add(dt);
        ds.Tables[0].TableName = "ItemsExame";
        return ds;
    }

    /// <summary>
    /// Acts only when the posted confirm_value is "Sim". It takes the id from the first
    /// pending-registration row, looks up its workflow request and cancels it as the logged-in
    /// user. It then reloads the tab, so the registration form returns once no pending entries
    /// remain. An empty grid makes Rows[0] throw.
    /// </summary>
    public void OnConfirm(object sender, EventArgs e)
    {
        string confirmValue = Request.Form["confirm_value"];
        int idExame = 0;
        int IDUser = 0;

        // passar o estado do validação para cancelado
        if (confirmValue == "Sim")
        {
            string IdPessoa = gridExamesValidar.Rows[0].Cells[0].Text; 

            // Only the first column of the first returned row is used as the exam id; no rows
            // means nothing is cancelled.
            DataTable dtWF = Exames.EX_ObterIDPedidoWF(Convert.ToInt32(IdPessoa));

            if (dtWF.Rows.Count > 0)
            {
                idExame = Convert.ToInt32(dtWF.Rows[0][0]);
                IDUser = Convert.ToInt32(((LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"]).IDUser);
                InscricoesFactory.EX_AlteraEstadoParaCancelado(idExame, IDUser);
            }
            //Recarregar
            LoadInfoTabInscricoes();
        }
    }

    #endregion

    #region Historico

    /// <summary>
    /// Builds one history row per registration from the cached entity, so it shows the data as of
    /// the first load.
    /// </summary>
    private void LoadInfoTabHistorico()
    {
        Entidade entidade = (Entidade)Session["Entidade"];
        DataTable dt = new DataTable();

        dt.Columns.Add("IDTipoExame", typeof(int));
        dt.Columns.Add("IDTipoProva", typeof(int));
        dt.Columns.Add("IDChamada", typeof(int));
        dt.Columns.Add("IDEpoca", typeof(int));
        dt.Columns.Add("Ano", typeof(int));
        dt.Columns.Add("Chamada", typeof(string));
        dt.Columns.Add("TipoExame", typeof(string));
        dt.Columns.Add("TipoProva", typeof(string));
        dt.Columns.Add("Epoca", typeof(string));
        dt.Columns.Add("Data", typeof(string));
        dt.Columns.Add("Estado", typeof(string));

        DataRow row;
        foreach (Entidade.Inscricao inscricao in entidade.inscricoes)
        {
            row = dt.NewRow();
            // Each session overwrites the same row, so only the last session of a registration is
            // shown; a registration without sessions adds a row with every column empty.
            foreach (Entidade.SessaoExame sessao in inscricao.SessoesExames)
            {
                row[0] = sessao.IDTipoExame;
                row[1] = sessao.IDTipoProva;
                row[2] = sessao.IDChamada;
                row[3] = sessao.IDEpoca;
                row[4] = sessao.Ano;
                row[5] = sessao.Chamada;
                row[6] = sessao.TipoExame;
                row[7] = sessao.TipoProva;
                row[8] = sessao.Epoca;
                // DataRegisto goes into a string column, so it is stored as text in the current
                // culture's format.
                row[9] = inscricao.DataRegisto;
                row[10] = sessao.Estado;
            }
            dt.Rows.Add(row);
        }

        GridViewHistorico.DataSource = dt;
        GridViewHistorico.DataBind();
    }
    #endregion

    #endregion
}
