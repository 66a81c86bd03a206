namespace WFlowMngr.Business
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Step edits pass straight to DAO_Passo. The three lookups map rows into MO_Passo exactly as
    /// BS_Processo.GetPassos does; keep all these mappings in step.
    /// </summary>
    public class BS_Passo
    {
        /// <summary>
        /// Configura o timeout de um Passo
        /// </summary>
        /// <param name="IDPasso"></param>
        /// <param name="t"></param>
        public static void SetTimeOut(int IDPasso, WFlowMngr.MO.MO_Timeout t)
        {
            WFlowMngr.DAO.DAO_Passo.SetTimeout(IDPasso, t);
        }

        /// <summary>
        /// Elimina a configuração de timeout de um Passo
        /// </summary>
        /// <param name="IDPasso"></param>
        public static void ClearTimeout(int IDPasso)
        {
            WFlowMngr.DAO.DAO_Passo.ClearTimeout(IDPasso);
        }

        /// <summary>
        /// Get the description of a Step. Instead of this function the more suitable is BS_Passo.GetListaPassos
        /// </summary>
        /// <param name="IDPasso"></param>
        /// <returns></returns>
        public static string GetDescPasso(int IDPasso)
        {
            // Plain lookup by ID. What comes back for an unknown ID is decided by the DAO.
            return WFlowMngr.DAO.DAO_Passo.GetDescPasso(IDPasso);
        }

        /// <summary>
        /// Devolve o Passo Job
        /// </summary>
        /// <returns>DataTable de Job</returns>
        public static DataTable GetPassosAutoConfig()
        {
            return WFlowMngr.DAO.DAO_Passo.GetPassosAutoConfig();
        }


        /// <summary>
        /// Obtem a lista de passos origem de um determinado Processo
        /// </summary>
        /// <param name="IDProcesso">ID do Processo para filtrar a lista de passos</param>
        /// <returns>Uma lista de Passos</returns>
        public static List<WFlowMngr.MO.MO_Passo> GetPassosOrigem(int IDProcesso)
        {
            DataTable dt = WFlowMngr.DAO.DAO_Passo.GetPassosOrigem(IDProcesso);
            List<WFlowMngr.MO.MO_Passo> lst = new List<MO.MO_Passo>();

            // An empty list, never null, when the DAO gives null or no rows.
            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Passo p = new MO.MO_Passo();

                p.Active = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.Final = Convert.ToBoolean(dr["Final"]);
                p.IDPasso = Convert.ToInt32(dr["IDPasso"]);
                p.Inicial = Convert.ToBoolean(dr["Inicial"]);
                p.ProcessID = Convert.ToInt32(dr["IDProcesso"]);
                p.Question = dr["Pergunta"].ToString();

                // TimeoutMins alone decides whether a timeout exists, and IDPassoTimeout is read
                // only then. A null IDPassoTimeout while minutes are set makes Convert throw
                // InvalidCastException.
                if (dr["TimeoutMins"] != DBNull.Value)
                {
                    WFlowMngr.MO.MO_Timeout timeout = new MO.MO_Timeout();
                    timeout.TimeoutMinutes = Convert.ToInt64(dr["TimeoutMins"]);
                    timeout.IDStepTimedOut = Convert.ToInt32(dr["IDPassoTimeout"]);
                    p.StepTimeout = timeout;
                    p.TimeoutDefined = true;
                }
                else
                {
                    // With no timeout, StepTimeout is null and TimeoutDefined is false, so callers
                    // must test one of them before reading the timeout.
                    p.TimeoutDefined = false;
                    p.StepTimeout = null;
                }

                lst.Add(p);
            }

            return lst;
        }

        /// <summary>
        /// Obtem a lista de Passos de destino, todos menos os Finais
        /// </summary>
        /// <param name="IDProcesso">ID do Processo a filtrar</param>
        /// <returns>Lista de Passos </returns>
        public static List<WFlowMngr.MO.MO_Passo> GetPassosNaoFinais(int IDProcesso)
        {
            DataTable dt = WFlowMngr.DAO.DAO_Passo.GetPassosNaoFinais(IDProcesso);
            List<WFlowMngr.MO.MO_Passo> lst = new List<MO.MO_Passo>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Passo p = new MO.MO_Passo();

                p.Active = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.Final = Convert.ToBoolean(dr["Final"]);
                p.IDPasso = Convert.ToInt32(dr["IDPasso"]);
                p.Inicial = Convert.ToBoolean(dr["Inicial"]);
                p.ProcessID = Convert.ToInt32(dr["IDProcesso"]);
                p.Question = dr["Pergunta"].ToString();

                if (dr["TimeoutMins"] != DBNull.Value)
                {
                    WFlowMngr.MO.MO_Timeout timeout = new MO.MO_Timeout();
                    timeout.TimeoutMinutes = Convert.ToInt64(dr["TimeoutMins"]);
                    timeout.IDStepTimedOut = Convert.ToInt32(dr["IDPassoTimeout"]);
                    p.StepTimeout = timeout;
                    p.TimeoutDefined = true;
                }
                else
                {
                    p.TimeoutDefined = false;
                    p.StepTimeout = null;
                }

                lst.Add(p);
            }

            return lst;
        }

        /// <summary>
        /// Obtém a lista de passos de destino para um passo origem,
        /// se o passo origem for o final, retorna uma lista em branco
        /// </summary>
        /// <param name="IDPassoOrigem"></param>
        /// <returns></returns>
        public static List<WFlowMngr.MO.MO_Passo> GetPassosDestino(int IDPassoOrigem)
        {
            // The empty list for a final origin step comes from the DAO result; this method only
            // maps what it is given.
            DataTable dt = WFlowMngr.DAO.DAO_Passo.GetPassosDestino(IDPassoOrigem);
            List<WFlowMngr.MO.MO_Passo> lst = new List<MO.MO_Passo>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Passo p = new MO.MO_Passo();

                p.Active = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.Final = Convert.ToBoolean(dr["Final"]);
                p.IDPasso = Convert.ToInt32(dr["IDPasso"]);
                p.Inicial = Convert.ToBoolean(dr["Inicial"]);
                p.ProcessID = Convert.ToInt32(dr["IDProcesso"]);
                p.Question = dr["Pergunta"].ToString();

                if (dr["TimeoutMins"] != DBNull.Value)
                {
                    WFlowMngr.MO.MO_Timeout timeout = new MO.MO_Timeout();
                    timeout.TimeoutMinutes = Convert.ToInt64(dr["TimeoutMins"]);
                    timeout.IDStepTimedOut = Convert.ToInt32(dr["IDPassoTimeout"]);
                    p.StepTimeout = timeout;
                    p.TimeoutDefined = true;
                }
                else
                {
                    p.TimeoutDefined = false;
                    p.StepTimeout = null;
                }

                lst.Add(p);
            }

            return lst;
        }

        /// <summary>
        /// Altera o estado de um ticket
        /// </summary>
        /// <param name="IDTicket"></param>
        /// <param name="IDPassoDe"></param>
        /// <param name="IDPassoPara"></param>
        /// <param name="IDAccount"></param>
        public static void AlteraEstadoDoTicket(long IDTicket, int IDPassoDe, int IDPassoPara, long IDAccount)
        {
            // Pass-through. Ticket and account IDs are long while step IDs are int.
            WFlowMngr.DAO.DAO_Passo.AlteraEstadoDoTicket(IDTicket, IDPassoDe, IDPassoPara, IDAccount);
        }
    }
}
