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
        /// 4-Documentos de identificação --> Não tem dependencia.
        /// 21-Concelhos --> Como dependencia o IDDistrito (22-Freguesias: o IDConcelho)
        /// </summary>
        /// <param name="TipoDados">Valor de CustomComponents.TD (4- Documentos de Identificação | 21- Concelhos ...)</param>
        /// <param name="valorDependente">Valor da combo pai (IDDistrito, IDConcelho)</param>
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
