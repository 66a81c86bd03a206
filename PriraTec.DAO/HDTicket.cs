/*
 * Queries the process and step tables: item contents, process ids, process states, the process
 * list, a filtered search, step actions and attachments. Some methods use the session connection
 * "conn", others UtilsDB.GetConnection() with the one-argument GetCommand. Every method opens its
 * connection and closes it in finally. Optional filters arrive as object and become parameters
 * only when non-null. GetIDProcesso resolves a process by text key, either a KeysProcessos name or
 * a caller's string.
 */
using System;
using VELRIVEXUtils;
using System.Data;
using System.Data.Common;

using System.Web;

namespace PriraTec.DAO
{
    public class HDTicket
    {
        public static DataSet GetHDTickets(object IDProcesso, object IDPasso, object IDTicket, object NumTicket)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "HD_SelectTicketContents");

                // Each filter is optional: null leaves the parameter out, and a non-null value is
                // converted, so "12" or 12L both become Int32 12, while a non-numeric string
                // throws FormatException.
                if (IDProcesso != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", Convert.ToInt32(IDProcesso)));
                }
                if (IDPasso != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPasso", Convert.ToInt32(IDPasso)));
                }
                if (IDTicket != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTicket", Convert.ToInt64(IDTicket)));
                }
                if (NumTicket != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NumTicket", NumTicket.ToString()));
                }

                // Returned as a DataSet so every result set the command produces is kept.
                return UtilsDB.GetDataSet(dbcom);
            }
            finally 
            {
                
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static int GetIDProcesso(KeysProcessos kp)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand dbcom = UtilsDB.GetCommand("HD_SelectIDProcessoFromKey");
                // The enum member name is sent, not its number: KeysProcessos.CartasCaçador sends
                // "CartasCaçador", not 1.
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Key", kp.ToString()));

                // Convert.ToInt32 turns a null scalar (no row) into 0, while a DBNull value throws
                // InvalidCastException.
                return Convert.ToInt32(dbcom.ExecuteScalar());
            }
            finally 
            {
                
                UtilsDB.GetConnection().Close();
            }
        }

        public static int GetIDProcesso(string nomeProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand dbcom = UtilsDB.GetCommand("HD_SelectIDProcessoFromKey");
                // Same lookup as the enum overload, for keys that have no KeysProcessos member.
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Key", nomeProcesso));

                return Convert.ToInt32(dbcom.ExecuteScalar());
            }
            finally 
            {
                
                UtilsDB.GetConnection().Close();
            }
        }

        public static DataTable GetEstadosProcesso(int IDProcesso)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand dbcom = UtilsDB.GetCommand("HD_SelectEstadosProcesso");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));

                return  UtilsDB.GetDataTable(dbcom);
            }
            finally 
            {
                
                UtilsDB.GetConnection().Close();
            }
        }

        /// <summary>
        /// IDProcesso na BD
        /// </summary>
        public enum KeysProcessos
        {
            /// <summary>
            /// GetIDProcesso sends these members by name, so renaming one changes the key looked
            /// up; the numbers themselves are not sent.
            /// </summary>
            RequerimentosCarta = 0,
            CartasCaçador = 1
        }

        public static DataTable GetProcessos()
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand dbcom = UtilsDB.GetCommand("REP_GetProcessos");

                return UtilsDB.GetDataTable(dbcom);
            }
            finally 
            {
                
                UtilsDB.GetConnection().Close();
            }
        }

        public static DataTable PesquisaTickets(string XMLFiltro)
        {
            try
            {
                UtilsDB.GetConnection().Open();
                DbCommand dbcom = UtilsDB.GetCommand("HD_PesquisaTicket");

                // The whole filter travels as one XML string in @XmlFilter rather than as separate
                // parameters.
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XmlFilter", XMLFiltro));

                return UtilsDB.GetDataTable(dbcom);
            }
            finally 
            {
                
                UtilsDB.GetConnection().Close();
            }
        }


        public static PriraTec.MO.PreviewPasso GetAccoesPasso(int IDTicket, int IDPassoActual, int IDCondicao, string Resposta, int IDPassoSeguinte, long IDAccount)
        {
            try
            {
                // The command is fully built first, and the connection is opened just before
                // GetDataSet runs it.
                DbCommand dbcom = UtilsDB.GetCommand("HD_GetAccoesPasso");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTicket", IDTicket));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoActual", IDPassoActual));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", IDCondicao));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Resposta", Resposta));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPassoSeguinte", IDPassoSeguinte));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccount", IDAccount));

                UtilsDB.GetConnection().Open();
                // The DataSet is handed to MO.PreviewPasso.Fill, which builds the returned object.
                return MO.PreviewPasso.Fill(UtilsDB.GetDataSet(dbcom));
            }
            finally
            {
                UtilsDB.GetConnection().Close();
            }
        }

        public static byte[] GetAnexo(int IDAnexo)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "HD_GetAnexoTicket");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAnexo", IDAnexo));

                // A null scalar (no row) casts to a null array; a DBNull value makes the cast
                // throw InvalidCastException.
                return (byte[])dbcom.ExecuteScalar();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
