/*
 * Provides a drop-down list that fills itself from the lookup chosen by TipoDados, or builds month
 * and year lists locally, and can cascade from a parent combo named in ComboPai. On load each
 * child finds its parent by ID and joins the parent's CombosFilhas. When the parent's selection
 * changes, it writes the selected value into each child's valordependente and reruns the child's
 * OnLoad with a null argument. A null argument skips the base Load event and forces a rebind even
 * on a postback. LoadCombo triggers that same forced rebind from page code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace CustomComponents
{
    #region Enumeracoes

    /// <summary>
    /// Members count up from 1 in declaration order, and that integer is what TiposDados passes to
    /// the lookup, so inserting or reordering a member renumbers every member after it.
    /// </summary>
    public enum TD
    {
        Distritos = 1
      , TiposExame
      , TiposMoeda
      , DocumentosIdentificacao
      , Empresas
      , EntidadeMultibanco
      , Entidades
      , Fases
      , Impostos
      , ModoPagamento
      , MotivosGuia
      , Paises
      , Epocas
      , Chamadas
      , TiposProva
      , Anos
      , Meses
      , TiposEntidade
      , MotivosModificacao
      , Nacionalidades
      , Concelhos
      , Freguesias
      , Utilizadores
      , TiposRequerimento
      , SituacoesCarta
      , SituacoesRequerimento
      , ProdutosServicos
      , ProdutosServicosUnidades
      , ProdutosServicosGrupos
      , ProdutosServicosTipos
      , ModalidadePrestacaoServicos
      , TiposDocRequerimento
      , CondicoesPedidoDocumento
      , ProcessosWF
      , INF_TiposProcesso
      , INF_TiposInfraccao
      , INF_EntidadesAutuantes
      , INF_MotivosFecho
      , INF_PCrimeDecisoes
      , INF_Tribunais
      , Circunscricoes
      , TipoZonaCaca
      , SituacoesZonaCaca
      , EstadosGuiaSubstituicao
      , Propriedades
      , INF_TiposDiligencia
      , INF_DecisoesCategorias
      , INF_Instrutores
      , INF_MotivosProrrogacao
      , INF_EventosNotificacao
      , Seguradoras
      , Filiais
      , EpocasVenatorias
      , UnidadesOrganicas
      , TipoRequerimentoZC
      , TiposPortarias
      , SituacoesRequerimentosZC
      , Nucleos
      , RegioesCinegeticas
      , CircuncricaoFlorestal
      , Cartorios
      , EntidadesColectivas, EX_TiposExame, TiposExame_2014, TiposProva_2014
      , Epocas_2014, Freguesias_2014, EX_Distritos, EX_DocumentosIdentificacao
      , EstadosTExamesInscricoes
      , EstadosTExamesInscricoesItems
      , PassosWFConsultaRequerimento
    }

    #endregion

    /// <summary>
    /// State lives in plain fields, not view state, so TipoDados, ComboPai and the year settings
    /// must be set again on each request, from markup or code, before OnLoad runs.
    /// </summary>
    public class CC_ComboBox : System.Web.UI.WebControls.DropDownList
    {
        #region Campos
        
        /// <summary>
        /// Left unset it is 0, which is no TD member, since the first member is 1.
        /// </summary>
        private TD _TipoDados;
        /// <summary>
        /// Read once when the instance is built, so the default start is the current year of the
        /// request that creates the control.
        /// </summary>
        private int _AnoInicial = DateTime.Now.Year;
        /// <summary>
        /// The count of years listed: with AnoInicial N and the default 5 the list is N to N+4, and
        /// zero or a negative count gives an empty list.
        /// </summary>
        private int _AnoIntervalo = 5;
        /// <summary>
        /// Holds a BlankLine value as an int, 1 for Sim and 0 for Não.
        /// </summary>
        private int _LinhaBranco;
        /// <summary>
        /// IDs of child combos. Each child adds itself from its own OnLoad on every request, before
        /// the parent's change event runs, and never twice.
        /// </summary>
        private List<string> CombosFilhas = new List<string>();
        /// <summary>
        /// Kept non-null by the ComboPai setter so OnLoad can test its Length directly.
        /// </summary>
        private string _ComboPai = String.Empty;
        /// <summary>
        /// Stays null until a parent pushes its selected value, and is passed unchanged to
        /// TiposDados.PreencheCombo as the filter for the lookup.
        /// </summary>
        public string valordependente = null;

        #endregion

        #region Enumerações

        public enum BlankLine
        {
            Sim = 1
          , Não = 0
        }

        #endregion

        #region Construtores

        public CC_ComboBox()
        {
            InitializeComponent();
            // Starts the combo without a blank first item; the container constructor relies on the
            // int default, which is also 0.
            this._LinhaBranco = 0;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Children reload in the order they registered; reloading a child does not raise the
            // child's own change event, so that child's own children keep their current items.
            foreach (string combo in this.CombosFilhas)
            {
                // The search starts at the page root, so the child ID must be unique across the
                // whole control tree, and the cast below throws if a different control type holds
                // that ID.
                Control filho = FindControlRecursive(this.Page, combo);
                if (filho != null)
                {
                    ((CC_ComboBox)filho).valordependente = this.SelectedItem.Value;
                    ((CC_ComboBox)filho).OnLoad(null);
                }
            }
        }

        #endregion

        #region Propriedades

        public TD TipoDados
        {
            get { return this._TipoDados; }
            set { this._TipoDados = value; }
        }

        /// <summary>
        /// ID of the parent combo whose selection reloads this one.
        /// </summary>
        public string ComboPai
        {
            get { return this._ComboPai; }
            // Null becomes an empty string, which OnLoad treats as having no parent.
            set { this._ComboPai = value ?? String.Empty; }
        }

        

        #endregion

        #region IComponent Members

        private System.ComponentModel.IContainer components = null;


        #endregion

        #region Construtores
        public CC_ComboBox(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }
        #endregion

        #region Propriedades
        public BlankLine LinhaEmBranco
        {
            get { return (BlankLine)this._LinhaBranco; }
            set { this._LinhaBranco = (int)value; }
        }



        public int AnoInicial
        {
            get { return this._AnoInicial; }
            set { this._AnoInicial = value; }
        }

        public int AnoIntervalo
        {
            get { return this._AnoIntervalo; }
            set { this._AnoIntervalo = value; }
        }
        #endregion

        #region Códigos gerados

        /// <summary>
        /// Depth-first search comparing only the ID, starting with the root itself; the first match
        /// in tree order wins and null comes back when nothing matches, which both callers check.
        /// </summary>
        private System.Web.UI.Control FindControlRecursive(System.Web.UI.Control root, string id)
        {
            if (root.ID == id)
            {
                return root;
            }

            foreach (System.Web.UI.Control c in root.Controls)
            {
                System.Web.UI.Control t = FindControlRecursive(c, id);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }


        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            // Only a real page load raises the Load event; reloads from a parent or LoadCombo pass
            // null so page Load handlers do not run again.
            if (e != null)
                base.OnLoad(e);

            if (this._ComboPai.Length > 0)
            {
                Control pai = FindControlRecursive(this.Page, this._ComboPai);
                if (pai != null)
                {

                    // The Contains check stops a child from being listed twice, which would make a
                    // single parent change reload it twice.
                    if (!((CC_ComboBox)pai).CombosFilhas.Contains(this.ID))
                    {
                        ((CC_ComboBox)pai).CombosFilhas.Add(this.ID);
                    }

                }
            }

            // On a normal postback nothing is rebound and the items come back from view state;
            // only the first request or a forced reload (null argument) rebuilds the list.
            if (!this.Page.IsPostBack || e == null)
            {
                if ((this._TipoDados != TD.Anos) && (this._TipoDados != TD.Meses))
                {
                    // Any other type, including the unset value 0, goes to the shared lookup,
                    // filtered by the value a parent may have pushed.
                    DataMapper map = TiposDados.PreencheCombo(_TipoDados, valordependente);

                    this.DataTextField = map.DataTextField;
                    this.DataValueField = map.DataValueField;
                    this.DataSource = map.DataSource;
                    try
                    {
                        // If binding throws, the exception is swallowed and the selection is
                        // cleared to -1, and the blank line below is still added.
                        this.DataBind();
                    }
                    catch (Exception)
                    {
                        this.SelectedIndex = -1;
                    }

                    // Inserted after binding so it lands at index 0 with an empty caption and the
                    // value "-1". The month and year branches below never add it.
                    if (this._LinhaBranco == (int)BlankLine.Sim)
                        this.Items.Insert(0, new ListItem(String.Empty, "-1"));
                }
                else
                {
                    if (this._TipoDados == TD.Meses)
                    {
                        DataTable ds = new DataTable();
                        ds.Columns.Add("ID", typeof(String));
                        ds.Columns.Add("Texto", typeof(String));

                        // The value is the month number as a string ("1" to "12") and the text is
                        // the Portuguese month name.
                        object[] NovaLinhaJan = { "1", "Janeiro" };
                        object[] NovaLinhaFev = { "2", "Fevereiro" };
                        object[] NovaLinhaMar = { "3", "Março" };
                        object[] NovaLinhaAbr = { "4", "Abril" };
                        object[] NovaLinhaMai = { "5", "Maio" };
                        object[] NovaLinhaJun = { "6", "Junho" };
                        object[] NovaLinhaJul = { "7", "Julho" };
                        object[] NovaLinhaAgo = { "8", "Agosto" };
                        object[] NovaLinhaSet = { "9", "Setembro" };
                        object[] NovaLinhaOut = { "10", "Outubro" };
                        object[] NovaLinhaNov = { "11", "Novembro" };
                        object[] NovaLinhaDez = { "12", "Dezembro" };

                        ds.Rows.Add(NovaLinhaJan);
                        ds.Rows.Add(NovaLinhaFev);
                        ds.Rows.Add(NovaLinhaMar);
                        ds.Rows.Add(NovaLinhaAbr);
                        ds.Rows.Add(NovaLinhaMai);
                        ds.Rows.Add(NovaLinhaJun);
                        ds.Rows.Add(NovaLinhaJul);
                        ds.Rows.Add(NovaLinhaAgo);
                        ds.Rows.Add(NovaLinhaSet);
                        ds.Rows.Add(NovaLinhaOut);
                        ds.Rows.Add(NovaLinhaNov);
                        ds.Rows.Add(NovaLinhaDez);

                        this.DataTextField = "Texto";
                        this.DataValueField = "ID";
                        this.DataSource = ds;
                        this.DataBind();
                        // Returning here skips the Anos test below, which could not match anyway.
                        return;
                    }

                    if (this._TipoDados == TD.Anos)
                    {
                        DataTable ds = new DataTable();
                        ds.Columns.Add("ID", typeof(String));
                        ds.Columns.Add("Texto", typeof(String));

                        // The upper bound is exclusive: with AnoInicial N and AnoIntervalo 3 this
                        // adds N, N+1 and N+2.
                        for (int i = this._AnoInicial; i < (this._AnoInicial + this._AnoIntervalo); i++)
                        {
                            DataRow NovaLinha = ds.NewRow();
                            // The same year fills both columns and is stored as a string because
                            // both columns are typed String.
                            NovaLinha[0] = i;
                            NovaLinha[1] = i;
                            ds.Rows.Add(NovaLinha);
                        }

                        this.DataTextField = "Texto";
                        this.DataValueField = "ID";
                        this.DataSource = ds;
                        this.DataBind();
                    }
                }
            }
        }

        public void LoadCombo()
        {
            // Passing null skips the base Load event and forces a rebind even on a postback, using
            // the current valordependente.
            this.OnLoad(null);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
