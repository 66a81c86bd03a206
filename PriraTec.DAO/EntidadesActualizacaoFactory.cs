/*
 * Static methods that run named database commands for entity records and for postal-code and
 * administrative-division lookups. Nearly every method follows one pattern. It opens the
 * DbConnection stored in the ASP.NET session under "conn", builds a command with
 * UtilsDB.GetCommand and attaches typed values with UtilsDB.GetParameter. It then either reads
 * rows through UtilsDB.GetDataTable or GetDataSet, or runs ExecuteNonQuery, and closes that same
 * session connection in a finally block. Because that connection lives in
 * HttpContext.Current.Session, these methods only work inside a request whose session already
 * holds it. Optional inputs are left off the command, not sent as placeholders, using per-method
 * markers such as 0, -1, empty text, DateTime.MinValue, null or DBNull.Value.
 */
using System;
using System.Data;
using System.Data.Common;
using VELRIVEXUtils;
using System.Web;

namespace PriraTec.DAO
{
    /// <summary>
    /// Has no fields. The only state its static methods share is the connection under
    /// Session["conn"], which each one opens on entry and closes when it leaves, so none of them
    /// hands an open connection back to its caller.
    /// </summary>
    public class EntidadesActualizacaoFactory
    {
        public static DataTable ValidarCodigoPostal(string CodigoPostal)
        {
            // Open sits inside the try, so if Open itself throws, the finally still reaches Close
            // on the same session object.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_CodigoPostal");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoPostal", CodigoPostal));
                // The table is filled here, while the connection is still open. The finally closes
                // the connection only after GetDataTable has returned and before the caller
                // receives the table.
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable VerificarEntidadeSingular(int IDTipoEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_DevolveTipoEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTiposEntidade", IDTipoEntidade));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool ActualizarRelacaoTipoEntidade(int IDTEntidade, int IDTiposEntidade, bool ApagarRelacao, long UserName)
        {
            try
            {
                bool flag = false;
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_INSERT_EntidadesTipoRelacao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IDTEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdTiposEntidade", IDTiposEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@DeleteRel", ApagarRelacao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                dbCommand.ExecuteNonQuery();
                // The result is true only once ExecuteNonQuery has completed, and false is never
                // returned. A database error reaches the caller as an exception after the finally
                // has closed the connection, so callers must catch exceptions rather than test the
                // bool.
                flag = true;
                return flag;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static void ActualizarRelacaoSexoEntidade(int IDEntidade, string Sexo, long UserName)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_INSERT_EntidadesSexo_New");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Sexo", Sexo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// A variant of ActualizarRelacaoTipoEntidade that carries the type data as one xml string
        /// instead of a single type id plus a delete flag. The row count from ExecuteNonQuery is
        /// discarded.
        /// </summary>
        public static void ActualizarRelacaoTipoEntidade_new(int IDEntidade, string xml, long UserName)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_INSERT_EntidadesTipoRelacao_New");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "xml", xml));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Saves an entity through GEC_SAVE_Entidades and returns the rows the command yields. Most
        /// values are always sent; only the check digit, the two postal-code ids and the
        /// change-reason id depend on their values. Dates are DateTime here, so callers cannot
        /// leave them out.
        /// </summary>
        public static DataTable ActualizarEntidade(int IdEntidade, string NContribuinte, int IDDI, string NDocDI, int BICheckDigit, DateTime DtNascimento, DateTime DtEmissaoDI, string LocalEmissaoDI, DateTime DtValidadeDI, int IDPaisNacionalidade, string NomeEntidade, string MoradaP, string LocalidadeP, int IDCodigoPostalP, object CP_EstrangeiroP, object oCPEstgPDesc, int IDPaisMoradaP, int IDDA, int IDServicoNucleo, string MoradaA, string LocalidadeA, int IDCodigoPostalA, object CP_EstrangeiroA, object oCPEstgADesc, int IDPaisMoradaA, string Telefone1, string Telefone2, string Email, int IdEmpresa, int IdMotivoAlteracao, long IdUser, string Sexo)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SAVE_Entidades");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Sexo", Sexo));
                // A negative check digit, such as -1, leaves @BICheckDigit off the command. Zero
                // and positive values are sent, declared as a string parameter even though the
                // argument is an int.
                if (BICheckDigit >= 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICheckDigit", BICheckDigit));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtNascimento", DtNascimento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtEmissaoDI", DtEmissaoDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalEmissaoDI", LocalEmissaoDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtValidadeDI", DtValidadeDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisNacionalidade", IDPaisNacionalidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaP", MoradaP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeP", LocalidadeP));
                // A postal-code id of 0 or less omits @IDCodigoPostalP. For example, 0 leaves it
                // out and 1234 sends it.
                if (IDCodigoPostalP > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalP", IDCodigoPostalP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaP", IDPaisMoradaP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaA", MoradaA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeA", LocalidadeA));
                // Same rule for the second address: @IDCodigoPostalA is added only for a positive
                // id.
                if (IDCodigoPostalA > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalA", IDCodigoPostalA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaA", IDPaisMoradaA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                // The four foreign postal-code values are typed object and are always added,
                // whatever they hold, including null or DBNull.Value. How an empty value is turned
                // into a parameter is left to UtilsDB.GetParameter.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroP", CP_EstrangeiroP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroA", CP_EstrangeiroA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgPDesc", oCPEstgPDesc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgADesc", oCPEstgADesc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEmpresa", IdEmpresa));
                // Unlike the postal codes, @IdMotivoAlteracao is always present. A positive id is
                // sent as is; 0 or a negative value is sent as DBNull.Value, so the command
                // receives an explicit database null rather than a missing parameter.
                if (IdMotivoAlteracao > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", IdMotivoAlteracao));
                else
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", DBNull.Value));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IdUser));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool EliminarEntidade(int IDEntidade, long UserName)
        {
            try
            {
                bool flag = false;
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SAVE_Entidades");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                dbCommand.ExecuteNonQuery();
                flag = true;
                return flag;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static int GetValidadeEntidade(int IDTipoDocumento, string NumDocumento, string BICheckDigit)
        {
            return EntidadesActualizacaoFactory.GetValidadeEntidade(IDTipoDocumento, NumDocumento, BICheckDigit, 0L);
        }

        /// <summary>
        /// Returns the first column of the first result row as an int, or -1 when no rows come
        /// back. For example, a first cell holding 2 returns 2, and an empty table returns -1.
        /// </summary>
        public static int GetValidadeEntidade(int IDTipoDocumento, string NumDocumento, string BICheckDigit, long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ValidadeEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoDocumento", IDTipoDocumento));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumDocumento", NumDocumento));
                // An IDEntidade of 0 or less omits the parameter. A positive id, such as 57, is
                // sent as Int64.
                if (IDEntidade > 0L)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICheckDigit", BICheckDigit));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, ParameterDirection.ReturnValue));
                DataTable dt = UtilsDB.GetDataTable(dbCommand);
                if (dt.Rows.Count > 0)
                    return Convert.ToInt32(dt.Rows[0][0]);
                return -1;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Builds a search that carries only the filters the caller filled in. Each object's
        /// ToString() decides: empty text omits the filter, while 0 or "0" is still sent because it
        /// prints as "0". A null argument throws NullReferenceException on ToString after the
        /// connection is opened; the finally still closes it, so callers pass an empty string to
        /// skip a filter.
        /// </summary>
        public static DataTable PesquisaEntidades(object NContribuinte, object IDDI, object NDocDI, object BICD, object Entidade, object IDDA, object IDTipoEntidade, object dtNascimento)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_PesquisaEntidades");
                if (NContribuinte.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                // IDDI, IDDA and IDTipoEntidade arrive as objects but are declared Int32. Any
                // value with non-empty text is handed over as it is, with no conversion here.
                if (IDDI.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                if (NDocDI.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                // The check digit goes out as @BICD here, while the save methods call it
                // @BICheckDigit.
                if (BICD.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICD", BICD));
                if (Entidade.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Entidade", Entidade));
                if (IDDA.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                if (IDTipoEntidade.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                // Only the DBNull.Value singleton skips the birth-date filter, and it is compared
                // by reference. Null is not treated as absent: Convert.ToDateTime(null) gives
                // DateTime.MinValue, which is then sent. A string such as "1990-05-01" is parsed
                // using the current culture.
                if (dtNascimento != (object)DBNull.Value)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataNascimento", Convert.ToDateTime(dtNascimento)));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable PesquisaEntidades(object NContribuinte, object IDDI, object NDocDI, object BICheckDigit, object NomeEntidade, object IDDistrito, object IDConcelho, object IDDA, object IDTipoEntidade, object dtNascimento)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_PesquisaEntidades");
                if (NContribuinte.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                if (IDDI.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                if (NDocDI.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                // BICheckDigit and NomeEntidade go out as @BICD and @Entidade, the names the
                // shorter overload uses for these values.
                if (BICheckDigit.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICD", BICheckDigit));
                if (NomeEntidade.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Entidade", NomeEntidade));
                if (IDDistrito.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                if (IDConcelho.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDConcelho", IDConcelho));
                if (IDDA.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                if (IDTipoEntidade.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                // Same birth-date rule as the shorter overload: only DBNull.Value omits
                // @DataNascimento.
                if (dtNascimento != (object)DBNull.Value)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataNascimento", Convert.ToDateTime(dtNascimento)));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Unlike the object-based searches, this one uses value markers. Ints of 0 or less and
        /// empty strings are omitted, and the two result filters apply only at exactly one
        /// character. Every string argument must be non-null because .Length is read directly.
        /// </summary>
        public static DataTable PesquisaEntidadesInscricaoMultipla(int IDDI, string NDocDI, string BICheckDigit, string NomeEntidade, int IDDistrito, int IDConcelho, int IDDA, int Ano, int IDEpoca, int IDChamada, int IDTipoProva, int IDTipoExame, string ResultadoTeorico, string ResultadoPratico)
        {
            try
            {
                // This method opens the connection returned by UtilsDB.GetConnection() and builds
                // its command on that call's result, instead of using Session["conn"] as the other
                // methods do.
                UtilsDB.GetConnection().Open();
                DbCommand dbCommand = UtilsDB.GetCommand(UtilsDB.GetConnection(), "GEC_SELECT_PesquisaEntidadesInscricaoMultipla");
                // CommandTimeout is measured in seconds, so this search may run for up to 300
                // seconds (five minutes) before the provider gives up. Every other command here
                // keeps the provider's default.
                dbCommand.CommandTimeout = 300;
                if (IDDI > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                // NDocDI is already a string, so ToString() just returns it. This is an emptiness
                // check, and a null value still throws.
                if (NDocDI.ToString().Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", (object)NDocDI));
                if (BICheckDigit.Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICD", (object)BICheckDigit));
                if (NomeEntidade.Length > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Entidade", (object)NomeEntidade));
                if (IDDistrito > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                if (IDConcelho > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDConcelho", IDConcelho));
                if (IDDA > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                if (Ano > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                if (IDEpoca > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                if (IDChamada > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                if (IDTipoProva > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                if (IDTipoExame > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                // The result filters are sent only when they are exactly one character long. For
                // example, "A" sends the filter, while "" or "AB" leaves it out.
                if (ResultadoTeorico.Length == 1)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoTeorico", (object)ResultadoTeorico));
                if (ResultadoPratico.Length == 1)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@ResultadoPratico", (object)ResultadoPratico));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// The only lookup here that returns a DataSet, built by UtilsDB.GetDataSet, rather than a
        /// single DataTable. The id is sent as Int64.
        /// </summary>
        public static DataSet GetEntidade(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_Entidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
                return UtilsDB.GetDataSet(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reads the type relations for one entity. The id is taken as an int and sent as Int32,
        /// whereas GetEntidade takes a long and sends Int64.
        /// </summary>
        public static DataTable GetEntidadeTiposRelacao(int IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_EntidadeTiposRelacao");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidade", IDEntidade));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetDivisaoAdministrativa(int Nivel, object IDParent)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_DivisaoAdministrativa");
                if (Nivel != -1)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Nivel", Nivel));
                if (IDParent != null)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDParent", Convert.ToInt32(IDParent)));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same filter rules as GetDivisaoAdministrativa, but it runs
        /// EX_GEC_SELECT_DivisaoAdministrativa.
        /// </summary>
        public static DataTable EX_GetDivisaoAdministrativa(int Nivel, object IDParent)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_DivisaoAdministrativa");
                if (Nivel != -1)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Nivel", Nivel));
                if (IDParent != null)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDParent", Convert.ToInt32(IDParent)));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetDivAdminByIDfreguesia(int IDFreguesia)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_DevolveDivAdmin");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFreguesia", IDFreguesia));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetNucleoAdministrativo(int IDDistrito)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_GetNucleoAdministrativo");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDistrito));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetDadosDivisaoAdministrativa(int IDDA)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "COM_SELECT_DadosDivAdministrativa");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Runs PesquisaEntidadesDeUmaEntidade for one entity id sent as Int64, and returns the
        /// rows it yields.
        /// </summary>
        public static DataTable GetEntidadesDeUmaEntidade(long IDEntidade)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "PesquisaEntidadesDeUmaEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Saves through GEC_SAVE_Entidades_New with many more optional fields than
        /// ActualizarEntidade, which lets callers leave dates, issue place, alternate-address
        /// country and a second division id unset. It also adds contact names, fax and role text.
        /// </summary>
        public static DataTable ActualizarEntidade_new(int IdEntidade, string NContribuinte, int IDDI, string NDocDI, int BICheckDigit, DateTime DtNascimento, object DtEmissaoDI, string LocalEmissaoDI, DateTime DtValidadeDI, int IDPaisNacionalidade, string NomeEntidade, string MoradaP, string LocalidadeP, int IDCodigoPostalP, object CP_EstrangeiroP, object oCPEstgPDesc, int IDPaisMoradaP, int IDDA, int IDServicoNucleo, string MoradaA, string LocalidadeA, int IDCodigoPostalA, object CP_EstrangeiroA, object oCPEstgADesc, int IDPaisMoradaA, string Telefone1, string NomeContacto1, string Telefone2, string NomeContacto2, string Email, int IdEmpresa, int IdMotivoAlteracao, long IdUser, int IDDA2, string Fax, string Cargo, string Sexo)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_SAVE_Entidades_New");
                // An IdEntidade of 0 or less omits @IdEntidade. A positive id is widened from int
                // and sent as Int64.
                if (IdEntidade > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IdEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Sexo", Sexo));
                // The check digit is sent only when IDDI is 1 and the digit is not negative. IDDI
                // 1 with 7 sends it; IDDI 2 with 7, or IDDI 1 with -1, leaves it out.
                if (IDDI == 1 && BICheckDigit >= 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICheckDigit", BICheckDigit));
                // DateTime.MinValue, the value of an unset DateTime, stands for "no date" here and
                // leaves @DtNascimento off the command.
                if (DtNascimento != DateTime.MinValue)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtNascimento", DtNascimento));
                // DtEmissaoDI is an object, so callers can pass null to omit it. DBNull.Value is
                // not null, so it is still added.
                if (DtEmissaoDI != null)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtEmissaoDI", DtEmissaoDI));
                // Only the exact empty string omits @LocalEmissaoDI. Null is not equal to
                // string.Empty, so a null value is added.
                if (LocalEmissaoDI != string.Empty)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalEmissaoDI", LocalEmissaoDI));
                // Same DateTime.MinValue rule as the birth date, applied to @DtValidadeDI.
                if (DtValidadeDI != DateTime.MinValue)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DtValidadeDI", DtValidadeDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisNacionalidade", IDPaisNacionalidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaP", MoradaP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeP", LocalidadeP));
                if (IDCodigoPostalP > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalP", IDCodigoPostalP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaP", IDPaisMoradaP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaA", MoradaA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeA", LocalidadeA));
                if (IDCodigoPostalA > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalA", IDCodigoPostalA));
                // Here the alternate-address country is optional and 0 or less omits it.
                // ActualizarEntidade, by contrast, always sends @IDPaisMoradaA.
                if (IDPaisMoradaA > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaA", IDPaisMoradaA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeContacto1", NomeContacto1));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeContacto2", NomeContacto2));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroP", CP_EstrangeiroP));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroA", CP_EstrangeiroA));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgPDesc", oCPEstgPDesc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstgADesc", oCPEstgADesc));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Fax", Fax));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Cargo", Cargo));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdEmpresa", IdEmpresa));
                // Same change-reason rule as ActualizarEntidade: a positive id is sent, and
                // anything else is sent explicitly as DBNull.Value.
                if (IdMotivoAlteracao > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", IdMotivoAlteracao));
                else
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", DBNull.Value));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IdUser));
                // IDDA2 is an int but is sent as Int64, and a value of 0 or less omits it.
                if (IDDA2 > 0)
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDDA2", IDDA2));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends the whole entity as one XML string to spm_INSERT_Entidades, with the reason and
        /// user ids widened from int to Int64. IdMotivoAlteracao is always sent here, 0 included,
        /// with no DBNull substitution as in the other save methods.
        /// </summary>
        public static DataTable ActualizarEntidade_new2(string xml, int IdMotivoAlteracao, int IDUser)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "spm_INSERT_Entidades");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", xml));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdMotivoAlteracao", IdMotivoAlteracao));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDUser));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// All four values are always sent. IDEntidade and BICD are typed object and are passed to
        /// UtilsDB.GetParameter as they are, so what a null or DBNull becomes is left to that
        /// helper.
        /// </summary>
        public static DataTable VerificaExisteEntidade(object IDEntidade, int IDDI, string NDocDI, object BICD)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_VerificaExisteEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@BICD", BICD));
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static void EX_AssociaAccountEntidade(int IDEntidade, int IDUser, int NIF, string Email)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_AssociaAccountEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEnt", IDEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUser", IDUser));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NIF", NIF));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Runs sph_UPDATE_AssociaAccountEntidade. Compared with EX_AssociaAccountEntidade, it
        /// takes the ids as long and sends them as Int64, and sends the NIF as text.
        /// </summary>
        public static void UPDATE_AssociaAccountEntidade(long IdEntidade, long IdAccount, string NIF, string Email)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "sph_UPDATE_AssociaAccountEntidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IdEntidade));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdAccount", IdAccount));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NIF", NIF));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", Email));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Passes an XML string and an account id to sph_INSERT_Entidade. Nothing the command
        /// produces is returned to the caller.
        /// </summary>
        public static void InsertNewEntidade(string xml, long idAccount)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCommand = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "sph_INSERT_Entidade");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XML", xml));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdAccount", idAccount));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
