/*
 * Static data access for a set of reference tables and a few administrative records, run against
 * the DbConnection kept in the current ASP.NET session under the key "conn". Every method takes
 * the same path: open that shared connection, get a command for a fixed name from
 * UtilsDB.GetCommand, attach typed parameters with UtilsDB.GetParameter, then fill a DataTable
 * with UtilsDB.GetDataTable or run ExecuteNonQuery, and close the connection in a finally block.
 * Within each table's region, the Get, Adicionar, Actualizar and Eliminar methods share one
 * command name. They differ only in the TipoAccao the caller passes and in which parameters they
 * attach. The class keeps no state of its own, but its methods share the session connection and
 * open it without checking its state, so calls must not overlap on one session.
 */
using System;
using System.Data;
using VELRIVEXUtils;
using System.Data.Common;
using System.Web;

namespace PriraTec.DAO
{
    /// <summary>
    /// Holds only static methods and no fields. Every call reads the connection from
    /// HttpContext.Current.Session, so it works only on a request thread that has session state.
    /// The session value must be a DbConnection or the cast throws InvalidCastException. A missing
    /// value casts to null, and the first Open call then throws NullReferenceException.
    /// </summary>
    public class ReportorioFactory
    {      

        #region "Chamada"

        /// <summary>
        /// Returns what the REP_GerirChamadas command yields for the given TipoAccao and UserID, as
        /// a DataTable built by UtilsDB.GetDataTable. No row id or description is sent, so the rows
        /// that come back depend only on these two values and on how the command treats them.
        /// </summary>
        public static DataTable GetChamadas(int TipoAccao, long UserID)
        {
            // Open sits inside the try, so the finally block's Close also runs when Open itself
            // fails. Whatever the outcome, the connection is closed again before control leaves
            // the method, ready for the next call on this session.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                // The session connection is read again rather than kept in a local. This is the
                // same object that was just opened only as long as Session["conn"] is not replaced
                // during the call.
                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirChamadas");

                // TipoAccao is the value that sets this read apart from the three writes below,
                // which all use the same command name.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // UserID is a long tagged Int64. An id such as 3,000,000,000, above Int32's limit
                // of 2,147,483,647, reaches the command without narrowing.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                // The return expression is fully evaluated before the finally block runs.
                // GetDataTable therefore reads the rows while the connection is still open, and
                // the caller gets the DataTable after Close.
                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }           
        }

        /// <summary>
        /// Sends an existing Chamadas record's id, description, state and user to
        /// REP_GerirChamadas, and returns true once the command finishes. A failure in opening,
        /// building or executing the command leaves as an exception, so a normal return always
        /// carries true.
        /// </summary>
        public static bool ActualizarChamadas(int TipoAccao, int IDChamada, string Descricao, int Estado, long UserID)
        {
            try
            {
                // result is assigned true before it is ever read, so the false it starts with is
                // never returned. A caller that needs to detect failure has to catch the
                // exception.
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirChamadas");

                // Parameters are attached in the order TipoAccao, IDChamada, Descricao, Estado,
                // UserID. For a call with IDChamada 15 and UserID 42, the command receives 15
                // under @IDChamada and 42 under @UserID.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                // Descricao is passed as given, with no trimming, length check or null check here.
                // Whatever string the caller supplies goes straight to UtilsDB.GetParameter.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The affected-row count returned by ExecuteNonQuery is discarded. An update whose
                // IDChamada matches no row still ends with true.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool AdicionarChamadas(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirChamadas");

                // Four parameters are attached, one fewer than in ActualizarChamadas. The absent
                // @IDChamada and the caller's TipoAccao are what separate this call from an
                // update.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Only completion is observed. No output parameter or scalar result is read back
                // after execution.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends only TipoAccao, IDChamada and UserID to REP_GerirChamadas, with no description or
        /// state. True means the command ran, not that a row with that id existed.
        /// </summary>
        public static bool EliminarChamadas(int TipoAccao, int IDChamada, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirChamadas");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // IDChamada is an int tagged Int32, so an id above 2,147,483,647 cannot be
                // expressed through this method.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // If the command throws, the exception leaves the method only after the finally
                // block has closed the session connection.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Docs Identificacao"

        /// <summary>
        /// Reads document identification rows through REP_GerirDocsIdentificacao. The parameter
        /// shape matches GetChamadas, with only TipoAccao and UserID sent.
        /// </summary>
        public static DataTable GetDocsIdentificacao(int TipoAccao, long UserID)
        {
            // Open is called without checking the connection's state, so the session connection
            // should be closed on entry. The finally block leaves it closed for whichever method
            // runs next.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirDocsIdentificacao");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                // The rows are read while the connection is open. The DataTable is handed back
                // after Close, so the caller gets a detached, filled table.
                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDDI. It carries two strings, Abrev and Descricao, both
        /// tagged DbType.String and sent in that order after the id, followed by Estado and UserID.
        /// </summary>
        public static bool ActualizarDocIdentificacao(int TipoAccao, int IDDI, string Abrev, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirDocsIdentificacao");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // @IDDI is this table's key parameter. The update and the delete both send it, and
                // the insert leaves it out.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                // Abrev is passed through unchanged, so any length rule for it is enforced outside
                // this method, if at all.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Abrev", Abrev));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // ExecuteNonQuery runs on the connection opened above. GetCommand was given that
                // same session connection, so closing it in finally also ends this command's use
                // of it.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a document identification record from Abrev, Descricao and Estado, sending no IDDI.
        /// The method yields only true or an exception, never the new record or its key.
        /// </summary>
        public static bool AdicionarDocsIdentificacao(int TipoAccao, string Abrev, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirDocsIdentificacao");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // Abrev comes before Descricao here, as in the update, so the insert presents the
                // same ordering apart from the missing id.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Abrev", Abrev));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the record keyed by IDDI, sending only TipoAccao, IDDI and UserID. As with every
        /// Eliminar method in this class, it returns true whenever the command completes.
        /// </summary>
        public static bool EliminarDocsIdentificacao(int TipoAccao, int IDDI, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirDocsIdentificacao");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Any database error raised during the delete surfaces here as an exception from
                // ExecuteNonQuery, after which finally closes the connection.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Epocas"

        /// <summary>
        /// Reads Epocas rows from REP_GerirEpocas using the caller's TipoAccao and UserID. No check
        /// is made on the result: the DataTable is returned exactly as GetDataTable produced it.
        /// </summary>
        public static DataTable GetEpocas(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirEpocas");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // UserID is the last parameter in every method of this region, always tagged
                // Int64.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));                

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the Epocas record keyed by IDEpoca with a new description and state. Five
        /// parameters go out: TipoAccao, IDEpoca, Descricao, Estado and UserID.
        /// </summary>
        public static bool ActualizarEpocas(int TipoAccao, int IDEpoca, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirEpocas");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                // Descricao is the only free-text value for this table. Estado follows it as an
                // Int32, and no other column is sent.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));          
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // A zero-row update is not told apart from a real one, because the count
                // ExecuteNonQuery returns is not kept.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends TipoAccao, Descricao, Estado and UserID to REP_GerirEpocas, then returns true once
        /// the command has run. No IDEpoca is supplied or returned.
        /// </summary>
        public static bool AdicionarEpocas(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirEpocas");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Any exception here propagates to the caller. The connection is still closed by
                // the finally block below.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes an Epocas record by IDEpoca. Only the key, the caller's TipoAccao and UserID are
        /// attached.
        /// </summary>
        public static bool EliminarEpocas(int TipoAccao, int IDEpoca, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirEpocas");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // IDEpoca is an int, so its range matches the other Int32 keys in this class: up
                // to 2,147,483,647.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Helper"

        /// <summary>
        /// Runs the EX_DeleteHelperContext command with the helper name as its only parameter.
        /// Unlike the table methods, it sends neither TipoAccao nor a user id, so nothing in the
        /// call says who asked for it.
        /// </summary>
        public static bool EX_DeleteHelperContext(string HelperName)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_DeleteHelperContext");

                // HelperName is not checked here. A null name is handed to UtilsDB.GetParameter
                // unchanged.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@HelperName", HelperName));
                // Returns true after the command runs, whether or not anything matched HelperName.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Fases"

        /// <summary>
        /// Reads Fases rows through REP_GerirFases, following the same two-parameter pattern as the
        /// other Get methods.
        /// </summary>
        public static DataTable GetFases(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirFases");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                // The table is built before Close runs in finally, so the caller never receives
                // rows that still depend on an open reader.
                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the Fases record keyed by IDFase. The same five-parameter shape is used by the
        /// other simple tables here: TipoAccao, key, Descricao, Estado, UserID.
        /// </summary>
        public static bool ActualizarFases(int TipoAccao, int IDFase, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirFases");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // IDFase goes out second, right after TipoAccao. It is the value the insert omits.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFase", IDFase));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The update runs without an explicit transaction in this method. If the call
                // fails, nothing is rolled back here; the exception simply propagates.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a Fases record from Descricao and Estado through REP_GerirFases, returning true
        /// when the command completes.
        /// </summary>
        public static bool AdicionarFases(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirFases");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // No id comes back, so a caller needing the new record has to read it again, for
                // instance with GetFases.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the Fases record keyed by IDFase. The bool result reports completion of the
        /// command only.
        /// </summary>
        public static bool EliminarFases(int TipoAccao, int IDFase, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirFases");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFase", IDFase));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Impostos"

        /// <summary>
        /// Reads Impostos rows through REP_GerirImpostos with TipoAccao and UserID.
        /// </summary>
        public static DataTable GetImpostos(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirImpostos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates an Impostos record with a description, a Taxa value, a product link and a state.
        /// Taxa is a double tagged DbType.Double. IDProduto is typed object, so the caller chooses
        /// the boxed value, yet it is still tagged Int32.
        /// </summary>
        public static bool ActualizarImpostos(int TipoAccao, int IDImposto, string Descricao, double Taxa, object IDProduto, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirImpostos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // The key for this table is sent under @IDImposto, in the singular.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDImposto", IDImposto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // Taxa is not scaled or rounded here. A value of 0.23 reaches the command as 0.23
                // and 23 as 23, so the caller's convention is what the database sees.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@Taxa", Taxa));
                // Because IDProduto is object, the compiler enforces no int here. Whatever the
                // caller boxed is what UtilsDB.GetParameter receives, with the Int32 tag.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Seven parameters have been attached at this point. The update then runs, and its
                // row count is ignored.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool AdicionarImpostos(int TipoAccao, string Descricao, double Taxa, object IDProduto, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirImpostos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // As in the update, Taxa is sent exactly as the double the caller passed.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@Taxa", Taxa));
                // IDProduto keeps the object type from the method signature, so the insert and the
                // update accept the same range of caller values for it.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the Impostos record keyed by IDImposto. Only TipoAccao, the key and UserID are
        /// sent.
        /// </summary>
        public static bool EliminarImpostos(int TipoAccao, int IDImposto, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirImpostos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDImposto", IDImposto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Failure shows up only as an exception from this call. The bool result can only
                // be true.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Modos Pagamento"

        /// <summary>
        /// Reads ModoPagamento rows through REP_GerirModoPagamento with TipoAccao and UserID.
        /// </summary>
        public static DataTable GetModoPagamento(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirModoPagamento");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                
                // GetDataTable's result is returned unchanged. The finally block then closes the
                // session connection.
                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the ModoPagamento record keyed by IDModoPagamento with Descricao and Estado, in
        /// the same five-parameter order as the other simple tables.
        /// </summary>
        public static bool ActualizarModoPagamento(int TipoAccao, int IDModoPagamento, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirModoPagamento");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // @IDModoPagamento is the key name the update and the delete share for this
                // command.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDModoPagamento", IDModoPagamento));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The command runs with the five parameters above. The method returns true unless
                // it throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a ModoPagamento record from Descricao and Estado, returning true once
        /// REP_GerirModoPagamento completes.
        /// </summary>
        public static bool AdicionarModoPagamento(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirModoPagamento");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));                
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // No output value is read back, so the caller does not learn the new record's key
                // from this method.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the ModoPagamento record keyed by IDModoPagamento. A key that matches nothing
        /// still yields true.
        /// </summary>
        public static bool EliminarModoPagamento(int TipoAccao, int IDModoPagamento, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirModoPagamento");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDModoPagamento", IDModoPagamento));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Motivos Alteracao Entidade"

        /// <summary>
        /// Reads MotivoAlteracaoEntidade rows through REP_GerirMotivoAlteracaoEntidade with the
        /// usual TipoAccao and UserID.
        /// </summary>
        public static DataTable GetMotivoAlteracaoEntidade(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoAlteracaoEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDMotivoAlteracao with Descricao and Estado through
        /// REP_GerirMotivoAlteracaoEntidade.
        /// </summary>
        public static bool ActualizarMotivoAlteracaoEntidade(int TipoAccao, int IDMotivoAlteracao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoAlteracaoEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // The key parameter is named @IDMotivoAlteracao, without the Entidade suffix that
                // the command name carries.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDMotivoAlteracao", IDMotivoAlteracao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Execution either completes, leading to true, or throws. There is no path that
                // returns false.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a MotivoAlteracaoEntidade record from Descricao and Estado, sending no key.
        /// </summary>
        public static bool AdicionarMotivoAlteracaoEntidade(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoAlteracaoEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The connection is closed in finally whether this call succeeds or throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the record keyed by IDMotivoAlteracao, sending only TipoAccao, the key and
        /// UserID.
        /// </summary>
        public static bool EliminarMotivoAlteracaoEntidade(int TipoAccao, int IDMotivoAlteracao, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoAlteracaoEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDMotivoAlteracao", IDMotivoAlteracao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The row count is discarded here too, so deleting an absent key is not reported.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Motivos Guia"

        /// <summary>
        /// Reads MotivoGuia rows through REP_GerirMotivoGuia with TipoAccao and UserID.
        /// </summary>
        public static DataTable GetMotivoGuia(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoGuia");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the MotivoGuia record keyed by IDMotivoGuia with Descricao and Estado.
        /// </summary>
        public static bool ActualizarMotivoGuia(int TipoAccao, int IDMotivoGuia, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoGuia");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                // IDMotivoGuia is the only key sent. No other link to another table travels with
                // this update.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDMotivoGuia", IDMotivoGuia));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Completion yields true. Any error from the command surfaces as an exception
                // after the connection is closed.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a MotivoGuia record through REP_GerirMotivoGuia from Descricao and Estado.
        /// </summary>
        public static bool AdicionarMotivoGuia(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoGuia");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // No id is read back after the insert.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the MotivoGuia record keyed by IDMotivoGuia and reports only that the command
        /// ran.
        /// </summary>
        public static bool EliminarMotivoGuia(int TipoAccao, int IDMotivoGuia, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirMotivoGuia");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDMotivoGuia", IDMotivoGuia));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Paises"

        /// <summary>
        /// Reads Paises rows through REP_GerirPaises. Despite the singular method name, the
        /// DataTable can hold any number of rows, including none.
        /// </summary>
        public static DataTable GetPais(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirPaises");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the Paises record keyed by IDPais. Besides Descricao it sends a second string,
        /// Nacionalidade, giving six parameters in all.
        /// </summary>
        public static bool ActualizarPais(int TipoAccao, int IDPais, string Descricao, string Nacionalidade, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirPaises");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPais", IDPais));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // Nacionalidade sits between Descricao and Estado in both this update and the
                // insert. Both strings are passed through unchanged.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Nacionalidade", Nacionalidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The row count from the update is not inspected, so true only confirms that the
                // command ran.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a Paises record from Descricao, Nacionalidade and Estado, with no IDPais sent or
        /// returned.
        /// </summary>
        public static bool AdicionarPais(int TipoAccao, string Descricao, string Nacionalidade, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirPaises");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Nacionalidade", Nacionalidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Five parameters are attached before this call: TipoAccao, Descricao,
                // Nacionalidade, Estado and UserID.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the Paises record keyed by IDPais through REP_GerirPaises.
        /// </summary>
        public static bool EliminarPais(int TipoAccao, int IDPais, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirPaises");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPais", IDPais));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // As in the other deletes, an exception here bypasses the return and is raised
                // after finally closes the connection.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Produtos/Servicos"

        /// <summary>
        /// Reads product and service rows through REP_GerirProdutosServicos with TipoAccao and
        /// UserID.
        /// </summary>
        public static DataTable GetProdutoServico(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDProduto with a description and four int links: IDUnidade,
        /// IDGrupoProdutos, IDTipoProdutos and IDImpostos. With Estado, UserID and TipoAccao this
        /// makes nine parameters, all typed int or long apart from Descricao.
        /// </summary>
        public static bool ActualizarProdutoServico(int TipoAccao, int IDProduto, string Descricao, int IDUnidade, int IDGrupoProdutos, int IDTipoProdutos, int IDImpostos, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // The four link ids are plain ints, so unlike IDProduto in the Impostos methods
                // they cannot carry a non-int value. The caller must pass a number for each.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUnidade", IDUnidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupoProdutos", IDGrupoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProdutos", IDTipoProdutos));
                // The tax link is sent as @IDImpostos, a different name from the @IDImposto key
                // used by the Impostos region's own methods.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDImpostos", IDImpostos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // All nine parameters go out in a single execution. The result is true unless the
                // command throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a product or service record with the same links as the update but no IDProduto, so
        /// eight parameters are attached.
        /// </summary>
        public static bool AdicionarProdutoServico(int TipoAccao, string Descricao, int IDUnidade, int IDGrupoProdutos, int IDTipoProdutos, int IDImpostos,  int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUnidade", IDUnidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupoProdutos", IDGrupoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProdutos", IDTipoProdutos));
                // The order of the link parameters matches ActualizarProdutoServico: unit, group,
                // type, then tax.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDImpostos", IDImpostos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the product or service record keyed by IDProduto, sending only TipoAccao, the
        /// key and UserID.
        /// </summary>
        public static bool EliminarProdutoServico(int TipoAccao, int IDProduto, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Whether dependent rows block the delete is not visible here. Any resulting error
                // arrives as an exception from this call.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Produtos/Servicos Grupos"

        /// <summary>
        /// Reads the ProdutosServicosGrupos rows through REP_GerirProdutosServicosGrupos.
        /// </summary>
        public static DataTable GetProdutosServicosGrupos(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosGrupos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool ActualizarProdutosServicosGrupos(int TipoAccao, int IDGrupoProdutos, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosGrupos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupoProdutos", IDGrupoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Returns true after this call completes, regardless of how many rows changed.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a ProdutosServicosGrupos record from Descricao and Estado, sending no
        /// IDGrupoProdutos.
        /// </summary>
        public static bool AdicionarProdutosServicosGrupos(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosGrupos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Exceptions from the insert propagate. The finally block still closes the
                // connection.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the group keyed by IDGrupoProdutos through REP_GerirProdutosServicosGrupos.
        /// </summary>
        public static bool EliminarProdutosServicosGrupos(int TipoAccao, int IDGrupoProdutos, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosGrupos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupoProdutos", IDGrupoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Produtos/Servicos Tipos"

        /// <summary>
        /// Reads the ProdutosServicosTipos rows through REP_GerirProdutosServicosTipos.
        /// </summary>
        public static DataTable GetProdutosServicosTipos(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosTipos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDTipoProdutos, the same key name the product methods send
        /// as a link, with Descricao and Estado.
        /// </summary>
        public static bool ActualizarProdutosServicosTipos(int TipoAccao, int IDTipoProdutos, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosTipos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProdutos", IDTipoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The discarded row count means a stale IDTipoProdutos still produces true.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a ProdutosServicosTipos record from Descricao and Estado.
        /// </summary>
        public static bool AdicionarProdutosServicosTipos(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosTipos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the record keyed by IDTipoProdutos and returns true once the command has run.
        /// </summary>
        public static bool EliminarProdutosServicosTipos(int TipoAccao, int IDTipoProdutos, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirProdutosServicosTipos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProdutos", IDTipoProdutos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tabela Precos"

        /// <summary>
        /// Reads TabelaPrecos rows through REP_GerirTabelaPrecos with TipoAccao and UserID.
        /// </summary>
        public static DataTable GetTabelaPrecos(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTabelaPrecos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the TabelaPrecos record keyed by IDTabelaPrecos with fifteen parameters: a
        /// DateTime, two strings, five int links, three doubles, Estado, UserID and TipoAccao. All
        /// of them are sent as given, with no validation or derivation in this method.
        /// </summary>
        public static bool ActualizarTabelaPrecos(int TipoAccao, int IDTabelaPrecos, DateTime DataEntradaVigor, string epocaVenatoria, string Descricao, int IDProduto, int IDTipoExame, int IDTipoProva, int IDModalidadeTipoServ, int IDTipoMoeda, 
            double ValorUnitarioVenda, double ValorUnitarioCusto, double PercVendaCusto, int Estado, long UserID)
        {
            // The long parameter list makes a mismatch between signature order and attach order
            // easy to miss. Each value below is matched to its parameter by name, not by position
            // in the signature.
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTabelaPrecos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTabelaPrecos", IDTabelaPrecos));
                // DataEntradaVigor is a DateTime value type, so a date is always sent. A caller
                // without one must still pass some DateTime.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataEntradaVigor", DataEntradaVigor));
                // epocaVenatoria is sent as a string under @EpocaVenatoria, not as an int id like
                // the other links in this list.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@EpocaVenatoria", epocaVenatoria));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));                
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDModalidadeTipoServ", IDModalidadeTipoServ));
                // @IDTipoMoeda closes the run of five Int32 links that starts with @IDProduto.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoMoeda", IDTipoMoeda));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@ValorUnitarioVenda", ValorUnitarioVenda));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@ValorUnitarioCusto", ValorUnitarioCusto));
                // PercVendaCusto is not computed from the two values above. A caller passing 100
                // for venda and 80 for custo still sends whatever percentage it supplied, so
                // consistency among the three rests with the caller.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@PercVendaCusto", PercVendaCusto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // All fifteen parameters go out in one execution, and the result is true unless it
                // throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a TabelaPrecos record with the update's list minus IDTabelaPrecos, so fourteen
        /// parameters are attached.
        /// </summary>
        public static bool AdicionarTabelaPrecos(int TipoAccao, DateTime DataEntradaVigor, string epocaVenatoria, string Descricao, int IDProduto, int IDTipoExame, int IDTipoProva, int IDModalidadeTipoServ, int IDTipoMoeda,
            double ValorUnitarioVenda, double ValorUnitarioCusto, double PercVendaCusto, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTabelaPrecos");

                // TipoAccao is followed directly by @DataEntradaVigor, because there is no key to
                // send on insert.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));                
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataEntradaVigor", DataEntradaVigor));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@EpocaVenatoria", epocaVenatoria));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProduto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDModalidadeTipoServ", IDModalidadeTipoServ));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoMoeda", IDTipoMoeda));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@ValorUnitarioVenda", ValorUnitarioVenda));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@ValorUnitarioCusto", ValorUnitarioCusto));
                // As in the update, the three doubles are forwarded unchanged. No relation among
                // them is checked.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@PercVendaCusto", PercVendaCusto));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // No key for the new price row is read back.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the TabelaPrecos record keyed by IDTabelaPrecos, sending only TipoAccao, the key
        /// and UserID.
        /// </summary>
        public static bool EliminarTabelaPrecos(int TipoAccao, int IDTabelaPrecos, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTabelaPrecos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTabelaPrecos", IDTabelaPrecos));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tipos Exame"

        /// <summary>
        /// Reads TiposExame rows through REP_GerirTiposExame.
        /// </summary>
        public static DataTable GetTiposExame(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposExame");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the TiposExame record keyed by IDTipoExame, the same parameter name the
        /// TabelaPrecos methods send as a link.
        /// </summary>
        public static bool ActualizarTiposExame(int TipoAccao, int IDTipoExame, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposExame");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // True follows completion. An unmatched IDTipoExame is not reported.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a TiposExame record from Descricao and Estado. The method name is singular, while
        /// the read and the update use TiposExame.
        /// </summary>
        public static bool AdicionarTipoExame(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposExame");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the TiposExame record keyed by IDTipoExame through REP_GerirTiposExame.
        /// </summary>
        public static bool EliminarTipoExame(int TipoAccao, int IDTipoExame, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposExame");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tipos Prova"

        /// <summary>
        /// Reads TiposProva rows through REP_GerirTiposProva.
        /// </summary>
        public static DataTable GetTiposProva(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposProva");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the TiposProva record keyed by IDTipoProva with Descricao and Estado.
        /// </summary>
        public static bool ActualizarTipoProva(int TipoAccao, int IDTipoProva, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposProva");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // The method returns true once this completes. Errors propagate after the
                // connection is closed.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sits among the TiposProva methods but uses its own command, EX_ActualizarAdminParameter.
        /// It sends an int id plus two strings and no TipoAccao or user id, so the call carries no
        /// record of who made the change.
        /// </summary>
        public static bool EX_ActualizarAdminParameter(int IDParameter, string Descricao, string value)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_ActualizarAdminParameter");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDParameter", IDParameter));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // The lower-case name value is sent as @value. Both strings are passed through
                // without checks.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@value", value));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a TiposProva record from Descricao and Estado through REP_GerirTiposProva.
        /// </summary>
        public static bool AdicionarTipoProva(int TipoAccao, string Descricao, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposProva");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the TiposProva record keyed by IDTipoProva and returns true when the command
        /// completes.
        /// </summary>
        public static bool EliminarTipoProva(int TipoAccao, int IDTipoProva, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposProva");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tipos Entidade"

        /// <summary>
        /// Reads TiposEntidade rows through REP_GerirTiposEntidade.
        /// </summary>
        public static DataTable GetTiposEntidade(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDTiposEntidade with Descricao, an int Singulares value and
        /// Estado. Singulares is sent as an Int32 with no range check, so any int the caller picks
        /// reaches the command.
        /// </summary>
        public static bool ActualizarTiposEntidade(int TipoAccao, int IDTiposEntidade, string Descricao, int Singulares, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTiposEntidade", IDTiposEntidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // @Singulares sits between @Descricao and @Estado in both the update and the
                // insert.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Singulares", Singulares));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Six parameters are attached before execution, and the result is true unless it
                // throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a TiposEntidade record from Descricao, Singulares and Estado, with no key sent or
        /// returned.
        /// </summary>
        public static bool AdicionarTiposEntidade(int TipoAccao, string Descricao, int Singulares, int Estado, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Singulares", Singulares));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the TiposEntidade record keyed by IDTiposEntidade through
        /// REP_GerirTiposEntidade.
        /// </summary>
        public static bool EliminarTiposEntidade(int TipoAccao, int IDTiposEntidade, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposEntidade");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTiposEntidade", IDTiposEntidade));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tipos Requerimentos"

        /// <summary>
        /// Reads TiposRequerimentos rows through REP_GerirTiposRequerimentos.
        /// </summary>
        public static DataTable GetTiposRequerimentos(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposRequerimentos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the record keyed by IDTipoRequerimento. Besides Descricao and Estado, it sends a
        /// single char AuxFilter and an int registaNovaCarta, seven parameters in all.
        /// </summary>
        public static bool ActualizarTiposRequerimentos(int TipoAccao, int IDTipoRequerimento, string Descricao, char AuxFilter, int Estado, int registaNovaCarta, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposRequerimentos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoRequerimento", IDTipoRequerimento));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // AuxFilter is a char but is tagged DbType.String, so it goes to GetParameter as a
                // boxed char with a string type tag.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@AuxFilter", AuxFilter));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                // registaNovaCarta is passed under the capitalised name @RegistaNovaCarta. Its int
                // value is forwarded without any check.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RegistaNovaCarta", registaNovaCarta));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                // Completion means true. The number of rows changed is not examined.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a TiposRequerimentos record with the update's fields minus the key: Descricao,
        /// AuxFilter, Estado and registaNovaCarta.
        /// </summary>
        public static bool AdicionarTiposRequerimentos(int TipoAccao, string Descricao, char AuxFilter, int Estado, int registaNovaCarta, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposRequerimentos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // The char-to-String tagging matches the update, so both methods hand GetParameter
                // the same kind of value.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@AuxFilter", AuxFilter));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Estado", Estado));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RegistaNovaCarta", registaNovaCarta));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes the record keyed by IDTipoRequerimento, sending only TipoAccao, the key and
        /// UserID.
        /// </summary>
        public static bool EliminarTiposRequerimentos(int TipoAccao, int IDTipoRequerimento, long UserID)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirTiposRequerimentos");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoRequerimento", IDTipoRequerimento));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Tabs"

        /// <summary>
        /// Runs REP_GetProcessos with no parameters at all and returns its rows. It depends on
        /// nothing but the session connection.
        /// </summary>
        public static DataTable GetProcessos()
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GetProcessos");

                // With no parameters attached, the command as built by GetCommand is run directly
                // to fill the DataTable.
                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the rows REP_GetProcessoTabs yields for one IDProcesso, which is the only
        /// parameter sent.
        /// </summary>
        public static DataTable GetProcessoTabs(int IDProcesso)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GetProcessoTabs");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "IDProcesso", IDProcesso));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends a process id, an XML string and an account id to REP_AdicionaTabs. It returns
        /// nothing, so success means only that no exception was thrown.
        /// </summary>
        public static void AdicionaTab(int IDProcesso, string XML, long IDAccount)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_AdicionaTabs");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                // The XML text is neither built nor validated here. It is sent as a plain
                // DbType.String exactly as the caller passed it.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                // Nothing follows the execution, so the method ends straight after it, and finally
                // closes the connection.
                objCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region "Codigo Postal"

        /// <summary>
        /// Unlike the other Get methods, this read also sends filter values. CodigoPostal,
        /// CodigoAuxiliar and Descricao are typed object, so the caller decides what each boxed
        /// value is, and each is tagged DbType.String.
        /// </summary>
        public static DataTable GetCodigoPostal(int TipoAccao, object CodigoPostal, object CodigoAuxiliar, object Descricao, long IDAccount)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirCodigosPostais");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoPostal", CodigoPostal));
                // The CodigoAuxiliar argument is sent under the shorter name @CodigoAux, as in the
                // insert and the update.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoAux", CodigoAuxiliar));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // IDAccount is sent under @UserID, the same parameter name the other regions use
                // for their long user ids.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", IDAccount));

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool EliminarCodigoPostal(int TipoAccao, int IDCodigoPostal, long IDAccount)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirCodigosPostais");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostal", IDCodigoPostal));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", IDAccount));
                // As elsewhere, a key that matches nothing still leads to true.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a CodigosPostais record from three strings. Here they are typed string, not object
        /// as in GetCodigoPostal, so a caller cannot pass a non-string value.
        /// </summary>
        public static bool AdicionarCodigoPostal(int TipoAccao, string CodigoPostal, string CodigoAuxiliar, string Descricao, long IDAccount)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirCodigosPostais");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoPostal", CodigoPostal));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoAux", CodigoAuxiliar));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                // The account id again travels as @UserID. Five parameters in all precede the
                // execution.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", IDAccount));
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates the CodigosPostais record keyed by IDCodigoPostal with the same three strings as
        /// the insert, giving six parameters.
        /// </summary>
        public static bool ActualizarCodigoPostal(int TipoAccao, int IDCodigoPostal, string CodigoPostal, string CodigoAuxiliar, string Descricao, long IDAccount)
        {
            try
            {
                bool result = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirCodigosPostais");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostal", IDCodigoPostal));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoPostal", CodigoPostal));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoAux", CodigoAuxiliar));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", IDAccount));
                // The update's row count is discarded, and the method returns true unless this
                // throws.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        /// <summary>
        /// Runs EX_GetAdminParametersAllowChange with no parameters and returns its rows. It sits
        /// outside any region but follows the same open, read, close path.
        /// </summary>
        public static DataTable EX_GetAdminParametersAllowChange()
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GetAdminParametersAllowChange");

                return UtilsDB.GetDataTable(objCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #region "Helper"

        /// <summary>
        /// Sends a helper name, its HTML text and a user id to EX_UpdateHelperContext. The user id
        /// here is an int tagged Int32, while the table methods take a long tagged Int64.
        /// </summary>
        public static bool EX_UpdateHelperContext(string HelperName, string HelperHTML, int IDUser)
        {
            try
            {
                bool result = false; ;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand objCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_UpdateHelperContext");

                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@HelperName", HelperName));
                // HelperHTML is passed as a plain string, with no encoding or size check in this
                // method.
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@HelperHTML", HelperHTML));
                objCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUser", IDUser));
                // Completion yields true. Any failure propagates once the finally block has closed
                // the session connection.
                objCommand.ExecuteNonQuery();

                result = true;

                return result;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion
    }
}
