using System;
using System.Data;
using System.Data.Common;
using System.Web;

namespace PriraTec.DAO
{
	public class DropDowns
	{
        /// <summary>
        /// Devolve DataTable do dropdown.
        /// 9-Tipo de documento --> Não tem dependencia.
        /// 11-Tipo de comercio --> Como dependencia o IDDocumento
        /// </summary>
        /// <param name="TipoDados">9- Tipo de Documento | 11- Tipo de Comercio</param>
        /// <param name="valorDependente">IDTipoDocumento da busca</param>
        public static DataTable getDropDown(int TipoDados, string valorDependente)
        {
            // Opens the session connection unconditionally and closes it in finally, as
            // CartasCacadorFactory does, so it must be closed on entry.
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand command = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_Select_DropDowns");
                // Sent as Int16, so TipoDados must lie within -32768..32767 to convert.
                command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.Int16, "@TipoDados", TipoDados));
                // A null valorDependente leaves @ValorDependente out of the call entirely, rather
                // than sending it as DBNull.
                if (valorDependente != null)
                {
                    command.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(System.Data.DbType.String, "@ValorDependente", valorDependente));
                }
                return VELRIVEXUtils.UtilsDB.GetDataTable(command);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
	}
}
