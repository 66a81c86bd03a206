/*
 * Reads and writes one account's extra permission flags through the connection kept in the session
 * under "conn". Each method opens that shared connection and runs one named command with
 * @IDAccount. It closes the connection in a finally block, so it is closed whether the call
 * succeeds or throws. GetPermissoesUser returns a Hashtable keyed by result column caption.
 * ActualizarPermissoesExtra turns each key of such a table into a "@"+key Boolean parameter, so
 * the two pair up when the keys match the update command's parameter names.
 */
using System;
using System.Data;

using System.Data.Common;
using VELRIVEXUtils;
using System.Collections;
using System.Web;

namespace PriraTec.DAO
{
    public class AdminAccountExtrasFactory
    {
        public static bool GetPermissoesForaData(long IDAccount)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetPermissaoForaData");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

                // Takes the first cell of the first row; with no rows the Rows[0] indexer throws.
                return Convert.ToBoolean(UtilsDB.GetDataTable(dbcom).Rows[0][0]);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
            
        }

        public static Hashtable GetPermissoesUser(long IDAccount)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GetPermissoesExtra");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

                DataTable DT = UtilsDB.GetDataTable(dbcom);
                Hashtable ht = new Hashtable();

                foreach (DataColumn dc in DT.Columns)
                {
                    // Every column starts as false, so the flag set is complete even when no row
                    // comes back; two columns with the same caption would make Add throw.
                    ht.Add(dc.Caption, false);
                }

                //se existir, só deverá existir um row mas mais vale ser defensivo...
                if (DT.Rows.Count > 0)
                {
                    foreach (DataColumn dc in DT.Columns)
                    {
                        // Only the first row is read: for columns A and B with row values 1 and 0
                        // the table becomes A=true, B=false.
                        ht[dc.Caption] = Convert.ToBoolean(DT.Rows[0][dc]);
                    }
                }

                return ht;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static void ActualizarPermissoesExtra(long IDAccount, Hashtable ht)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "UpDatePermissoesExtra");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

                foreach (object chave in ht.Keys)
                {
                    // Key "X" becomes parameter "@X", and each value passes through
                    // Convert.ToBoolean.
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, ("@" + chave), Convert.ToBoolean(ht[chave])));
                }

                dbcom.ExecuteNonQuery();
            }
            finally 
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
