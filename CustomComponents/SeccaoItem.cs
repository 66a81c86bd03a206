/*
 * Describes one input of a FormBuilder form: its label, the ID it binds to, which control to
 * create and how a CC_ComboBox item is filled. FormBuilder reads Description, DataField,
 * Control_Type, TipoDadosCC, LinhaBrancoCC and Obrigatorio.
 */
using System;

namespace CustomComponents
{
    #region Enum Declaration

    /// <summary>
    /// FormBuilder tests only for CheckBox and CC_ComboBox, so TextBox, the unset 0 and any other
    /// value all become text boxes.
    /// </summary>
    public enum ControlType
    {
        TextBox = 1
      , CheckBox = 2
      , CC_ComboBox = 3
    }

    public enum ModoEdicao
    {
        Sempre = 1
      , Nunca = 2
      , PassosNaoFinais = 3
      , PassosFinais = 4
    }

    #endregion

    public class SeccaoItem
    {
        #region Fields

        private String _description;
        private String _datafield;
        private ControlType _controltype;
        private String _tipodados_cc;
        private Boolean _linhabranco;
        private Boolean _obrigatorio;
        private ModoEdicao _modoedicao;
        private String _sp_select;
        private String _sp_save;
        private Type _tipodados;

        #endregion

        #region Propriedades

        public String Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public String DataField
        {
            get { return _datafield; }
            set { _datafield = value; }
        }

        public ControlType Control_Type
        {
            get { return _controltype; }
            set { _controltype = value; }
        }

        /// <summary>
        /// Must be the exact, case-sensitive name of a TD member, such as "Distritos", because
        /// FormBuilder passes it to Enum.Parse, which throws on an unknown name.
        /// </summary>
        public String TipoDadosCC
        {
            get { return _tipodados_cc; }
            set { _tipodados_cc = value; }
        }

        /// <summary>
        /// True gives the combo a blank first item with the value "-1".
        /// </summary>
        public Boolean LinhaBrancoCC
        {
            get { return _linhabranco; }
            set { _linhabranco = value; }
        }

        /// <summary>
        /// Only adds " *" to the label text; no validator is created for it.
        /// </summary>
        public Boolean Obrigatorio
        {
            get { return _obrigatorio; }
            set { _obrigatorio = value; }
        }

        public ModoEdicao Modo_Edicao
        {
            get { return _modoedicao; }
            set { _modoedicao = value; }
        }

        public String SPSelect
        {
            get { return _sp_select; }
            set { _sp_select = value; }
        }

        public String SPSave
        {
            get { return _sp_save; }
            set { _sp_save = value; }
        }

        public Type TipoCampo
        {
            get { return _tipodados; }
            set { _tipodados = value; }
        }

        #endregion
    }
}
