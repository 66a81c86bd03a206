/*
 * Wraps the request database routines behind static methods: saving, status and document updates,
 * history and search queries, the SendEmail routines, and the steps that turn an expired card
 * request into a new one. Every method takes the DbConnection stored in the ASP.NET session under
 * "conn" and builds one command through UtilsDB with named parameters. It runs that command and
 * returns its rows, an output or return value, or nothing, and closes the connection in a finally
 * block, so no open connection outlives a call. Most methods call Open without checking State, so
 * a caller must not hold the connection open when calling them. EX_NovoRequerimentoCarta is the
 * one method that opens and closes the connection only when it found it closed.
 */
using System;
using System.Data;
using System.Web;
using VELRIVEXUtils;

namespace PriraTec.DAO
{
    /// <summary>
    /// Every member is static, and the only shared state is the session's "conn" connection, which
    /// each call opens, uses for one command and closes. HttpContext.Current is read on every
    /// access, so these methods need a thread with a current HTTP context that has a session.
    /// </summary>
    public class RequerimentoFactory
    {
        public static void Save_Requerimento(long IDRequerimento, long IDEntidade, long IDTipoPedido, DateTime DataPedido, long IDAccount,
                              bool DocMedico, bool RegistoCriminal, bool duasFotos, bool DocIdentificacao, bool AutorizacaoTutor
                             , string XMLEspecificacoes, string XMLDocsGesDoc, Boolean pago, Boolean incompleto)
        {
            // There is no catch here: a failure in Open, in building the command or in the
            // procedure reaches the caller, and the finally still closes the connection.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Passes all fourteen arguments to GCC_Requerimento_Save2 as named inputs and
                // returns nothing, so the caller learns of a problem only through an exception.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GCC_Requerimento_Save2");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDRequerimento", IDRequerimento));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdEntidade", IDEntidade));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDTipoPedido", IDTipoPedido));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataPedido", DataPedido));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDAccount", IDAccount));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@DocMedico", DocMedico));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@RegistoCriminal", RegistoCriminal));
                // The duasFotos argument is sent under the name @Fotos, so any rename on either
                // side must keep this mapping.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@Fotos", duasFotos));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@DocIdentificacao", DocIdentificacao));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@AutorizacaoTutor", AutorizacaoTutor));
                // The two XML payloads are typed DbType.String here, as are those in
                // SaveRequerimento.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@XMLEspecificacoes", XMLEspecificacoes));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@XMLDocsGesDoc", XMLDocsGesDoc));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@Pago", pago));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@Incompleto", incompleto));
                objCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        /// <summary>
        /// Save requerimento
        /// </summary>
        /// <returns>the new request's id (the procedure's return value)</returns>
        public static long SaveRequerimento(string xmlRequerimento, string xmlFiles, string xmlEntidade, long IdUser)
        {
            // Sends the request XML, the file list, an optional entity-change XML and the user id
            // to sph_INSERT_Requerimento_Complete, and returns the procedure's RETURN value
            // widened to long.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_INSERT_Requerimento_Complete");
                // Gives the insert 60 seconds, since CommandTimeout counts seconds. A longer run
                // raises a timeout exception, which leaves the method after the finally closes the
                // connection.
                objCmd.CommandTimeout = 60;
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@XML", xmlRequerimento));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@XmlFiles", xmlFiles));
                // The entity-change parameter is left out only when xmlEntidade is exactly the
                // empty string, and then the procedure gets no @XmlChangeEntidade at all. A null
                // argument is not equal to String.Empty, so it still adds the parameter. Example:
                // "" omits it and "<x/>" sends it.
                if (xmlEntidade != String.Empty)
                {
                    objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@XmlChangeEntidade", xmlEntidade));
                }
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdUser", IdUser));
                // Reads the new request's id from the procedure's RETURN statement.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Return", null, ParameterDirection.ReturnValue));
                                
                objCmd.ExecuteNonQuery();
                // The return parameter is declared Int32, so the id comes back within 32-bit range
                // even though the method returns long. Convert.ToInt64 throws InvalidCastException
                // if the value is DBNull.
                return Convert.ToInt64(objCmd.Parameters["@Return"].Value);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        /// <summary>
        /// The return expression runs before the finally, so the DataSet from
        /// sph_SELECT_RequerimentoDocumentos is built while the connection is still open.
        /// </summary>
        public static DataSet SELECT_InformacaoDocumentosRequerimento(long IdRequerimento)
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_SELECT_RequerimentoDocumentos");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdRequerimento", IdRequerimento));
                           
                return UtilsDB.GetDataSet(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static void SendEmail_EntregaCartaCacador(long IdRequerimento)
        {
            // Runs sph_SendEmail_EntregaCartaCacador for one request id. The affected-row count
            // and any rows it produces are ignored, so only an exception signals failure.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_SendEmail_EntregaCartaCacador");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdRequerimento", IdRequerimento));

                objCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static void SendEmail_SubmitSucess(long IdRequerimento)
        {
            // Same pattern for sph_SendEmail_SubmitSucess: one request id in, nothing out, and
            // only an exception signals failure.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_SendEmail_SubmitSucess");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdRequerimento", IdRequerimento));

                objCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static void UPDATE_CartaCacadorEntregue(long IdRequerimento, bool IsEntregue, long IdAccount)
        {
            // Passes the request id, the delivered flag and the acting account to
            // sph_UPDATE_CartaCacadorEntregue, and discards the affected-row count.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_UPDATE_CartaCacadorEntregue");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdRequerimento", IdRequerimento));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@IsEntregue", IsEntregue));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdAccount", IdAccount));

                objCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static bool UPDATE_StatusDocumentos_StatusRequerimento(bool statusRequerimento, string xmlDocumentos, string descricao, long IDUser)
        {
            // Sends the new request status, an XML of document statuses, a description and the
            // user in one call, and reports success from the affected-row count.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_UPDATE_StatusDocumentos_StatusRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@StatusRequerimento", statusRequerimento));
                // This is the only parameter in the class typed DbType.Xml; the other XML payloads
                // are sent as String.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Xml, "@XmlDocumentos", xmlDocumentos));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@Descricao", descricao));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", IDUser));

                // Convert.ToBoolean on an int is true for any non-zero value. 0 rows gives false
                // and 2 rows gives true. ExecuteNonQuery returns -1 when no row count is reported,
                // and that also gives true.
                return Convert.ToBoolean(objCmd.ExecuteNonQuery());
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static bool UPDATE_Documento(long idDocument, byte[] file, string fileExtension, long IdUser)
        {
            // Replaces a stored document's content: the bytes go as DbType.Binary with the file
            // extension and the user. The bool result follows the same non-zero rule as
            // UPDATE_StatusDocumentos_StatusRequerimento, so 0 affected rows means false.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_UPDATE_Documento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdDocumento", idDocument));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Binary, "@File", file));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@FileExtension", fileExtension));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDUser", IdUser));
                
                return Convert.ToBoolean(objCmd.ExecuteNonQuery());
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GetHistoricoRequerimento(long IDEntidade)
        {
            // Loads the request history for one entity from GCC_GetHistoricoRequerimento into a
            // DataTable.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GCC_GetHistoricoRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDEntidade", IDEntidade));

                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataSet GetMotivosRequerimentoPorEntidade(long IdEntidade, int IdAplicacao, long IdUtilizador)
        {
            // Returns the sph_SELECT_MotivosRequerimentoEntidade result for one entity,
            // application and user as a DataSet. IdAplicacao is an int, and it is widened and sent
            // as Int64.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "sph_SELECT_MotivosRequerimentoEntidade");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdEntidade", IdEntidade));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdAplicacao", IdAplicacao));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IdUtilizador", IdUtilizador));
                
                return UtilsDB.GetDataSet(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }
        
        public static DataSet GetDadosRequerimento(long IDRequerimento)
        {
            // Loads the data of one request from GCC_GetDadosRequerimento as a DataSet, which can
            // hold more than one table.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GCC_GetDadosRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDRequerimento", IDRequerimento));

                return UtilsDB.GetDataSet(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GetPassoStatus(long IDEntidade)
        {
            // Loads the step statuses for one entity from GCC_GetPassoStatus into a DataTable.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GCC_GetPassoStatus");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDEntidade", IDEntidade));

                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GetListaRequerimentosDeferidosPorEmitir(object IDTipo, object DataInicio, object DataFim, object IDDI, object NumDoc, object NomeEntidade)
        {
            // Unlike PesquisaEntidadesComRequerimentos, this method adds all six filters on every
            // call. The arguments are typed object, so a caller can pass DBNull.Value or a typed
            // value for each one, and the procedure decides what an empty filter means.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GetListaRequerimentosDeferidosPorEmitir");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDTipo", IDTipo));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataInicio", DataInicio));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.DateTime, "@DataFim", DataFim));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDI", IDDI));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NumDoc", NumDoc));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NomeEntidade", NomeEntidade));

                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable PesquisaEntidadesComRequerimentos(object IDDI, object NumDoc, object NomeEntidade, object NCarta)
        {
            // Sends only the filters that are present: an argument equal to DBNull.Value is
            // skipped entirely. Example: IDDI = 5 with the other three set to DBNull.Value sends
            // just @IDDI = 5. The check compares against the DBNull.Value singleton, so a C# null
            // is not skipped and is still added.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "PesquisaEntidadesComRequerimentos");
                if (IDDI != DBNull.Value) objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDDI", IDDI));
                if (NumDoc != DBNull.Value) objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NumDoc", NumDoc));
                // NomeEntidade is sent under the name @Nome, while
                // GetListaRequerimentosDeferidosPorEmitir sends the same kind of value as
                // @NomeEntidade.
                if (NomeEntidade != DBNull.Value) objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@Nome", NomeEntidade));
                if (NCarta != DBNull.Value) objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NCarta", NCarta));

                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GetHistoricoRequerimentoIDRequerimento(long IDRequerimento)
        {
            // Reads one request's history from GetHistoricoRequerimento, which is not the same
            // routine as the entity-keyed GCC_GetHistoricoRequerimento used by
            // GetHistoricoRequerimento above.
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "GetHistoricoRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDRequerimento", IDRequerimento));

                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        /// <summary>
        /// Creates a new card request from an expired one through EX_NovoRequerimentoCarta. The new
        /// id is returned and also written to IDRequerimento, and the procedure's error flag goes
        /// to dbError. The incoming value of IDRequerimento is never sent to the procedure.
        /// </summary>
        public static int EX_NovoRequerimentoCarta(ref int IDRequerimento, ref int IDRequerimentoExpirado, ref int IDAccount,
            ref bool dbError)
        {
            // Records whether this call must open the connection itself. When a caller already
            // holds it open, the method reuses it and leaves it open afterwards, so this call can
            // sit inside a longer sequence on the same session connection.
            bool abriu = ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).State != ConnectionState.Open;
            try
            {
                // insert new requerimento with docs from requerimento exp and entidades info
                if (abriu)
                    ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();

                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_NovoRequerimentoCarta");
                // Allows 60 seconds, the same timeout as SaveRequerimento.
                objCmd.CommandTimeout = 60;
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDRequerimentoExpirado", IDRequerimentoExpirado));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDAccount", IDAccount));
                // @dbError is an output with no initial value and is read back after execution.
                // @Return_Value receives the procedure's RETURN value, which becomes the new
                // request id.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Boolean, "@dbError", null, ParameterDirection.Output));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Return_Value", null, ParameterDirection.ReturnValue));

                int resultado = 0;
                // The inner catch turns any failure during execution or while reading the outputs
                // into a result of -1 rather than an exception. Failures in Open or GetCommand are
                // outside it and still propagate.
                try
                {
                    objCmd.ExecuteNonQuery();
                    // IDRequerimento is set before dbError is converted. If that conversion
                    // throws, the caller sees the new id in IDRequerimento, -1 as the result and
                    // dbError unchanged.
                    IDRequerimento = Convert.ToInt32(objCmd.Parameters["@Return_Value"].Value);
                    dbError = Convert.ToBoolean(objCmd.Parameters["@dbError"].Value);
                    resultado = IDRequerimento;
                }
                catch (Exception) 
                {
                    resultado = -1;
                }
                return resultado;
            }
            finally
            {
                // Closes the connection only if this call opened it, matching the abriu check at
                // the start.
                if (abriu) ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        /// <param name="idReq">IdRequerimento</param>
        public static DataTable EX_GCC_ListaReqParaValidacao(int idReq)
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Returns the EX_GCC_ListaReqParaValidacao rows for one request id as a DataTable.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GCC_ListaReqParaValidacao");
                // Allowed 120 seconds.
                objCmd.CommandTimeout = 120;                
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idReq", idReq));
                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        /// <param name="resultado">Resultado da funçao</param>
        /// <param name="IDReq">IDRequerimento</param>
        /// <returns>0 se a carta assenta em requerimentos com versões actuais nos docs, -1 se alguma versão nos documentos não é a actual</returns>
        public static int EX_ValidaVersaoRequerimento(int resultado, ref int IDReq)
        {
            int resultado2 = -1;
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Asks EX_ValidaVersaoRequerimento about one request and returns its @res output.
                // An exception from the procedure propagates after the finally closes the
                // connection.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_ValidaVersaoRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@IDReq", IDReq));
                // @res is an output parameter that starts at 0 and is overwritten by the
                // procedure.
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@res", 0, ParameterDirection.Output));
                objCmd.ExecuteNonQuery();
                // Convert.ToInt32 throws InvalidCastException if the procedure leaves @res as
                // DBNull.
                resultado = Convert.ToInt32(objCmd.Parameters["@res"].Value);
                resultado2 = resultado;
                return resultado2;
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GETIdDocumentoRequerimento(int idTipoDocumento, string strTabelaTipoDoc, int idReqCarta) 
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Looks up document rows for a card request by document type and by a table name
                // that is passed as an ordinary string parameter value.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GetIDDocumentRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idTipoDocumento", idTipoDocumento));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@strTabelaTipoDoc", strTabelaTipoDoc));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idReqCarta", idReqCarta));
                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable EX_GetReferenciaPagamento(int idReq) 
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Returns the EX_GetReferenciaPagamento rows for one request id as a DataTable.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GetReferenciaPagamento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idReq", idReq));
                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static DataTable GETDocumentoRequerimento(int idDocumento)
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Returns the EX_GetDocumentsRequerimento rows for one document id as a DataTable.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_GetDocumentsRequerimento");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idDocumento", idDocumento));
                return UtilsDB.GetDataTable(objCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

        public static int EX_AlteraEstadoRefMB(int resultado, int idReqCarta, string Email)
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Sends the email and the card request id to EX_AlteraEstadoRefMB and returns its
                // @Resultado output, which is declared with 0 as its initial value.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "EX_AlteraEstadoRefMB");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@Email", Email));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idReqCarta", idReqCarta));
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@Resultado",0, ParameterDirection.Output));
                objCmd.ExecuteNonQuery();
                // Convert.ToInt32 throws InvalidCastException if @Resultado comes back as DBNull,
                // and that exception leaves the method after the connection is closed.
                resultado = Convert.ToInt32(objCmd.Parameters["@Resultado"].Value);
                return resultado;
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }
        public static void SendEmailEnvioRefPagamentoRequerimento2(int idPlanoExame)
        {
            try
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Open();
                // Runs spt_SendEmailEnvioRefPagamentoRequerimento2 for one exam plan id. Nothing
                // is returned, so only an exception signals failure.
                System.Data.Common.DbCommand objCmd = UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "spt_SendEmailEnvioRefPagamentoRequerimento2");
                objCmd.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int32, "@idPlanoExame", idPlanoExame));

                objCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)(HttpContext.Current.Session["conn"])).Close();
            }
        }

    }
}
