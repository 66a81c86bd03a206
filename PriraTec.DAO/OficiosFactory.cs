/*
 * Reads letters and sends one letter's fields, using the DbConnection stored in the session under
 * "conn". Each method opens that connection, builds a named command with UtilsDB, returns the
 * result of UtilsDB.GetDataTable, and closes the connection in finally even on failure. The
 * listing and the single lookup share one command and differ only in whether @IDOficio is
 * supplied.
 */
namespace PriraTec.DAO
{
    using System;
    using System.Web;
    using System.Data;
    using System.Data.SqlClient;
    using PriraTec;
    using VELRIVEXUtils;

    public class OficiosFactory
    {

        /// <summary>
        /// Obtem os Oficios
        /// </summary>
        public static DataTable GetListaOficios()
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // No parameters are added, so this call differs from GetOficio only by omitting
                // @IDOficio.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_GetOficio");

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Obtem os Dados de Um Oficio
        /// </summary>
        public static DataTable GetOficio(int IDOficio)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_GetOficio");
                // Adding @IDOficio turns the same command that GetListaOficios uses into a lookup
                // of a single letter.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDOficio", IDOficio));

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// All ten fields are strings, including both dates, so any date formatting must happen
        /// before the call. Every parameter is sent, even when it is null or empty.
        /// </summary>
        public static DataTable ImprimirOficio(string Nome, string Morada, string CodPostal, string SuaRef, string SuaData, string NossaRef, string NossaData, string Assunto, string Texto, string Observacoes)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_SendOficio");
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeEntidade", Nome));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Morada", Morada));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodigoPostal", CodPostal));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@SuaRef", SuaRef));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@SuaData", SuaData));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NossaRef", NossaRef));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NossaData", NossaData));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Assunto", Assunto));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Texto", Texto));
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Observacoes", Observacoes));

                // The output of the send command is read back as a table, so callers get rows
                // rather than an affected-row count.
                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
