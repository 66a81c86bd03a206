/*
 * Reads a named default value through a stored procedure's output parameter, using the session
 * connection shared with the other DAO classes. It opens and closes that connection only when it
 * found it closed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;

namespace PriraTec.DAO
{
	public class Defaults
	{
        public static string get(ValoresDefault vd)
        {
            DbConnection conn = (DbConnection)HttpContext.Current.Session["conn"];
            // Recording the starting state lets the method be called while a caller holds the
            // connection open. The finally block then leaves it open instead of closing it under
            // them.
            bool jaEstavaAberta = conn.State == System.Data.ConnectionState.Open;
            try
            {
                if (!jaEstavaAberta)
                {
                    conn.Open();
                }
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand(conn, "GEC_SELECT_GetValorDefault");
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@NomeDefault", vd));
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@ValorDefault", null, 255, System.Data.ParameterDirection.Output));
                command.ExecuteNonQuery();
                // A DBNull output gives an empty string here, because DBNull.ToString() returns
                // "".
                return command.Parameters["@ValorDefault"].Value.ToString();
            }
            finally
            {
                if (!jaEstavaAberta)
                {
                    conn.Close();
                }
            }
        }
	}
}
