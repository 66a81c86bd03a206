/*
 * Looks up the fee to pay for a product, entity and date through the sph_SELECT_ValorTaxaLicenca
 * procedure on the session connection. The connection is opened before the call and closed in the
 * finally block. Any error is logged and returns 0, so callers cannot tell a failure from a
 * genuine zero fee.
 */
using System;
using System.Data.Common;
using System.Web;
using VELRIVEXUtils;
using System.Data;

public class Licencas
{
    #region Get



    public static decimal SELECT_ValorAPagar(int IdProduto, long IdEntidade, DateTime data, string rb2Via, string rbRenovacao)
    {
        decimal resultado = Convert.ToDecimal(0);
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "sph_SELECT_ValorTaxaLicenca");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProduto", IdProduto));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IdEntidade));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@Data", data));
            // Only an empty string leaves a flag out. A null is not equal to string.Empty, so a
            // null would still be added as a parameter.
            if (rb2Via != string.Empty)
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@rb2Via", rb2Via));
            if (rbRenovacao != string.Empty)
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@rbRenovacao", rbRenovacao));
            // The fee is the first column of the first row. An empty result throws, and the catch
            // block turns that into 0.
            resultado = Convert.ToDecimal(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception err)
        {
            Utils.LogError(err);
            resultado = Convert.ToDecimal(0);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
        return resultado;
    }
    #endregion

  
}
