using System.Data.SqlClient;
using PriraTec.DAO;

namespace CustomComponents
{
    class TiposDados
    {
        public static DataMapper PreencheCombo(TD TipoDados, string valorDependente)
        {
            // Every lookup binds "Texto" as text and "ID" as value, the same columns the month and
            // year tables use. Months and years are made here, as CC_ComboBox makes them (years
            // from the current one, five of them).
            if (TipoDados == TD.Meses || TipoDados == TD.Anos)
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("ID", typeof(string));
                dt.Columns.Add("Texto", typeof(string));
                string[] meses = { "Janeiro", "Fevereiro", "Março", "Abril", "Maio", "Junho", "Julho", "Agosto", "Setembro", "Outubro", "Novembro", "Dezembro" };
                for (int i = 0; i < (TipoDados == TD.Meses ? 12 : 5); i++)
                    dt.Rows.Add(TipoDados == TD.Meses ? (i + 1).ToString() : (System.DateTime.Now.Year + i).ToString(),
                                TipoDados == TD.Meses ? meses[i] : (System.DateTime.Now.Year + i).ToString());
                return new DataMapper("Texto", "ID", dt);
            }
            return new DataMapper("Texto", "ID", DropDowns.getDropDown((int)TipoDados, valorDependente));
        }
    }
}
