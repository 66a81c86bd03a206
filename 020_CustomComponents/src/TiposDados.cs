using System.Data.SqlClient;
using PriraTec.DAO;

namespace CustomComponents
{
    class TiposDados
    {
        public static DataMapper PreencheCombo(TD TipoDados, string valorDependente)
        {
            // Every lookup binds "Texto" as text and "ID" as value, the same columns the month and
            // year tables use.
            return new DataMapper("Texto", "ID", DropDowns.getDropDown((int)TipoDados, valorDependente));
        }
    }
}
