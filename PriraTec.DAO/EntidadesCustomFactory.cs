/*
 * Runs stored procedures on entity records through the one DbConnection kept in the ASP.NET
 * session under "conn". Every method follows the same sequence: open that session connection,
 * build a command for a named procedure with VELRIVEXUtils.UtilsDB.GetCommand, add parameters,
 * execute it, read a table, a data set, a row count, an output parameter or a return value, and
 * close the connection in a finally block. Because all methods share that single connection, each
 * expects it closed on entry and leaves it closed on exit, so the calls must not overlap within
 * one session. No method catches exceptions, so database errors reach the caller unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web.UI;
using System.Web;
using System.Net.Mail;
using System.Net.Configuration;

namespace PriraTec.DAO
{
    /// <summary>
    /// Stateless holder of static data-access calls; everything it touches comes from its arguments
    /// and from HttpContext.Current.Session, so it only works inside a request with a session that
    /// holds "conn".
    /// </summary>
    public class EntidadesCustomFactory
    {

        public static DataTable Select_Entidades(String xml)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_SELECT_Entidades");
                // DbCommand.CommandTimeout is in seconds, so this query may run up to five minutes
                // before the provider gives up.
                cmd.CommandTimeout = 300;
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@XML", xml));
                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Both filters are optional: a null or empty argument leaves that parameter off the
        /// command entirely rather than sending an empty string.
        /// </summary>
        public static DataTable GetDistritoByConcelho(String NomeConcelho, String codigodivisaoadmin)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_GetDistritoByConcelho");
                // For example, NomeConcelho "Porto" with codigodivisaoadmin "" sends only
                // @NomeConcelho.
                if (!string.IsNullOrEmpty(NomeConcelho))
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NomeConcelho", NomeConcelho));
                }
                if (!string.IsNullOrEmpty(codigodivisaoadmin))
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CodDivisaoAdmin", codigodivisaoadmin));
                }
                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }




        public static int ValidaUserEntidade(int IDAccount)
        {

            try
            {

                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "spt_ValidaUserEntidade");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDAccount", IDAccount));
                // Declared as an output with no input value; its value can only be read after
                // ExecuteNonQuery below has run.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@iIDEntidade", null, 255, ParameterDirection.Output));

                cmd.ExecuteNonQuery();

                // The DBNull check must come before the conversion, because
                // Convert.ToInt32(DBNull.Value) throws InvalidCastException.
                if (cmd.Parameters["@iIDEntidade"].Value == DBNull.Value)
                {
                    return -1;
                }
                else
                {
                    return Convert.ToInt32(cmd.Parameters["@iIDEntidade"].Value);
                }

            }


            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }



        public static int ValidaEntidade(int IDTipoDocumento, String NumDocumento)
        {

            try
            {

                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPValidadeEntidade");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoDocumento", IDTipoDocumento));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumDocumento", NumDocumento));
                // Direction is Output, not ReturnValue, so the procedure must assign @Return_Value
                // as a declared OUTPUT parameter; a plain RETURN statement would not fill it.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, 255, ParameterDirection.Output));

                cmd.ExecuteNonQuery();



                // There is no DBNull check here, unlike ValidaUserEntidade; if the procedure
                // leaves the output NULL, Convert.ToInt32 throws InvalidCastException to the
                // caller.
                return Convert.ToInt32(cmd.Parameters["@Return_Value"].Value);
            }


            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }


        /// <summary>
        /// Returns the single table from USPSelectEntidade_New for one entity id.
        /// </summary>
        public static DataTable GetDadosEntidade(int IdEntidade)
        {

            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPSelectEntidade_New");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));


                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }



        /// <summary>
        /// Uses GetDataSet rather than GetDataTable, so every result set the procedure produces
        /// comes back, one table each.
        /// </summary>
        public static DataSet GetDadosEntidade2(int IdEntidade)
        {

            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GEC_SELECT_DevolveInscricao2");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));


                return VELRIVEXUtils.UtilsDB.GetDataSet(cmd);
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }


        /// <summary>
        /// Creates an entity through USPEntidades, the same procedure Update uses, returning true
        /// when the execution reports affected rows and then copying the new id into GetIDEntidade.
        /// </summary>
        public static Boolean Insert(String NContribuinte, int IDDI, String NDocDI, String BICD, DateTime DtNascimento,
                                      DateTime DtEmissaoDI, String LocalEmissaoDI, DateTime DtValidadeDI,
                                      int IDPaisNacionalidade,
                                      String NomeEntidade, String MoradaP, String LocalidadeP, int IDCodigoPostalP, int IDPaisMoradaP, Object oCP_EstrangeiroP, Object oCPEstgPDesc, int IDDA,
                                      int IDServicoNucleo, String MoradaA, String LocalidadeA, int IDCodigoPostalA, Object oCP_EstrangeiroA, Object oCPEstgADesc, int IDPaisMoradaA,
                                      String Telefone1, String Telefone2, String Email, int IdEmpresa, long IdUser, ref int GetIDEntidade)
        {



            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPEntidades");
                // Always sends 0 here, while Update sends the existing id to the same procedure.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", 0));

                // NContribuinte and BICD are only sent when non-empty; a null string for either
                // throws NullReferenceException on .Length before anything executes.
                if (NContribuinte.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                }
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));

                if (BICD.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@BICD", BICD));
                }

                

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtNascimento", DtNascimento));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtEmissaoDI", DtEmissaoDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalEmissaoDI", LocalEmissaoDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtValidadeDI", DtValidadeDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisNacionalidade", IDPaisNacionalidade));


                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@MoradaP", MoradaP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalidadeP", LocalidadeP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalP", IDCodigoPostalP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaP", IDPaisMoradaP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));


                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@MoradaA", MoradaA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalidadeA", LocalidadeA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalA", IDCodigoPostalA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaA", IDPaisMoradaA));

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Email", Email));
                // The four foreign-postcode values are typed as Object so the caller can pass
                // DBNull.Value or a string; they are forwarded as given.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroP", oCP_EstrangeiroP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CP_EstrangeiroA", oCP_EstrangeiroA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CPEstgPDesc", oCPEstgPDesc));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CPEstgADesc", oCPEstgADesc));



                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEmpresa", IdEmpresa));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IdUser", IdUser));
                // Named without the "@" prefix, and read back at the assignment below under that
                // same unprefixed name, so the two must change together.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "Return_Value", null, ParameterDirection.Output));

                Boolean FlagInsert = false;
                // ExecuteNonQuery returns the affected-row count, or -1 when the procedure runs
                // with SET NOCOUNT ON; in that case the method returns false and leaves
                // GetIDEntidade untouched even if a row was written. Example: one row inserted and
                // output 42 gives true and GetIDEntidade = 42.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    FlagInsert = true;
                    GetIDEntidade = Convert.ToInt32(cmd.Parameters["Return_Value"].Value);
                }



                return FlagInsert;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }





        }


        /// <summary>
        /// Updates an entity through USPEntidades using the caller's IdEntidade, returning true
        /// only when ExecuteNonQuery reports more than zero affected rows.
        /// </summary>
        public static Boolean Update(int IdEntidade, String NContribuinte, int IDDI, String NDocDI, DateTime DtNascimento,
                             DateTime DtEmissaoDI, String LocalEmissaoDI, DateTime DtValidadeDI,
                             int IDPaisNacionalidade,
                             String NomeEntidade, String MoradaP, String LocalidadeP, int IDCodigoPostalP, int IDPaisMoradaP, int IDDA,
                             int IDServicoNucleo, String MoradaA, String LocalidadeA, int IDCodigoPostalA, int IDPaisMoradaA,
                             String Telefone1, String Telefone2, String Email, int IdEmpresa, int IdMotivoAlteracao, String IdUser)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPEntidades");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));
                // Unlike Insert, NContribuinte is always sent, even when empty, and there is no
                // BICD or foreign-postcode parameter.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NContribuinte", NContribuinte));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDDI", IDDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NDocDI", NDocDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtNascimento", DtNascimento));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtEmissaoDI", DtEmissaoDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalEmissaoDI", LocalEmissaoDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DtValidadeDI", DtValidadeDI));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisNacionalidade", IDPaisNacionalidade));


                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NomeEntidade", NomeEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@MoradaP", MoradaP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalidadeP", LocalidadeP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalP", IDCodigoPostalP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaP", IDPaisMoradaP));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDDA", IDDA));


                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDServicoNucleo", IDServicoNucleo));

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@MoradaA", MoradaA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@LocalidadeA", LocalidadeA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDCodigoPostalA", IDCodigoPostalA));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaA", IDPaisMoradaA));

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Telefone1", Telefone1));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Telefone2", Telefone2));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Email", Email));




                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEmpresa", IdEmpresa));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", IdMotivoAlteracao));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@IdUser", IdUser));
                // The output parameter is added and its direction set, but its value is never
                // read; only the affected-row count decides the result.
                DbParameter returnValue = VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null);
                returnValue.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(returnValue);

                Boolean FlagInsert = false;
                if (cmd.ExecuteNonQuery() > 0)
                {
                    FlagInsert = true;
                }



                return FlagInsert;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns true if DevolveTipoEntidade outputs 1 for at least one row's IdTiposEntidade in
        /// the given table, and false for an empty table.
        /// </summary>
        public static Boolean isEntidadeSingular(System.Data.DataTable datatable)
        {
            try
            {

                DbCommand cmd;
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "DevolveTipoEntidade");
                // The command and its parameters are built once and reused for every row; only the
                // @IDTiposEntidade value changes between executions.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTiposEntidade", 0));
                DbParameter returnValue = VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null);
                returnValue.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(returnValue);

                bool flg_singular = false;



                // There is no early exit, so the procedure runs once per row even after a match.
                // Example: types 3 and 5 giving outputs 0 then 1 yield true.
                for (int i = 0; i < datatable.Rows.Count; i++)
                {
                    DataRow linha = datatable.Rows[i];


                    // Each row needs an "IdTiposEntidade" column; a missing column throws
                    // ArgumentException, and a DBNull value throws InvalidCastException.
                    cmd.Parameters["@IDTiposEntidade"].Value = Convert.ToInt32(linha["IdTiposEntidade"]);
                    cmd.ExecuteNonQuery();

                    if (Convert.ToInt32(cmd.Parameters["@Return_Value"].Value) == 1)
                    {
                        flg_singular = true;
                    }

                }



                return flg_singular;
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }


        }

        /// <summary>
        /// Returns the table of type links for one entity from USPSelectEntidadeRelTipos.
        /// </summary>
        public static DataTable GetEntidadeRelTipos(int IdEntidade)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPSelectEntidadeRelTipos");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));


                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);

            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// Adds or removes one entity-to-type link depending on the DeleteRel flag, which is passed
        /// to USPEntidadesRelTipo; the result is true when any row was affected.
        /// </summary>
        public static Boolean SetRelEntidadeTipo(int IdEntidade, int IdTiposEntidade, Boolean DeleteRel, String IdUser)
        {
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPEntidadesRelTipo");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdEntidade", IdEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IdTiposEntidade", IdTiposEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Boolean, "@DeleteRel", DeleteRel));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@IdUser", IdUser));



                Boolean FlagInsert = false;
                if (cmd.ExecuteNonQuery() > 0)
                {
                    FlagInsert = true;
                }

                return FlagInsert;

            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        //verifica se uma entidade já está inscrita na base de dados de inscritos
        public static Boolean isEntidadeInscrita(long IDEntidade)
        {
            // Reads the procedure's RETURN status, not an OUTPUT parameter, and treats any value
            // above zero as registered; zero or a negative status gives false.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "USPDevolveEntidadeInscrita");
                // The procedure's parameter is @IDEntidadeUtente, while the method argument is
                // IDEntidade.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeUtente", IDEntidade));
                // ParameterDirection.ReturnValue binds to the integer from the procedure's RETURN
                // statement; the name only serves to look it up below.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, 255, ParameterDirection.ReturnValue));

                cmd.ExecuteNonQuery();


                Boolean isEntidadeInscrita = false;
                if (Convert.ToInt32(cmd.Parameters["@Return_Value"].Value) > 0)
                {
                    isEntidadeInscrita = true;
                }


                return isEntidadeInscrita;
            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }

        }

        // Pesquisa a entidade apartir dos dados forncedidos
        public static DataTable PesquisaEntidades(string nome, string tipo_doc, string num_doc, string num_contrib, string num_carta, Object dt_nascimento)
        {
            // Builds the search from whichever filters are supplied: empty strings and a null date
            // are simply left off the command. Null strings throw NullReferenceException on
            // .Length. Example: nome "Silva", tipo_doc "-1", the rest empty and no date sends only
            // @Nome.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GCC_SELECT_PesquisaEntidades");
                cmd.CommandTimeout = 300;
                if (nome.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Nome", nome));
                }
                // The length test runs first so an empty tipo_doc never reaches Convert.ToInt32,
                // which would throw FormatException; "-1" is also treated as no type filter, and
                // any non-numeric text throws FormatException.
                if ((tipo_doc.Length > 0) && (Convert.ToInt32(tipo_doc) != -1))
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@TipoDoc", Convert.ToInt32(tipo_doc)));
                }
                if (num_doc.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumDoc", num_doc));
                }
                if (num_contrib.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumContribuinte", num_contrib));
                }
                if (num_carta.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumCarta", num_carta));
                }
                // Only a C# null skips the date; DBNull.Value is not null and would be sent as the
                // parameter value.
                if (dt_nascimento != null)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataNascimento", dt_nascimento));
                }

                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);

            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        // Pesquisa a entidade apartir dos dados forncedidos
        public static DataTable EX_PesquisaEntidades(string nome, string tipo_doc, string num_doc, string num_contrib,string num_carta, Object dt_nascimento, int AcrescentaEstadoCarta, int IDAccount)
        {
            // Applies the same optional filters and rules as PesquisaEntidades against
            // EX_GCC_SELECT_PesquisaEntidades, and also always sends @AcrescentaEstadoCarta and
            // @IDAccount.
            try
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "EX_GCC_SELECT_PesquisaEntidades");
                cmd.CommandTimeout = 300;
                if (nome.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Nome", nome));
                }
                if ((tipo_doc.Length > 0) && (Convert.ToInt32(tipo_doc) != -1))
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@TipoDoc", Convert.ToInt32(tipo_doc)));
                }
                if (num_doc.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumDoc", num_doc));
                }
                if (num_contrib.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumContribuinte", num_contrib));
                }
                if (num_carta.Length > 0)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumCarta", num_carta));
                }
                if (dt_nascimento != null)
                {
                    cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataNascimento", dt_nascimento));
                }

                // AcrescentaEstadoCarta is already an int, so the Convert.ToInt32 call returns it
                // unchanged.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@AcrescentaEstadoCarta", Convert.ToInt32(AcrescentaEstadoCarta)));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDAccount", IDAccount));


                return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);

            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }


        /// <summary>
        /// Sends the XML of changed entity data with the request and account ids to
        /// sph_UPSERT_DadosEntidade, and returns true only when the procedure's RETURN status is
        /// above zero.
        /// </summary>
        public static bool AlteraDadosEntidade(String xmlAlteracaoDadosEntidade, long IdRequerimento,long IdAccount)
        {
            try
            {
                //Abre a ligação para a base de dados
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                //Instância um comando
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "sph_UPSERT_DadosEntidade");


                // Adiciona os parametros 
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@XMLDadosEntidade", xmlAlteracaoDadosEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IdRequerimento", IdRequerimento));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IdAccount", IdAccount));
                // This is the procedure's RETURN status, as in isEntidadeInscrita, not an OUTPUT
                // parameter as in ValidaEntidade.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@Return_Value", null, 255, ParameterDirection.ReturnValue));

                //Executar Comandos
                cmd.ExecuteNonQuery();


                bool isEntidadeActualizada = false;
                if (Convert.ToInt32(cmd.Parameters["@Return_Value"].Value) > 0)
                {
                    isEntidadeActualizada = true;
                }

                return isEntidadeActualizada;



            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }


        }

        /// <summary>
        /// Actualiza a morada da entidade
        /// </summary>
        public static void ActualizaMorada(long IDEntidade, string morada, string localidade, string codigo_postal, long idda, long IDAccount)
        {
            // Writes the address fields through GCC_UPDATE_EntidadeMorada and returns nothing, so
            // success is only the absence of an exception.
            try
            {

                //Abre a ligação para a base de dados
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "GCC_UPDATE_EntidadeMorada");

                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Morada", morada));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Localidade", localidade));
                // The postcode must contain a hyphen: "1000-205" gives "1000" here and "205" as
                // the auxiliary part. Without a hyphen, index [1] throws IndexOutOfRangeException,
                // and text after a second hyphen is dropped ("1000-205-9" still gives "1000" and
                // "205").
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CodigoPostal", codigo_postal.Split('-')[0]));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@CodigoPostalAux", codigo_postal.Split('-')[1]));
                // idda is a long but is declared as DbType.Int32 here.
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDDA", idda));
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@Account", IDAccount));

                // Executa a querie
                cmd.ExecuteNonQuery();

            }

            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        ///  Elimina a entidade
        /// </summary>
        /// <returns>true se a entidade foi eliminada com sucesso, false se não foi eliminada</returns>
        public static bool EliminarEntidade(long IDEntidade)
        {
            // Calls DeleteEntidade for the id and returns true whenever execution completes
            // without an exception, whatever the number of rows affected; a failure surfaces as an
            // exception, so false is never returned.
            try
            {
                //false se não foi eliminada
                bool resultado=false;

                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();
                DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand((DbConnection)System.Web.HttpContext.Current.Session["conn"], "DeleteEntidade");
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));

                // Executa a querie
                cmd.ExecuteNonQuery();

                // true se foi eliminada
                resultado = true;

                return resultado;

            
            }
            finally
            {
                ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
            }

        }





    }


}
