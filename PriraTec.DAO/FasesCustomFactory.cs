/*
 * Wraps database procedures for exam plans and their phases, sessions, registrations and results
 * in static methods. Each method is a self-contained call. It takes the DbConnection kept in the
 * ASP.NET session under "conn" and opens it. It then builds a command through UtilsDB for one
 * named procedure, adds typed parameters, runs it, and closes the connection in a finally block.
 * The class keeps no state of its own; the session connection is the only shared resource, so it
 * must be present and closed when a method starts, and calls on one session must not overlap.
 * Reads return a DataTable or a value from the first cell, while writes return true once the
 * command finishes, with failures surfacing as exceptions rather than false.
 */
using System;
using System.Data;
using VELRIVEXUtils;
using System.Web;
namespace PriraTec.DAO
{

    /// <summary>
    /// Holds no fields; every member is a static method or the nested enum, so nothing carries over
    /// between calls except the session connection.
    /// </summary>
    public class FasesCustomFactory
    {

        /// <summary>
        /// Sends a plan ID, an integer status and the user key, then reports success from the first
        /// cell of the returned table. Any value above zero gives true: 3 gives true, while 0 or -1
        /// give false. An empty result set, or a DBNull in that cell, throws instead of returning
        /// false.
        /// </summary>
        public static bool ActualizarSessoes(int idPlanoNacionalExames, int statusPlanosFasesExames, long UserName)
        {
            try
            {
                // Starts as false and is only set when the count is positive, so false here means
                // "zero or negative count", not a failed call.
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                //Criacao do comando
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_UPDATE_ActualizarSessoes");
                //Adicionar parêmetros
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoNacionalExames", idPlanoNacionalExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Status", statusPlanosFasesExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@UserName", UserName));
                // Rows[0][0] is the first column of the first row; the procedure must return at
                // least one row or the indexer throws before the comparison is reached.
                int numResult = Convert.ToInt32(UtilsDB.GetDataTable(cmd).Rows[0][0]);
                if (numResult > 0)
                {
                    Result = true;
                }
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Takes the same three parameters as ActualizarSessoes but runs a different procedure and
        /// reads nothing back. The affected-row count from ExecuteNonQuery is discarded, so a call
        /// that matches no row still returns true.
        /// </summary>
        public static bool ActualizarEstadoFase(int idPlanoNacionalExames, int statusPlanosFasesExames, long UserName)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                //Criacao do comando
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_UPDATE_EstadoFases");
                //Adicionar parêmetros
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoNacionalExames", idPlanoNacionalExames));
                // @Status is a plain int with no range check. StatusPlanosFasesExames below names
                // 0, 1 and 2, but any integer reaches the procedure unchanged.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Status", statusPlanosFasesExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@UserName", UserName));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Takes no parameters. The return expression is evaluated before the finally closes the
        /// connection, and a DataTable holds its rows in memory, so the caller can still use the
        /// table after the connection is closed.
        /// </summary>
        public static DataTable GetFasesGrid()
        {

            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_SELECT_PlanosFasesProcesso_New");
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Names the status values 0, 1 and 2. The methods in this class take status as int, so
        /// these names have to be cast when passed in.
        /// </summary>
        public enum StatusPlanosFasesExames
        {

            Planeado = 0,
            EmCurso = 1,
            Concluido = 2
        }
        public static bool GuardarRegistoFase(int ID, int Ano, int Epoca, int Chamada, string DataInicio, string DataFim, long UserName, int Status)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_SAVE_NovaFase_New");
                // A zero or negative ID leaves @IDPlanoNacionalExames off the command entirely;
                // only a positive ID is sent.
                if (ID > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoNacionalExames", ID));
                }
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", Epoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", Chamada));
                // DataInicio is a string declared as DbType.DateTime; nothing in this method
                // parses or validates it before it is handed to the command.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataInicio", DataInicio));
                // Trim() runs before the length test, so a null DataFim throws
                // NullReferenceException. An empty or whitespace-only string leaves @DataFim out.
                if (DataFim.Trim().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataFim", DataFim));
                }
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@UserName", UserName));
                // -1 is the "no status" sentinel and lies outside the 0–2 range of
                // StatusPlanosFasesExames. Any other value is sent as given, including
                // out-of-range ones such as 5.
                if (Status != -1)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Status", Status));
                }
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Runs the delete procedure for one plan ID and passes the user key along with it. Like
        /// the other writes, it returns true whenever the command completes, whether or not a row
        /// matched.
        /// </summary>
        public static bool EliminarFase(int IDPlanoNacionalExames, long UserName)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_DELETE_PlanosFasesProcesso_New");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoNacionalExames", IDPlanoNacionalExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@UserName", UserName));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static bool VerificarExisteFaseProcesso(int Ano, int Epoca, int Fase, int Chamada)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_SELECT_ExisteFaseProcesso");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", Epoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDFase", Fase));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", Chamada));
                int numResult = Convert.ToInt32(UtilsDB.GetDataTable(cmd).Rows[0][0]);
                if (numResult > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Passes both boolean flags and the account ID straight through; whatever rows they select
        /// or exclude is decided by the procedure, not here.
        /// </summary>
        public static DataTable DevolvePlanosFaseExamesActiva(bool ShowAllChamadas, bool ShowAllFases, int IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_DevolvePlanoFaseActiva");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@ShowAllChamadas", ShowAllChamadas));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@ShowAllFases", ShowAllFases));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDAccount", IDAccount));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// A parameterless read; the rows come directly from the procedure, with no shaping in this
        /// method.
        /// </summary>
        public static DataTable DevolveListaPlanosExames()
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_DevolveListaPlanosExames");
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Returns every row the procedure yields for the plan ID; an unknown ID gives whatever the
        /// procedure returns, with no check here.
        /// </summary>
        public static DataTable DevolveInfoPlanosFaseActivo(int IDPlanoNacionalExames)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_DevolveInfoPlanoFaseActivo");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoNacionalExames", IDPlanoNacionalExames));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Passes ten values through in signature order. Text is sent as DbType.String, and
        /// DataHora goes in as a real DateTime, unlike the string dates in GuardarRegistoFase.
        /// Returns true once the command finishes.
        /// </summary>
        public static bool InserirPlanoExameInscricao(int IDDistrito, int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva, int IDChamada, string MoradaExame, string LocalExame, DateTime DataHora, long IDUser)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_InsertPlanoExameInscricao");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@MoradaExame", MoradaExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@LocalExame", LocalExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataHoraExame", DataHora));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", IDUser));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Unlike the bool writes, this returns the procedure's integer return code, so callers can
        /// tell outcomes apart beyond success or exception. The code is captured through a
        /// ReturnValue parameter added before ExecuteNonQuery, and its value is only filled once
        /// the command has run.
        /// </summary>
        public static int EliminarPlanoExameSessao(int Ano, int ID_Epoca, int ID_Distrito, int ID_TipoExame, int ID_TipoProva, int ID_Chamada, int ID_PlanoExame, long UserName)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_EliminarPlanoSessaoExame");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", ID_Epoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", ID_Distrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", ID_TipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", ID_TipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", ID_Chamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoExame", ID_PlanoExame));
                // The method's UserName argument is sent as @IDUser here, not as the @UserName
                // used by the phase methods above.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", UserName));
                // Registered under the key "Return_Value"; the lookup after ExecuteNonQuery must
                // use exactly this key. The null start value is replaced by the procedure's return
                // code on execution.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "Return_Value", null, ParameterDirection.ReturnValue));
                cmd.ExecuteNonQuery();
                // Convert.ToInt32 throws InvalidCastException on a DBNull value, so a missing
                // return code surfaces as an exception.
                return Convert.ToInt32(cmd.Parameters["Return_Value"].Value);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static bool ConfirmarResultados(int IDPlanoExame, bool Cria2Chamada, long IDAccount)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "ConfirmarResultados");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDAccount", IDAccount));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@Cria2Chamada", Cria2Chamada));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Sends the same values as ConfirmarResultados plus a ConfirmaTodos flag, but to a
        /// separate procedure. Each procedure gets its own parameter set, so the two methods cannot
        /// stand in for each other.
        /// </summary>
        public static bool EX_ConfirmarResultados(int IDPlanoExame, bool Cria2Chamada, bool ConfirmaTodos, long IDAccount)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_ConfirmarResultados");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDAccount", IDAccount));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@Cria2Chamada", Cria2Chamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@ConfirmaTodos", ConfirmaTodos));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool Update_ConfirmarResultados(long IDPlanoExame, bool ConfirmaTodos, long IDAccount)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "sph_UPDATE_ConfirmarResultados");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdUser", IDAccount));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@ConfirmaTodos", ConfirmaTodos));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Sends the item ID together with the plan ID and its Ano, IDEpoca, IDChamada, IDTipoProva
        /// and IDTipoExame. The EX_ variant below sends only the new plan ID, the item ID and the
        /// user.
        /// </summary>
        public static bool AlteraInscricaoItem(int IDPlanoExame, long IDInscricaoExames, int Ano, int IDEpoca, int IDChamada,int IDTipoProva,int IDTipoExame, long IDUser)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPAlteraInscricaoItem");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDInscricaoExames", IDInscricaoExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", IDUser));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// A reduced form of AlteraInscricaoItem: only the target plan ID, the item ID and the user
        /// are passed, and anything else is left for the procedure to look up.
        /// </summary>
        public static bool EX_AlteraInscricaoItem(int IDPlanoExameNew, long IDInscricaoExames, long IDUser)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_USPAlteraInscricaoItem");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDPlanoExameNew", IDPlanoExameNew));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDInscricaoExames", IDInscricaoExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", IDUser));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool AlteraDataFase(int IDPlanoNacionalExames, string Data,int Iduser)
        {
            try
            {
                bool Result = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_UPDATE_FaseDatas");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idplanonacionalexames", IDPlanoNacionalExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataFim", Data));
                // Iduser is an int declared as Int64; the value widens without loss.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", Iduser));
                cmd.ExecuteNonQuery();
                Result = true;
                return Result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
