/*
 * Reads and saves exam permission rules keyed by period, test type, call and exam type through
 * stored procedures on the session's DbConnection ("conn"). Each method opens that connection,
 * runs one procedure via UtilsDB and closes it in finally, so the session must hold the
 * connection, and it must be closed, when either method is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using VELRIVEXUtils;

namespace PriraTec.DAO
{
    public class RegrasFactory
    {
		/// <summary>
		/// Returns the permission configuration rows for the four keys as a DataTable, which is
		/// filled before finally closes the connection.
		/// </summary>
		public static DataTable GetConfigExamePermissao(Int32 IDEpoca, Int32 IDTipoProva, Int32 IDChamada, Int32 IDTipoExame)
		{
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand dbCommand = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"],"GEC_SELECT_ConfigExamePermissao");
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
	            return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
		}
		/// <summary>
		/// Stores the CartaValida, AprovadoTeorica, AprovadoPratica and SabeLer flags for the four
		/// keys, together with two XML strings that are handed unparsed to the procedure as text
		/// parameters.
		/// </summary>
		public static Boolean SetConfigExamePermissao(Int32 IDEpoca, Int32 IDTipoProva, Int32 IDChamada, Int32 IDTipoExame, Boolean CartaValida, Boolean AprovadoTeorica, Boolean AprovadoPratica, Boolean SabeLer, Int64 UserID, string XMLTipoExame, string XMLTipoProva)
        {
            try
            {
                bool toReturn = false;
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand dbCommand = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"],"GEC_INSERT_ConfigExamePermissao");
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEpoca", IDEpoca));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProva", IDTipoProva));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDChamada", IDChamada));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoExame", IDTipoExame));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@CartaValida", CartaValida));
				// The argument AprovadoTeorica is bound to @TeoricaAprovado and AprovadoPratica to
				// @PraticaAprovado, so the word order differs between the method and the
				// procedure.
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@TeoricaAprovado", AprovadoTeorica));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@PraticaAprovado", AprovadoPratica));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@SabeLer", SabeLer));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
				dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLTipoExame", XMLTipoExame));
	            dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLTipoProva", XMLTipoProva));
	            dbCommand.ExecuteNonQuery();
                // True is set only after ExecuteNonQuery completes. A failure throws out of the
                // method instead, so callers never receive false.
                toReturn = true;  
                return toReturn;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
		}
	}
}
