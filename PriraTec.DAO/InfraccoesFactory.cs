/*
 * Searches for entities and lists stored cases through the session connection "conn", which is
 * opened before each query and closed in finally. PesquisaEntidades adds only the search criteria
 * that are not DBNull.Value, and PesquisaAutos runs its command with no parameters.
 */
using System;
using System.Data;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.Common;

using VELRIVEXUtils;

namespace PriraTec.DAO
{
    public class InfraccoesFactory
    {
        public static DataTable PesquisaEntidades(object nome, object tipoDoc, object nDocDI, object nContribuinte, object nCarta)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbCom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PesquisaEntidades");

                // DBNull.Value, not null, marks an absent criterion: a C# null is not equal to
                // DBNull.Value, so it still adds the parameter, with a null value.
                if (nome != DBNull.Value)
                {
                    dbCom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@nome", nome));
                }
                if (tipoDoc != DBNull.Value)
                {
                    // tipoDoc is the only criterion typed as Int32; the other criteria are sent as
                    // strings.
                    dbCom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@tipoDoc", tipoDoc));
                }
                if (nDocDI != DBNull.Value)
                {
                    dbCom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@nDocDI", nDocDI));
                }
                if (nContribuinte != DBNull.Value)
                {
                    dbCom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@nContribuinte", nContribuinte));
                }
                if (nCarta != DBNull.Value)
                {
                    dbCom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@nCarta", nCarta));
                }

                return UtilsDB.GetDataTable(dbCom);
            }
            finally 
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable PesquisaAutos()
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                // Columns IDProcesso, NProcesso, dtOcorrencia, concelho, tipoInfraccao, tipoProcesso,
                // situacao and dtSituacao, one row per stored case.
                DbCommand dbCom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PesquisaAutos");
                // Every row of the command's result comes back; no filtering or paging is applied
                // here.
                return UtilsDB.GetDataTable(dbCom);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

    }
}
