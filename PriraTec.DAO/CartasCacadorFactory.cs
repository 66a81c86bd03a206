/*
 * Wraps a set of stored procedures about cartas de caçador as static calls that return a
 * DataTable, a single string or bool, or nothing. Every method takes the DbConnection stored in
 * the ASP.NET session under "conn" and opens it. It then gets a command from
 * VELRIVEXUtils.UtilsDB, binds its arguments, runs it and closes the connection in a finally
 * block. The only state the methods share is that session connection. They open it without
 * checking its state, which Defaults.get does check, so a request must have a session whose "conn"
 * entry holds a closed DbConnection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;

namespace PriraTec.DAO
{
    /// <summary>
    /// Has no fields, so the methods depend on nothing but the session connection and the database,
    /// and can be called in any order within a request.
    /// </summary>
    public class CartasCacadorFactory
    {
        /// <summary>
        /// Select a carta de cacador para uma determinada entidade se n for valida.
        /// </summary>
        public static DataTable selectCartaCacadorValidar(long IDEntidade, int validar)
        {
            // If Session["conn"] is missing, the cast gives null and Open throws
            // NullReferenceException. Outside a request HttpContext.Current is itself null and
            // fails the same way. The return expression is evaluated before the finally runs, so
            // GetDataTable fills the table while the connection is still open, and the caller gets
            // a table that does not need the connection afterwards.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "USPCartaCacadorValidar");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                // The validar argument is passed unchanged as the Int32 @Valida, and the procedure
                // decides what each value means.
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@Valida", validar));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Listar Cartas de caçador para uma determinada entidade.
        /// </summary>
        public static DataTable GetCartasCacadorByEntidade(long IDEntidade)
        {
            // This follows the same open, bind, fill and close sequence as
            // selectCartaCacadorValidar, with only @IDEntidade bound.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GCC_SELECT_CartasCacadorByEntidade");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetEspecificacoesByCarta(long IDCartaCacador)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GCC_SELECT_EspecificacoesByCartaCacador");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDCartaCacador", IDCartaCacador));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetEspecificacoes()
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GCC_SELECT_EspecificacoesByCartaCacador");
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Lista de Motivos de Requerimento disponiveis para Cartas de Caçador.
        /// </summary>
        public static DataTable GetMotivoRequerimento(long IDEntidade)
        {
            // The entity id is bound as the Int64 @IDEntidade, and the rows the procedure returns
            // come back as they are.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetMotivoRequerimento");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the rows of GetNovasEspecificacoesPorIDEntidade for one entity, using the same
        /// session-connection sequence as the other lookups.
        /// </summary>
        public static DataTable GetNovasEspecificacoesPorIDEntidade(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetNovasEspecificacoesPorIDEntidade");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }


        public static string GetNumeroCartaCacador(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetNumeroCartaCacador");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(command);
                // Only the first column of the first row is read, and any other rows or columns
                // are ignored. An empty table gives string.Empty. A DBNull cell also gives an
                // empty string, because DBNull.ToString() returns "", so callers cannot tell these
                // two cases apart. A first cell holding 1234 gives "1234".
                if (dt.Rows.Count > 0)
                    return dt.Rows[0][0].ToString();
                else
                    return string.Empty;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetSituacaoCartaHistorico(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GCC_SituacaoCartaHistorico");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool CheckValidadeExameCarta(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GCC_CheckValidadeExameCarta");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));
                // The result comes back through an output parameter rather than a result set, so
                // ExecuteNonQuery is enough. The value is then read back by name.
                // Convert.ToBoolean passes a bool through, turns a C# null into false and throws
                // InvalidCastException on DBNull.
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Boolean, "@resultado", null, 255, System.Data.ParameterDirection.Output));
                command.ExecuteNonQuery();
                return Convert.ToBoolean(command.Parameters["@resultado"].Value);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// All seven arguments are object, so callers can pass DBNull.Value or boxed values. Each
        /// one is always added with the DbType shown, unlike GetEntidadesHistoricoImpressaoCartas,
        /// which drops DBNull arguments. The procedure therefore always receives every parameter,
        /// even when it is null.
        /// </summary>
        public static DataTable GetListaCartasPorEmitir(Object NTicket, Object Ncarta, Object DataInicio, Object DataFim, Object IDDI, Object NumDoc, Object NomeEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetListaCartasPorEmitir");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@NumTicket", NTicket));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ncarta", Ncarta));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataInicio", DataInicio));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataFim", DataFim));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDI", IDDI));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@NumDoc", NumDoc));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@NomeEntidade", NomeEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Runs EmissaoDeCarta for one card id and returns nothing. The effect exists only in the
        /// database, and a failure reaches the caller only as an exception from Open or
        /// ExecuteNonQuery.
        /// </summary>
        public static void EmissaoDeCarta(Object IDCarta)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EmissaoDeCarta");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDCarta", IDCarta));
                command.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetEntidadesHistoricoImpressaoCartas(Object NomeEntidade, Object Ncarta, Object IDDI, Object NumDoc)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetEntidadesHistoricoImpressaoCartas");
                // Each filter is added only when its argument is not DBNull.Value, so passing
                // DBNull.Value leaves that parameter off the command and the procedure uses
                // whatever default it declares for it. A C# null is not equal to DBNull.Value, so
                // it is still added. For example, (DBNull.Value, "12", DBNull.Value, "X") sends
                // only @Ncarta and @NumDoc.
                if (NomeEntidade != DBNull.Value)
                    command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@NomeEntidade", NomeEntidade));
                if (Ncarta != DBNull.Value)
                    command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@Ncarta", Ncarta));
                // The IDDI argument is bound under the procedure name @TipoDoc, as an Int32.
                if (IDDI != DBNull.Value)
                    command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@TipoDoc", IDDI));
                if (NumDoc != DBNull.Value)
                    command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@NumDoc", NumDoc));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetHistoricoImpressaoCartasByNCarta(Object Ncarta)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetHistoricoImpressaoCartasByNCarta");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ncarta", Ncarta));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetDetalheHistoricoImpressaoCartas(Object ID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetDetalheHistoricoImpressaoCartas");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int32, "@ID", ID));
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
