namespace WFlowMngr.Business
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Builds condition trees one level deep. The DataSet's first table holds the conditions and
    /// its second table holds their sub-conditions, joined on IDParent.
    /// </summary>
    public class BS_Condicoes
    {
        /// <summary>
        /// Obtém a lista de todas as condições
        /// </summary>
        /// <returns>Lista de Condições</returns>
        public static List<WFlowMngr.MO.MO_Condicao> GetListaCondicoes()
        {
            DataSet ds = WFlowMngr.DAO.DAO_Condicao.GetListaCondicoes();
            List<WFlowMngr.MO.MO_Condicao> lst = new List<MO.MO_Condicao>();

            // The loop below also indexes ds.Tables[1], so the DataSet must carry a second table
            // whenever the first one has rows.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return lst;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                MO.MO_Condicao c = new MO.MO_Condicao();
                c.Active = Convert.ToBoolean(dr["Activa"]);
                c.Comments = dr["Comentarios"].ToString();
                c.ConditionID = Convert.ToInt32(dr["IDCondicao"]);
                c.Control = dr["Ctrl"].ToString();
                c.Description = dr["DescCondicao"].ToString();
                c.SPName = dr["SPName"].ToString();

                // Every child row is scanned for each parent. A row is attached when its IDParent
                // equals this condition's ID. The cost grows with parents times children.
                foreach (DataRow drSubCond in ds.Tables[1].Rows)
                {
                    if (Convert.ToInt32(drSubCond["IDParent"]) == c.ConditionID)
                    {
                        MO.MO_Condicao cs = new MO.MO_Condicao();
                        cs.Active = Convert.ToBoolean(drSubCond["Activa"]);
                        cs.Comments = drSubCond["Comentarios"].ToString();
                        cs.ConditionID = Convert.ToInt32(drSubCond["IDCondicao"]);
                        cs.Control = drSubCond["Ctrl"].ToString();
                        cs.Description = drSubCond["DescCondicao"].ToString();
                        cs.SPName = drSubCond["SPName"].ToString();
                        // Sub-conditions are added flat; their own SubConditions are never filled
                        // here.
                        c.SubConditions.Add(cs);
                    }
                }

                lst.Add(c);
            }

            return lst;
        }

        /// <summary>
        /// Grava uma condição na BD
        /// </summary>
        /// <param name="condicao"></param>
        public static void SaveCondicao(WFlowMngr.MO.MO_Condicao condicao)
        {
            WFlowMngr.DAO.DAO_Condicao.SaveCondicao(condicao);
        }

        /// <summary>
        /// Elimina a Condição da BD.
        /// Caso a regra esteja associada a uma transição não pode ser eliminada
        /// </summary>
        /// <param name="IDCondicao"></param>
        public static void DeleteCondicao(int IDCondicao)
        {
            WFlowMngr.DAO.DAO_Condicao.DeleteCondicao(IDCondicao);
        }

        /// <summary>
        /// Pesquisa a condição por ID
        /// </summary>
        /// <param name="IDCondicao">ID da Condição a pesquisar</param>
        /// <returns>Objecto Condição com esse ID</returns>
        public static WFlowMngr.MO.MO_Condicao FindCondicaoByID(int IDCondicao)
        {
            // Same two-table shape as GetListaCondicoes, with the second table read as soon as the
            // first has a row.
            DataSet ds = WFlowMngr.DAO.DAO_Condicao.FindCondicaoByID(IDCondicao);
            List<WFlowMngr.MO.MO_Condicao> lst = new List<MO.MO_Condicao>();

            // Returns null rather than an empty object when nothing is found, so callers must
            // check before use.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return null;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                MO.MO_Condicao c = new MO.MO_Condicao();
                c.Active = Convert.ToBoolean(dr["Activa"]);
                c.Comments = dr["Comentarios"].ToString();
                c.ConditionID = Convert.ToInt32(dr["IDCondicao"]);
                c.Control = dr["Ctrl"].ToString();
                c.Description = dr["DescCondicao"].ToString();
                c.SPName = dr["SPName"].ToString();

                foreach (DataRow drSubCond in ds.Tables[1].Rows)
                {
                    if (Convert.ToInt32(drSubCond["IDParent"]) == c.ConditionID)
                    {
                        MO.MO_Condicao cs = new MO.MO_Condicao();
                        cs.Active = Convert.ToBoolean(drSubCond["Activa"]);
                        cs.Comments = drSubCond["Comentarios"].ToString();
                        cs.ConditionID = Convert.ToInt32(drSubCond["IDCondicao"]);
                        cs.Control = drSubCond["Ctrl"].ToString();
                        cs.Description = drSubCond["DescCondicao"].ToString();
                        cs.SPName = drSubCond["SPName"].ToString();
                        c.SubConditions.Add(cs);
                    }
                }

                lst.Add(c);
            }

            // Only the first mapped row is returned; any further rows are built and dropped.
            return lst[0];
        }

        /// <summary>
        /// Associa Condições que estão associadas às Transições
        /// </summary>
        /// <param name="IDPassoDe">ID Passo Origem</param>
        /// <param name="Resposta">Resposta da Transição</param>
        /// <param name="IDCondicao">ID da Condição</param>
        /// <param name="IDCondicaoRequisito">ID da condição Requisito</param>
        /// <param name="Update">Updated</param>
        public static void SaveAssociacaoCondicoes(int IDPassoDe, string Resposta, int IDCondicao, int IDCondicaoRequisito, bool Update)
        {
            WFlowMngr.DAO.DAO_Condicao.SaveAssociacaoCondicoes(IDPassoDe, Resposta, IDCondicao, IDCondicaoRequisito, Update);
        }

        /// <summary>
        /// Vai buscar todas as Condições associadas a uma Transição e Resposta
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="resposta">Resposta da Transição</param>
        /// <returns>Classe Condições Transiçoes</returns>
        public static List<WFlowMngr.MO.CondicoesTransicoes> GetCondicoesByTransicao(int IDPassoDe, string resposta)
        {
            // One entry per IDCondicao, kept in the order each ID first appears. Success rows fill
            // the success fields and failure rows fill the failure fields.
            DataTable dt = WFlowMngr.DAO.DAO_Condicao.GetCondicoesByTransicao(IDPassoDe, resposta);
            List<WFlowMngr.MO.CondicoesTransicoes> lst = new List<MO.CondicoesTransicoes>();

            if (dt == null || dt.Rows.Count <= 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.CondicoesTransicoes ct = new MO.CondicoesTransicoes();
                ct.IDCondicao = Convert.ToInt32(dr["IDCondicao"]);

                // Linear search of the list built so far decides whether this row merges into an
                // existing entry or starts a new one.
                bool exist = false;
                foreach (MO.CondicoesTransicoes existente in lst)
                {
                    if (existente.IDCondicao == ct.IDCondicao)
                    {
                        exist = true;
                        // A field is written only while it is zero or below, so the first positive
                        // value wins. Example: condition 5 arrives as (success, next 7, step 0)
                        // then (success, next 9, step 12). The result keeps IDCondicaoSucesso 7
                        // and takes IDPassoParaSucesso 12.
                        if (Convert.ToBoolean(dr["Sucesso"]))
                        {
                            if (existente.IDCondicaoSucesso <= 0)
                            {
                                existente.IDCondicaoSucesso = Convert.ToInt32(dr["IDCondicaoNext"]);
                            }
                            if (existente.IDPassoParaSucesso <= 0)
                            {
                                existente.IDPassoParaSucesso = Convert.ToInt32(dr["IDPassoPara"]);
                            }
                        }
                        else
                        {
                            if (existente.IDCondicaoInsucesso <= 0)
                            {
                                existente.IDCondicaoInsucesso = Convert.ToInt32(dr["IDCondicaoNext"]);
                            }
                            if (existente.IDPassoParaInsucesso <= 0)
                            {
                                existente.IDPassoParaInsucesso = Convert.ToInt32(dr["IDPassoPara"]);
                            }
                        }
                        // IDs in lst are unique, so at most one entry can match and scanning stops
                        // there.
                        break;
                    }
                }

                // A new entry takes its first values from this row under the same zero-or-below
                // rule.
                if (!exist)
                {
                    if (Convert.ToBoolean(dr["Sucesso"]))
                    {
                        if (ct.IDCondicaoSucesso <= 0)
                        {
                            ct.IDCondicaoSucesso = Convert.ToInt32(dr["IDCondicaoNext"]);
                        }
                        if (ct.IDPassoParaSucesso <= 0)
                        {
                            ct.IDPassoParaSucesso = Convert.ToInt32(dr["IDPassoPara"]);
                        }
                    }
                    else
                    {
                        if (ct.IDCondicaoInsucesso <= 0)
                        {
                            if (ct.IDCondicaoInsucesso <= 0)
                            {
                                ct.IDCondicaoInsucesso = Convert.ToInt32(dr["IDCondicaoNext"]);
                            }
                            if (ct.IDPassoParaInsucesso <= 0)
                            {
                                ct.IDPassoParaInsucesso = Convert.ToInt32(dr["IDPassoPara"]);
                            }
                        }
                    }
                    lst.Add(ct);
                }
            }


            return lst;
        }

        /// <summary>
        /// Devolve condições Or ou se não houver devolve próximo passo
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="Resposta">Resposta da Transição</param>
        /// <returns>Uma DataTable com informação sobre se foi encontrada uma condição Or ou se recolha o passo seguinte</returns>
        public static DataTable DevolveCondicaoOuPasso(int IDPassoDe, string Resposta)
        {
            // Returns the DAO table unmapped. Callers inspect the columns to tell an Or condition
            // from a next step.
            return WFlowMngr.DAO.DAO_Condicao.DevolveCondicaoOuProcesso(IDPassoDe, Resposta);
        }

        /// <summary>
        /// Devolve Condições associadas a uma condição anterior, sendo esta ou Sucesso ou Insucesso.
        /// Se não retornar nada sabemos que a nossa condição é a anterior_
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="Resposta">Resposta da Transição</param>
        /// <param name="IDCondicao">ID da condição</param>
        /// <param name="Sucesso">Sucesso</param>
        /// <returns>DataTable com o IDPassoPara e IDCondita</returns>
        public static DataTable DevolveCondicaoTransicao(int IDPassoDe, string Resposta, int IDCondicao, bool Sucesso)
        {
            // Raw pass-through. The Sucesso flag selects whether the chain is followed on the
            // success or the failure branch.
            return WFlowMngr.DAO.DAO_Condicao.DevolveCondicaoTransicao(IDPassoDe, Resposta, IDCondicao, Sucesso);
        }
    }
}
