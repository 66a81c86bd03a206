/*
 * Data access for workflow actions: each method runs one stored procedure, and together they list,
 * save and delete actions and link them to transitions, which are identified by a source step ID
 * and a destination step ID. Every method follows the same sequence: open the shared connection,
 * build a stored-procedure command, add typed parameters, then execute it or read its rows into a
 * DataTable, and close the connection in finally. The write methods turn database errors into
 * typed exceptions by checking whether the message starts with a numeric code ("100", "200",
 * "300"), and rethrow any other error. No state is kept between calls apart from whatever
 * GetConnection returns.
 */
using System;
using System.Data;
using System.Data.Common;
using WFlowMngr.Exceptions;
using WFlowMngr.MO;
using VELRIVEXUtils;

namespace WFlowMngr.DAO
{
    public class DAO_Accao
    {

        /// <summary>
        /// Returns every row that WF_GetAccoes yields. There is no catch, so any database error
        /// reaches the caller unchanged, while the finally still closes the connection.
        /// </summary>
        public static DataTable GetListaAccoes()
        {
            try
            {
                // The connection is opened before the command is built on it, and the finally
                // closes it. These steps only refer to one connection if every GetConnection call
                // yields the same object.
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetAccoes");

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Deletes one action by ID. A message starting with "100" becomes
        /// ExceptionAccaoDoesNotExist and one starting with "200" becomes
        /// ExceptionAccaoHasAssociatedTransitions; the first prefix that matches wins, and anything
        /// else is rethrown.
        /// </summary>
        public static void DeleteAccao(int IDAccao)
       {
            try
            {

                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeleteAccao");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccao", IDAccao));

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionAccaoDoesNotExist();

                if (ex.Message.StartsWith("200"))
                    throw new ExceptionAccaoHasAssociatedTransitions();

                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Sends every field of the action to WF_SaveAccao, including IDAccao. Comments is left out
        /// when it is null or empty, so "" and null both reach the procedure as a missing
        /// parameter. A "100" message means the description is already taken.
        /// </summary>
        public static void SaveAccao(MO_Accao accao)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_SaveAccao");

                if (accao.Comments != null && accao.Comments.Length > 0)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Comentarios", accao.Comments));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", accao.Description));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccao", accao.IDAccao));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@SPName", accao.SPName));
                // Utilizador is passed as a boolean parameter.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Utilizador", accao.Utilizador));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionDuplicateActionDescription();
                else
                    throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Lists the actions for the transition from IDPassoDe to IDPassoPara by reading
        /// WF_GetAccoesPorTransicao. Errors are not mapped.
        /// </summary>
        public static DataTable GetAccoesPorTransicao(int IDPassoDe, int IDPassoPara)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetAccoesPorTransicao");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Links an action to a transition. Codes are checked in this order: "100" means a step is
        /// missing, "200" means the transition is missing, and "300" means the link already exists.
        /// </summary>
        public static void AddActionTransitionAssociation(int IDPassoDe, int IDPassoPara, int IDAccao)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_AccaoAssociaTransicao");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccao", IDAccao));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionStepDoesNotExist();
                if (ex.Message.StartsWith("200"))
                    throw new ExceptionTransitionDoesNotExist();
                if (ex.Message.StartsWith("300"))
                    throw new ExceptionAssociationAlreadyExists();
                else
                    throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Mirrors AddActionTransitionAssociation with the same three parameters and the same first
        /// two codes. Here "300" means there is no such link to remove.
        /// </summary>
        public static void RemoveActionTransitionAssociation(int IDPassoDe, int IDPassoPara, int IDAccao)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_AccaoDesassociaTransicao");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccao", IDAccao));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionStepDoesNotExist();
                if (ex.Message.StartsWith("200"))
                    throw new ExceptionTransitionDoesNotExist();
                if (ex.Message.StartsWith("300"))
                    throw new ExceptionActionAssociationDoesNotExist();
                else
                    throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            } 
        }

        /// <summary>
        /// Reads WF_GetAccoesEntrePassos for the same step pair that GetAccoesPorTransicao takes,
        /// but through a different procedure. No error mapping.
        /// </summary>
        public static DataTable GetAccoesEntrePassos(int IDPassoDe, int IDPassoPara)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetAccoesEntrePassos");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }
    }
}
