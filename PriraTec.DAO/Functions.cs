/*
 * Lookup helpers for default values, drop-down lists, exam configuration and descriptions. They
 * follow the same session-connection pattern as FasesCustomFactory: open the DbConnection held in
 * Session["conn"], run one procedure through UtilsDB, and close it in finally. Four of the six
 * methods return a DataTable. GetValorDefault reads an output parameter instead, and
 * GetDescricaoEpoca reduces the result to a single string.
 */
using System;
using System.Data;
using VELRIVEXUtils;
using System.Web;

namespace PriraTec.DAO
{
    public class Functions
    {
        /// <summary>
        /// Returns the output parameter's value as a raw object with no conversion, so callers must
        /// check what came back before casting it.
        /// </summary>
        public static object GetValorDefault(string NomeDefault)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "USPDevolveValorDefault");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NomeDefault", NomeDefault));
                // The output parameter is a string of size 50, which bounds what the procedure can
                // hand back. Its null start value is replaced on execution.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ValorDefault", null, 50, System.Data.ParameterDirection.Output));
                cmd.ExecuteNonQuery();
                // Read only after ExecuteNonQuery, since output values are filled once the command
                // has run.
                return cmd.Parameters["@ValorDefault"].Value;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        public static DataTable DevolveTipoDados(int TipoDados)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_Select_DropDowns");
                // TipoDados is an int but is declared as DbType.String. The same procedure is
                // called for every TipoDados value.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@TipoDados", TipoDados));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }
        public static DataTable DevolveDropDownDataHoraExame(int Ano, int IDEpoca, int IDDistrito, int IDTipoExame, int IDTipoProva)
        {

            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "EX_SelectDropDownDataHoraExame");
                // Convert.ToInt32 on arguments that are already int returns them unchanged.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Convert.ToInt32(Ano)));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", Convert.ToInt32(IDEpoca)));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", Convert.ToInt32(IDDistrito)));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", Convert.ToInt32(IDTipoExame)));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", Convert.ToInt32(IDTipoProva)));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }


        }
        /// <summary>
        /// Four IDs are passed as Int32, and the procedure's rows are returned as they come.
        /// </summary>
        public static DataTable GetConfigExame(int IDEpoca, int IDTipoProva, int IDChamada, int IDTipoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_SELECT_ConfigExame");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        /// <summary>
        /// Takes a configuration ID as its only filter.
        /// </summary>
        public static DataTable GetConfigExamePermissao(int IDConfiguracao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GEC_SELECT_ConfigExamePermissao");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDConfiguracao", IDConfiguracao));
                return UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static string GetDescricaoEpoca(int IDEpoca)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand(((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]), "GetDescricaoEpoca");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                // ToString() turns a DBNull first cell into an empty string, but an empty result
                // set throws on Rows[0] before that point.
                return UtilsDB.GetDataTable(cmd).Rows[0][0].ToString();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
