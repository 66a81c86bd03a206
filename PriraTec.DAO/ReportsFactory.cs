/*
 * Report data is fetched here for registrations, call-up notices, collective records, grade
 * sheets, result listings, panel lists, a signature image and proof of exam. Each static method
 * casts the session's connection, gets a command for one named stored procedure from
 * UtilsDB.GetCommand, adds typed parameters through UtilsDB.GetParameter and returns what
 * UtilsDB.GetDataTable builds. The methods share no state except that connection, so the caller
 * must put an openable DbConnection in Session["conn"] before any call. Only the two grade sheet
 * methods change the table before returning it, by appending blank rows.
 */
using System;
using System.Data;
using System.Web;
using VELRIVEXUtils;

namespace PriraTec.DAO
{
    /// <summary>
    /// Report data access. Every method opens the connection stored in Session["conn"], runs one
    /// stored procedure and closes it in finally. Calls on the same session therefore share one
    /// connection and must not overlap.
    /// </summary>
    public class ReportsFactory
    {
        /// <summary>
        /// Several filters are typed object, so the caller chooses the value given to GetParameter
        /// for an Int32 parameter. All and SabeLer are always sent, even when false.
        /// </summary>
        public static DataTable InscricoesConvocatorias(object IDDistrito, bool All, int Ano, object IDEpoca, object IDChamada, int IDTipoExame, bool SabeLer, object NSessao)
        {
            // Open sits inside try, so a failed Open is still followed by the Close in finally. If
            // Session["conn"] is missing, Open fails on a null reference, and the cast in finally
            // fails the same way.
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPDevolveInscricoesConvocatorias");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                // Both bool filters go out as DbType.Boolean. In the grade sheet methods,
                // MostraFaltas is instead an Int32 flag that is added only when true.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@All", All));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NSessao));

                // The table is obtained before finally closes the connection.
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Takes the same filters as InscricoesConvocatorias without All and SabeLer, and sends
        /// them to USPDevolveRegistoColectivo in the same relative order. IDDistrito, IDEpoca,
        /// IDChamada and NSessao are again typed object and are passed to GetParameter unchanged.
        /// </summary>
        public static DataTable DevolveRegistoColectivo(object IDDistrito, int Ano, object IDEpoca, object IDChamada, int IDTipoExame, object NSessao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPDevolveRegistoColectivo");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NSessao));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable Convocatoria(int IDInscricaoExames, long IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPRepConvocatoria");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricaoExames", IDInscricaoExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", IDAccount));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable DevolveInscricaoEspecifica(int TipoPesquisa, string Pesquisa, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, long UserName)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)((HttpContext.Current.Session["conn"]))), "GEC_SELECT_InscricaoEspecifica");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TPPESQUISA", TipoPesquisa));
                // @NPESQUISA is a String parameter, so a number typed as a search reaches the
                // procedure as text and is not parsed here.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NPESQUISA", Pesquisa));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@ANO", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEPOCA", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCHAMADA", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTIPOEXAME", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Pesquisa is sent as a string. Its format is interpreted only by the procedure.
        /// </summary>
        public static DataTable DevolveConvocatoriaEspecifica(string Pesquisa, long UserName)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // Uses the same @NPESQUISA and @IDUser names as DevolveInscricaoEspecifica, but
                // sends no search type and no year, period, call or exam type filter.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)((HttpContext.Current.Session["conn"]))), "GEC_SELECT_InscricaoConvocatoria");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NPESQUISA", Pesquisa));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDUser", UserName));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// This grade sheet is filtered by exam plan (IDPlanoExame) instead of by call and session.
        /// Here IDTipoExame is added before IDEpoca, the reverse of DevolvePauta.
        /// </summary>
        public static DataTable EX_DevolvePauta(int IDDistrito, int Ano, int IDTipoExame, int IDEpoca, int IDPlanoExame, int IDTipoProva, bool MostraFaltas)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_USPRepPauta");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                // When false, @MostraFaltas is left out entirely rather than sent as 0, so the
                // procedure's own handling of a missing value applies.
                if (MostraFaltas)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@MostraFaltas", 1));

                // Adding blank rows afterwards changes only this in-memory DataTable. Nothing is
                // written back through the command.
                DataTable dtPautas = UtilsDB.GetDataTable(cmd);
                // The number of blank rows comes from configuration. A value that Convert.ToInt32
                // rejects throws here, and the connection is still closed. Zero or a negative
                // value adds nothing.
                int NLinhasExtra = Convert.ToInt32(Defaults.get(ValoresDefault.NrLinhasExtraPauta));

                // This keeps subtracting 29 so that any non-zero count ends in 1..29, never 0. For
                // example, 58 gives 29 and 55 gives 26. An empty result stays 0.
                int x = dtPautas.Rows.Count;
                // For example, with NLinhasExtra of 3, 10 rows give x = 10 and the table ends with
                // 13 rows. 29 rows give x = 29 and stay at 29. 30 rows give x = 1 and become 33.
                while (x > 29)
                    x -= 29;

                // Blank rows are added only when that remainder is 26 or less. So 55 rows get
                // padding, 57 and 58 do not, and an empty result is padded too.
                if (x <= 26)
                {
                    // NewRow gives each blank row the columns' default values, usually DBNull, so
                    // report fields must accept empty values.
                    for (int i = 0; i < NLinhasExtra; i++)
                        dtPautas.Rows.Add(dtPautas.NewRow());
                }

                // The blank rows are counted in Rows.Count like data rows. A caller can tell them
                // apart only by their empty fields.
                return dtPautas;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// Same padding rules as EX_DevolvePauta, but over USPRepPauta with call and session
        /// filters.
        /// </summary>
        public static DataTable DevolvePauta(int IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, int IDTipoProva, bool MostraFaltas, int NumSessao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                // Unlike EX_DevolvePauta, IDEpoca is added before IDTipoExame here. @NSessao takes
                // the place of @IDPlanoExame.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPRepPauta");
                
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
                // NumSessao is an int here, so a session number is always sent. Other methods take
                // it as object.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NumSessao));
                // @MostraFaltas is added last, after @NSessao, and only when true, with the value
                // 1.
                if (MostraFaltas)
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@MostraFaltas", 1));

                DataTable dtPautas = UtilsDB.GetDataTable(cmd);
                // The padding below must stay identical to EX_DevolvePauta so both sheets print
                // the same way.
                int NLinhasExtra = Convert.ToInt32(Defaults.get(ValoresDefault.NrLinhasExtraPauta));

                // Convert.ToInt32 turns a null configuration value into 0, so a missing setting
                // adds no blank rows here or in EX_DevolvePauta.
                int x = dtPautas.Rows.Count;
                while (x > 29)
                    x -= 29;

                // With 26 data rows and NLinhasExtra of 3, the table grows to 29 rows. With 27 or
                // 28 rows it is returned as it came from the procedure.
                if (x <= 26)
                {
                    for (int i = 0; i < NLinhasExtra; i++)
                        dtPautas.Rows.Add(dtPautas.NewRow());
                }

                return dtPautas;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }
        public static DataTable DevolveListaResultadoExames(object IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, string TipoInfraccao, int IDResultadoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_ListagemExameResultados");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Infraccao", TipoInfraccao));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDResultadoExame", IDResultadoExame));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable EX_DevolveListaResultadoExames(object IDDistrito, int Ano, int IDEpoca, int IDChamada, int IDTipoExame, string TipoInfraccao, int IDResultadoExame, int IDPlanoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_GEC_ListagemExameResultados");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Infraccao", TipoInfraccao));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDResultadoExame", IDResultadoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));

                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns the signature image row(s) for a plan's sheet as a DataTable. Callers read the
        /// image from its columns.
        /// </summary>
        public static DataTable EX_GetPautaAssinImage(int IDPlanoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_GetPautaAssinImage");

                // IDPlanoExame is the only parameter, so the image is chosen by plan alone and not
                // by district, session or exam type. The procedure decides how many rows come
                // back.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// Panel list for one plan and session. EX_DevolveListajuris takes the same arguments but
        /// calls a different procedure.
        /// </summary>
        public static DataTable DevolveListajuris(int IDPlanoExame, int NSessao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                // Parameter names, types and order match EX_DevolveListajuris exactly. A caller
                // can switch between the two by calling the other method with the same arguments.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_ListaDeJuris");

                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NSessao));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }
        public static DataTable EX_DevolveListajuris(int IDPlanoExame, int NSessao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_GEC_ListaDeJuris");

                // Both values are ints, so a session number is always sent here.
                // InscricoesConvocatorias takes NSessao as object instead.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@NSessao", NSessao));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// Proof-of-exam data for a single registration id.
        /// </summary>
        public static DataTable EX_rptComprovativoExame(int IDInscricao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_rptComprovativoExame");

                // The registration id goes out as @IDInscricao, while Convocatoria sends its
                // registration id as @IDInscricaoExames. Each name must match the procedure it is
                // sent to.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDInscricao", IDInscricao));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }
    }
}
