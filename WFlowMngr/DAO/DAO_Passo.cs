/*
 * Data access for workflow steps: setting and clearing a step's timeout, listing steps by process
 * or by source step, reading a step's description, and moving a ticket from one step to another.
 * Each method opens the shared connection, runs one stored procedure, and closes the connection in
 * finally. Some methods map a "100" error message to a missing-step or missing-process exception,
 * and the rest let errors pass unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using WFlowMngr.MO;
using WFlowMngr.Exceptions;
using VELRIVEXUtils;

namespace WFlowMngr.DAO
{
    public class DAO_Passo
    {
        /// <summary>
        /// Sets the timeout for a step: after how many minutes, and which step to go to. A "100"
        /// message means the step does not exist.
        /// </summary>
        public static void SetTimeout(int IDPasso, MO_Timeout timeout)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_PassoSetTimeout");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", IDPasso));
                // With a null timeout only @IDPasso is sent, which makes this the same procedure
                // call as ClearTimeout.
                if (timeout != null)
                {
                    // Minutos is sent as Int64 and IDPassoTimeout as Int32.
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@Minutos", timeout.TimeoutMinutes));
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoTimeout", timeout.IDStepTimedOut));
                }

                cmd.ExecuteNonQuery();
            }

            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionStepDoesNotExist();
                else throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        public static void ClearTimeout(int IDPasso)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_PassoSetTimeout");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", IDPasso));

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionStepDoesNotExist();
                else throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Lists the steps of a process that are not final. A "100" message means the process does
        /// not exist.
        /// </summary>
        public static DataTable GetPassosNaoFinais(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_PassosNaoFinais");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));

                return UtilsDB.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionProcessDoesNotExist();
                else throw ex;
            }
            finally {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Same pattern as GetPassosNaoFinais, but reads WF_PassosOrigem for the process.
        /// </summary>
        public static DataTable GetPassosOrigem(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_PassosOrigem");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));

                return UtilsDB.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionProcessDoesNotExist();
                else throw ex;
            }
            finally {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Lists destination steps for a source step. Here "100" means that step does not exist.
        /// </summary>
        public static DataTable GetPassosDestino(int IDPassoOrigem)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_PassosDestino");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoOrigem", IDPassoOrigem));

                return UtilsDB.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                    throw new ExceptionStepDoesNotExist();
                else throw ex ;
            }
            finally {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Reads the rows of GetPassosAutoConfig. There are no parameters and errors are not
        /// mapped.
        /// </summary>
        public static DataTable GetPassosAutoConfig()
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "GetPassosAutoConfig");

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as a string. If the procedure returns no rows,
        /// Rows[0] throws IndexOutOfRangeException.
        /// </summary>
        public static string GetDescPasso(int IDPasso)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetDescPasso");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32,"@IDPasso", IDPasso));

                DataTable dt = UtilsDB.GetDataTable(cmd);

                return dt.Rows[0][0].ToString();
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }             
        }

        /// <summary>
        /// Moves a ticket from IDPassoDe to IDPassoPara and passes the account ID. Ticket and
        /// account IDs are Int64 while step IDs are Int32. Errors are not mapped.
        /// </summary>
        public static void AlteraEstadoDoTicket(long IDTicket, int IDPassoDe, int IDPassoPara, long IDAccount)
        {
            try
            {
                UtilsDB.GetConnection().Open();

                DbCommand cmd = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_AlteraEstadoDoTicket");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTicket", IDTicket));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

                cmd.ExecuteNonQuery();
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }
    }
}
