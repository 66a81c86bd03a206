/*
 * Provides a list box bound once, on the first request, to the lookup chosen by TipoDados, with no
 * dependent filter. DataMapper carries the text field, value field and data source from
 * TiposDados.PreencheCombo to the controls that bind them.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CustomComponents
{
    public class CC_ListBox : System.Web.UI.WebControls.ListBox
    {
        #region Campos

        /// <summary>
        /// Not kept in view state, so it must be set on every request; unset it is 0, which is no
        /// TD member.
        /// </summary>
        private TD _TipoDados;

        #endregion

        #region Construtores

        public CC_ListBox()
        {
            InitializeComponent();
        }

        #endregion

        #region Propriedades

        public TD TipoDados
        {
            get { return this._TipoDados; }
            set { this._TipoDados = value; }
        }


        #endregion

        #region IComponent Members

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Construtores
        public CC_ListBox(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }
        #endregion

        #region Códigos gerados

        #region Overrides

        /// <summary>
        /// Binds the list on the first request; on a postback the items come back from view state
        /// with the user's selection.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The dependent value is always null here, so the list box never narrows its
                // lookup by another control's selection.
                DataMapper map = TiposDados.PreencheCombo(_TipoDados, null);

                this.DataTextField = map.DataTextField;
                this.DataValueField = map.DataValueField;
                this.DataSource = map.DataSource;
                this.DataBind();
            }
            // The base call comes after binding so the bound items are in place before the list
            // renders.
            base.OnPreRender(e);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }

    /// <summary>
    /// The three values are set together by the constructor; callers copy them into the control's
    /// DataTextField, DataValueField and DataSource before calling DataBind.
    /// </summary>
    class DataMapper
    {
        private string _DataTextField;
        private string _DataValueField;
        private object _DataSource;

        public DataMapper(string DataTextField, string DataValueField, object DataSource)
        {
            this._DataSource = DataSource;
            this._DataTextField = DataTextField;
            this._DataValueField = DataValueField;
        }

        public string DataTextField
        {
            get { return _DataTextField; }
            set { _DataTextField = value; }
        }
        public string DataValueField
        {
            get { return _DataValueField; }
            set { _DataValueField = value; }
        }
        public object DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
    }
}
