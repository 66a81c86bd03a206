namespace WFlowMngr.Business
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Processes with their steps, transitions and automatic-job settings. List methods return an
    /// empty list, never null, on no data. Edits go straight to DAO_Processo with no checks here.
    /// </summary>
    public class BS_Processo
    {
        /// <summary>
        /// Obtém a lista de todos os processos
        /// </summary>
        /// <returns>Lista de Processos</returns>
        public static List<WFlowMngr.MO.MO_Processo> GetProcesso()
        {
            DataTable dt = WFlowMngr.DAO.DAO_Processo.GetProcessos();
            List<WFlowMngr.MO.MO_Processo> lst = new List<MO.MO_Processo>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Processo p = new MO.MO_Processo();
                p.Activo = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.IDProcesso = Convert.ToInt32(dr["IDProcesso"]);
                lst.Add(p);
            }

            return lst;
        }

        /// <summary>
        /// Grava os dados na coleção de passos, para o processo
        /// </summary>
        /// <param name="IDAccount"></param>
        /// <param name="p"></param>
        public static void SaveProcesso(long IDAccount, WFlowMngr.MO.MO_Processo p)
        {
            // The DAO takes the process first and the account second, the reverse of this method's
            // parameter order.
            WFlowMngr.DAO.DAO_Processo.SaveProcesso(p, IDAccount);
        }

        /// <summary>
        /// Elimina um processo. Não consegue eliminar se existirem passos em algum ticket q não o terminado.
        /// </summary>
        /// <param name="IDProcesso"></param>
        public static void DeleteProcesso(int IDProcesso)
        {
            // Any refusal to delete a process still in use by tickets happens below this layer.
            WFlowMngr.DAO.DAO_Processo.DeleteProcesso(IDProcesso);
        }

        /// <summary>
        /// Method to import the XML with the Process
        /// </summary>
        /// <param name="XML"></param>
        public static void ImportarXML(string XML, long UserID)
        {
            // The XML string is passed on unparsed. Any validation or failure comes from
            // DAO_Processo.ImportarXML.
            DAO.DAO_Processo.ImportarXML(XML, UserID);
        }

        /// <summary>
        /// Obtém a lista de passos de um determinado processo
        /// </summary>
        /// <param name="IDProcesso">ID do Processo</param>
        /// <returns>Uma lista de passos</returns>
        public static List<WFlowMngr.MO.MO_Passo> GetPassos(int IDProcesso)
        {
            DataTable dt = WFlowMngr.DAO.DAO_Processo.GetPassos(IDProcesso);
            List<WFlowMngr.MO.MO_Passo> lst = new List<MO.MO_Passo>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Passo p = new MO.MO_Passo();
                p.Active = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.Inicial = Convert.ToBoolean(dr["Inicial"]);
                p.Final = Convert.ToBoolean(dr["Final"]);
                p.ProcessID = Convert.ToInt32(dr["IDProcesso"]);
                p.Question = dr["Pergunta"].ToString();
                p.IDPasso = Convert.ToInt32(dr["IDPasso"]);

                // TimeoutMins alone decides the timeout. IDPassoTimeout must be non-null whenever
                // minutes are set, or Convert throws.
                if (dr["TimeoutMins"] != DBNull.Value)
                {
                    WFlowMngr.MO.MO_Timeout timeout = new MO.MO_Timeout();
                    timeout.TimeoutMinutes = Convert.ToInt64(dr["TimeoutMins"]);
                    timeout.IDStepTimedOut = Convert.ToInt32(dr["IDPassoTimeout"]);
                    p.TimeoutDefined = true;
                    p.StepTimeout = timeout;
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
        /// Obtém a lista de passos de um determinado processo
        /// </summary>
        /// <param name="IDProcesso">ID do Processo</param>
        /// <param name="IDPassoDe">ID do Passo</param>
        /// <returns>Uma lista de passos</returns>
        public static List<WFlowMngr.MO.MO_Passo> GetPassos(int IDProcesso, int IDPassoDe)
        {
            // Also filters on IDPassoDe. The row mapping is identical to the one-argument
            // overload, so change both together.
            DataTable dt = WFlowMngr.DAO.DAO_Processo.GetPassos(IDProcesso, IDPassoDe);
            List<WFlowMngr.MO.MO_Passo> lst = new List<MO.MO_Passo>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Passo p = new MO.MO_Passo();
                p.Active = Convert.ToBoolean(dr["Activo"]);
                p.Description = dr["Descricao"].ToString();
                p.Inicial = Convert.ToBoolean(dr["Inicial"]);
                p.Final = Convert.ToBoolean(dr["Final"]);
                p.ProcessID = Convert.ToInt32(dr["IDProcesso"]);
                p.Question = dr["Pergunta"].ToString();
                p.IDPasso = Convert.ToInt32(dr["IDPasso"]);

                if (dr["TimeoutMins"] != DBNull.Value)
                {
                    WFlowMngr.MO.MO_Timeout timeout = new MO.MO_Timeout();
                    timeout.TimeoutMinutes = Convert.ToInt64(dr["TimeoutMins"]);
                    timeout.IDStepTimedOut = Convert.ToInt32(dr["IDPassoTimeout"]);
                    p.TimeoutDefined = true;
                    p.StepTimeout = timeout;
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
        /// Adiciona um passo ao processo
        /// </summary>
        /// <param name="IDProcesso"></param>
        /// <param name="p"></param>
        public static void AddPasso(int IDProcesso, WFlowMngr.MO.MO_Passo p)
        {
            WFlowMngr.DAO.DAO_Processo.AddPasso(IDProcesso, p);
        }

        /// <summary>
        /// Elimina um passo de um processo
        /// Nota: O passo não pode ser eliminado se estiver a ser utilizado em alguma transição
        /// </summary>
        /// <param name="IDPasso"></param>
        public static void DeletePasso(int IDPasso)
        {
            // Whether a step still used by a transition is refused is decided by the DAO.
            WFlowMngr.DAO.DAO_Processo.DeletePasso(IDPasso);
        }

        /// <summary>
        /// Grava uma nova transição entre passos
        /// </summary>
        /// <param name="IDProcesso">ID do Processo</param>
        /// <param name="Transicao">Objecto com os dados da transição</param>
        public static void SaveTransition(int IDProcesso, WFlowMngr.MO.MO_Transicao Transicao)
        {
            WFlowMngr.DAO.DAO_Processo.SaveTransicao(IDProcesso, Transicao);
        }

        /// <summary>
        /// Elimina a Transição
        /// </summary>
        /// <param name="Transicao">Objecto com os dados da transição</param>
        public static void DeleteTransition(WFlowMngr.MO.MO_Transicao Transicao)
        {
            // This overload deletes by the transition object. The next one deletes by origin and
            // destination step IDs.
            WFlowMngr.DAO.DAO_Processo.DeleteTransicao(Transicao);
        }

        /// <summary>
        /// Elimina a Transição
        /// </summary>
        /// <param name="IDPassoDe">ID do passo de origem</param>
        /// <param name="IDPassoPara">ID do passo de destino</param>
        public static void DeleteTransition(int IDPassoDe, int IDPassoPara)
        {
            WFlowMngr.DAO.DAO_Processo.DeleteTransicao(IDPassoDe, IDPassoPara);
        }

        /// <summary>
        /// Obtém a lista de transições de um determinado processo
        /// </summary>
        /// <param name="IDProcesso">Id do Processo</param>
        /// <returns>Uma lista de transições</returns>
        public static List<WFlowMngr.MO.MO_Transicao> GetTransitionList(int IDProcesso)
        {
            DataTable dt = WFlowMngr.DAO.DAO_Processo.GetTransitionList(IDProcesso);
            List<WFlowMngr.MO.MO_Transicao> lst = new List<MO.MO_Transicao>();

            if (dt == null || dt.Rows.Count == 0)
                return lst;

            foreach (DataRow dr in dt.Rows)
            {
                MO.MO_Transicao t = new MO.MO_Transicao();
                t.Active = Convert.ToBoolean(dr["Activo"]);
                t.Answer = dr["Resposta"].ToString();

                // A null IDCondicao leaves IDCondition unassigned, at the MO_Transicao default.
                if (dr["IDCondicao"] != DBNull.Value)
                    t.IDCondition = Convert.ToInt32(dr["IDCondicao"]);

                t.IDStepFrom = Convert.ToInt32(dr["IDPassoDe"]);
                t.IDStepTo = Convert.ToInt32(dr["IDPassoPara"]);
                t.DescStepFrom = dr["DescPassoDe"].ToString();
                t.DescStepTo = dr["DescPassoPara"].ToString();
                t.Question = dr["Pergunta"].ToString();
                // Condition is read as text from its own column, apart from the numeric
                // IDCondicao.
                t.Condition = dr["Condition"].ToString();

                lst.Add(t);
            }

            return lst;
        }

        /// <summary>
        /// Get the ID from the Table Process for the Key entered
        /// </summary>
        /// <param name="KeyProcesso"></param>
        /// <returns></returns>
        public static int GetIDProcesso(string KeyProcesso)
        {
            // The value returned for an unknown key is decided by the DAO.
            return WFlowMngr.DAO.DAO_Processo.GetIDProcesso(KeyProcesso);
        }

        /// <summary>
        /// Eliminar os campos de Auto-Configuração ou Job
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="IDPassoPara">ID do Passo de Destino</param>
        public static void DeletePassosAutoConfig(int IDPassoDe, int IDPassoPara)
        {
            // Clears the job settings for the same step pair that SavePassosAutoConfig writes.
            WFlowMngr.DAO.DAO_Processo.DeletePassosAutoConfig(IDPassoDe, IDPassoPara);
        }

        /// <summary>
        /// Guarda a sutoconfiguração ou o Job
        /// </summary>
        /// <param name="IDPassoDe">ID do Passo de Origem</param>
        /// <param name="IDPassoPara">ID do Passo de Destino</param>
        /// <param name="JobActive">Estado do Job se está Activo ou não</param>
        /// <param name="SPName">Nome do Stored Procedure a executar</param>
        /// <param name="IDAccount">ID do Utilizador</param>
        public static void SavePassosAutoConfig(int IDPassoDe, int IDPassoPara, bool JobActive,
                                        string SPName, long IDAccount)
        {
            // JobActive, SPName and IDAccount are passed on unchecked. The stored procedure name
            // is not validated at this layer.
            WFlowMngr.DAO.DAO_Processo.SavePassosAutoConfig(IDPassoDe, IDPassoPara, JobActive, SPName, IDAccount);
        }
    }
}
