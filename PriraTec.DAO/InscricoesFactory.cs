/*
 * Wraps named database procedures for enrolments, payment orders, uploaded documents and exam
 * lookups in static methods that all follow one recipe. Each takes the connection from
 * Session["conn"], builds a command from a procedure name with UtilsDB.GetCommand, adds each
 * argument with UtilsDB.GetParameter, executes, and closes in a finally block. Results come back
 * as tables or a DataSet filled by UtilsDB helpers, as a success flag taken from the affected-row
 * count or the first cell of a result, or as values read from output and return-value parameters
 * after execution. The methods that accept a DbTransaction can be chained inside one caller-owned
 * transaction, with ids handed back through ref arguments for the next call. The other methods
 * must run only while no such transaction holds the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using VELRIVEXUtils;
using System.Data.Common;
using System.Data.OleDb;
using System.Web;

namespace PriraTec.DAO
{
    /// <summary>
    /// All members are static and share the one connection stored in the ASP.NET session under
    /// "conn". Every call therefore needs a live HttpContext with session state and a connection
    /// already placed there. Methods that take a DbTransaction open the connection only when it is
    /// closed. They leave it open whenever a transaction is passed, so several inserts can run in
    /// one transaction; the caller then owns commit, rollback and closing the connection. Every
    /// other method opens and closes the connection itself.
    /// </summary>
    public class InscricoesFactory
    {		
        
        /// <summary>
        /// Runs GEC_SELECT_Inscricoes_Pendentes with seven filters and returns whatever table
        /// UtilsDB.GetDataTable builds from its result. Every filter is always added, whether it is
        /// zero, empty or null, so the procedure alone decides which ones narrow the search. The
        /// connection is closed in the finally block even when the query throws, so the next method
        /// on the same session finds it closed and can open it again.
        /// </summary>
        public static DataTable PesquisarInscricoesaValidar(int IDEntidade, string Localidade, string Morada, Nullable<DateTime> DataExame, int IDDistrito, int idTipoExame, int idInscricao)
        {
            // Open is called without checking state, so this must not run while a transaction from
            // the other methods holds the session connection open. DbConnection.Open on an already
            // open connection throws InvalidOperationException.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                // The command is built on the same session connection object that was just opened;
                // every later parameter is attached to this one command.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_Inscricoes_Pendentes");
                // Searches get 120 seconds, four times the 30-second ADO.NET default.
                dbCommand.CommandTimeout = 120;
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Localidade", Localidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Morada", Morada));
                // DataExame is a nullable DateTime boxed to object. When it has no value, the
                // boxed argument is null rather than a default date, so an empty date reaches
                // UtilsDB.GetParameter as null.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataExame", DataExame));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", idTipoExame));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", idInscricao));
                // The return expression is evaluated before the finally block runs, so
                // GetDataTable finishes against the open connection and only then is the
                // connection closed.
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends a file's bytes and metadata to UploadFileInscricao and reports whether a row was
        /// affected. It works in two modes: with a null Transaction it is a self-contained call
        /// that closes the connection, and with a transaction it is one step of a larger unit of
        /// work that the caller commits or rolls back. Transaction is passed by ref but is never
        /// reassigned here, so the caller's variable is the same object on return.
        /// </summary>
        public static bool UploadFile(string strFilename, byte[] myData, int id, string table, long resIDExameInscricao, long IDEntidade, DateTime DataEmissao, string fileType, ref DbTransaction Transaction)
        {
            // Whatever fails inside this block is rethrown by the catch, and the finally block
            // still runs first, so the connection is closed on failure only when no transaction
            // was passed.
            try
            {
                // The connection is opened only when closed, because a caller running a
                // transaction keeps it open between calls.
                if(((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                // The transaction assigned below must belong to this same session connection.
                // Under SqlClient, a command whose connection differs from its transaction's
                // connection throws when executed.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "UploadFileInscricao");
                
                // With SqlClient, a command on a connection that has a pending local transaction
                // must carry that transaction, or execution throws. Setting it here enlists the
                // upload in the caller's unit of work.
                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;                    
                }

                //file name    
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@FileName", strFilename));
                
                //the actual file
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Binary, "@myData", myData));
                
                //the id of selected record
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@id", id));
                
                //id of the table with files we are working with
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@table", table));

                // resIDExameInscricao and IDEntidade are longs and are sent as Int64, unlike id,
                // which stays Int32.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@resIDExameInscricao", resIDExameInscricao));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataEmissao", DataEmissao));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@FileType", fileType));

                // Execution happens inside the caller's transaction when one was set above, so the
                // row it writes becomes visible to other connections only after the caller
                // commits.
                int result = dbCommand.ExecuteNonQuery();

                // This is true only when at least one row is reported as affected. If the
                // procedure switches row counting off, the count is -1 and this returns false even
                // after a stored upload.
                return (result > 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // When a transaction is passed, the connection stays open for the next step; the
                // caller closes it after commit or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Stores image bytes for one exam plan through UploadImagePauta, together with the
        /// uploading user and the file type. Unlike UploadFile it takes no transaction and opens
        /// the connection unconditionally. It therefore cannot join a caller's unit of work, and
        /// calling it while a transaction keeps the connection open makes Open throw before
        /// anything is sent.
        /// </summary>
        public static bool UploadImagePauta(byte[] myData, long IDPlanoExame, long IDUser, string FileType)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                // Only four parameters are sent: the bytes, the plan id, the user and the file
                // type. No file name or issue date is passed, unlike the other upload methods.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "UploadImagePauta");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Binary, "@myData", myData));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPlanoExame", IDPlanoExame));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@FileType", FileType));

                int result = dbCommand.ExecuteNonQuery();

                // This is true only when at least one row is reported as affected; a count of -1
                // from a procedure with row counting off gives false.
                return (result > 0);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }
        

        /// <summary>
        /// Uploads a requirement document through UploadFileReqDocs. The ids here are Int32, where
        /// UploadFile uses Int64 for the entity. No file type and no transaction are taken, so this
        /// always runs as its own call and always closes the connection afterwards.
        /// </summary>
        public static bool UploadFileReqDocs(string strFilename, byte[] myData, int id, string table, int resIDReq, int IDEntidade, DateTime DataEmissao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "UploadFileReqDocs");

                //the actual file
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Binary, "@myData", myData));
                
                //the id of selected record
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@id", id));
                
                // The table name is passed as a plain string parameter, so it reaches the
                // procedure as data and does not become part of the command text built here.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@table", table));
                
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@resIDReq", resIDReq));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataEmissao", DataEmissao));

                // The count that ExecuteNonQuery reports covers every statement the procedure
                // runs, so one upload that touches two rows reports 2 and still yields true.
                int result = dbCommand.ExecuteNonQuery();

                // This is true only when at least one row is reported as affected; a count of -1
                // from a procedure with row counting off gives false.
                return (result > 0);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the pending-payment rows of one entity from GEC_PAGAMENTOS_PENDENTES. The table
        /// comes straight from UtilsDB.GetDataTable with no filtering or reshaping here, so the
        /// column set is whatever the procedure selects.
        /// </summary>
        public static DataTable GetPagamentosPendentes(int IDEntidade)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_PAGAMENTOS_PENDENTES");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Lists exams from GEC_SELECT_Exames filtered by district, exam type, test type and
        /// application. All four ids are always sent, including 0, so any meaning of 0 as "all" is
        /// up to the procedure.
        /// </summary>
        public static DataTable GetExamesList(int IDDistrito, int IDTipoExame, int IDTipoProva, int IDApplication)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_Exames");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDApplication", IDApplication));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the rows GEC_SELECT_DevolveInscricao gives for one enrolment id. The result is a
        /// table, so callers must handle zero rows for an unknown id themselves.
        /// </summary>
        public static DataTable GetInscricao(int IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DevolveInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Fetches the convocation number data for one enrolment as a table from
        /// USPDevolveNumeroConvocatoria. The number is not extracted here; callers read it from the
        /// returned rows.
        /// </summary>
        public static DataTable devolveNumeroConvocatoria(int IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPDevolveNumeroConvocatoria");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the item rows that USPSelectInscricoesItems holds for one enrolment, as a table
        /// with one row per item the procedure selects.
        /// </summary>
        public static DataTable InscricoesItems(int IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPSelectInscricoesItems");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve Boolean - Inscricoes Activas na tabela Definicoes 
        /// </summary>
        /// <returns></returns>
        public static bool InscricoesActivas(ref object Ano, ref object IDEpoca)
        {
            // Reads both enrolment-period outputs in one call. The values are handed back through
            // the object ref arguments so the caller gets them and the yes or no answer together.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPDevolveInscricoesActiva");
                // Both parameters are output only and are seeded with 0. The procedure overwrites
                // them, and a NULL it sets comes back as DBNull.Value.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", 0, ParameterDirection.Output));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", 0, ParameterDirection.Output));
                // The output values exist only after execution finishes, which is why they are
                // read below this call and not before it.
                dbCommand.ExecuteNonQuery();
                // This is true only when both outputs are non-null. Both ref arguments are
                // assigned even when it is false, and then at least one of them holds
                // DBNull.Value, not null.
                bool returnValue = dbCommand.Parameters["@Ano"].Value != DBNull.Value && dbCommand.Parameters["@IDEpoca"].Value != DBNull.Value;
                Ano = dbCommand.Parameters["@Ano"].Value;
                IDEpoca = dbCommand.Parameters["@IDEpoca"].Value;
                return returnValue;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve Boolean - Entidade Inscrita
        /// </summary>
        /// <returns></returns>
        public static bool isEntidadeInscrita(int IDEntidade)
        {
            // Asks USPDevolveEntidadeInscrita whether an entity is enrolled and turns the
            // procedure's integer return code into a boolean.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPDevolveEntidadeInscrita");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeUtente", IDEntidade));
                // The return-value parameter starts as null. After execution it holds the
                // procedure's integer RETURN value, which SQL Server always supplies, and that
                // value is 0 when the procedure ends without an explicit RETURN.
                DbParameter returnValueParameter = UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null);
                returnValueParameter.Direction = ParameterDirection.ReturnValue;
                dbCommand.Parameters.Add(returnValueParameter);
                dbCommand.ExecuteNonQuery();
                // Example: a return code of 3 gives true, while 0 or -1 gives false.
                bool returnValue = false;
                // Any positive return value counts as enrolled.
                if (Convert.ToInt32(dbCommand.Parameters["@Return_Value"].Value) > 0)
                    returnValue = true;
                return returnValue;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Inserir OrdemLiquidacao OnInscricao
        /// </summary>
        /// <returns></returns>
        public static bool InsertOrdemLiquidacaoOnInscricao(int IDEntidadeReceptora, int IDEntidadeRecDados, DateTime DataResumoOL, DateTime UtenteDataPagamento, int UtenteIDModoPagamento, string UtenteNumeroDocPagamento, int UtenteIDZonaInterBancaria, object PrestServDataVencimento, object PrestServDataRecebimento, object PrestServIDModoPagamento, object PrestServNumeroDocPagamento, object PrestServBancoCheques, object PrestServIDZonaInterbanc, object PrestServNIB, string XML, int IDStatus, long IDAccount, ref bool dbError, ref int GetIDNLiquidacao, ref DbTransaction Transaction)
        {
            // Creates a payment order and returns its id through GetIDNLiquidacao, so a caller can
            // pass that id to a later insert in the same transaction. The procedure's result set,
            // its @dbError output and the ref arguments together carry the outcome. The bool
            // result never signals failure on its own, because failures arrive as exceptions.
            try
            {
                // The connection is opened only when closed, because a caller running a
                // transaction keeps it open between calls.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                // USPOrdensLiquidacaoOnInscricoes both returns a result set, which is read further
                // down, and sets @dbError.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPOrdensLiquidacaoOnInscricoes");

                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;
                }

                // Inserts get 60 seconds, twice the 30-second ADO.NET default.
                dbCommand.CommandTimeout = 60;

                // Ids of zero or less are not sent, so the procedure falls back to its declared
                // default for these parameters instead of receiving 0.
                if (IDEntidadeReceptora > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeReceptora", IDEntidadeReceptora));
                if (IDEntidadeRecDados > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeRecDados", IDEntidadeRecDados));
                // The two dates are always added, even though several ids around them are left out
                // when they are not positive.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataResumoOL", DataResumoOL));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@UtenteDataPagamento", UtenteDataPagamento));
                if (UtenteIDModoPagamento > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@UtenteIDModoPagamento", UtenteIDModoPagamento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@UtenteNumeroDocPagamento", UtenteNumeroDocPagamento));
                if (UtenteIDZonaInterBancaria > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@UtenteIDZonaInterBancaria", UtenteIDZonaInterBancaria));
                // The service-provider dates are objects, so callers can pass DBNull.Value to send
                // SQL NULL. Unlike the two ids guarded below, these are always added whatever they
                // hold.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@PrestServDataVencimento", PrestServDataVencimento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@PrestServDataRecebimento", PrestServDataRecebimento));
                // Only DBNull.Value counts as absent here; a C# null still adds the parameter.
                if (PrestServIDModoPagamento != DBNull.Value)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@PrestServIDModoPagamento", PrestServIDModoPagamento));
                // These two provider values are always sent, whatever they hold, and only the two
                // provider ids are guarded against DBNull.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@PrestServNumeroDocPagamento", PrestServNumeroDocPagamento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@PrestServBancoCheques", PrestServBancoCheques));
                if (PrestServIDZonaInterbanc != DBNull.Value)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@PrestServIDZonaInterbanc", PrestServIDZonaInterbanc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@PrestServNIB", PrestServNIB));
                // The XML text is sent as a plain string parameter, so its content is not parsed
                // here and any format check happens in the procedure.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatus", IDStatus));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDAccount));
                // If the procedure leaves @dbError NULL, the parameter holds DBNull and
                // Convert.ToBoolean further down throws InvalidCastException, so the procedure
                // must always set this output.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@dbError", null, ParameterDirection.Output));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "Return_Value", null, ParameterDirection.ReturnValue));

                // The new order id comes from the first column of the first row of the procedure's
                // result set, not from the return value or @dbError. An empty result throws
                // IndexOutOfRangeException. The method returns true whenever this line succeeds.
                GetIDNLiquidacao = Convert.ToInt32(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
                // The output flag is read only after the result set has been consumed. SqlClient
                // fills output parameters only when the reader over the results is closed.
                dbError = Convert.ToBoolean(dbCommand.Parameters["@dbError"].Value);
                return true;

            }
            finally
            {
                // With a transaction, the connection stays open; the caller closes it after commit
                // or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Inserir Inscricao
        /// </summary>
        /// <returns></returns>
        public static bool InsertInscricao(string RefInscricaoNum, int IDEntidadeUtente, int IDEntidadeRecepcao, int IDEntidadeRecolhaDados, int IDContrato, int Ano, int IDEpoca, DateTime DataInscricao, DateTime DataRecepcao, DateTime DataRecolhaDados, string NumeroCartacacador, bool SabeLer, int IDServicoNucleo, int IDNLiquidacao, int IDStatus, int IDStatusItem, long IDUser, string XML, ref bool dbError, ref int IDInscricao, ref DbTransaction Transaction)
        {
            // Inserts an enrolment through USPInscricoes and writes the new id into the
            // IDInscricao ref argument. It returns true only when rows were affected. dbError is
            // filled from the procedure's output in every run that does not throw.
            try
            {
                // The connection is opened only when closed, because a caller running a
                // transaction keeps it open between calls.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                // InsertInscricao_New calls the same procedure, but with a different parameter
                // set. This version sends @RefInscricaoNum, @IDContrato, @DataInscricao and
                // @IDServicoNucleo, and it sends no @IDDistrito and sets no timeout.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPInscricoes");

                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;
                }

                // @IDInscricao is always sent as 0 here; the new id comes back through the
                // procedure's return value.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", 0));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@RefInscricaoNum", RefInscricaoNum));
                // The three entity ids are ints here but go out as Int64, so values are widened
                // and never truncated.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeUtente", IDEntidadeUtente));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecolhaDados", IDEntidadeRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDContrato", IDContrato));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInscricao", DataInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecolhaDados", DataRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumeroCartaCacador", NumeroCartacacador));
                // SabeLer is sent as a Boolean, which SQL Server receives as a bit.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDNLiquidacao", IDNLiquidacao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatus", IDStatus));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatusItem", IDStatusItem));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                // @dbError must be set by the procedure. A NULL would come back as DBNull and make
                // Convert.ToBoolean throw InvalidCastException after the insert has already run.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@dbError", null, ParameterDirection.Output));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, ParameterDirection.ReturnValue));
                bool returnValue = false;
                // ExecuteNonQuery returns the affected row count, which is -1 when the procedure
                // switches row counting off. For 0 or -1 the return value is not read, IDInscricao
                // keeps its incoming value, and false is returned.
                if (dbCommand.ExecuteNonQuery() > 0)
                {
                    returnValue = true;
                    // A SQL Server procedure's return value is an int, so the new id is read as
                    // Int32.
                    IDInscricao = Convert.ToInt32(dbCommand.Parameters["@Return_Value"].Value);
                }
                // dbError is read whether or not any rows were affected, so a false return can
                // still come with dbError set to true.
                dbError = Convert.ToBoolean(dbCommand.Parameters["@dbError"].Value);

                return returnValue;
            }
            finally
            {
                // With a transaction, the connection stays open; the caller closes it after commit
                // or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Anular Inscricao
        /// </summary>
        /// <returns></returns>
        public static bool AnularInscricao(int IDInscricao, long IDUser, ref DbTransaction Transaction)
        {
            // Cancels one enrolment through GEC_UPDATE_AnulaInscricao, recording the user who did
            // it. It can run on its own or inside a caller's transaction, and its result depends
            // only on the affected-row count.
            try
            {
                // The connection is opened only when it is closed, because a caller running a
                // transaction keeps it open between this call and the others.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_UPDATE_AnulaInscricao");

                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;
                }

                // The enrolment id goes as Int32 and the user as Int64, matching the argument
                // types.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));

                bool returnValue = false;
                // This is true only when the update reports at least one affected row; a count of
                // -1 gives false.
                if (dbCommand.ExecuteNonQuery() > 0)
                {
                    returnValue = true;
                }
                return returnValue;
            }
            finally
            {
                // With a transaction, the connection stays open; the caller closes it after commit
                // or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Actualizar Inscricao e Ordem de liquidação
        /// </summary>
        /// <returns></returns>
        public static bool UpdateInscricaoOrdemLiquidacao(int IDInscricao, int IDNLiquidacao, string RefInscricaoNum, int IDEntidadeRecepcao, DateTime DataInscricao,
            DateTime DataRecepcao, bool SabeLer, int IDServicoNucleo, int UtenteIDModoPagamento, string UtenteNumeroDocPagamento, int UtenteIDZonaInterBancaria, string IDUser)
        {
            // Updates an enrolment and its payment order in one procedure call. It takes no
            // transaction and opens the connection unconditionally. If a transaction from the
            // other methods is still holding the connection open, Open throws before the update is
            // sent.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPUpdateInscricaoOrdemLiquidacao");

                // The int ids are widened to Int64 for these parameters.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDInscricao", IDInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDNLiquidacao", IDNLiquidacao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@RefInscricaoNum", RefInscricaoNum));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInscricao", DataInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));
                // Unlike InsertOrdemLiquidacaoOnInscricao, the payment-mode and interbank-zone ids
                // are always sent here, so 0 reaches the procedure as 0 instead of letting it use
                // a default.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@UtenteIDModoPagamento", UtenteIDModoPagamento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@UtenteNumeroDocPagamento", UtenteNumeroDocPagamento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@UtenteIDZonaInterBancaria", UtenteIDZonaInterBancaria));
                // IDUser is a string here and is sent as String, unlike the other methods, which
                // send the user as Int64.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDUser", IDUser));

                bool returnValue = false;
                // This is true only when the update reports at least one affected row; a count of
                // -1 gives false.
                if (dbCommand.ExecuteNonQuery() > 0)
                {
                    returnValue = true;
                }
                return returnValue;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Updates an entity's address and contact details through GEC_UPDATE_MoradaContacto. The
        /// values are objects, so callers can pass DBNull.Value to send SQL NULL for any field.
        /// </summary>
        public static bool ActualizarMoradaContacto(long IDEntidade, object MoradaContacto, object LocalidadeContacto, object IDCodigoPostal, object IDPaisMorada, object CPEstrangeiro, object CPEstgDesc, object Telefone1, object Telefone2, object Email, long UserName)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_UPDATE_MoradaContacto");

                // Unlike the overload that takes IDDA2, this one always sends every parameter,
                // including null or DBNull values.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Morada", MoradaContacto));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Localidade", LocalidadeContacto));
                // The postal-code and country ids are passed as the objects given, with no
                // conversion here. The Int32 typing is left to the parameter.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostal", IDCodigoPostal));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMorada", IDPaisMorada));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiro", CPEstrangeiro));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgDesc", CPEstgDesc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                // The user is identified by a long sent as @UserName, after all the contact
                // fields.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserName", UserName));

                // This is true only when the update reports at least one affected row; a count of
                // -1 gives false.
                return dbCommand.ExecuteNonQuery() > 0;

            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool ActualizarMoradaContacto(long IDEntidade, object MoradaContacto, object LocalidadeContacto, object IDCodigoPostal, object IDPaisMorada, object CPEstrangeiro, object CPEstgDesc, object Telefone1, object Telefone2, object Email, long UserName, object IDDA2)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_UPDATE_MoradaContacto");
                // A value is sent only when its text form is non-empty, so omitted parameters take
                // the procedure's declared default. DBNull.Value.ToString() is empty, so DBNull
                // counts as absent. A null argument throws NullReferenceException on ToString.
                // Numeric zero prints as "0" and is sent as a real value, except IDEntidade, which
                // is sent only when above 0.
                if (IDEntidade > 0)
                {
                    // IDEntidade is already a long, so Convert.ToInt64 returns it unchanged.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", Convert.ToInt64(IDEntidade)));
                }
                // Example: a Morada of "" or DBNull.Value is left out; "Rua A" is sent; 0 is sent
                // as "0"; null throws before any command runs.
                if (MoradaContacto.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Morada", MoradaContacto));
                }
                if (LocalidadeContacto.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Localidade", LocalidadeContacto));
                }
                if (IDCodigoPostal.ToString().Length > 0)
                {
                    // Convert.ToInt32 throws FormatException when the text is not a whole number,
                    // for example "12a".
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostal", Convert.ToInt32(IDCodigoPostal)));
                }
                if (IDPaisMorada.ToString().Length > 0)
                {
                    // Example: "12" or the integer 12 becomes 12; "" skips the parameter; "x"
                    // throws FormatException before execution, so nothing is updated.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMorada", Convert.ToInt32(IDPaisMorada)));
                }
                if (CPEstrangeiro.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiro", CPEstrangeiro));
                }
                if (CPEstgDesc.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgDesc", CPEstgDesc));
                }
                if (Telefone1.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                }
                if (Telefone2.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                }
                if (Email.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                }

                // UserName is always sent, unlike the optional fields around it.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserName", UserName));

                if (IDDA2.ToString().Length > 0)
                {
                    // Convert.ToInt64 throws FormatException when IDDA2 is not a whole number.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDDA2", Convert.ToInt64(IDDA2)));
                }

                // This is true only when the update reports at least one affected row; a count of
                // -1 gives false.
                return dbCommand.ExecuteNonQuery() > 0;

            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve Calculo do Valor a pagar
        /// </summary>
        /// <returns></returns>
        public static double CalculaValorItems(string xml, int IDProdutoInscricao, long IdEntidade)
        {
            // Asks DevolveValorProduto for the amount to pay for an XML list of items, a product
            // and an entity. The amount comes back through the @ValorPagar output, not through a
            // result set.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "DevolveValorProduto");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", xml));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IDProdutoInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IdEntidade));
                // The output is declared as Double and passed the extra size argument 255. Its
                // value exists only after ExecuteNonQuery returns.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@ValorPagar", null, 255, ParameterDirection.Output));
                dbCommand.ExecuteNonQuery();
                return Convert.ToDouble(dbCommand.Parameters["@ValorPagar"].Value);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Searches enrolments through EX_GEC_SELECT_PesquisaInscricoes with up to eleven optional
        /// filters. It adds BICD and StatusEI to the filters that PesquisarInscricoes sends.
        /// </summary>
        public static DataTable EX_PesquisarInscricoes(object RefInscricao, object NContribuinte, object NomeEntidade, object IDDI, object NDocDI, object BICD, object Ano, object IDEpoca, object IDDistrito, object IDConcelho, object StatusEI)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GEC_SELECT_PesquisaInscricoes");
                // Searches get 120 seconds, as the other search methods do.
                dbCommand.CommandTimeout = 120;

                // The same non-empty-text rule as the address update applies to every filter.
                // DBNull and "" leave the filter out, null throws, and 0 is sent as a real filter
                // value.
                if (RefInscricao.ToString().Length > 0)
                {
                    // Example: RefInscricao "AB12" is sent, while "" and DBNull.Value are left out
                    // so the procedure sees its default for this filter.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@RefInscricao", RefInscricao));
                }
                if (NContribuinte.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                }
                if (NomeEntidade.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                }
                if (IDDI.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                }
                if (NDocDI.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                }
                if (BICD.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICD", BICD));
                }
                if (Ano.ToString().Length > 0)
                {
                    // Example: Ano given as 2020 or "2020" is sent; Ano given as DBNull.Value is
                    // left out; Ano given as null throws NullReferenceException on ToString.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                }
                if (IDEpoca.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                }
                if (IDDistrito.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                }
                if (IDConcelho.ToString().Length > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDConcelho", IDConcelho));
                }

                if (StatusEI.ToString().Length > 0)
                {
                    // StatusEI follows the same rule, so a status of 0 is sent as a real filter
                    // value and is not treated as absent.
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@StatusEI", StatusEI));
                }

                // The table is built while the connection is still open; the finally block closes
                // it afterwards.
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve Pesquisa dos Inscricoes
        /// </summary>
        /// <returns></returns>
        public static DataTable PesquisarInscricoes(object RefInscricao, object NContribuinte, object NomeEntidade, object IDDI, object NDocDI, object Ano, object IDEpoca, object IDDistrito, object IDConcelho)
        {
            // Runs the older search, GEC_SELECT_PesquisaInscricoes. It has nine filters and no
            // BICD or StatusEI.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_PesquisaInscricoes");
                // Searches get 120 seconds, four times the 30-second ADO.NET default.
                dbCommand.CommandTimeout = 120;


                // Unlike EX_PesquisarInscricoes, every filter is always sent, so empty or null
                // values reach the procedure as given and it decides how to treat them.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@RefInscricao", RefInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDConcelho", IDConcelho));

                // With every filter always present, a null argument is handed to
                // UtilsDB.GetParameter as null. How that becomes a SQL value is decided there, not
                // here.
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the data for an enrolment's convocation from
        /// GEC_SELECT_DadosConvocatoriaInscricao_New as a table.
        /// </summary>
        public static DataTable GetDadosConvocatoriaInscricao(int IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DadosConvocatoriaInscricao_New");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetDadosCartaCacador(int IDEntidade, int Validar)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPCartaCacadorValidar");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Valida", Validar));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static double GetTaxaProduto(int IDProduto)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_GetTaxa");
                // The int product id is added with DbType.String, so the provider receives its
                // text form, for example 7 as "7".
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDProduto", IDProduto));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Double, "@TAXA", null, 255, ParameterDirection.Output));

                dbCommand.ExecuteNonQuery();

                return Convert.ToDouble(dbCommand.Parameters["@TAXA"].Value.ToString());
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the rows for an enrolment receipt from USPRepComprovativoInscricao as a table.
        /// </summary>
        public static DataTable GetComprovativo(int IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPRepComprovativoInscricao");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Devolve Entidade Recepcao
        /// </summary>
        /// <param name="Pesquisa"></param>
        /// <returns></returns>
        public static DataTable GetEntidadesRecepcao(string Pesquisa)
        {
            // Searches receiving entities by free text in Pesquisa. The text is passed to
            // PesquisarEntidadeReceptora unchanged, with no trimming or wildcards added here.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "PesquisarEntidadeReceptora");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Pesquisa", Pesquisa));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve Inscricao By IDEntidade
        /// </summary>
        /// <param name="IDEntidade"></param>
        /// <returns></returns>
        public static DataTable GetInscricaoByIDEntidade(int IDEntidade)
        {
            // Returns the enrolment rows of one entity from
            // GEC_SELECT_DevolveInscricaoByIDEntidade. The entity id goes as Int32.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DevolveInscricaoByIDEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Devolve se fase de inscrição está activa (entre datas)
        /// </summary>
        /// <returns></returns>
        public static bool VerificaSeFaseInscricaoActiva()
        {
            // Checks whether the enrolment phase is active. The command takes no parameters, so
            // the procedure decides from its own data and the current time it uses.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                // Convert.ToBoolean accepts a bit, a number or the text "True"/"False". A number
                // gives true when it is not zero, so 2 gives true. A DBNull cell throws
                // InvalidCastException.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_VerificaSeFaseInscricaoActiva");
                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Inserir Inscricao
        /// </summary>
        /// <returns></returns>
        public static int InsertInscricao_New(ref int IDInscricao, int IDEntidadeUtente, int IDEntidadeRecepcao,
            int IDEntidadeRecolhaDados, int Ano, int IDEpoca, DateTime DataRecepcao, DateTime DataRecolhaDados,
            string NumeroCartacacador, bool SabeLer, int IDDistrito,
            int IDNLiquidacao, int IDStatus, int IDStatusItem, long IDUser, string XML, 
            ref bool dbError, ref DbTransaction Transaction)
        {
            // Inserts an enrolment through USPInscricoes with a district instead of a service id.
            // It returns the new id as an int, and 0 when nothing was affected. The IDInscricao
            // ref argument receives the same id, so callers can use either.
            try
            {
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPInscricoes");

                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;
                }

                // The insert gets 60 seconds, twice the 30-second ADO.NET default.
                dbCommand.CommandTimeout = 60;
                // The 0 is sent whatever the caller's IDInscricao holds. That argument is only
                // written, never read.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", 0));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeUtente", IDEntidadeUtente));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecolhaDados", IDEntidadeRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecolhaDados", DataRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumeroCartaCacador", NumeroCartacacador));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                // @IDDistrito takes the place of @IDServicoNucleo, which InsertInscricao sends to
                // the same procedure.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDNLiquidacao", IDNLiquidacao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatus", IDStatus));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatusItem", IDStatusItem));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@dbError", null, ParameterDirection.Output));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, ParameterDirection.ReturnValue));

                int returnValue = 0;
                // Example: if the procedure affects 2 rows and returns 154, IDInscricao becomes
                // 154 and 154 is returned. If it reports -1, IDInscricao keeps its old value and 0
                // is returned.
                if (dbCommand.ExecuteNonQuery() > 0)
                {
                    // The new id is returned, or 0 when no rows are reported as affected, so 0
                    // also means failure.
                    IDInscricao = Convert.ToInt32(dbCommand.Parameters["@Return_Value"].Value);
                    returnValue = IDInscricao;
                }
                // dbError is read on every run that does not throw. A NULL output throws
                // InvalidCastException after the insert has executed.
                dbError = Convert.ToBoolean(dbCommand.Parameters["@dbError"].Value);

                return returnValue;

            }
            finally
            {
                // With a transaction, the connection stays open; the caller closes it after commit
                // or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Inserts an exam enrolment through USPInscricoes_New, which is not the procedure that
        /// InsertInscricao_New calls. It returns the procedure's return value as the id. It does
        /// not check the affected-row count, so a return of 0 reaches the caller as an id of 0.
        /// </summary>
        public static long InsertInscricaoExame(int IDApplication, ref long IDInscricao, int IDEntidadeUtente, int IDEntidadeRecepcao,
            int IDEntidadeRecolhaDados, int Ano, int IDEpoca, DateTime DataRecepcao, DateTime DataRecolhaDados, string NumeroCartacacador, bool SabeLer,
            int IDServicoNucleo,int IDNLiquidacao, int IDStatus, int IDStatusItem, long IDUser, string XML,
            ref bool dbError, ref DbTransaction Transaction)
        {
            try
            {
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                // The procedure name differs from the method name's pairing: USPInscricoes_New is
                // used here, and USPInscricoes is used by InsertInscricao and InsertInscricao_New.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPInscricoes_New");

                if (Transaction != null)
                {
                    dbCommand.Transaction = Transaction;
                }

                dbCommand.CommandTimeout = 60;
                // @IDApplication is sent first and is specific to this insert. The other two
                // enrolment inserts do not send it.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDApplication", IDApplication));
                // Unlike InsertInscricao_New, the incoming IDInscricao is sent to the procedure
                // rather than a fixed 0.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeUtente", IDEntidadeUtente));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeRecolhaDados", IDEntidadeRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecolhaDados", DataRecolhaDados));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumeroCartaCacador", NumeroCartacacador));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDNLiquidacao", IDNLiquidacao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatus", IDStatus));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDStatusItem", IDStatusItem));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@dbError", null, ParameterDirection.Output));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, ParameterDirection.ReturnValue));

                // The row count is ignored; the id is read from the return value after every
                // successful execution.
                dbCommand.ExecuteNonQuery();

                // The id is narrowed through Int32 because a procedure's return value is an int,
                // then stored in the long ref argument.
                IDInscricao = Convert.ToInt32(dbCommand.Parameters["@Return_Value"].Value);
                // A NULL @dbError throws InvalidCastException here, after IDInscricao has already
                // been overwritten.
                dbError = Convert.ToBoolean(dbCommand.Parameters["@dbError"].Value);
                // The id and dbError both reach the caller, so a caller needs both to tell success
                // from failure. An id of 0 with dbError false is still returned without an
                // exception.
                return IDInscricao;
                
            }
            finally
            {
                // With a transaction, the connection stays open; the caller closes it after commit
                // or rollback.
                if (Transaction == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /*Método para inserir o processo de inscrição com os ficheiros que foram inseridos.*/
        public static long InsertInscricaoExameWithFiles(long IDUser, string XML, string XmlFiles)
        {
            // Inserts a complete exam enrolment, with its files described in a second XML payload,
            // in a single procedure call. The whole insert rests on
            // spr_INSERT_COMPLETE_ExameInscricao, and no transaction is involved here.
            try
            {
                // The connection is opened only when closed, but the finally block always closes
                // it. This method must therefore not run inside a caller's transaction on the
                // session connection.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "spr_INSERT_COMPLETE_ExameInscricao");

                dbCommand.CommandTimeout = 60;
                // The user id goes as Int64 under the name @IdUser, with a lower-case d, unlike
                // the @IDUser used by other methods.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdUser", IDUser));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", XML));
                // Both XML payloads are sent as plain strings, so their content is not checked
                // here.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XmlFiles", XmlFiles));

                // Only the integer return value is read back; no output parameters are declared.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return", null, ParameterDirection.ReturnValue));

                dbCommand.ExecuteNonQuery();

                long returnValue;

                // The return value is an int from the procedure, widened to long for the caller.
                returnValue = Convert.ToInt64(dbCommand.Parameters["@Return"].Value);

                return returnValue;
            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
                
            }
        }

        /// <summary>
        /// Asks sph_SELECT_VerificaProcessosInfracaoEmCurso about infraction processes for one
        /// entity and returns the procedure's integer return code without interpreting it.
        /// </summary>
        public static int GetStatusInfracaoParaInscricao(long IdEntidade)
        {
            try
            {
                // This opens only when closed but always closes in the finally block, so it must
                // not run inside a caller's transaction.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_SELECT_VerificaProcessosInfracaoEmCurso");

                dbCommand.CommandTimeout = 60;
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IdEntidade));

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return", null, ParameterDirection.ReturnValue));

                // No result set is read; only the return code matters, and it is available once
                // ExecuteNonQuery returns.
                dbCommand.ExecuteNonQuery();

                int returnValue;

                // The status is the procedure's integer return code; its meaning is defined by the
                // procedure.
                returnValue = Convert.ToInt32(dbCommand.Parameters["@Return"].Value);
                
                return returnValue;
            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();

            }
        }

        /// <summary>
        /// Looks up document ids for an entity and enrolment by document type and type table. All
        /// four values are always sent, and the rows come back as a table.
        /// </summary>
        public static DataTable GETIdDocumentoEntidade(int idTipoDocumento, string strTabelaTipoDoc, int idEntidade, int idInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetIDDocumentEntidade");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idTipoDocumento", idTipoDocumento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@strTabelaTipoDoc", strTabelaTipoDoc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idEntidade", idEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idInscricao", idInscricao));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the rows EX_GetDocuments gives for one document id.
        /// </summary>
        public static DataTable GETDocumento(int idDocumento)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetDocuments");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idDocumento", idDocumento));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Looks up company data by a branch name string. The result is a table, not a single id,
        /// so callers read the id from its rows.
        /// </summary>
        public static DataTable EX_GetIDEmpresa(string Filial)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetIDEmpresa");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Filial", Filial));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Asks EX_ValidaDataDocumentoIdent whether an identity-document date is acceptable for an
        /// entity, and reads the answer from the first cell of the result.
        /// </summary>
        public static bool EX_ValidaDataDocIDent(int IDEntidade, DateTime DataDocIdent)
        {
            try
            {
                // This opens only when closed but always closes in the finally block, so it must
                // not run inside a caller's transaction.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_ValidaDataDocumentoIdent");

                // The date is added before the entity id. The order differs from the signature,
                // and nothing is read back from these parameters.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataDocIdent", DataDocIdent));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));

                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Checks whether documents for an entity and enrolment are already validated. Unlike the
        /// other reads, it uses UtilsDB.GetDataSet and returns a DataSet, not a single table.
        /// </summary>
        public static DataSet SELECT_VerificaSeDocsJaValidados(long IdEntidade, long IdInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_SELECT_VerificaSeDocsJaValidados");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IdEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdInscricao", IdInscricao));

                return UtilsDB.GetDataSet(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Metodo que verifica se existem documentos para serem validados atraves do Entidade.
        /// </summary>
        /// <param name="IDEntidade">Entidade que foi devolvida atraves de metodos para se devolver a entidade</param>
        /// <returns></returns>
        public static bool EX_VerificaExistenciaDocsParaValidacao(long IDEntidade)
        {
            // Asks whether an entity has documents waiting for validation and answers from the
            // first cell of the result.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_VerificaExistenciaDocsParaValidacao");

                // The long entity id is added with DbType.Int32, the same typing that
                // SELECT_DocumentosParaValidar uses.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));

                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Metodo para devolver os documentos a serem validados pelo utilizador
        /// </summary>
        /// <param name="IDEntidade">Entidade que foi devolvida atraves de metodos para se devolver a entidade</param>
        /// <returns></returns>
        public static DataTable SELECT_DocumentosParaValidar(long IDEntidade, long IdInscricao)
        {
            // Returns the documents of an entity and enrolment that wait for validation, as a
            // table. Both ids are added with DbType.Int32.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DocumentosParaValidar");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdInscricao", IdInscricao));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns exam information for one enrolment from GEC_SELECT_InfoExame as a table.
        /// </summary>
        public static DataTable SELECT_InfoExame(long IdInscriao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_InfoExame");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdInscricao", IdInscriao));

                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sets the status of several documents and of the enrolment in one procedure call. The
        /// documents are described by an XML payload, and a description and the user are stored
        /// alongside.
        /// </summary>
        public static bool UPDATE_StatusDocumentos_StatusInscricao(bool statusInscricao, string xmlDocumentos, string descricao, long IDUser)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_UPDATE_StatusDocumentos_StatusInscricao");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@StatusInscricao", statusInscricao));
                // xmlDocumentos is the only parameter in this class typed DbType.Xml; the other
                // XML payloads go as String. It therefore reaches SQL Server as the xml type,
                // which rejects text that is not well-formed XML.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Xml, "@XmlDocumentos", xmlDocumentos));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));

                // Convert.ToBoolean on the row count gives false only for 0. Any other count,
                // including -1 when row counting is off, gives true.
                return Convert.ToBoolean(dbCommand.ExecuteNonQuery());
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reads one document's stored bytes through ExecuteScalar, which takes only the first
        /// column of the first row and ignores any further rows or columns.
        /// </summary>
        public static byte[] SELECT_DocumentoFileArray(long IdDocmento)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DocumentosFile");

                // The long document id is added with DbType.Int32.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDocumento", IdDocmento));

                // ExecuteScalar returns null when the query yields no rows, so the cast then gives
                // null. A NULL column comes back as DBNull, and the cast throws
                // InvalidCastException.
                return (byte[])dbCommand.ExecuteScalar();
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Validates an enrolment through EX_ValidaInscricao and can run inside a caller's
        /// transaction, so the validation commits or rolls back together with the caller's other
        /// steps.
        /// </summary>
        public static bool ValidaInscricao_New(int IDEntidade, DateTime DataRecepcao, int IDEntidadeRecepcao, DateTime DataRegisto, bool SabeLer, string XML, ref DbTransaction trans)
        {
            try
            {
                // The connection is opened only when closed, because a caller running a
                // transaction keeps it open between calls.
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_ValidaInscricao");

                if (trans != null)
                {
                    dbCommand.Transaction = trans;
                }

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRegisto", DataRegisto));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                // The XML argument is sent as @XmlIDPlano, the name ValidaInscricao also uses.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XmlIDPlano", XML));

                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
            }
            finally
            {
                // With a transaction the connection stays open for the caller's next step and
                // final close.
                if (trans == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// funcão para Devolver Boolean se entidade está no Estado Activo
        /// </summary>
        /// <param name="IDEntidade"></param>
        /// <returns></returns>
        public static bool EX_ValidaEntidadeParaInscricao(int IDEntidade)
        {
            // Checks through EX_ValidaEntidadeParaInscricao whether an entity may enrol. The
            // answer comes from the first cell of the result, not from a return code.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_ValidaEntidadeParaInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);

            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Runs sph_SELECT_ValidaEntidadeParaInscricao for an entity. Any rejection has to surface
        /// as a database error that ExecuteNonQuery throws, since no result is inspected.
        /// </summary>
        public static bool ValidaEntidadeParaInscricao(long IDEntidade)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_SELECT_ValidaEntidadeParaInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IDEntidade));
                // The procedure's result is not read, so this returns true whenever execution does
                // not throw. A negative outcome can reach the caller only as an exception.
                dbCommand.ExecuteNonQuery();
                return true;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Checks through EX_ValidaProvaParaInscricao whether an exam plan's test accepts
        /// enrolments, using the first cell of the result.
        /// </summary>
        public static bool EX_ValidaProvaParaInscricao(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_ValidaProvaParaInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);

            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Funcão para dar como Válida ou Inválida a inscricão
        /// </summary>
        /// <param name="IDEntidade"></param>
        /// <param name="DataRecepcao"></param>
        /// <param name="IDEntidadeRecepcao"></param>
        /// <param name="DataRegisto"></param>
        /// <param name="SabeLer"></param>
        /// <returns></returns>
        public static bool ValidaInscricao(int IDEntidade, DateTime DataRecepcao, int IDEntidadeRecepcao, DateTime DataRegisto, bool SabeLer, string XML, ref DbTransaction trans)
        {
            // The connection is opened only when closed, so this can run as one step of a caller's
            // open transaction.
            try
            {
                if (((DbConnection)System.Web.HttpContext.Current.Session["conn"]).State != ConnectionState.Open)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

                // This takes the same parameters as ValidaInscricao_New but calls the
                // ValidaInscricao procedure.
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "ValidaInscricao");

                if (trans != null)
                {
                    dbCommand.Transaction = trans;
                }

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRecepcao", DataRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataRegisto", DataRegisto));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                // The answer is read from the first cell of a result set, so the procedure must
                // select a row even when the validation fails.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XmlIDPlano", XML));
                // The first column of the first row is the verdict. A result with no rows throws
                // IndexOutOfRangeException.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbCommand).Rows[0][0]);
            }
            finally
            {
                // With a transaction the connection stays open for the caller's next step and
                // final close.
                if (trans == null)
                    ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the sessions of a national exam plan from DevolveSessoesPlanoFase as a table.
        /// </summary>
        public static DataTable DevolveSessoesPlanoFase(int IDPlanoNacionalExames)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "DevolveSessoesPlanoFase");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoNacionalExames", IDPlanoNacionalExames));
                return UtilsDB.GetDataTable(dbCommand);

            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Checks for an exam session matching year, season, exam type, test type and call. The
        /// match is returned as a table, so an empty table means no session was found, and callers
        /// test the row count.
        /// </summary>
        public static DataTable VerificaExisteSessaoExame(int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva, int IDChamada)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_VerificaExisteSessaoExame");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Deletes an enrolment through DeleteInscricao outside any transaction and reports success
        /// by the affected-row count.
        /// </summary>
        public static bool EliminarInscricao(long IDInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "DeleteInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDInscricao", IDInscricao));
                // This is true only when the delete reports at least one affected row; a count of
                // -1 gives false.
                return dbCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string GetParameterValue(string resultado, string CodParameter)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GetParameterValue");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodParameter", CodParameter));
                // The output is a String parameter given the extra size argument 255, and it is
                // read only after execution.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ParameterValue", null, 255, ParameterDirection.Output));
                dbCommand.ExecuteNonQuery();
                // resultado is passed by value, so whatever the caller supplies is ignored and the
                // result reaches the caller only through the return value. A NULL output becomes
                // "" because Convert.ToString maps DBNull to an empty string.
                resultado = Convert.ToString(dbCommand.Parameters["@ParameterValue"].Value);
                return resultado;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Marks a request as cancelled through EX_AlteraEstadoParaCancelado, recording the account
        /// that did it.
        /// </summary>
        public static void EX_AlteraEstadoParaCancelado(int IDPedido, int IDAccount)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_AlteraEstadoParaCancelado");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPedido", IDPedido));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccount", IDAccount));
                // Nothing is read back; failures reach the caller only as exceptions.
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// Changes an exam plan's state through EX_AlteraEstadoExamePlaneado. It takes only the
        /// plan id, and nothing is returned.
        /// </summary>
        public static void EX_AlteraEstadoExamePlaneado(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_AlteraEstadoExamePlaneado");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                // Nothing is read back; failures reach the caller only as exceptions.
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the amount-to-pay rows for one enrolment as a table. The amount is not extracted
        /// here; callers read it from the rows.
        /// </summary>
        public static DataTable EX_GetValorPagarExame(int idInscricao)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetValorPagarExame");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idInscricao", idInscricao));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static void EX_PagaInscricaoBalcao(int idinscricao, int IDEntidadeEmissora, int IDMetodo, string NDocPagamento, int IDAccount)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_PagaInscricaoBalcao");

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idInscricao", idinscricao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeReceptora", IDEntidadeEmissora));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@UtenteIDModoPagamento", IDMetodo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@UtenteNumeroDocPagamento", NDocPagamento));
                // The account id is sent as Int32 here, where most methods send the user as Int64.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUser", IDAccount));

                // Nothing is read back; failures reach the caller only as exceptions.
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the test types for an exam type given as text. The string is passed through
        /// unchanged.
        /// </summary>
        public static DataTable EX_GET_TipoProvaPorTipoExame(string TipoExame)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GET_TipoProvaPorTipoExame");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@TipoExame", TipoExame));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Fetches the drop-down data for the enrolment form in one call. The exam type is passed
        /// both as an id and as text, and the procedure returns the rows.
        /// </summary>
        public static DataTable EX_GET_DropDownsInscricao(int IDEntidade, int TipoExame, int TipoProva, string TipoExameString)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GET_DropDownsInscricao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoExame", TipoExame));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoProva", TipoProva));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@TipoExameString", TipoExameString));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the exam plan in progress. It takes no parameters, so the procedure alone
        /// decides which plan that is.
        /// </summary>
        public static DataTable EX_GetPlanoExameCurso()
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetPlanoExameCurso");
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

         /// <summary>
         /// Reads help content for a helper name and context from EX_GetHelperContext, with the
         /// same 120-second limit as the searches.
         /// </summary>
         public static DataTable EX_GetHelperContext(string HelperName,string HelperContext)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GetHelperContext");
                dbCommand.CommandTimeout = 120;
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@HelperName", HelperName));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@HelperContext", HelperContext));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

         /// <summary>
         /// Replaces a stored document's bytes and extension through sph_UPDATE_DocumentoInscricao,
         /// recording the user who did it. It takes no transaction and always closes the connection
         /// afterwards.
         /// </summary>
         public static bool UPDATE_DocumentoInscricao(long idDocument, byte[] file, string fileExtension, long IdUser)
         {
             try
             {
                 ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                 DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_UPDATE_DocumentoInscricao");

                 dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdDocumento", idDocument));
                 // The file goes as Binary, the same typing the upload methods use for their
                 // bytes.
                 dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Binary, "@File", file));
                 dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@FileExtension", fileExtension));
                 dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IdUser));

                // Convert.ToBoolean on the row count gives false only for 0. Any other count,
                // including -1 when row counting is off, gives true.
                return Convert.ToBoolean(dbCommand.ExecuteNonQuery());
             }
             finally
             {
                 ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
             }
         }
    }
}
