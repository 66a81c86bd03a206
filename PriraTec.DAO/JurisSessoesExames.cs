/*
 * Holds one jury member of an exam plan and builds the list of them for a given IDPlanoExame.
 * getJurisSessoesExames takes the DataTable from
 * PlanosExamesInscricoesJuriFactory.getJurisSessoesExames and maps each row to a new instance. The
 * string fields start as empty strings rather than null on a new object.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PriraTec.DAO
{
    public class JurisSessoesExames
    {
        private int _IDPlanoExameJuri;
        private int _IDPlanoExame;
        private String _NomeJuri = "";
        private int _IDEntidadeRepresentante;
        private string _EntidadeRepresentante = "";
        private bool _Presidente;
        private bool _Presente;


        public int IDPlanoExameJuri
        {
            get { return _IDPlanoExameJuri; }
            set { _IDPlanoExameJuri = value; }
        }

        public int IDPlanoExame
        {
            get { return _IDPlanoExame; }
            set { _IDPlanoExame = value; }
        }

        public String NomeJuri
        {
            get { return _NomeJuri;}
            set { _NomeJuri = value; }
        }

        public int IDEntidadeRepresentante
        {
            get { return _IDEntidadeRepresentante; }
            set { _IDEntidadeRepresentante = value; }
        }

        public string EntidadeRepresentante
        {
            get { return _EntidadeRepresentante; }
            set { _EntidadeRepresentante = value; }
        }

        public bool Presidente
        {
            get { return _Presidente;}
            set { _Presidente = value;}
        }

        public bool Presente
        {
            get { return _Presente; }
            set { _Presente = value; }
        }

        public static  List<JurisSessoesExames> getJurisSessoesExames(int IDPlanoExame)
        {
            DataTable DT = PlanosExamesInscricoesJuriFactory.getJurisSessoesExames(IDPlanoExame);
            List<JurisSessoesExames> oLista = new List<JurisSessoesExames>();
            JurisSessoesExames oJurisSessoesExames = null;
            // An empty table yields an empty list; a new object is created for each row, so list
            // items never share state.
            foreach (DataRow row in DT.Rows) 
            {
                oJurisSessoesExames = new JurisSessoesExames();
                oJurisSessoesExames.IDPlanoExameJuri = Convert.ToInt32(row["IDPlanoExameJuri"]);
                oJurisSessoesExames.IDPlanoExame = Convert.ToInt32(row["IDPlanoExame"]);
                oJurisSessoesExames.NomeJuri = row["NomeJuri"].ToString();
                
                // A null IDEntidadeRepresentante leaves the property at 0 instead of making
                // Convert.ToInt32 throw.
                if( !row.IsNull("IDEntidadeRepresentante"))
                    oJurisSessoesExames.IDEntidadeRepresentante = Convert.ToInt32(row["IDEntidadeRepresentante"]);
                
                // ToString on a DBNull value gives an empty string, so a missing name here or in
                // NomeJuri becomes "" rather than null.
                oJurisSessoesExames.EntidadeRepresentante = row["EntidadeRepresentante"].ToString();
                // Presidente and Presente are not null-checked, so a DBNull in either makes
                // Convert.ToBoolean throw InvalidCastException.
                oJurisSessoesExames.Presidente = Convert.ToBoolean(row["Presidente"]);
                oJurisSessoesExames.Presente = Convert.ToBoolean(row["Presente"]);
                
                oLista.Add(oJurisSessoesExames);
            }

            return oLista;
        }

    }
}
