/*
 * Plain data objects for workflow records. Each class keeps private backing fields behind get/set
 * properties with no validation, so any value the type allows can be stored. DAO_Processo reads
 * MO_Processo, MO_Passo with its MO_Timeout, and MO_Transicao to fill command parameters. Defaults
 * differ between classes, which matters when an object is sent before every property has been set.
 */
namespace WFlowMngr.MO
{
    using System.Collections.Generic;

    /// <summary>
    /// Five integer ids that all start at 0 and have no links to one another or to other classes
    /// here.
    /// </summary>
    public class CondicoesTransicoes
    {
        private int IDCondicao_ = 0;
        private int IDCondicaoSucesso_ = 0;
        private int IDCondicaoInsucesso_ = 0;
        private int IDPassoParaSucesso_ = 0;
        private int IDPassoParaInsucesso_ = 0;

        public CondicoesTransicoes() { }

        public int IDCondicao { get { return IDCondicao_; } set { IDCondicao_ = value; } }
        public int IDCondicaoSucesso { get { return IDCondicaoSucesso_; } set { IDCondicaoSucesso_ = value; } }
        public int IDCondicaoInsucesso { get { return IDCondicaoInsucesso_; } set { IDCondicaoInsucesso_ = value; } }
        public int IDPassoParaSucesso { get { return IDPassoParaSucesso_; } set { IDPassoParaSucesso_ = value; } }
        public int IDPassoParaInsucesso { get { return IDPassoParaInsucesso_; } set { IDPassoParaInsucesso_ = value; } }
    }

    /// <summary>
    /// Has no field initializers, so the strings start as null and Utilizador starts as false.
    /// </summary>
    public class MO_Accao
    {
        private int _IDAccao;
        private string _Description;
        private string _SPName;
        private string _Comments;
        private bool _Utilizador;

        public MO_Accao()
        {
        }

        public int IDAccao { get { return _IDAccao; } set { _IDAccao = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public string SPName { get { return _SPName; } set { _SPName = value; } }
        public string Comments { get { return _Comments; } set { _Comments = value; } }
        public bool Utilizador { get { return _Utilizador; } set { _Utilizador = value; } }

    }

    public class MO_Condicao
    {
        /// <summary>
        /// Both nested classes derive from the outer MO_Condicao and add nothing, so only the
        /// runtime type tells them apart.
        /// </summary>
        public class UserCondition : MO_Condicao
        {
            public UserCondition() : base() { }
        }

        public class AutoCondition : MO_Condicao
        {
            public AutoCondition() : base() { }
        }

        private bool _Active;
        /// <summary>
        /// Holds MO_Condicao items, so conditions can nest to any depth. The constructor creates an
        /// empty list, but the setter replaces the reference and accepts null.
        /// </summary>
        private List<MO_Condicao> _SubConditions;
        /// <summary>
        /// The string fields start as empty strings rather than null, unlike MO_Accao.
        /// </summary>
        private string _Description = "";
        private string _Comments = "";
        private int _IDCondition = 0;
        private string _SPName = "";
        private string _Control = "";

        public MO_Condicao()
        {
            this._SubConditions = new List<MO_Condicao>();
        }

        public string Description { get { return this._Description; } set { this._Description = value; } }

        public bool Active { get { return this._Active; } set { this._Active = value; } }

        public string Comments { get { return this._Comments; } set { this._Comments = value; } }

        public List<MO_Condicao> SubConditions { get { return _SubConditions; } set { _SubConditions = value; } }

        /// <summary>
        /// The property name differs from its backing field _IDCondition; both refer to the same
        /// value.
        /// </summary>
        public int ConditionID { get { return _IDCondition; } set { _IDCondition = value; } }

        public string SPName { get { return _SPName; } set { _SPName = value; } }

        public string Control { get { return _Control; } set { _Control = value; } }
    }

    public class MO_Passo
    {
        private int _IDPasso;
        private string _Description;
        private string _Question;
        private int _ProcessID;
        private bool _Final;
        private bool _Inicial;
        private bool _Active = true;
        /// <summary>
        /// Starts false, and StepTimeout is created in the constructor with zeros, so AddPasso
        /// sends no timeout parameters until TimeoutDefined is set.
        /// </summary>
        private bool _TimeoutDefined;
        private MO_Timeout _StepTimeout;

        public MO_Passo()
        {
            this._StepTimeout = new MO_Timeout();
        }

        public int IDPasso { get { return this._IDPasso; } set { this._IDPasso = value; } }
        public string Description { get { return this._Description; } set { this._Description = value; } }
        public string Question { get { return this._Question; } set { this._Question = value; } }
        public bool Active { get { return this._Active; } set { this._Active = value; } }
        public bool Final { get { return this._Final; } set { this._Final = value; } }
        public bool Inicial { get { return this._Inicial; } set { this._Inicial = value; } }
        /// <summary>
        /// AddPasso ignores this property and uses its own IDProcesso argument.
        /// </summary>
        public int ProcessID { get { return this._ProcessID; } set { this._ProcessID = value; } }
        public bool TimeoutDefined { get { return _TimeoutDefined; } set { _TimeoutDefined = value; } }

        public MO_Timeout StepTimeout { get { return _StepTimeout; } set { _StepTimeout = value; } }

    }

    public class MO_Processo
    {
        private int _IDProcesso;
        private string _Descricao;
        private bool _Activo;

        public MO_Processo()
        {
        }

        public bool Activo { get { return _Activo; } set { _Activo = value; } }
        public string Description { get { return _Descricao; } set { _Descricao = value; } }
        public int IDProcesso { get { return _IDProcesso; } set { _IDProcesso = value; } }
    }

    public class MO_Timeout
    {
        /// <summary>
        /// Both start at 0. TimeoutMinutes is a long and is sent as Int64, while IDStepTimedOut is
        /// sent as Int32.
        /// </summary>
        private long _TimeoutMinutes = 0;
        private int _IDStepTimedOut = 0;

        public MO_Timeout() { }

        public long TimeoutMinutes { get { return _TimeoutMinutes; } set { _TimeoutMinutes = value; } }
        public int IDStepTimedOut { get { return _IDStepTimedOut; } set { _IDStepTimedOut = value; } }

    }

    public class MO_Transicao
    {
        private int _IDStepFrom = 0;
        private string _DescStepFrom;
        private string _Question;
        private int _IDStepTo = 0;
        private string _DescStepTo;
        private string _Answer;
        private bool _Active;
        private string _Condition;
        /// <summary>
        /// Starts at -1, whereas the step ids in this class start at 0.
        /// </summary>
        private int _IDCondition = -1;

        public MO_Transicao()
        {
        }

        /// <summary>
        /// Both DeleteTransicao(MO_Transicao) and SaveTransicao read this property and IDStepTo to
        /// identify the transition.
        /// </summary>
        public int IDStepFrom { get { return _IDStepFrom; } set { _IDStepFrom = value; } }
        public string DescStepFrom { get { return _DescStepFrom; } set { _DescStepFrom = value; } }
        public string Question { get { return _Question; } set { _Question = value; } }
        public int IDStepTo { get { return _IDStepTo; } set { _IDStepTo = value; } }
        public string DescStepTo { get { return _DescStepTo; } set { _DescStepTo = value; } }
        public string Answer { get { return _Answer; } set { _Answer = value; } }
        public bool Active { get { return _Active; } set { _Active = value; } }
        public int IDCondition { get { return _IDCondition; } set { _IDCondition = value; } }
        public string Condition { get { return _Condition; } set { _Condition = value; } }
    }
}
