/*
 * Edits an entity's identity and address data for a request (requerimento). The entity is loaded
 * into Session["DadosEntidade"] and shown as read-only labels, and each row has a checkbox that
 * swaps its label for an editor. Only ticked rows are copied by GetDataEntidade into the XML that
 * EntidadesCustomFactory.AlteraDadosEntidade saves against Session["IdRequerimento"] and the
 * current account. The country decides whether the district, concelho and freguesia rows apply and
 * how the postal code is masked. The three address combos cascade, each one filled from the
 * selection above it, and public methods let a hosting page validate, save, read the XML and lock
 * the licence date boxes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Drawing;
using CustomComponents;
using PriraTec.DAO;
using System.Web.Configuration;
using VELRIVEXUtils;

public partial class Ctls_Entidades_AlteracaoDadosEntidade : System.Web.UI.UserControl
{
    public DataSet ds;

    /// <summary>
    /// The message row is hidden on every request, so a message lasts only for the request that set
    /// it. On first load the ide query value takes precedence over the id kept in session.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        HideMessageChangeEntidade();
        if (!IsPostBack)
        {
            if (Request.QueryString["ide"] != null)
            {
                LoadVariavelSession(Convert.ToInt64(Request.QueryString["ide"]));
            }
            else
            {
                if (Session["IDEntidade"] != null)
                    LoadVariavelSession(Convert.ToInt64(Session["IDEntidade"]));
            }                
        }
    }

    public void SetTitles()
    {
        Utils.ControlTitle = "Entidades";
        Utils.ControlSubTitle = "Benvindo à Área de Gestão de Entidades.";
    }

    #region "Messages"
    private void HideMessageChangeEntidade()
    {
        this.lblMsgGeral.Text = string.Empty;
        this.lblMsgGeral.Visible = false;
        this.trMessages.Visible = false;
    }

    private void ShowMessageChangeEntidade(string msg, int typeMsg)
    {
        // Erro and Sucesso set colour and prefix, and 0 means information; any other value keeps
        // the label's current colour and adds no prefix. For example ("falhou", Erro) shows red
        // "ERRO: falhou".
        switch (typeMsg)
        {
            case MessageType_Geral.Erro:
                this.lblMsgGeral.ForeColor = Color.Red;
                msg = "ERRO: " + msg;
                break;
            case MessageType_Geral.Sucesso:
                this.lblMsgGeral.ForeColor = Color.Green;
                msg = "SUCESSO: " + msg;
                break;
            case 0:
                this.lblMsgGeral.ForeColor = Color.Blue;
                msg = "INFORMACÃO: " + msg;
                break;
        }

        this.lblMsgGeral.Text = msg;
        this.lblMsgGeral.Visible = true;
        this.trMessages.Visible = true;
    }
    #endregion

    private void ClearVariavelSession()
    {
        Session.Remove("IdEntidade");
        Session.Remove("DadosEntidade");
        Session.Remove("DataEmissaoEnabled");
        Session.Remove("DataValidadeEnabled");
    }

    /// <summary>
    /// The id goes into session first because ValidaContribuinte, CliqueBotao and BtnSave_Click
    /// read it back. Without a request in session the data are loaded with request id 0. Both
    /// licence date flags are reset to true on every reload.
    /// </summary>
    private void LoadVariavelSession(long idEntidade)
    {
        try
        {
            Session["IdEntidade"] = idEntidade;
            long idRequerimento = 0;
            if (Session["IdRequerimento"] != null)
                idRequerimento = (long)Session["IdRequerimento"];
            Session["DadosEntidade"] = AlteracaoDadosEntidade.LoadDadosEntidade(idEntidade, idRequerimento);
            Session["DataEmissaoEnabled"] = true;
            Session["DataValidadeEnabled"] = true;
            LoadDadosEntidade();
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade(ex.Message, MessageType_Geral.Erro);
        }
    }

    private void LoadDadosEntidade()
    {
        try
        {
            // Reads the object LoadVariavelSession just stored. Postal code and place are also
            // copied into their editors, which stay hidden until ckCodigoPostal is ticked.
            AlteracaoDadosEntidade entidade = (AlteracaoDadosEntidade)Session["DadosEntidade"];

            lblNome.Text = entidade.NomeEntidade;
            lblNIF.Text = entidade.NIF;
            lblPais.Text = entidade.Pais;
            lblMorada.Text = entidade.Morada;
            lblLocalidade.Text = entidade.Localidade;
            lblCodigoPostal.Text = entidade.CodigoPostal;
            txtCodigoPostal.Text = entidade.CodigoPostal;
            lblLugarCP.Text = entidade.Lugar;
            txtLugarCP.Text = entidade.Lugar;
            lblDistrito.Text = entidade.Distrito;
            lblConcelho.Text = entidade.Concelho;
            lblFreguesia.Text = entidade.Freguesia;

            // The country is recognised by its display text, ignoring case. Any other country
            // hides the district rows and unticks district editing so GetDataEntidade leaves them
            // out.
            if (entidade.Pais.ToLower() != "portugal")
            {
                trDistrito.Visible = false;
                trConcelho.Visible = false;
                trFreguesia.Visible = false;
                ckDistrito.Checked = false;
            }

            // Shown as dd-MM-yyyy, so 5 March 2001 becomes 05-03-2001. The same text is later
            // copied into the editor and parsed back by DateTime.TryParse in GetDataEntidade.
            lblDataNascimento.Text = entidade.DataNascimento.HasValue ? entidade.DataNascimento.Value.ToString("dd-MM-yyyy") : "";
            // The licence date rows apply only when the entity has a licence number; otherwise
            // both are hidden and unticked.
            if (entidade.Ncarta == null || entidade.Ncarta.Length <= 0)
            {
                trDataEmissaoCarta.Visible = false;
                trDataValidadeCarta.Visible = false;
                ckDataEmissaoCarta.Checked = false;
                ckDataValidadeCarta.Checked = false;
            }
            else
            {
                trDataEmissaoCarta.Visible = true;
                trDataValidadeCarta.Visible = true;
                lblDataEmissaoCarta.Text = entidade.DataEmissaoCarta;
                lblDataValidadeCarta.Text = entidade.DataValidade;
            }
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade("A Carregar dados da Entidade", MessageType_Geral.Erro);
            Utils.LogError(ex);
        }
    }


    #region "Events"

    protected void cbPaises_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Compares by the country id from Defaults rather than by text. lblPais is then updated so
        // the text checks elsewhere see the new country, and the postal code settings are
        // reapplied for it.
        if (cbPais.SelectedIndex < 0) return;

        if (cbPais.SelectedValue == Defaults.get(ValoresDefault.PortugalID))
        {
            trDistrito.Visible = true;
            trConcelho.Visible = true;
            trFreguesia.Visible = true;
        }
        else
        {
            trDistrito.Visible = false;
            trConcelho.Visible = false;
            trFreguesia.Visible = false;
            ckDistrito.Checked = false;
        }

        lblPais.Text = cbPais.SelectedItem.Text;
        ckCodigoPostal_CheckedChanged(null, null);
    }

    protected void cbDistrito_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            cbConcelho.DataTextField = "Descricao";
            cbConcelho.DataValueField = "IDDivisaoAdministrativa";
            // The concelho list depends on the selected district. Items are cleared before binding
            // and the freguesia list is rebuilt at once, so no freguesia from the previous
            // district stays selected.
            cbConcelho.DataSource = EntidadesActualizacaoFactory.GetDivisaoAdministrativa(2, cbDistrito.SelectedItem.Value);
            cbConcelho.Items.Clear();
            cbConcelho.SelectedValue = null;
            cbConcelho.DataBind();
            this.cbConcelho_SelectedIndexChanged(null, null);
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade("A Carregar Concelhos", MessageType_Geral.Erro);
            Utils.LogError(ex);
        }
    }

    protected void cbConcelho_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            cbFreguesia.DataTextField = "Descricao";
            cbFreguesia.DataValueField = "IDDivisaoAdministrativa";
            cbFreguesia.DataSource = EntidadesActualizacaoFactory.GetDivisaoAdministrativa(3, cbConcelho.SelectedItem.Value);
            cbFreguesia.Items.Clear();
            cbFreguesia.SelectedValue = null;
            cbFreguesia.DataBind();
            // The blank first item with value -1 is what FreguesiaPreenchida treats as no
            // freguesia chosen. It is inserted after binding because DataBind replaces the items.
            cbFreguesia.Items.Insert(0, new ListItem("", "-1"));
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade("A Carregar Freguesias", MessageType_Geral.Erro);
            Utils.LogError(ex);
        }
    }

    /// <summary>
    /// All single-field rows follow this pattern: ticking shades the row, swaps the label for the
    /// editor and starts the editor from the current value. GetDataEntidade leaves unticked rows
    /// out.
    /// </summary>
    protected void ckNome_CheckedChanged(object sender, EventArgs e)
    {
        trNome.BgColor = getBGColor(ckNome.Checked);
        lblNome.Visible = !ckNome.Checked;
        txtNome.Visible = ckNome.Checked;
        txtNome.Text = lblNome.Text;
    }

    protected void ckNIF_CheckedChanged(object sender, EventArgs e)
    {        
        trNIF.BgColor = getBGColor(ckNIF.Checked);
        lblNIF.Visible = !ckNIF.Checked;
        txtNIF.Visible = ckNIF.Checked;
        txtNIF.Text = lblNIF.Text;
    }

    protected void ckPais_CheckedChanged(object sender, EventArgs e)
    {
        trPais.BgColor = getBGColor(ckPais.Checked);
        lblPais.Visible = !ckPais.Checked;
        cbPais.Visible = ckPais.Checked;
        if (ckPais.Checked)
        {
            // When ticked, the entity's own country is preselected if it has one; otherwise the
            // default Portugal id is used, which also shows the district rows.
            AlteracaoDadosEntidade entidade = (AlteracaoDadosEntidade)Session["DadosEntidade"];
            cbPais.LoadCombo();

            if (entidade.IdPais != "")
            {
                cbPais.SelectedValue = entidade.IdPais;
            }
            else
            {
                cbPais.SelectedValue = Defaults.get(ValoresDefault.PortugalID);
                lblPais.Text = cbPais.SelectedItem.Text;
                trDistrito.Visible = true;
                trConcelho.Visible = true;
                trFreguesia.Visible = true;
            }
        }
        else
        {
            // Unticking falls back to the country text in the label, which
            // cbPaises_SelectedIndexChanged may already have changed.
            if (lblPais.Text.ToLower() == "portugal")
            {
                trDistrito.Visible = true;
                trConcelho.Visible = true;
                trFreguesia.Visible = true;
            }
            else
            {
                trDistrito.Visible = false;
                trConcelho.Visible = false;
                trFreguesia.Visible = false;
                ckDistrito.Checked = false;
            }
        }

        // Called last because the postal mask and length depend on the country just settled.
        ckCodigoPostal_CheckedChanged(null, null);
    }

    protected void ckMorada_CheckedChanged(object sender, EventArgs e)
    {
        trMorada.BgColor = getBGColor(ckMorada.Checked);
        lblMorada.Visible = !ckMorada.Checked;
        txtMorada.Visible = ckMorada.Checked;
        txtMorada.Text = lblMorada.Text;
    }

    protected void ckLocalidade_CheckedChanged(object sender, EventArgs e)
    {
        trLocalidade.BgColor = getBGColor(ckLocalidade.Checked);
        lblLocalidade.Visible = !ckLocalidade.Checked;
        txtLocalidade.Visible = ckLocalidade.Checked;
        txtLocalidade.Text = lblLocalidade.Text;
    }

    protected void ckCodigoPostal_CheckedChanged(object sender, EventArgs e)
    {
        trCodPostal.BgColor = getBGColor(ckCodigoPostal.Checked);
        lblCodigoPostal.Visible = !ckCodigoPostal.Checked;
        lblLugarCP.Visible = !ckCodigoPostal.Checked;
        txtCodigoPostal.Visible = ckCodigoPostal.Checked;
        btnVerLugarCP.Visible = ckCodigoPostal.Checked;
        txtLugarCP.Visible = ckCodigoPostal.Checked;

        txtCodigoPostal.Text = lblCodigoPostal.Text;
        txtLugarCP.Text = lblLugarCP.Text;

        // Editing the postal code always opens district, concelho and freguesia for editing too,
        // so they can be kept in line with the new code.
        if (ckCodigoPostal.Checked)
        {
            ckDistrito.Checked = true;
            ckDistrito_CheckedChanged(null, null);
        }

        // The country comes from the combo while it is being edited and from the label otherwise;
        // both branches apply the same rules.
        if (ckPais.Checked) //Verifica a altura
        {
            if (cbPais.SelectedItem.Text.ToLower() == "portugal")
            {
                // Portuguese codes use the ####-### mask, 4 + 1 + 3 = 8 characters. The place box
                // is read-only because btnVerLugarCP fills it from the code.
                txtCodigoPostal.MaxLength = 8;//o formato do postal português varia entre 3 a 4 dígitos, um traço e 3 dígitos++
                txtCodigoPostal.Attributes.Add("onactivate", "oDateMask = new Mask('####-###', 'codpostal'); oDateMask.attach(form1." + txtCodigoPostal.ClientID.ToString() + ");");
                txtLugarCP.ReadOnly = true;
            }
            else
            {
                // Other countries get free text of up to 16 characters, an editable place and no
                // lookup button.
                txtCodigoPostal.MaxLength = 16;
                txtCodigoPostal.Attributes.Remove("onactivate");
                txtLugarCP.ReadOnly = false;
                btnVerLugarCP.Visible = false;
            }
        }        
        else //verifica a altura em que o ckpais não está checked
        {
            if (lblPais.Text.ToLower() == "portugal")
            {
                txtCodigoPostal.MaxLength = 8;
                txtCodigoPostal.Attributes.Add("onactivate", "oDateMask = new Mask('####-###', 'codpostal'); oDateMask.attach(form1." + txtCodigoPostal.ClientID.ToString() + ");");
                txtLugarCP.ReadOnly = true;
            }
            else
            {
                txtCodigoPostal.MaxLength = 16;
                txtCodigoPostal.Attributes.Remove("onactivate");
                txtLugarCP.ReadOnly = false;
                btnVerLugarCP.Visible = false;
            }
        }
    }

    protected void ckDistrito_CheckedChanged(object sender, EventArgs e)
    {
        trDistrito.BgColor = getBGColor(ckDistrito.Checked);
        trConcelho.BgColor = getBGColor(ckDistrito.Checked);
        trFreguesia.BgColor = getBGColor(ckDistrito.Checked);
        lblDistrito.Visible = !ckDistrito.Checked;
        lblConcelho.Visible = !ckDistrito.Checked;
        lblFreguesia.Visible = !ckDistrito.Checked;

        cbDistrito.Visible = ckDistrito.Checked;
        cbConcelho.Visible = ckDistrito.Checked;
        cbFreguesia.Visible = ckDistrito.Checked;

        // The entity's saved district, concelho and freguesia are selected in that order, each
        // followed by its cascade, since each list is only filled from the selection above it. An
        // empty id stops the chain.
        if (ckDistrito.Checked)
        {
            AlteracaoDadosEntidade entidade = (AlteracaoDadosEntidade)Session["DadosEntidade"];
            cbDistrito.LoadCombo();

            if (entidade.IdDistrito != "")
            {
                cbDistrito.SelectedValue = entidade.IdDistrito;
                this.cbDistrito_SelectedIndexChanged(null, null);
                if (entidade.IdConcelho != "")
                {
                    cbConcelho.SelectedValue = entidade.IdConcelho;
                    this.cbConcelho_SelectedIndexChanged(null, null);
                    if (entidade.IdFreguesia != "")
                        cbFreguesia.SelectedValue = entidade.IdFreguesia;
                }
            }
        }
    }

    protected void ckDataNascimento_CheckedChanged(object sender, EventArgs e)
    {
        trDataNascimento.BgColor = getBGColor(ckDataNascimento.Checked);
        lblDataNascimento.Visible = !ckDataNascimento.Checked;
        txtDataNascimento.Visible = ckDataNascimento.Checked;
        // The date editor is an HTML input, so its Value receives the dd-MM-yyyy label text.
        txtDataNascimento.Value = lblDataNascimento.Text;
        ImgBtnDataNascimento.Visible = ckDataNascimento.Checked;
    }

    protected void ckDataEmissaoCarta_CheckedChanged(object sender, EventArgs e)
    {
        // Unlike the other rows, the licence date boxes neither shade the row nor copy the label
        // text into the editor.
        lblDataEmissaoCarta.Visible = !ckDataEmissaoCarta.Checked;
        txtDataEmissaoCarta.Visible = ckDataEmissaoCarta.Checked;
    }

    protected void ckDataValidadeCarta_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            lblDataValidadeCarta.Visible = !ckDataValidadeCarta.Checked;
            txtDataValidadeCarta.Visible = ckDataValidadeCarta.Checked;
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade("A Carregar data Validade", MessageType_Geral.Erro);
            Utils.LogError(ex);
        }
    }

    private string getBGColor(bool isEditable)
    {
        // An empty colour removes the shading.
        if (isEditable)
            return "#eeeeee";
        else
            return string.Empty;
    }

    public bool CliqueBotao()
    {
        // Saves without running ValidaData; ValidaDataPublic is the check offered to a hosting
        // page. Returns false when no request is in session. On success the entity is reloaded so
        // the labels show the saved values.
        try
        {  
            if (Session["IdRequerimento"] != null)
            {
                if(EntidadesCustomFactory.AlteraDadosEntidade(GetDataEntidade(), (long)Session["IdRequerimento"], Convert.ToInt64(Utils.GetIDAccount())))
                {
                    HideMessageChangeEntidade();
                    LoadVariavelSession((long)Session["IdEntidade"]);                   
                    return true;
                }
                else
                    return false;

                
            }
            else
                return false;
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade(ex.Message, MessageType_Geral.Erro);
            return false;
        }
    }

    public string GetXmlDataEntidade()
    {
        return GetDataEntidade();
    }

    public string ValidaDataPublic()
    {
        // Runs the same checks as ValidaData in the same order, with two differences. The NIF is
        // checked whenever txtNIF has text, ticked or not, and a missing request is not rejected.
        // Returns the first message, or an empty string.
        if (lblPais.Text == string.Empty)
        {
            return "O Campo Pais é de preenchimento obrigatório! Seleccione por favor o Pais pretendido";
        }

        if (!FreguesiaPreenchida())
        {
            return "O Campo Freguesia é de preenchimento obrigatório! Seleccione por favor a freguesia pretendida";
        }

        DataTable table = EntidadesActualizacaoFactory.ValidarCodigoPostal(this.txtCodigoPostal.Text);
        // A postal code must exist in the lookup only for Portugal. Portugal is read from the
        // combo id while the country is being edited and from the label text otherwise, so a code
        // missing from the lookup fails for Portugal but passes this check for Spain.
        bool isPortugal = ckPais.Checked ? cbPais.SelectedValue == Defaults.get(ValoresDefault.PortugalID) : lblPais.Text.Trim().ToLower() == "portugal";
        if (table.Rows.Count <= 0 && isPortugal)
            return "Código Postal não encontrado!";

        if (txtNIF.Text != "")
        {
            string validaContribuinte = ValidaContribuinte();
            if (validaContribuinte != null)
                return validaContribuinte;
        }
        return string.Empty;
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            //validacoes
            string msgError = ValidaData();
            // An empty string from ValidaData means every check passed, including that
            // IdRequerimento is in session, which the cast below needs.
            if (msgError == string.Empty)
            {
               if(EntidadesCustomFactory.AlteraDadosEntidade(GetDataEntidade(), (long)Session["IdRequerimento"], Convert.ToInt64(Utils.GetIDAccount())))
               {
                   LoadVariavelSession((long)Session["IdEntidade"]);                   
                   ShowMessageChangeEntidade("Alterações associadas com sucesso!", MessageType_Geral.Sucesso);
                   // The redirect reloads the page as a new request, whose first-load path reads
                   // the entity again.
                   Response.Redirect(Request.RawUrl);
               }
               else
                   ShowMessageChangeEntidade("Alterações não efectuadas!", MessageType_Geral.Erro);
                   
            }
            else
            {
                ShowMessageChangeEntidade(msgError, MessageType_Geral.Erro);
            }
        }
        catch (Exception ex)
        {
            this.ShowMessageChangeEntidade(ex.Message, MessageType_Geral.Erro);
        }
    }

    private string ValidaContribuinte()
    {
        long nif;
        // For Portugal the NIF must parse as a number and pass
        // Validacoes.validaNumeroContribuinte. Otherwise, including a valid Portuguese NIF,
        // entities with the same NIF are searched, and any row with another IdEntidade counts as a
        // duplicate. With IdEntidade 42, rows for 42 and 57 give the filter "IdEntidade <> 42" one
        // match, so the NIF is refused.
        if (lblPais.Text.Trim().ToUpper() == "PORTUGAL" && (!long.TryParse(txtNIF.Text.Trim(), out nif) || !Validacoes.validaNumeroContribuinte(nif)))
        {
            return "Número contribuinte errado";
        }
        else
        {
            SearchEntidade sEntidade = new SearchEntidade();
            sEntidade.NumContribuinte = txtNIF.Text.Trim();
            DataTable dt = EntidadesCustomFactory.Select_Entidades(SearchEntidade.ConvertInXml(sEntidade));
            if (dt.Select("IdEntidade <> " + Session["IdEntidade"]).Length > 0)
            {
                return "Esse número de contribuinte já se encontra associado";
            }
        }
        return null;
    }

    private string ValidaData()
    {
        // Checks run in order and the first failure is returned: country, freguesia, postal code,
        // NIF (only when ticked), then the request in session.
        if (lblPais.Text == string.Empty)
        {
            return "O Campo Pais é de preenchimento obrigatório! Seleccione por favor o Pais pretendido";
        }

        if (!FreguesiaPreenchida())
        {
            return "O Campo Freguesia é de preenchimento obrigatório! Seleccione por favor a freguesia pretendida";
        }

        DataTable table = EntidadesActualizacaoFactory.ValidarCodigoPostal(this.txtCodigoPostal.Text);
        bool isPortugal = ckPais.Checked ? cbPais.SelectedValue == Defaults.get(ValoresDefault.PortugalID) : lblPais.Text.Trim().ToLower() == "portugal";
        if (table.Rows.Count <= 0 && isPortugal)
            return "Código Postal não encontrado!";

        if (ckNIF.Checked && txtNIF.Text != "")
        {
            string validaContribuinte = ValidaContribuinte();
            if (validaContribuinte != null)
                return validaContribuinte;
        }
        

        if (Session["IdRequerimento"] == null)
        {
            return "Requerimento Inválido";            
        }
        
        return string.Empty;
    }

    private string GetDataEntidade()
    {
        // Only ticked rows are copied; everything else stays unset on the object before it is
        // turned into XML.
        AlteracaoDadosEntidade inEntidade = new AlteracaoDadosEntidade();

        if (Session["IdEntidade"] != null)
            inEntidade.IdEntidade = (long)Session["IdEntidade"];
        
        if (ckNome.Checked)
        {
            inEntidade.NomeEntidade = txtNome.Text;
        }

        if (ckPais.Checked)
        {
            inEntidade.IdPais = cbPais.SelectedValue;
        }

        if (ckMorada.Checked)
        {
            inEntidade.Morada = txtMorada.Text;
        }

        if (ckLocalidade.Checked)
        {
            if (txtLocalidade.Text.Trim() != string.Empty)
                inEntidade.Localidade = txtLocalidade.Text;
            else
                inEntidade.Localidade = ".$#";
        }

        if (ckCodigoPostal.Checked)
        {
            inEntidade.CodigoPostal = txtCodigoPostal.Text;
            inEntidade.Lugar = txtLugarCP.Text;
        }

        if (ckDistrito.Checked)
        {
            inEntidade.IdDistrito = cbDistrito.SelectedValue;
            inEntidade.IdConcelho = cbConcelho.SelectedValue;
            // The freguesia may be the blank item -1; ValidaData rejects that before a save
            // through BtnSave_Click.
            inEntidade.IdFreguesia = cbFreguesia.SelectedValue;
        }

        if (ckDataNascimento.Checked)
        {
            DateTime dtNascimento = DateTime.Now;
            // Parsed with the server's current culture; text that doesn't parse leaves the birth
            // date unset instead of failing.
            if (DateTime.TryParse(txtDataNascimento.Value, out dtNascimento))
            {
                inEntidade.DataNascimento = dtNascimento;
            }
        }

        if (ckDataEmissaoCarta.Checked)
        {
            // Licence dates are passed on as the raw text typed.
            inEntidade.DataEmissaoCarta = (txtDataEmissaoCarta.Value);
        }

        if (ckDataValidadeCarta.Checked)
        {
            inEntidade.DataValidade = ( txtDataValidadeCarta.Value);
        }

        if (ckNIF.Checked)
            inEntidade.NIF = txtNIF.Text;

        return AlteracaoDadosEntidade.ConvertInXml(inEntidade);
    }

    public bool DatasSeleccionadas()
    {
        return ckDataEmissaoCarta.Checked || ckDataValidadeCarta.Checked;
    }

    public void SetDataEmissaoEnabled(bool valor)
    {
        // An open date editor is closed first through its handler, so a disabled box can't leave
        // the editor showing. The flag is also kept in session.
        if (!valor && ckDataEmissaoCarta.Checked)
        {
            ckDataEmissaoCarta.Checked = false;
            this.ckDataEmissaoCarta_CheckedChanged(null, null);
        }
        ckDataEmissaoCarta.Enabled = valor;
        Session["DataEmissaoEnabled"] = valor;
    }

    public void SetDataValidadeEnabled(bool valor)
    {
        // Same rule as SetDataEmissaoEnabled, applied to the validity date.
        if (!valor && ckDataValidadeCarta.Checked)
        {
            ckDataValidadeCarta.Checked = false;
            this.ckDataValidadeCarta_CheckedChanged(null, null);
        }
        ckDataValidadeCarta.Enabled = valor;
        Session["DataValidadeEnabled"] = valor;
    }

    public void SetButtonSaveVisivel(bool visivel)
    {
        trButtonSave.Visible = visivel;
    }

    public bool FreguesiaPreenchida()
    {
        bool res = false;
        // Has a side effect: a ticked postal code forces district editing on, which preselects the
        // entity's saved values. The result is false only when district editing is on and the
        // freguesia is the blank -1 item. For example, an entity with no saved freguesia and a
        // ticked postal code gives false.
        if (ckCodigoPostal.Checked && !ckDistrito.Checked)
        {
            ckDistrito.Checked = true;
            ckDistrito_CheckedChanged(null, null);
        }

        if (ckDistrito.Checked)
            res = cbFreguesia.SelectedValue != "-1";
        else
            res = true;

        return res;
    }

    protected void btnVerLugarCP_Click(object sender, EventArgs e)
    {
        try
        {
            // Looks up the trimmed code. The place is taken from the first row's second column,
            // and the third column goes to GetDistritoByConcelho.
            DataTable table = EntidadesActualizacaoFactory.ValidarCodigoPostal(this.txtCodigoPostal.Text.Trim());
            if (table.Rows.Count > 0)
            {
                txtLugarCP.Text = table.Rows[0][1].ToString();

                //concelho e distrito
                DataTable dtRes = EntidadesCustomFactory.GetDistritoByConcelho(string.Empty, table.Rows[0][2].ToString());

                // Ticking district editing first loads the entity's saved choices. The ids found
                // for the code then overwrite them in cascade order: district, concelho,
                // freguesia.
                ckDistrito.Checked = true;
                this.ckDistrito_CheckedChanged(null, null);
                if (dtRes.Rows[0]["IDDistrito"].ToString().Trim().Length > 0)
                {
                    cbDistrito.SelectedValue = dtRes.Rows[0]["IDDistrito"].ToString().Trim();
                    this.cbDistrito_SelectedIndexChanged(null, null);
                    cbConcelho.SelectedValue = dtRes.Rows[0]["IDConcelho"].ToString().Trim();                    
                    this.cbConcelho_SelectedIndexChanged(null, null);
                    cbFreguesia.SelectedValue = dtRes.Rows[0]["idfreguesia"].ToString().Trim();
                }
            }
            else
            {
                // When the code isn't found, the message is written into the place box itself.
                txtLugarCP.Text = "Código Postal não encontrado!";
            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex);
        }
    }
    #endregion
}
