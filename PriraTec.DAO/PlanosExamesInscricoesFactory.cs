/*
 * Runs stored procedures for exam plans, exam sessions, juries, results and printed reports
 * against the ADO.NET connection kept in the ASP.NET session under "conn". Every public static
 * method follows the same sequence: open that shared connection, build a command for one named
 * procedure with UtilsDB.GetCommand, add typed parameters through UtilsDB.GetParameter, execute,
 * and close the connection in a finally block. Reads come back as a DataTable, a bool taken from
 * the first cell, or an int count. Writes either return true once ExecuteNonQuery completes or
 * return the text of a "@Mensagem" output parameter. Most operations have an EX_-prefixed twin
 * that calls an EX_-prefixed procedure, sometimes with one extra parameter.
 */
using System;
using System.Data;
using VELRIVEXUtils;
using System.Web;
using System.Data.Common;

namespace PriraTec.DAO
{
    /// <summary>
    /// Stateless data-access class with only static methods. The one shared resource is the
    /// DbConnection stored in Session["conn"], so each method needs an active HttpContext with that
    /// entry set. Two calls in the same session use the same connection object, and each call opens
    /// and closes it.
    /// </summary>
    public class PlanosExamesInscricoesFactory
    {
        public static DataTable getSessoesExames(int IDDistrito)
        {
            // The try/finally pattern repeats in every method. The finally closes the session
            // connection whether the open, the command setup or the query succeeds or throws, so
            // the next call in the same session finds it closed and can open it again. The return
            // expression is evaluated before the finally runs, so the data is read while the
            // connection is still open.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                // The command is created on the same connection object that was just opened.
                // Opening first is required because the command executes on that connection inside
                // GetDataTable.
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_Select_PlanosExamesInscricoes");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDistrito));

                // A DataTable is an in-memory copy, so closing the connection in the finally block
                // does not empty the table the caller receives.
                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }


        /// <summary>
        /// Lists candidates for the session filters through GEC_SELECT_ConsultaSessao. All six
        /// arguments are plain ints, so swapping two of them still compiles; callers must keep the
        /// order service unit, year, epoch, call, exam type, test type.
        /// </summary>
        public static DataTable GetConsultaCandidatos(int IDServicoNucleo, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int IDTipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ConsultaSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDServicoNucleo));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reads the jury rows linked to one exam plan from GEC_SELECT_ExamesInscricoesJuri.
        /// </summary>
        public static DataTable GetExameInscricoesJuri(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ExamesInscricoesJuri");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Saves one jury member for an exam plan through GEC_INSERT_ExamesInscricoesJuri. It
        /// returns true after ExecuteNonQuery completes and never returns false. Any database error
        /// leaves the method as an exception after the finally block has closed the connection.
        /// </summary>
        public static bool ActualizarExamesInscricoesJuri(int IDPlanoExameJuri, int IDPlanoExame, string NomeJuri, string Representante, int Presente, int Presidente, long IDAccount, int TipoAccao)
        {
            try
            {
                // The flag is set to true only after the command has run. If execution throws, the
                // method exits before the return, so the initial false is never seen by a caller.
                bool success = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_INSERT_ExamesInscricoesJuri");

                // A positive jury id is sent as given, and zero or a negative value is sent as
                // DBNull.Value. For example, 12 sends 12, while 0 or -1 sends a database null for
                // @IDPlanoExameJuri.
                if (IDPlanoExameJuri > 0)
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExameJuri", IDPlanoExameJuri));
                else
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExameJuri", DBNull.Value));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeJuri", NomeJuri));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@EntidadeRepresentante", Representante));

                // Convert.ToBoolean on an int is false only for 0. So Presente = 1 sends true, 0
                // sends false, and any other non-zero value such as 2 or -1 also sends true. The
                // same rule applies to Presidente on the next parameter.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Presente", Convert.ToBoolean(Presente)));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Presidente", Convert.ToBoolean(Presidente)));

                // The account id is a long and is sent as Int64 under @IDUser, the audit-style
                // name used by most write methods here.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDAccount));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@TipoAccao", TipoAccao));

                // The affected-row count returned by ExecuteNonQuery is discarded, so a call that
                // changes nothing still returns true.
                comm.ExecuteNonQuery();

                success = true;

                return success;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reads the session data of one exam plan through GEC_SELECT_ExamesInscricoesSessao.
        /// </summary>
        public static DataTable GetExameInscricoesDados(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ExamesInscricoesSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same single-argument read as GetExameInscricoesDados, but it calls
        /// EX_GEC_SELECT_ExamesInscricoesSessao.
        /// </summary>
        public static DataTable EX_GetExameInscricoesDados(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_ExamesInscricoesSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool ActualizarDadosExamesInscricoesSessao(int IDPlanoExame, int NumeroSessao, string LocalExame, string MoradaExame, object DataHoraExame, int Status, int Ano, long UserName)
        {
            try
            {
                bool success = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_UPDATE_ExamesInscricoesDadosSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NumeroSessao", NumeroSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalExame", LocalExame));
            
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaExame", MoradaExame));

                // The value is declared as DbType.DateTime whatever object the caller passed. A
                // value the provider cannot treat as a date causes an error when the command runs,
                // not when this line executes.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataHoraExame", DataHoraExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Status", Status));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                // As in the other write methods, the row count is not checked.
                comm.ExecuteNonQuery();

                success = true;

                return success;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool EX_ActualizarDadosExamesInscricoesSessao(int IDPlanoExame, int NumeroSessao, string LocalExame, string MoradaExame, object DataHoraExame, int Status, int Ano, long UserName, int NVagas)
        {
            try
            {
                bool success = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_UPDATE_ExamesInscricoesDadosSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NumeroSessao", NumeroSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalExame", LocalExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaExame", MoradaExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataHoraExame", DataHoraExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Status", Status));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NVagas", NVagas));

                comm.ExecuteNonQuery();

                success = true;

                return success;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool InsereDadosNovoExame(int IDEpoca, int IDDistrito, string sLocalExame, string sMoradaExame, object dataHora, int IDTipoExame, int IDTipoProva, int Ano, int IDChamada, int Nvagas,int IDAccount)
        {
            try
            {
                bool success = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_InsereNovoExame");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@sLocalExame", sLocalExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@sMoradaExame", sMoradaExame));

                // dataHora is an object, so a DBNull.Value from the caller is passed through as a
                // database null typed as DateTime.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@dataHora", dataHora));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Nvagas", Nvagas));

                // IDAccount is an int here, while the other methods take the account as a long. A
                // caller holding a long id must narrow it before calling.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccount", IDAccount));

                comm.ExecuteNonQuery();

                success = true;

                return success;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string DesdobrarExamesInscricoes(int IDPlanoExame, int NumeroCandidatos, long UserName)
        {
            try
            {

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_UPDATE_DesdobraPlanosExamesInscricoes");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NumeroCandidatos", NumeroCandidatos));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                // @Mensagem is added with a null value, a size of 255 and
                // ParameterDirection.Output. This means the procedure fills it in and any message
                // longer than 255 characters is cut to that length.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Mensagem", null, 255, ParameterDirection.Output));

                comm.ExecuteNonQuery();


                // The output value is read by name after ExecuteNonQuery and before the finally
                // closes the connection. Reading it before execution would return the null it was
                // created with.
                return comm.Parameters["@Mensagem"].Value.ToString();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string EX_DesdobrarExamesInscricoes(int IDPlanoExame, int NumeroCandidatos, object DataHora, long UserName)
        {
            try
            {

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_UPDATE_DesdobraPlanosExamesInscricoes");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NumeroCandidatos", NumeroCandidatos));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataHoraExameNovo", DataHora));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Mensagem", null, 255, ParameterDirection.Output));

                comm.ExecuteNonQuery();

                return comm.Parameters["@Mensagem"].Value.ToString();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string ApagarPlanoExameInscricoesSessao(int IDPlanoExame, long IDAccount)
        {
            try
            {

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_DELETE_PlanosExamesInscricoesSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDAccount));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Mensagem", null, 255, ParameterDirection.Output));

                comm.ExecuteNonQuery();

                return comm.Parameters["@Mensagem"].Value.ToString();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string EX_ApagarPlanoExameInscricoesSessao(int IDPlanoExame, long IDAccount)
        {
            try
            {

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_DELETE_PlanosExamesInscricoesSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDAccount));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Mensagem", null, 255, ParameterDirection.Output));

                comm.ExecuteNonQuery();

                return comm.Parameters["@Mensagem"].Value.ToString();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Lists exam-plan sessions matching up to six filters through
        /// GEC_DevolveListaPlanosExamesSessoes. Every filter is typed object, so a caller can pass
        /// a boxed int or DBNull.Value for any of them. Each filter is still declared as Int32.
        /// </summary>
        public static DataTable DevolveListaPlanosExamesSessoes(object Ano, object ID_Distrito, object ID_Epoca, object ID_Chamada, object ID_TipoExame, object ID_TipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_DevolveListaPlanosExamesSessoes");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", ID_Distrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", ID_Epoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", ID_Chamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", ID_TipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", ID_TipoProva));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same six object-typed filters and Int32 declarations as DevolveListaPlanosExamesSessoes,
        /// sent to EX_GEC_DevolveListaPlanosExamesSessoes.
        /// </summary>
        public static DataTable EX_DevolveListaPlanosExamesSessoes(object Ano, object ID_Distrito, object ID_Epoca, object ID_Chamada, object ID_TipoExame, object ID_TipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_DevolveListaPlanosExamesSessoes");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", ID_Distrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", ID_Epoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", ID_Chamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", ID_TipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", ID_TipoProva));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetEnderecoPrimeiroChamada(int IDServicoNucleo, int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva,int IDChamada)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_EnderecoPrimeiraSessao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reports whether one exam plan has confirmed results, using
        /// VerificaResultadosConfirmadosIDPlanoExame. The answer is Convert.ToBoolean of the first
        /// column of the first row: a cell of 1 gives true, 0 gives false, and a bit column
        /// converts directly. An empty result throws at Rows[0], and a DBNull cell throws from
        /// Convert.ToBoolean.
        /// </summary>
        public static bool VerificaResultadosConfirmadosIDPlanoExame(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "VerificaResultadosConfirmadosIDPlanoExame");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                // The whole table is built only to read one cell. The read happens inside the try
                // block, so the connection is still open while GetDataTable runs.
                return (Convert.ToBoolean(UtilsDB.GetDataTable(comm).Rows[0][0]));

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same first-cell boolean check against EX_VerificaResultadosConfirmadosIDPlanoExame, with
        /// the same exceptions on an empty result or a null cell.
        /// </summary>
        public static bool EX_VerificaResultadosConfirmadosIDPlanoExame(int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_VerificaResultadosConfirmadosIDPlanoExame");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return (Convert.ToBoolean(UtilsDB.GetDataTable(comm).Rows[0][0]));

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same confirmed-results check keyed by a single registration item instead of a whole exam
        /// plan. It uses VerificaResultadosConfirmadosIDInscricaoItem and reads the first cell in
        /// the same way.
        /// </summary>
        public static bool VerificaResultadosConfirmadosIDInscricaoItem(int IDInscricaoItem)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "VerificaResultadosConfirmadosIDInscricaoItem");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoItem", IDInscricaoItem));

                return (Convert.ToBoolean(UtilsDB.GetDataTable(comm).Rows[0][0]));

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// EX_ twin of the item-level check. It calls
        /// EX_VerificaResultadosConfirmadosIDInscricaoItem and converts the first cell in the same
        /// way.
        /// </summary>
        public static bool EX_VerificaResultadosConfirmadosIDInscricaoItem(int IDInscricaoItem)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_VerificaResultadosConfirmadosIDInscricaoItem");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoItem", IDInscricaoItem));

                return (Convert.ToBoolean(UtilsDB.GetDataTable(comm).Rows[0][0]));

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the results of one registration from ConsultaResultadosInscricao.
        /// </summary>
        public static DataTable ConsultaResultados(int IDInscricao)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ConsultaResultadosInscricao");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));

                return UtilsDB.GetDataTable(comm);

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the candidates registered for one exam plan, taken from listaInscritosExame.
        /// </summary>
        public static DataTable GetDadosInscritosExame(int IDPlanoExame)
        {

            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "listaInscritosExame");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable GetDadosConvocatoria(object IDServicoNucleo, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int IDTipoProva, bool SabeLer, bool ImprimirTodos, object NumSessao, long UserName)
        {

            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "USPRepConvocatoria");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDServicoNucleo));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                // The test-type parameter is left out entirely, not sent as null, when IDTipoProva
                // is zero or negative. For example, 3 adds @IDTipoProva = 3, while 0 adds no
                // @IDTipoProva parameter to the command.
                if (IDTipoProva > 0)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@All", ImprimirTodos));

                // NumSessao is passed through as the caller supplied it, so a DBNull.Value reaches
                // the procedure as a null session number.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable GetDadosConvocatoriaNova(object IDServicoNucleo, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int IDTipoProva, bool SabeLer, bool ImprimirTodos, object NumSessao, object DataHoraExame, long UserName)
        {

            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "USPRepConvocatoriaNova");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDServicoNucleo));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                // Same rule as the older convocation method: for example, IDTipoProva 0 sends
                // nothing for this parameter, and 5 sends 5.
                if (IDTipoProva > 0)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@All", ImprimirTodos));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataHoraExame", DataHoraExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the data for labels through USPDevolveRegistoColectivo. In this signature
        /// NumSessao comes before IDTipoProva and after IDTipoExame. Because every argument is an
        /// int, a caller that follows GetPautas' order instead compiles but sends the wrong values.
        /// </summary>
        public static DataTable GetEtiquetas(int IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int NumSessao, int IDTipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "USPDevolveRegistoColectivo");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable EX_GetEtiquetas(int idPlanoExame, int IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int NumSessao, int IDTipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_USPDevolveRegistoColectivo");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idPlanoExame", idPlanoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable EX_GetRefMBPlanoExame(int idPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GetRefMBPlanoExame");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@idPlanoExame", idPlanoExame));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the data for the results sheet through USPRepPautaSemValores. Its positional
        /// order is district, year, epoch, call, session number, exam type, test type. This puts
        /// NumSessao earlier than GetEtiquetas does, even though both send the same parameter
        /// names.
        /// </summary>
        public static DataTable GetPautas(int IDDistrito, int Ano, int IDEpoca, int IDChamada, int NumSessao, int IDTipoExame,int IDTipoProva)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "USPRepPautaSemValores");

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Counts the registered candidates in a district for the given exam filters through
        /// GEC_NumCandidatosPorDistrito.
        /// </summary>
        public static int GetNumCandidatosInscritosPorDistrito(int IDDistrito, int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva, int IDChamada)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();

                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_NumCandidatosPorDistrito");

                // The count starts at 0 and stays 0 when the procedure returns no rows, so a
                // caller cannot tell "no rows" apart from a real count of zero.
                int value = 0;

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));

                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));

                DataTable dr = UtilsDB.GetDataTable(comm);

                // Only the first cell of the first row is used. Any further rows or columns are
                // ignored.
                if (dr.Rows.Count > 0)
                {
                    // The cell is turned into text and then parsed. For example, a cell holding 42
                    // becomes "42" and then 42. Text that is not a whole number makes
                    // Convert.ToInt32 throw a FormatException, which leaves the method after the
                    // finally closes the connection.
                    value = Convert.ToInt32(dr.Rows[0][0].ToString());

                }

                return value;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
