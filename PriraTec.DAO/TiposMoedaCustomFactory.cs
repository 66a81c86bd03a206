/*
 * Returns, as a string, the single value that COM_Select_SimboloMoeda yields for IDTipoMoeda, on
 * the session connection, which is closed in finally.
 */
using System;
using System.Data;
using VELRIVEXUtils;
using System.Data.Common;
using System.Web;

namespace PriraTec.DAO
{
    public class TiposMoedaCustomFactory
    {
        public static String GetSimboloMoedaByTipo(int IDTipoMoeda)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "COM_Select_SimboloMoeda");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoMoeda", IDTipoMoeda));
                // Reads the first column of the first row; an empty result throws
                // IndexOutOfRangeException.
                return UtilsDB.GetDataTable(comm).Rows[0][0].ToString();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
