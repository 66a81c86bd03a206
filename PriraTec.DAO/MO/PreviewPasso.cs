/*
 * Turns the DataSet behind a step preview into an object tree made of a list of actions and a root
 * condition. That root condition has sub-conditions and a chain of triggered conditions. A DataSet
 * with one table is read as actions only. Otherwise table 1 holds the actions and table 0 holds
 * condition rows, linked by IDParent (child of) and IDCondicaoTriggered (triggered by). Fill
 * builds the root and its direct children, then fillRecursive follows the triggered chain, and
 * each link gets its own children.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace PriraTec.MO
{
    public class PreviewPasso
    {
        private PreviewCondicoesPassos condicao;
        private List<PreviewAccoesPassos> accoes;

        public PreviewPasso()
        {
            // The list is created once and exposed only through a getter, so callers and Fill add
            // to it rather than replace it.
            accoes = new List<PreviewAccoesPassos>();
        }

        public PreviewCondicoesPassos Condicao
        {
            get { return condicao; }
            set { condicao = value; }
        }

        public List<PreviewAccoesPassos> Accoes { get { return accoes; } }

        /// <summary>
        /// With exactly one table, every row becomes an action and Condicao stays null. With more
        /// tables, actions come from table 1 and conditions from table 0, and any further tables
        /// are ignored.
        /// </summary>
        public static PreviewPasso Fill(DataSet dsPreview)
        {
            PreviewPasso pp = new PreviewPasso();

            if (dsPreview.Tables.Count == 1)
            {
                foreach (DataRow dr in dsPreview.Tables[0].Rows)
                {
                    pp.Accoes.Add(new PreviewAccoesPassos(dr["DescAccao"].ToString(), dr["Comentarios"].ToString()));
                }
            }
            else
            {
                #region ACCOES
                foreach (DataRow dr in dsPreview.Tables[1].Rows)
                {
                    pp.Accoes.Add(new PreviewAccoesPassos(dr["DescAccao"].ToString(), dr["Comentarios"].ToString()));
                }
                #endregion

                #region CONDIÇÕES
                // An empty condition table leaves Condicao null.
                if (dsPreview.Tables[0].Rows.Count > 0)
                {
                    // The root is the row with neither a parent nor a trigger. If no row matches,
                    // Select returns an empty array and [0] throws IndexOutOfRangeException. If
                    // several match, only the first is used.
                    DataRow drCondicaoPai = dsPreview.Tables[0].Select(" IDParent IS NULL AND IDCondicaoTriggered IS NULL ")[0];

                    // The root uses the constructor without a parent, so CondicaoPai is null, and
                    // both link ids are stored as 0.
                    pp.Condicao = new PreviewCondicoesPassos(Convert.ToInt32(drCondicaoPai["IDCondicao"]), drCondicaoPai["DescCondicao"].ToString(), drCondicaoPai["SPName"].ToString(), drCondicaoPai["Ctrl"].ToString(), 0, 0, Convert.ToBoolean(drCondicaoPai["Sucesso"]));

                    // Only direct children are read. Rows whose parent is a child are not attached
                    // anywhere.
                    DataRow[] drSubCondicoes = dsPreview.Tables[0].Select(" IDParent = " + drCondicaoPai["IDCondicao"].ToString());

                    foreach (DataRow dr in drSubCondicoes)
                    {
                        pp.Condicao.SubCondicoes.Add(new PreviewCondicoesPassos(pp.Condicao, Convert.ToInt32(dr["IDCondicao"]), dr["DescCondicao"].ToString(), dr["SPName"].ToString(), dr["Ctrl"].ToString(), Convert.ToInt32(dr["IDParent"]), 0, Convert.ToBoolean(dr["Sucesso"])));
                    }

                    // A property cannot be passed by ref, so the node goes through a local.
                    // fillRecursive only sets CondicaoDespoletada on that object and never
                    // reassigns the reference.
                    PreviewCondicoesPassos pcpRef = pp.Condicao;
                    fillRecursive(ref pcpRef, dsPreview.Tables[0], Convert.ToInt32(drCondicaoPai["IDCondicao"]));
                }
                #endregion
            }

            return pp;
        }

        /// <summary>
        /// Finds the row triggered by IDCondicao, attaches it as the triggering node's
        /// CondicaoDespoletada with its direct children, then recurses from it. It stops when no
        /// row names the current id. For example, root 1, row 5 triggered by 1 and row 9 triggered
        /// by 5 give the chain 1 → 5 → 9. A cycle in the trigger column would recurse without end.
        /// </summary>
        private static void fillRecursive(ref PreviewCondicoesPassos condicao, DataTable dt, int IDCondicao)
        {
            DataRow[] drCondicaoTriggered = dt.Select(" IDCondicaoTriggered = " + IDCondicao.ToString());

            if (drCondicaoTriggered.Length == 0)
            {
                return;
            }
            else
            {
                // When several rows are triggered by the same condition, only the first is kept.
                DataRow dr = drCondicaoTriggered[0];
                int IDCondicaoTriggered = 0;
                // The selected row matched the trigger filter, so the column holds IDCondicao
                // here. The null check keeps the default 0 otherwise.
                if (!dr.IsNull("IDCondicaoTriggered")) { IDCondicaoTriggered = Convert.ToInt32(dr["IDCondicaoTriggered"]); }

                // Triggered nodes get no parent reference and IDParent 0, whatever the row holds.
                condicao.CondicaoDespoletada = new PreviewCondicoesPassos(Convert.ToInt32(dr["IDCondicao"]), dr["DescCondicao"].ToString(), dr["SPName"].ToString(), dr["Ctrl"].ToString(), 0, IDCondicaoTriggered, Convert.ToBoolean(dr["Sucesso"]));

                DataRow[] drSubCondicoes = dt.Select(" IDParent = " + dr["IDCondicao"].ToString());

                foreach (DataRow drSub in drSubCondicoes)
                {
                    condicao.CondicaoDespoletada.SubCondicoes.Add(new PreviewCondicoesPassos(condicao.CondicaoDespoletada, Convert.ToInt32(drSub["IDCondicao"]), drSub["DescCondicao"].ToString(), drSub["SPName"].ToString(), drSub["Ctrl"].ToString(), Convert.ToInt32(drSub["IDParent"]), 0, Convert.ToBoolean(drSub["Sucesso"])));
                }

                PreviewCondicoesPassos pcpRef = condicao.CondicaoDespoletada;
                fillRecursive(ref pcpRef, dt, Convert.ToInt32(dr["IDCondicao"]));
            }
        }

        #region SUBCLASSES

        /// <summary>
        /// A condition node whose data, parent link and children list are fixed at construction.
        /// Only the triggered successor can be set later.
        /// </summary>
        public class PreviewCondicoesPassos
        {
            #region DADOS PRIVADOS

            private int _IDCondicao;
            private string _Condicao = "";
            private string _SPName = "";
            private string _Controlo = "";
            private int _IDParent;
            private int _IDCondicaoTriggered;

            private bool _Sucesso;

            private PreviewCondicoesPassos _parent;
            private List<PreviewCondicoesPassos> pcpSubCondicoes;
            private PreviewCondicoesPassos _condicaoDespoletada;

            #endregion

            #region CONSTRUTORES e FINALIZADOR

            public PreviewCondicoesPassos(PreviewCondicoesPassos parent, int IDCondicao, string Condicao, string SPName, string Controlo, int IDParent, int IDCondicaoTriggered, bool Sucesso)
            {
                _parent = parent;
                _IDCondicao = IDCondicao;
                _Condicao = Condicao;
                _SPName = SPName;
                _Controlo = Controlo;
                _IDParent = IDParent;
                _IDCondicaoTriggered = IDCondicaoTriggered;

                _Sucesso = Sucesso;

                pcpSubCondicoes = new List<PreviewCondicoesPassos>();
            }

            /// <summary>
            /// Leaves CondicaoPai null. Fill uses it for the root and for triggered conditions.
            /// </summary>
            public PreviewCondicoesPassos(int IDCondicao, string Condicao, string SPName, string Controlo, int IDParent, int IDCondicaoTriggered, bool Sucesso)
            {
                _IDCondicao = IDCondicao;
                _Condicao = Condicao;
                _SPName = SPName;
                _Controlo = Controlo;
                _IDParent = IDParent;
                _IDCondicaoTriggered = IDCondicaoTriggered;

                _Sucesso = Sucesso;

                pcpSubCondicoes = new List<PreviewCondicoesPassos>();
            }

            #endregion

            #region PROPRIEDADES

            public int IDCondicao { get { return _IDCondicao; } }
            public string Condicao { get { return _Condicao; } }
            public string SPName { get { return _SPName; } }
            public string Controlo { get { return _Controlo; } }
            public int IDParent { get { return _IDParent; } }
            public int IDCondicaoTriggered { get { return _IDCondicaoTriggered; } }
            public List<PreviewCondicoesPassos> SubCondicoes { get { return pcpSubCondicoes; } }
            public PreviewCondicoesPassos CondicaoPai { get { return _parent; } }
            public PreviewCondicoesPassos CondicaoDespoletada { get { return _condicaoDespoletada; } set { _condicaoDespoletada = value; } }

            public bool Sucesso { get { return _Sucesso; } }

            #endregion
        }

        /// <summary>
        /// A read-only pair of action description and comment, built from one row of the action
        /// table.
        /// </summary>
        public class PreviewAccoesPassos
        {
            private string _Accao = "";
            private string _ComentariosAccao = "";
            public PreviewAccoesPassos(string Accao, string ComentariosAccao)
            {
                _Accao = Accao;
                _ComentariosAccao = ComentariosAccao;
            }
            public string Accao { get { return _Accao; } }
            public string ComentariosAccao { get { return _ComentariosAccao; } }
        }

        #endregion
    }
}
