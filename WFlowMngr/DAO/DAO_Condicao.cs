/*
 * Data access for workflow conditions, following the same open, command, execute and close
 * sequence used for actions. Saving a condition packs its sub-conditions into one XML string
 * parameter, escaping each text field. Other methods list, find, delete and associate conditions
 * with a transition, which here is keyed by a source step ID and a response string. The internal
 * methods read the condition or outcome that applies to a step and response, and errors are mapped
 * to typed exceptions by message prefix.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using WFlowMngr.MO;
using WFlowMngr.Exceptions;
using VELRIVEXUtils;

namespace WFlowMngr.DAO
{
    public class DAO_Condicao
    {
        /// <summary>
        /// Saves a condition and all of its sub-conditions in one call to WF_SaveCondicao. A "100"
        /// message becomes ExceptionDuplicateConditionDescription.
        /// </summary>
        public static void SaveCondicao(MO_Condicao cond)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_SaveCondicao");

                // Activa, IDCondicao and Descricao are always sent. Comentario, Ctrl and SPName
                // are sent only when non-empty, so null and "" are treated the same.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Activa", cond.Active));

                if (cond.Comments != null && cond.Comments.Length > 0)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Comentario", cond.Comments));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", cond.ConditionID));
                if (cond.Control != null && cond.Control.Length > 0)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Ctrl", cond.Control));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", cond.Description));
                if (cond.SPName != null && cond.SPName.Length > 0)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@SPName", cond.SPName));

                // BUILD XML
                StringBuilder stbXMLSubConds = new StringBuilder("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
                // Sub-conditions travel to WF_SaveCondicao as one XML string. For an active
                // sub-condition with ID 7, description "A&B" and SP name "sp_x", and no comments
                // or control, the element is
                // <SC><ACT>1</ACT><CID>7</CID><DSC>A&amp;B</DSC><SPN>sp_x</SPN></SC>.
                stbXMLSubConds.Append("<ROOT><SCS>");
                // If SubConditions is null, the foreach throws NullReferenceException before any
                // command is run.
                foreach (MO_Condicao subCond in cond.SubConditions)
                {
                    // The boolean Active becomes the text "1" or "0" inside ACT.
                    string strActive = "1";
                    if (subCond.Active == false)
                        strActive = "0";
                    stbXMLSubConds.Append("<SC>");
                    stbXMLSubConds.Append("<ACT>" + strActive + "</ACT>");
                    // CMT and CTR appear only when their text is non-empty, while DSC and SPN are
                    // written for every sub-condition. Each text value goes through
                    // SecurityElement.Escape, so characters such as < and & cannot break the XML.
                    if (subCond.Comments != null && subCond.Comments.Length > 0)
                        stbXMLSubConds.Append("<CMT>" + System.Security.SecurityElement.Escape(subCond.Comments) + "</CMT>");
                    stbXMLSubConds.Append("<CID>" + subCond.ConditionID.ToString() + "</CID>");
                    if (subCond.Control != null && subCond.Control.Length > 0)
                        stbXMLSubConds.Append("<CTR>" + System.Security.SecurityElement.Escape(subCond.Control) + "</CTR>");
                    stbXMLSubConds.Append("<DSC>" + System.Security.SecurityElement.Escape(subCond.Description) + "</DSC>");
                    stbXMLSubConds.Append("<SPN>" + System.Security.SecurityElement.Escape(subCond.SPName) + "</SPN>");
                    stbXMLSubConds.Append("</SC>");
                }
                stbXMLSubConds.Append("</SCS></ROOT>");
                // The built string matches this literal only when no SC element was added, that
                // is, when SubConditions is empty. In that case @XMLSubConds is left out rather
                // than sent as an empty list.
                if (stbXMLSubConds.ToString() != "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><ROOT><SCS></SCS></ROOT>")
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLSubConds", stbXMLSubConds.ToString()));

                cmd.ExecuteNonQuery();           
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionDuplicateConditionDescription();
                else throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Returns a DataSet rather than a DataTable, so every result set the procedure produces
        /// comes back to the caller.
        /// </summary>
        public static DataSet GetListaCondicoes()
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetListaCondicoes");

                return UtilsDB.GetDataSet(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Deletes a condition. A "100" message means transitions still use it; any other error is
        /// rethrown.
        /// </summary>
        public static void DeleteCondicao(int IDCondicao)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeleteCondicao");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", IDCondicao));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionConditionHasAssociatedTransitions();
                else
                    throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Associates a condition with the transition given by IDPassoDe and Resposta, with Update
        /// passed on as a flag. A "100" message means the association already exists and a "200"
        /// message means it does not.
        /// </summary>
        public static void SaveAssociacaoCondicoes(int IDPassoDe, string Resposta, int IDCondicao, int IDCondicaoRequisito, bool Update)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_SaveAssociacaoCondicoes");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", Resposta));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", IDCondicao));
                // A prerequisite ID of 0 or less is left out, so for example 0 reaches the
                // procedure as no prerequisite.
                if (IDCondicaoRequisito > 0) 
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicaoRequisito", IDCondicaoRequisito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Update", Update));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionAssociationAlreadyExists();
                if (ex.Message.StartsWith("200"))
                    throw new ExceptionAssociationDoesNotExist();
                else throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        internal static DataSet FindCondicaoByID(int IDCondicao)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetListaCondicoes");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", IDCondicao));

                return UtilsDB.GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionConditionDoesNotExist();
                else throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Lists the conditions attached to the transition given by a source step and a response.
        /// Errors are not mapped.
        /// </summary>
        internal static DataTable GetCondicoesByTransicao(int IDPassoDe, string Resposta)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetListaCondicoesTransicao");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", Resposta));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Reads WFCarta_DevolveCondicaoOuPasso for a source step and a response, and returns its
        /// rows unchanged.
        /// </summary>
        internal static DataTable DevolveCondicaoOuProcesso(int IDPassoDe, string Resposta)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WFCarta_DevolveCondicaoOuPasso");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", Resposta));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Adds the condition ID and a success flag to the step and response, and returns the rows
        /// of WFCarta_DevolveCondicaoTransicao.
        /// </summary>
        internal static DataTable DevolveCondicaoTransicao(int IDPassoDe, string Resposta, int IDCondicao, bool Sucesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                // The command is built from the procedure name alone, with no connection passed.
                DbCommand cmd = UtilsDB.GetCommand("WFCarta_DevolveCondicaoTransicao");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", Resposta));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", IDCondicao));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Sucesso", Sucesso));
                
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }
    }
}
