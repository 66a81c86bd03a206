/*
 * Reads, saves and deletes the jury members of an exam plan through stored procedures, and
 * prepares SqlDataSource controls for the same records. The static save, select and delete methods
 * each take the DbConnection kept in the ASP.NET session under "conn", open it, run one stored
 * procedure through the UtilsDB helpers and close it in a finally block. The session must
 * therefore hold that connection, and it must be closed when any of these methods is called. An
 * instance of the class carries one jury row's values into the save method. The data-source
 * helpers never touch the database: they only fill a SqlDataSource's command names and parameter
 * collections, which the control runs later.
 */
#region

using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Configuration;
using VELRIVEXUtils;

#endregion

namespace PriraTec.DAO
{
    /// <summary>
    /// Holds one jury row: its owning exam plan, the juror's name, the represented entity given by
    /// id or by text, and the Presente and Presidente flags.
    /// </summary>
    public class PlanosExamesInscricoesJuriFactory
    {
        #region Public Variables

        public int IDPlanoExameJuri = 0;
        public int IDPlanoExame = 0;
        public string NomeJuri = "";
        /// <summary>
        /// A value of zero or less is saved as database NULL rather than as a number.
        /// </summary>
        public int IDEntidadeRepresentante = 0;
        public string EntidadeRepresentante = "";
        public bool Presente = false;
        public bool Presidente = false;
        public DateTime LastUpdate = new DateTime();
        public int IDUser = -1;
        #endregion

        public PlanosExamesInscricoesJuriFactory()
        {
            IDPlanoExameJuri = 0;
            IDPlanoExame = 0;
            NomeJuri = "";
            IDEntidadeRepresentante = 0;
            EntidadeRepresentante = "";
            Presente = false;
            Presidente = false;
            LastUpdate = new DateTime();
            IDUser = -1;
        }

        #region SETTERS

        /// <summary>
        /// Saves one jury row with GEC_Save_PlanosExamesInscricoesJuri. The row id is passed only
        /// when it is positive, so any choice between inserting and updating rests with the
        /// procedure.
        /// </summary>
        public static void setJurisSessoesExames(PlanosExamesInscricoesJuriFactory juri)
        {
            // The finally block closes the session connection even when the command throws, so the
            // next call can open it again.
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand dbCommand = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_Save_PlanosExamesInscricoesJuri");

                // For a new row (id 0) the id parameter is left out rather than sent as 0.
                if (juri.IDPlanoExameJuri > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExameJuri", juri.IDPlanoExameJuri));
                }

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", juri.IDPlanoExame));
                // The trailing 100 is handed to UtilsDB as the parameter size for the name text.
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeJuri", juri.NomeJuri, 100));

                // An id of 0 or less becomes DBNull. For example, IDEntidadeRepresentante 0 with
                // EntidadeRepresentante "X" stores a NULL id alongside the text "X".
                if (juri.IDEntidadeRepresentante > 0)
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeRepresentante", juri.IDEntidadeRepresentante));
                }
                else
                {
                    dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEntidadeRepresentante", DBNull.Value));
                }

                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@EntidadeRepresentante", juri.EntidadeRepresentante, 100));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Presente", juri.Presente));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Presidente", juri.Presidente));
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUser", juri.IDUser));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region GETTERS

        /// <summary>
        /// Returns the rows the select procedure yields for one exam plan as a DataTable filled by
        /// UtilsDB.
        /// </summary>
        public static DataTable getJurisSessoesExames(int IDPlanoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand dbCommand = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"],"GEC_Select_PlanosExamesInscricoesJuri");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExame", IDPlanoExame));
                // The table is built inside try, so it is fully filled before finally closes the
                // connection and the caller receives it.
                return UtilsDB.GetDataTable(dbCommand);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Deletes one jury row by id. Nothing is returned, so an id that matches no row is not
        /// reported here.
        /// </summary>
        public static void delete(int IDPlanoExameJuri)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
                System.Data.Common.DbCommand dbCommand = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"],"GEC_Delete_PlanosExamesInscricoesJuri");
                dbCommand.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPlanoExameJuri", IDPlanoExameJuri));
                dbCommand.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region DATASOURCE

        /// <summary>
        /// Points a SqlDataSource at the LocalSQLServer connection string from configuration and
        /// names a stored procedure for each of its four commands. It does not use the session
        /// connection and always returns true.
        /// </summary>
        public static bool InicializarDataSourceSessoesExamesJuris(SqlDataSource DataSource)
        {
            // If the LocalSQLServer entry is absent, the indexer returns null and ToString throws.
            DataSource.ConnectionString = ConfigurationManager.ConnectionStrings["LocalSQLServer"].ToString();
            DataSource.SelectCommand = "GEC_SELECT_ExamesInscricoesJuri";
            DataSource.SelectCommandType = SqlDataSourceCommandType.StoredProcedure;

            DataSource.UpdateCommand = "GEC_INSERT_ExamesInscricoesJuri";
            DataSource.UpdateCommandType = SqlDataSourceCommandType.StoredProcedure;

            DataSource.InsertCommand = "GEC_INSERT_ExamesInscricoesJuri";
            DataSource.InsertCommandType = SqlDataSourceCommandType.StoredProcedure;

            DataSource.DeleteCommand = "GEC_INSERT_ExamesInscricoesJuri";
            DataSource.DeleteCommandType = SqlDataSourceCommandType.StoredProcedure;
            return true;
        }

        /// <summary>
        /// Replaces any earlier select parameters with the single plan id, so it must run again
        /// before a select that should be filtered to another plan.
        /// </summary>
        public static bool SessoesExamesJurisSelectParameters(SqlDataSource DataSource, int IDPlanoExame)
        {
            DataSource.SelectParameters.Clear();
            // Values are stored as strings and converted to the stated TypeCode when the control
            // runs the command. For example, IDPlanoExame 42 is stored as "42" and sent as Int32
            // 42.
            DataSource.SelectParameters.Add("IDPlanoExame", TypeCode.Int32, IDPlanoExame.ToString());
            return true;
        }

        /// <summary>
        /// Rebuilds the insert parameters from scratch. The long UserName value is sent under the
        /// name IDUser as Int64, and TipoAccao is passed through unchanged.
        /// </summary>
        public static bool SessoesExamesJuriInsertParameters(SqlDataSource DataSource, int IDPlanoExame,
                                                             string NomeJuri, string EntidadeRepresentante,
                                                             bool Presente, bool Presidente, long UserName,
                                                             int TipoAccao)
        {
            DataSource.InsertParameters.Clear();
            DataSource.InsertParameters.Add("IDPlanoExame", TypeCode.Int32, IDPlanoExame.ToString());
            DataSource.InsertParameters.Add("NomeJuri", TypeCode.String, NomeJuri);
            DataSource.InsertParameters.Add("EntidadeRepresentante", TypeCode.String, EntidadeRepresentante);
            // bool.ToString yields "True" or "False", which the Boolean TypeCode converts back
            // when the command runs.
            DataSource.InsertParameters.Add("Presente", TypeCode.Boolean, Presente.ToString());
            DataSource.InsertParameters.Add("Presidente", TypeCode.Boolean, Presidente.ToString());
            DataSource.InsertParameters.Add("IDUser", TypeCode.Int64, UserName.ToString());
            DataSource.InsertParameters.Add("TipoAccao", TypeCode.Int32, TipoAccao.ToString());
            return true;
        }

        /// <summary>
        /// Builds the same parameter set as the insert helper into UpdateParameters, with
        /// IDPlanoExameJuri added first to identify the row.
        /// </summary>
        public static bool SessoesExamesJuriUpdateParameters(SqlDataSource DataSource, int IDPlanoExameJuri,
                                                             int IDPlanoExame, string NomeJuri,
                                                             string EntidadeRepresentante,
                                                             bool Presente, bool Presidente, long UserName,
                                                             int TipoAccao)
        {
            DataSource.UpdateParameters.Clear();
            DataSource.UpdateParameters.Add("IDPlanoExameJuri", TypeCode.Int32, IDPlanoExameJuri.ToString());
            DataSource.UpdateParameters.Add("IDPlanoExame", TypeCode.Int32, IDPlanoExame.ToString());
            DataSource.UpdateParameters.Add("NomeJuri", TypeCode.String, NomeJuri);
            DataSource.UpdateParameters.Add("EntidadeRepresentante", TypeCode.String, EntidadeRepresentante);
            DataSource.UpdateParameters.Add("Presente", TypeCode.Boolean, Presente.ToString());
            DataSource.UpdateParameters.Add("Presidente", TypeCode.Boolean, Presidente.ToString());
            DataSource.UpdateParameters.Add("IDUser", TypeCode.Int64, UserName.ToString());
            DataSource.UpdateParameters.Add("TipoAccao", TypeCode.Int32, TipoAccao.ToString());
            return true;
        }

        /// <summary>
        /// Clears and refills the delete parameters with the full set of row values, starting with
        /// NomeJuri, rather than with the id alone.
        /// </summary>
        public static bool SessoesExamesJuriDeleteParameters(SqlDataSource DataSource, string NomeJuri,
                                                             int IDPlanoExameJuri, int IDPlanoExame,
                                                             string EntidadeRepresentante,
                                                             bool Presente, bool Presidente, long UserName,
                                                             int TipoAccao)
        {
            DataSource.DeleteParameters.Clear();
            DataSource.DeleteParameters.Add("NomeJuri", TypeCode.String, NomeJuri);
            DataSource.DeleteParameters.Add("IDPlanoExameJuri", TypeCode.Int32, IDPlanoExameJuri.ToString());
            DataSource.DeleteParameters.Add("IDPlanoExame", TypeCode.Int32, IDPlanoExame.ToString());
            DataSource.DeleteParameters.Add("EntidadeRepresentante", TypeCode.String, EntidadeRepresentante);
            DataSource.DeleteParameters.Add("Presente", TypeCode.Boolean, Presente.ToString());
            DataSource.DeleteParameters.Add("Presidente", TypeCode.Boolean, Presidente.ToString());
            DataSource.DeleteParameters.Add("IDUser", TypeCode.Int64, UserName.ToString());
            DataSource.DeleteParameters.Add("TipoAccao", TypeCode.Int32, TipoAccao.ToString());
            return true;
        }
        #endregion



    }
}
