/*
 * Reads ticket and request data through stored procedures on the session connection under "conn",
 * opening it before each command and closing it in a finally block. The search method builds its
 * parameter list only from the filters that are non-null and returns a DataSet, while the
 * attachment read and the open-ticket check each take one id and return a DataTable.
 */
using System;
using VELRIVEXUtils;
using System.Data;
using System.Data.Common;
using System.Web;

namespace PriraTec.DAO
{
    public class TicketRequerimentoFactory
    {
        /// <summary>
        /// Each filter is optional: a null argument adds no parameter at all, and a non-null one is
        /// converted first, so IDPasso "5" binds 5 while "x" throws FormatException before the
        /// command runs.
        /// </summary>
        public static DataSet GetTicketsRequerimentoCarta(object IDPasso, object IDEntidade, object NumRequerimento, object IDTicket)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "TicketsRequerimento_Select");
                if (IDPasso != null)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", Convert.ToInt32(IDPasso)));
                }
                if (IDEntidade != null)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", Convert.ToInt64(IDEntidade)));
                }
                if (NumRequerimento != null)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumRequerimento", NumRequerimento.ToString()));
                }
                if (IDTicket != null)
                {
                    comm.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDTicket", Convert.ToInt32(IDTicket)));
                }
                // The result is a DataSet, so the caller receives tables rather than one
                // DataTable.
                return UtilsDB.GetDataSet(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetAnexosTicket(int IDAnexo)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "TicketsGetAnexo");
                // The parameter name here has no @ prefix, unlike the search method.
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "IDAnexo", Convert.ToInt32(IDAnexo)));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Takes a long id, bound as Int64 under the name IDTicket without an @ prefix, and returns
        /// what WF_VerificaTicketAberto yields as a table.
        /// </summary>
        public static DataTable VerificaTicketAberto(long IDTicket)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "WF_VerificaTicketAberto");
                comm.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "IDTicket", IDTicket));
                return UtilsDB.GetDataTable(comm);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
