/*
 * Runs report queries over candidates, exams and districts, plus one update that records an
 * absence, and returns most results as DataTable objects. Each method uses the DbConnection stored
 * in the ASP.NET session under "conn": it opens it, builds a named command with
 * UtilsDB.GetCommand, adds parameters with UtilsDB.GetParameter, and runs the command with
 * UtilsDB.GetDataTable or ExecuteNonQuery. A finally block closes that same session connection
 * whether the call succeeds or throws. These methods therefore need a current request whose
 * session holds the connection. Most EX_ methods mirror a counterpart against an EX_-prefixed
 * command without @IDChamada.
 */
namespace PriraTec.DAO
{
    using System;
    using System.Web;
    using System.Data;
    using System.Data.SqlClient;
    using PriraTec;
    using VELRIVEXUtils;

    public class ListagemConsultasFactory
    {
        /// <summary>
        /// Preenche a Lista para consulta
        /// </summary>
        public static DataTable GetInscricoesInseridas(System.Object DataInicio, System.Object DataFim, System.Object UserName, System.Object IDEntidadeRecepcao)
        {
            // The finally block closes the session connection even when building or running the
            // command throws, so a failed query does not leave it open for the next call in the
            // same session.
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_ListagemInscricoes");

                // Each filter here is optional. A null value, or one whose ToString() is empty,
                // leaves the parameter off the command entirely rather than sending a null. For
                // example, DataInicio = "" adds no @DataInicio, while a DateTime value adds it
                // typed as DateTime.
                if (DataInicio != null && DataInicio.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataInicio", DataInicio));
                }

                if (DataFim != null && DataFim.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataFim", DataFim));
                }

                if (UserName != null && UserName.ToString().Length > 0)
                {
                    // The UserName argument is declared as Int64 and sent under the name @IDUser.
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", UserName));
                }


                // IDEntidadeRecepcao is declared as Int32, while @IDUser above is declared as
                // Int64.
                if (IDEntidadeRecepcao != null && IDEntidadeRecepcao.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEntidadeRecepcao", IDEntidadeRecepcao));
                }
                
                // Only the filters that passed their checks are on the command at this point, and
                // the finally block still runs after the table is returned.
                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Uses the same optional-filter rule as GetInscricoesInseridas over five Int32 filters:
        /// each is added only when it is not null and its text is not empty.
        /// </summary>
        public static DataTable TotaisCandidatosPorConcelho(System.Object IDEpoca, System.Object Ano, System.Object IDChamada, System.Object IDTipoProva, System.Object IDTipoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // The command is created on the session connection opened just above, so it shares
                // that connection's open and close cycle with every other method here.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_TotaisCandidatosPConcelho");

                // CommandTimeout is measured in seconds, so this totals query may run for up to
                // two minutes before it is aborted. The candidate totals and listing methods use
                // the same value.
                cmd.CommandTimeout = 120;

                if (IDEpoca != null && IDEpoca.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                }

                if (Ano != null && Ano.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                }

                if (IDChamada != null && IDChamada.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                }

                if (IDTipoProva != null && IDTipoProva.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                if (IDTipoExame != null && IDTipoExame.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                }

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// In this signature IDTipoExame comes before IDTipoProva, the reverse of
        /// TotaisCandidatosPorConcelho, so positional callers switching between the two must
        /// reorder their arguments. This method also has no IDChamada.
        /// </summary>
        public static DataTable EX_TotaisCandidatosPorConcelho(System.Object IDEpoca, System.Object Ano, System.Object IDTipoExame, System.Object IDTipoProva)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // Targets the EX_ variant of the per-concelho totals. Parameters are added in
                // signature order with the same null-or-empty check.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_TotaisCandidatosPConcelho");

                cmd.CommandTimeout = 120;

                if (IDEpoca != null && IDEpoca.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                }

                if (Ano != null && Ano.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                }

                if (IDTipoExame != null && IDTipoExame.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                }

                if (IDTipoProva != null && IDTipoProva.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Parameter handling matches TotaisCandidatosPorConcelho exactly; only the command name
        /// differs.
        /// </summary>
        public static DataTable TotaisCandidatos(System.Object IDEpoca, System.Object Ano, System.Object IDChamada, System.Object IDTipoProva, System.Object IDTipoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_TotaisCandidatos");

                cmd.CommandTimeout = 120;

                if (IDEpoca != null && IDEpoca.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                }

                if (Ano != null && Ano.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                }

                if (IDChamada != null && IDChamada.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                }

                if (IDTipoProva != null && IDTipoProva.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                if (IDTipoExame != null && IDTipoExame.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                }

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Unlike the other EX_ methods, this one keeps the IDChamada filter and uses the same
        /// argument order as TotaisCandidatos.
        /// </summary>
        public static DataTable EX_TotaisCandidatos(System.Object IDEpoca, System.Object Ano, System.Object IDChamada, System.Object IDTipoProva, System.Object IDTipoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_TotaisCandidatos");

                cmd.CommandTimeout = 120;

                if (IDEpoca != null && IDEpoca.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                }

                if (Ano != null && Ano.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                }

                if (IDChamada != null && IDChamada.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                }

                if (IDTipoProva != null && IDTipoProva.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                }

                if (IDTipoExame != null && IDTipoExame.ToString().Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                }

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Uses sentinel values instead of null checks. A district of -1, or the text "-1" for
        /// either result, means no value and is sent as DBNull. The remaining integers and the flag
        /// are always sent as given.
        /// </summary>
        public static DataTable ListagemPSP(int IDDistrito, string ResultadoTeorico, string ResultadoPratico, int Ano, int IDChamada, int IDEpoca, int IDTipoExame, int IDTipoProva, bool? mostrarEstadoCarta)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GetListagemPSP");
                // Sets the longest timeout in this class, at five minutes.
                cmd.CommandTimeout = 300;

                if (IDDistrito == -1)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "IDDistrito", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                }

                // The comparison is by string value, so only "-1" maps to DBNull; null or "" is
                // passed to GetParameter unchanged. For example, ResultadoTeorico = "-1" sends
                // DBNull, while "X" sends "X".
                if (ResultadoTeorico == "-1")
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoTeorico", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                }

                if (ResultadoPratico == "-1")
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoPratico", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoPratico", ResultadoPratico));
                }

                // These five values are added unconditionally. An int has no empty state, so a 0
                // is sent as 0 rather than omitted.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                // The nullable flag is handed to GetParameter as it is; no sentinel mapping is
                // applied to it here.
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@MostrarEstadoCarta", mostrarEstadoCarta));
                

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Adds a residence-district filter ahead of IDDistrito and has no IDChamada. Both district
        /// arguments use -1 as the no-value sentinel.
        /// </summary>
        public static DataTable EX_ListagemPSP(int IDDistritoResidencia, int IDDistrito, string ResultadoTeorico, string ResultadoPratico,  int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva, bool? mostrarEstadoCarta)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GetListagemPSP");
                cmd.CommandTimeout = 300;

                if (IDDistritoResidencia == -1)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "IDDistritoResidencia", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistritoResidencia", IDDistritoResidencia));
                }

                // This district filter applies the -1 rule independently of the residence
                // district, so either, both or neither may be sent as DBNull.
                if (IDDistrito == -1)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "IDDistrito", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                }
                
                if (ResultadoTeorico == "-1")
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoTeorico", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoTeorico", ResultadoTeorico));
                }

                if (ResultadoPratico == "-1")
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoPratico", System.DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@ResultadoPratico", ResultadoPratico));
                }

                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@MostrarEstadoCarta", mostrarEstadoCarta));


                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// No filtering happens here. All six arguments are added whatever their value, including
        /// null or empty strings, unlike the null-or-empty checks in the totals methods.
        /// </summary>
        public static DataTable ListagemCandidatosExames(System.Object IDDistrito, System.Object Ano, System.Object IDEpoca, System.Object IDChamada, System.Object IDTipoExame, System.Object IDTipoProva)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_ListagensCandidatosExames");
                cmd.CommandTimeout = 120;
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));

                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable EX_ListagemCandidatosExames(System.Object IDDistrito, System.Object Ano, System.Object IDEpoca,System.Object IDTipoExame, System.Object IDTipoProva)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_ListagensCandidatosExames");
                cmd.CommandTimeout = 120;
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Only IDDistrito is object-typed and can carry null. The other five arguments are ints
        /// and are always sent.
        /// </summary>
        public static DataTable ListagemEntidadesFaltam2Chamada(System.Object IDDistrito, int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva, int IDChamada)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // No CommandTimeout is set here, so the command keeps the provider's default,
                // unlike the listings above.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_SELECT_EntidadesFaltam2Chamada");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDChamada", IDChamada));

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Mirrors ListagemEntidadesFaltam2Chamada without the IDChamada argument.
        /// </summary>
        public static DataTable EX_ListagemEntidadesFaltam2Chamada(System.Object IDDistrito, int Ano, int IDEpoca, int IDTipoExame, int IDTipoProva)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GEC_SELECT_EntidadesFaltam2Chamada");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDistrito", IDDistrito));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Ano", Ano));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEpoca", IDEpoca));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoExame", IDTipoExame));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipoProva", IDTipoProva));

                return UtilsDB.GetDataTable(cmd);

            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool EntidadeMarcarFalta(int IDInscricaoExames, int IDUser)
        {
            try
            {
                bool result = false;

                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                // Sends the exam registration id and the user id, both as 32-bit integers.
                System.Data.Common.DbCommand cmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GEC_UPDATE_AdicionarFalta");
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDInscricaoExames", IDInscricaoExames));
                cmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDUser", IDUser));
                cmd.ExecuteNonQuery();

                // result becomes true only once ExecuteNonQuery returns without throwing. The
                // affected-row count is not read, so an update that matches no rows still yields
                // true. A database error surfaces as an exception, after the connection is closed,
                // rather than as false.
                result = true;

                return result;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

    }
}
