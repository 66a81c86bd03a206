namespace WFlowMngr.Business
{
    using System;
    using System.Collections.Generic;
    using System.Data;


    /// <summary>
    /// Static pass-through to DAO_Accao. The list methods build one MO_Accao per row and return an
    /// empty list, never null, when the DAO gives null or no rows. The other methods do no checks
    /// of their own.
    /// </summary>
    public class BS_Accao
    {
        /// <summary>
        /// Obtém a lista de todas as acções configuradas
        /// </summary>
        /// <returns>Lista de Acções</returns>
        public static List<WFlowMngr.MO.MO_Accao> GetListaAccoes()
        {
            DataTable dt = WFlowMngr.DAO.DAO_Accao.GetListaAccoes();
            List<WFlowMngr.MO.MO_Accao> lst = new List<MO.MO_Accao>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Accao a = new MO.MO_Accao();
                a.Comments = dr["Comentarios"].ToString();
                a.Description = dr["DescAccao"].ToString();
                // Convert throws InvalidCastException on a null IDAccao or Utilizador. ToString
                // turns a null text column into an empty string.
                a.IDAccao = Convert.ToInt32(dr["IDAccao"]);
                a.SPName = dr["SPname"].ToString();
                a.Utilizador = Convert.ToBoolean(dr["Utilizador"]);
                lst.Add(a);
            }

            return lst;
        }

        /// <summary>
        /// Elimina uma acção configurada. Só pode ser eliminada se não estiver associada a nenhuma transição.
        /// </summary>
        /// <param name="IDAccao"></param>
        public static void DeleteAccao(int IDAccao)
        {
            // Whether a delete is refused for an action still linked to a transition is decided
            // below this layer; nothing is checked here.
            WFlowMngr.DAO.DAO_Accao.DeleteAccao(IDAccao);
        }

        /// <summary>
        /// Grava uma acção na BD, no caso de a acção não existir em BD ela é criada, caso exista é 
        /// actualizada com os novos valores.
        /// </summary>
        /// <param name="Accao"></param>
        public static void SaveAccao(WFlowMngr.MO.MO_Accao Accao)
        {
            WFlowMngr.DAO.DAO_Accao.SaveAccao(Accao);
        }

        /// <summary>
        /// Devolve a lista de acções associadas a uma transição
        /// </summary>
        /// <param name="IDPassoDe"></param>
        /// <param name="IDPassoPara"></param>
        /// <returns>Lista de Acções</returns>
        public static List<WFlowMngr.MO.MO_Accao> GetAccoesPorTransicao(int IDPassoDe, int IDPassoPara)
        {
            DataTable dt = WFlowMngr.DAO.DAO_Accao.GetAccoesPorTransicao(IDPassoDe, IDPassoPara);
            List<WFlowMngr.MO.MO_Accao> lst = new List<MO.MO_Accao>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            // Same row mapping as GetListaAccoes; keep both in step when a column is added or
            // renamed.
            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Accao a = new MO.MO_Accao();
                a.Comments = dr["Comentarios"].ToString();
                a.Description = dr["DescAccao"].ToString();
                a.IDAccao = Convert.ToInt32(dr["IDAccao"]);
                a.SPName = dr["SPName"].ToString();
                a.Utilizador = Convert.ToBoolean(dr["Utilizador"]);
                lst.Add(a);
            }

            return lst;
        }

        /// <summary>
        /// Remove uma associação entre uma transição e uma acção
        /// </summary>
        /// <param name="IDPassoDe"></param>
        /// <param name="IDPassoPara"></param>
        /// <param name="IDAccao"></param>
        public static void RemoveActionTransitionAssociation(int IDPassoDe, int IDPassoPara, int IDAccao)
        {
            WFlowMngr.DAO.DAO_Accao.RemoveActionTransitionAssociation(IDPassoDe, IDPassoPara, IDAccao);
        }

        /// <summary>
        /// Associa uma acção a uma transição.
        /// </summary>
        /// <param name="IDPassoDe"></param>
        /// <param name="IDPassoPara"></param>
        /// <param name="IDAccao"></param>
        public static void AddActionTransitionAssociation(int IDPassoDe, int IDPassoPara, int IDAccao)
        {
            // Adding the same action to the same step pair twice is not guarded against here.
            WFlowMngr.DAO.DAO_Accao.AddActionTransitionAssociation(IDPassoDe, IDPassoPara, IDAccao);
        }

        /// <summary>
        /// Funçao que vai dar as acçoes que estao associadas a uma Transiçao
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="IDPassoPara">ID do Passo de Destino</param>
        /// <returns>DataTable com os valores</returns>
        public static DataTable GetAccoesEntrePassos(int IDPassoDe, int IDPassoPara)
        {
            // Unlike GetAccoesPorTransicao for the same step pair, this returns the raw DataTable,
            // so callers read the columns by name themselves.
            return WFlowMngr.DAO.DAO_Accao.GetAccoesEntrePassos(IDPassoDe, IDPassoPara);
        }
    }
}
