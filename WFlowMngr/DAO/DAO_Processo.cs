/*
 * Static data-access methods that run named database commands for processos, their passos,
 * transitions between passos, auto-configuration pairs and XML import. Every method follows the
 * same sequence. It opens the connection from UtilsDB.GetConnection(), builds a command by name
 * with UtilsDB.GetCommand, and adds typed parameters. It then executes the command or reads a
 * DataTable or DataSet, and closes the connection in a finally block. Methods with a catch turn a
 * database error whose Message begins with a digit prefix such as "100" or "200" into a
 * parameterless exception from WFlowMngr.Exceptions, and rethrow anything else; the MO objects
 * only supply parameter values and are not modified.
 */
namespace WFlowMngr.DAO
{
    using System.Data;
    using System.Data.Common;
    using VELRIVEXUtils;
    using WFlowMngr.Exceptions;
    using WFlowMngr.MO;

    /// <summary>
    /// Has no fields, and each method opens and closes the connection by itself, so the methods
    /// need no particular calling order.
    /// </summary>
    public class DAO_Processo
    {
        /// <summary>
        /// Takes no parameters. GetDataTable fills the DataTable before the finally block closes
        /// the connection, so the caller receives a table that no longer needs the connection open.
        /// </summary>
        public static DataTable GetProcessos()
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetProcessos");
                return (UtilsDB.GetDataTable(command));
            }
            finally
            {
                // Runs after the return value has been computed and also when an exception
                // escapes, so the connection is closed on both paths.
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Sends the processo's IDProcesso, Description and Activo, plus the account id passed in,
        /// through WF_SaveProcesso, and returns nothing.
        /// </summary>
        public static void SaveProcesso(MO_Processo proc, long IDAccount)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_SaveProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", proc.IDProcesso));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", proc.Description));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Activo", proc.Activo));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // The new exception carries no message or inner exception, so the database text is
                // dropped. Any message not starting with "100" is rethrown as the same exception
                // object.
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionDuplicateProcessDescription();
                }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Deletes by id alone. A "100" message is turned into ExceptionProcessoHasPedidos, which
        /// callers can catch by type.
        /// </summary>
        public static void DeleteProcesso(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeleteProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionProcessoHasPedidos();
                }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Reads the passos of one processo through WF_GetPassosFromProcesso. A "100" message maps
        /// to ExceptionProcessDoesNotExist, which separates that case from other database errors.
        /// </summary>
        public static DataTable GetPassos(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetPassosFromProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                return (UtilsDB.GetDataTable(command));
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionProcessDoesNotExist();
                }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        public static DataTable GetPassos(int IDProcesso, int IDPassoDe)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetPassosFromProcessoAndPassoDe");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                return (UtilsDB.GetDataTable(command));
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionProcessDoesNotExist();
                }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Sends the MO_Passo fields except ProcessID, taking the processo id from the IDProcesso
        /// argument instead.
        /// </summary>
        public static void AddPasso(int IDProcesso, MO_Passo passo)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_AddPassoToProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", passo.IDPasso));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Inicial", passo.Inicial));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Activo", passo.Active));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", passo.Description));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Final", passo.Final));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Pergunta", passo.Question));

                // When TimeoutDefined is false, both timeout parameters are left off the command
                // even if StepTimeout holds values. For example, a passo with TimeoutDefined false
                // and TimeoutMinutes 30 sends no @TimeoutMinutos. When it is true, StepTimeout
                // must not be null, because both of its properties are read.
                if (passo.TimeoutDefined)
                {
                    command.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@TimeoutMinutos", passo.StepTimeout.TimeoutMinutes));
                    command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoTimeout", passo.StepTimeout.IDStepTimedOut));
                }

                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // Checked in order: "100" gives ExceptionDuplicateStepDescription, "200" gives
                // ExceptionProcessMustHaveOneInitialStep, and any other message falls through to
                // the rethrow.
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionDuplicateStepDescription();
                }
                else
                    if (ex.Message.StartsWith("200"))
                    {
                        throw new ExceptionProcessMustHaveOneInitialStep();
                    }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Deletes a passo by its id only; no processo id is sent.
        /// </summary>
        public static void DeletePasso(int IDPasso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeletePassoFromProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", IDPasso));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // Four prefixes are tested in order and the first match decides: "100", "200",
                // "300" and "400" map to the four exceptions below. For example, a message "300
                // ..." throws ExceptionStepHasAssociatedTransitions, and a message matching none
                // of them is rethrown.
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionStepDoesNotExist();
                }
                else
                    if (ex.Message.StartsWith("200"))
                    {
                        throw new ExceptionStepHasPedidos();
                    }
                    else
                        if (ex.Message.StartsWith("300"))
                        {
                            throw new ExceptionStepHasAssociatedTransitions();
                        }
                        else
                            if (ex.Message.StartsWith("400"))
                            {
                                throw new ExceptionStepIsInitial();
                            }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Reads only IDStepFrom, IDStepTo, Active and Answer from the MO_Transicao. Its
        /// descriptions, Question, Condition and IDCondition are not sent, and the processo id
        /// comes from the argument.
        /// </summary>
        public static void SaveTransicao(int IDProcesso, MO_Transicao trans)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_SaveTransicao");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", trans.IDStepFrom));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", trans.IDStepTo));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Activa", trans.Active));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", trans.Answer));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // Prefixes "100" through "400" map, in that order, to ExceptionStepDoesNotExist,
                // ExceptionOriginStepIsFinal, ExceptionStepDoesNotBelongToProcess and
                // ExceptionConditionDoesNotExist.
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionStepDoesNotExist();
                }
                else
                    if (ex.Message.StartsWith("200"))
                    {
                        throw new ExceptionOriginStepIsFinal();
                    }
                    else
                        if (ex.Message.StartsWith("300"))
                        {
                            throw new ExceptionStepDoesNotBelongToProcess();
                        }
                        else
                            if (ex.Message.StartsWith("400"))
                            {
                                throw new ExceptionConditionDoesNotExist();
                            }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Identifies the transition only by its from and to passo ids and ignores every other
        /// field of the object.
        /// </summary>
        public static void DeleteTransicao(MO_Transicao trans)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeleteTransicao");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", trans.IDStepFrom));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", trans.IDStepTo));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionStepDoesNotExist();
                }
                else
                    if (ex.Message.StartsWith("200"))
                    {
                        throw new ExceptionTransitionDoesNotExist();
                    }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        public static void DeleteTransicao(int IDPassoDe, int IDPassoPara)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_DeleteTransicao");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionStepDoesNotExist();
                }
                else
                    if (ex.Message.StartsWith("200"))
                    {
                        throw new ExceptionTransitionDoesNotExist();
                    }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Returns one processo's transitions as a DataTable. A "100" message maps to
        /// ExceptionProcessDoesNotExist, as in GetPassos.
        /// </summary>
        public static DataTable GetTransitionList(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetTransicoes");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                return (UtilsDB.GetDataTable(command));
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("100"))
                {
                    throw new ExceptionProcessDoesNotExist();
                }
                throw ex;
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Looks up a processo id from its text key and returns column 0 of row 0 of the result.
        /// There is no catch, so an empty result throws IndexOutOfRangeException from Rows[0] and a
        /// DBNull value throws from Convert.ToInt32, neither of them translated.
        /// </summary>
        public static int GetIDProcesso(string KeyProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "GetIDProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@KeyProcesso", KeyProcesso));
                return System.Convert.ToInt32(UtilsDB.GetDataTable(command).Rows[0][0]);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Removes the auto-config entry for one from/to passo pair. Without a catch, every
        /// database error reaches the caller as thrown.
        /// </summary>
        public static void DeletePassosAutoConfig(int IDPassoDe, int IDPassoPara)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "DeletePassosAutoConfig");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                command.ExecuteNonQuery();
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Stores, for a from/to passo pair, the JobActive flag, the SPName text and the acting
        /// account. SPName is sent only as a string parameter and is not run here.
        /// </summary>
        public static void SavePassosAutoConfig(int IDPassoDe, int IDPassoPara, bool JobActive, string SPName, long IDAccount)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "SavePassosAutoConfig");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", IDPassoDe));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", IDPassoPara));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@JobActive", JobActive));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@SPName", SPName));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                command.ExecuteNonQuery();
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Returns a DataSet rather than a DataTable, so the result may hold more than one table.
        /// Like the other reads, it is filled before the connection closes.
        /// </summary>
        public static DataSet GetConfigProcesso(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_GetConfigProcesso");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                return (UtilsDB.GetDataSet(command));
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// Passes the whole XML text as one string parameter together with the user id. The text is
        /// not parsed or checked here, and errors propagate untranslated.
        /// </summary>
        public static void ImportarXML(string XML, long UserID)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand command = UtilsDB.GetCommand(UtilsDB.GetConnection(), "WF_ImportarXML");
                command.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                command.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                command.ExecuteNonQuery();
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }
    }
}
