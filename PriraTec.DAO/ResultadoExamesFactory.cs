/*
 * Runs stored procedures for exam results and exam registrations, using the DbConnection kept in
 * the ASP.NET session under "conn" or, for the two session-confirmation queries, the one from
 * UtilsDB.GetConnection. Each static method opens the connection, builds a command through
 * UtilsDB.GetCommand, binds typed parameters and returns a DataTable or, for updates, a flag. Each
 * method closes the connection in a finally block, so the connection is closed again when the call
 * returns or throws. Most methods come in pairs, a plain one and an EX one, that differ in
 * procedure name and sometimes in which parameters are bound.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using VELRIVEXUtils;

namespace PriraTec.DAO
{
    public class ResultadoExamesFactory
    {
        public static DataTable GetResultadoExames(int Destrito, int Ano, int Epoca, int Chamada, int Sessao, int TipoExame, int IDTipoProva)
        {
            // Open sits inside the try, so the finally Close runs even when Open itself throws;
            // the session value under "conn" must be a DbConnection, or the cast throws
            // InvalidCastException.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                // The command is built on the same session connection object that was just opened,
                // and each parameter below is added by its procedure parameter name, so renaming a
                // parameter in the procedure means renaming it here too.
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ResultadoExames");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", Destrito));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", Epoca));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", Chamada));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", Sessao));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", TipoExame));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                // The table is filled before the finally block closes the connection, so the
                // DataTable handed back is read by the caller while the connection is already
                // closed.
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable Get_EX_ResultadoExames(int Destrito, int Ano,int TipoExame, int TipoProva, int IDEpocas ,int IDPlanoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_EX_ResultadoExames");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", Destrito));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", TipoExame));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", TipoProva));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpocas));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetInscricaoExame(int IDInscricaoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ExameInscricao");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoExames", IDInscricaoExame));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same lookup as GetInscricaoExame against EX_GEC_SELECT_ExameInscricao, with the same
        /// parameter name and connection handling.
        /// </summary>
        public static DataTable EX_GetInscricaoExame(int IDInscricaoExame)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_ExameInscricao");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoExames", IDInscricaoExame));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns true once ExecuteNonQuery completes and never returns false: a failing command
        /// throws out of the method after finally closes the connection, and the affected-row count
        /// is ignored, so true does not show that any row matched the id.
        /// </summary>
        public static bool ActualizarInscricaoExame(int IDInscricaoExames, int RespostasCertas, int RespostasErradas, bool Falta, object ResultadoTeorico, object ResultadoPratico, String Observacoes)
        {
            try
            {
                Boolean bResult = false;
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_UPDATE_ExameInscricao");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoExames", IDInscricaoExames));
                // When Falta is true both counts are bound as NULL whatever was passed; otherwise
                // each count is checked on its own and a negative value becomes NULL, so Falta
                // false with RespostasCertas 12 and RespostasErradas -1 binds 12 and NULL, while 0
                // is kept as 0.
                if (Falta == false)
                {
                    if (RespostasCertas >= 0)
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", RespostasCertas));
                    }
                    else
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", DBNull.Value));
                    }
                    if (RespostasErradas >= 0)
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", RespostasErradas));
                    }
                    else
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", DBNull.Value));
                    }
                }
                else
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", DBNull.Value));
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", DBNull.Value));
                }
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Falta", Falta));
                // Both result arguments are objects passed unchanged as String parameters, with no
                // conversion or null check here.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoPratico", ResultadoPratico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Observacoes", Observacoes));
                comm.ExecuteNonQuery();
                // Only reached if ExecuteNonQuery did not throw.
                bResult = true;
                return bResult;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Works the same way as ActualizarInscricaoExame against EX_GEC_UPDATE_ExameInscricao,
        /// with the same NULL rules for the counts and the same always-true return, so a change to
        /// one method's rules usually needs the same change in the other.
        /// </summary>
        public static bool EX_ActualizarInscricaoExame(int IDInscricaoExames, int RespostasCertas, int RespostasErradas, bool Falta, object ResultadoTeorico, object ResultadoPratico, String Observacoes)
        {
            try
            {
                Boolean bResult = false;
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_UPDATE_ExameInscricao");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoExames", IDInscricaoExames));
                // Same rule: Falta true forces both counts to NULL, otherwise each negative count
                // becomes NULL on its own.
                if (Falta == false)
                {
                    if (RespostasCertas >= 0)
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", RespostasCertas));
                    }
                    else
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", DBNull.Value));
                    }
                    if (RespostasErradas >= 0)
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", RespostasErradas));
                    }
                    else
                    {
                        comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", DBNull.Value));
                    }
                }
                else
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasCertas", DBNull.Value));
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@RespostasErradas", DBNull.Value));
                }
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Falta", Falta));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoPratico", ResultadoPratico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Observacoes", Observacoes));
                comm.ExecuteNonQuery();
                // As in the plain version, the flag only records that the command ran without an
                // exception.
                bResult = true;
                return bResult;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Uses UtilsDB.GetConnection instead of the session connection, calling it separately for
        /// Open, for the command and for Close, so the command runs on the opened connection, and
        /// that connection is closed, only if each call returns the same object.
        /// </summary>
        public static DataTable SessoesParaConfirmar(int IDPlanoExame)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand comm = UtilsDB.GetCommand(UtilsDB.GetConnection(), "SessoesParaConfirmar");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                // Runs even when Open or the query threw.
                UtilsDB.GetConnection().Close();
            }
        }

        public static DataTable EX_SessoesParaConfirmar(int IDPlanoExame)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand comm = UtilsDB.GetCommand(UtilsDB.GetConnection(), "EX_SessoesParaConfirmar");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        public static DataTable ListaCandidatosResultadoExame(int IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, object ResultadoTeorico, object ResultadoPratico)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ResultadoExamesListCandidatos");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Distrito", IDDistrito));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Epoca", IDEpoca));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Chamada", IDChamada));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoExame", IDTipoExame));
                // @ResultadoPratico is added before @ResultadoTeorico, the reverse of the argument
                // order.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoPratico", ResultadoPratico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }


        /// <summary>
        /// Same as ListaCandidatosResultadoExame without the IDChamada filter, against
        /// EX_GEC_SELECT_ResultadoExamesListCandidatos.
        /// </summary>
        public static DataTable EX_ListaCandidatosResultadoExame(int IDDistrito, int Ano, int IDEpoca, int IDTipoExame, object ResultadoTeorico, object ResultadoPratico)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_ResultadoExamesListCandidatos");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Distrito", IDDistrito));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Epoca", IDEpoca));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoExame", IDTipoExame));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoPratico", ResultadoPratico));
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
