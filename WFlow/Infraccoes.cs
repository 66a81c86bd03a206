/*
 * Wraps the database calls for infraction records, processes, crime decisions, material handling
 * and insurers as static methods, each of which runs one named command against the DbConnection
 * held in the ASP.NET session under "conn". Every method follows the same path: open that session
 * connection, build the command with UtilsDB.GetCommand, attach typed parameters through
 * UtilsDB.GetParameter, run it and return a DataSet, a DataTable, a single value or nothing, then
 * close the connection in a finally block. The methods share no state beyond that session
 * connection and do not call each other. Most writes also stamp the signed-in account from
 * Utils.GetIDAccount, under either @IDAccount or @LastUserID depending on the command.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Web;
using System.Data;
using VELRIVEXUtils;
using System.Collections;


/// <summary>
/// Holds no fields, and all of its behaviour is in static methods. The session must hold a
/// DbConnection under "conn" before any method is called, because each method casts that entry
/// directly. A missing entry fails with a null reference at the first Open, and an entry of another
/// type fails the cast.
/// </summary>
public class Infraccoes
{

	public Infraccoes()
	{
		
	}
    /// <summary>
    /// Loads an entity's data for the current account. The result is the DataSet from
    /// UtilsDB.GetDataSet rather than a single table.
    /// </summary>
    public static DataSet CarregaDadosEntidade(long IDEntidade)
    {
        // Open sits inside the try, so the finally Close runs even when Open itself throws. Every
        // method below has the same shape.
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_CarregaDadosEntidade");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
            // The account id is read from Utils.GetIDAccount when the call is made, so the result
            // depends on who is signed in as well as on IDEntidade.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            // A return inside the try still passes through finally, so the connection is closed
            // before the caller receives the DataSet.
            return UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Takes only the auto id. Unlike the entity load above, it sends no account id.
    /// </summary>
    public static DataSet CarregaDadosAuto(long idAuto)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_CarregaDadosAuto");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAuto", idAuto));

            return UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Saves a process's general data and returns the first cell of the command's result, converted
    /// to long.
    /// </summary>
    public static long ProcessoGravaDadosGerais(long idAuto, int idTipoProcesso, long idInfractor, DateTime dataInf, object numprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_Processo_Save");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAuto", idAuto));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProcesso", idTipoProcesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidadeInfractora", idInfractor));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInfraccao", dataInf));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount())); 
            // numprocesso is an object so that null can mean no number. In that case @NumProcesso
            // is left out and the command runs without it. Any other value is sent typed as Int64.
            if(numprocesso != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@NumProcesso", numprocesso));
            }

            // Rows[0] throws when the command returns no rows, and Convert.ToInt64 throws on a
            // database null. A save that yields nothing therefore ends in an exception, never in
            // 0.
            return Convert.ToInt64(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Returns the property rows for one process type. The id is sent as Int32, while most other
    /// ids here are Int64.
    /// </summary>
    public static DataTable GetPropriedadesPorTipoProcesso(int id)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_TiposProcessoPropriedades_Get");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProcesso", id));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Writes all of a request's properties in one call. xmlProps is passed on unchanged as a
    /// string, so its shape must match what the command expects; this method neither builds nor
    /// checks it.
    /// </summary>
    public static void ProcessoGravaPropriedades(long IDPedido, string xmlProps)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessosGravaPropriedades");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPedido", IDPedido));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XmlPropriedades", xmlProps));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static Hashtable ProcessoLePropriedades(long IDPedido)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessosLePropriedades");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPedido", IDPedido));

            DataTable dtResult = UtilsDB.GetDataTable(cmd);
            // Turns the result rows into a Hashtable keyed by the Propriedade column, with Valor
            // as the value. For rows (A, 1) and (B, 2) the table maps A to 1 and B to 2. An empty
            // result gives an empty Hashtable.
            Hashtable result = new Hashtable();
            foreach(DataRow row in dtResult.Rows)
            {
                // Hashtable.Add throws on a repeated key, so two rows with the same Propriedade
                // abort the whole read rather than one value replacing the other.
                result.Add(row["Propriedade"], row["Valor"]);
            }

            return result;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Maps a request id to a process id. With no matching row, Rows[0] throws, and a database null
    /// makes Convert.ToInt64 throw; no sentinel value is returned in either case.
    /// </summary>
    public static long GetIDProcessoPorPedido(long idpedido)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_GetIDProcessoPorIDPedido");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));

            return Convert.ToInt64(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static DataTable ImprimeInfraccoesPorProcesso(long IDTipoProcesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ListaInfractoresPorProcesso");
            // Zero or a negative IDTipoProcesso leaves the parameter out, so the command runs
            // without @IDTipoProcesso. For example, 0 sends nothing, while 4 sends @IDTipoProcesso
            // = 4.
            if (IDTipoProcesso > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTipoProcesso", IDTipoProcesso));
            }

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static DataTable ImprimeInfraccoesPorInfraccao(long IDTipoInfraccao)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ListaInfractoresPorInfraccao");
            // Follows the same rule as the per-process listing: only a positive IDTipoInfraccao is
            // sent. Zero and negatives run the command without @IDTipoInfraccao.
            if (IDTipoInfraccao > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTipoInfraccao", IDTipoInfraccao));
            }

            return UtilsDB.GetDataTable(cmd);         
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Passes the category string as given. No null or empty check is made here.
    /// </summary>
    public static DataTable GetDecisoesPCrimePorCategoria(string categoria)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PCrime_Decisoes_GetPorCategoria");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Categoria", categoria));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static void ProcessoCrime_GravaDecisao(long idprocesso, int idDecisao, DateTime dtDecisao, bool cartaApreendida)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessoCrimeGravaDecisao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDecisao", idDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataDecisao", dtDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@CartaApreendida", cartaApreendida));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static bool PCrimeCartaEstaApreendida(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessoCrimeCartaApreendida");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            // Convert.ToBoolean accepts a bool or numeric cell, so 1 gives true and 0 gives false.
            // A database null or an empty result throws instead of giving false.
            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Takes no parameters, so the rows it returns do not depend on any process or account.
    /// </summary>
    public static DataTable GetDecisaoParaSupensaoProcesso()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_GetDecisaoParaSupensaoProcesso");

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static DataTable SAVE_CrimeCaca_ProcessosDecisoes(bool Inibido, long IDProcesso, int IDDecisao, DateTime DataDecisao, DateTime DataInicioDecisao, DateTime DataFimDecisao)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_SAVE_CrimeCaca_ProcessosDecisoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Inibido", Inibido));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", IDProcesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDecisao", IDDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataDecisao", DataDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInicioDecisao", DataInicioDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataFimDecisao", DataFimDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", Utils.GetIDAccount()));
            return UtilsDB.GetDataTable(cmd);

        }
        catch (Exception)
        {
            // Any exception, including a failed Open, is passed on to the caller, so an empty
            // result from this method means a save that returned no rows.
            throw;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Loads decision rows for one process, keyed only by IDProcesso, as a single table.
    /// </summary>
    public static DataTable GET_CrimeCaca_ProcessosDecisoes(long IDProcesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_GET_CrimeCaca_ProcessosDecisoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", IDProcesso));

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Passes only the process id. Any filtering of which decisions count as active is done by the
    /// command, not in this method.
    /// </summary>
    public static DataTable GetDecisoesActivasPorProcesso(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessoCrimeGetDecisoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static void ProcessoCrime_GravaDecisoes(long idprocesso, List<int> idDecisoes, DateTime dtDecisao, object dtInibicao, string OutraDecisao, string instPerdidos, object observacoes)
    {
        // A null idDecisoes throws in the loop below, before Open is reached. The finally block
        // still calls Close on the connection that was never opened.
        try
        {
            //monta xml com decisões
            string xmlDecisoes = "<ROOT>";
            // Each decision id becomes a <DS><D>id</D></DS> element inside <ROOT>. For idDecisoes
            // {3, 7} the string is <ROOT><DS><D>3</D></DS><DS><D>7</D></DS></ROOT>, and an empty
            // list gives <ROOT></ROOT>. The ids are ints, so their text needs no escaping.
            foreach (int i in idDecisoes)
            {
                xmlDecisoes += "<DS>";
                xmlDecisoes += "<D>" + i.ToString() + "</D>";
                xmlDecisoes += "</DS>";
            }
            xmlDecisoes += "</ROOT>";


            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessoCrimeGravaDecisoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLDecisoes", xmlDecisoes));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataDecisao", dtDecisao));
            // dtInibicao is an object so that null can leave @DataInibicao out. Any other value is
            // sent typed as DateTime.
            if (dtInibicao != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInibicao", dtInibicao));
            }
            // Null and empty strings are treated the same way: either one leaves @OutraDecisao
            // out. The same rule applies to instPerdidos and @InstrumentosPerdidos just below.
            if (OutraDecisao != null && OutraDecisao.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@OutraDecisao", OutraDecisao));
            }
            if (instPerdidos != null && instPerdidos.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@InstrumentosPerdidos", instPerdidos));
            }
            // observacoes is checked only for null and is sent through ToString. A value whose
            // text is empty is therefore still sent, unlike the two strings above.
            if (observacoes != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Observacoes", observacoes.ToString()));
            }
            
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));
            // All decisions are written by one ExecuteNonQuery, as a single command rather than
            // one call per id.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static bool ProcessoVerificaInibicao(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_ProcessoVerificaInibicao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            // Returns the first cell as a flag. It behaves like PCrimeCartaEstaApreendida: 1 or
            // true gives true, and no rows or a database null throws.
            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Sends the same parameter names as SAVE_CrimeCaca_ProcessosDecisoes but to a different
    /// procedure. Errors propagate to the caller.
    /// </summary>
    public static void PCrime_GravaDadosSuspensao(long idprocesso, int idDecisao, DateTime dtDecisao, DateTime dtInicioSuspensao, DateTime dtFimSuspensao, bool inibidoCacar, string observacoes)
    {
        // Every argument is added without a null or empty check, including observacoes.
        // ProcessoCrime_GravaDecisoes, by contrast, leaves out its optional values when they are
        // empty.
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PCrime_GravaDadosSuspensao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDecisao", idDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataDecisao", dtDecisao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataInicioDecisao", dtInicioSuspensao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataFimDecisao", dtFimSuspensao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Inibido", inibidoCacar));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Observacoes", observacoes));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    public static DataTable CarregaEstadoProcessoByTipoProcesso(int idtipoprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_CarregaEstadoProcesso");

            // Only -1 means that no type is given; it leaves @IDTipoProcesso out. Zero and other
            // negatives are still sent, unlike the positive-only test in the two listing methods
            // above.
            if (idtipoprocesso != -1)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoProcesso", idtipoprocesso));
            }

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// data and descricao are objects handed to GetParameter unchanged, typed DateTime and String.
    /// This method neither checks them for null nor converts them.
    /// </summary>
    public static void ProcessoCrime_GravaRecepcaoMaterial(long idprocesso, object data, object descricao)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PC_RecepcaoMaterial_Save");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@Data", data));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Reads from the _Load command paired with the _Save command used by
    /// ProcessoCrime_GravaRecepcaoMaterial, keyed only by process id.
    /// </summary>
    public static DataTable GetDadosRecepcaoMaterial(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PC_RecepcaoMaterial_Load");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Has the same parameter set as the reception save, with the same unchecked object arguments,
    /// but runs the forwarding command.
    /// </summary>
    public static void ProcessoCrime_GravaEncaminhamentoMaterial(long idprocesso, object data, object descricao)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PC_EncaminhamentoMaterial_Save");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@Data", data));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Reads from the _Load command paired with the forwarding save above, keyed only by process
    /// id.
    /// </summary>
    public static DataTable GetDadosEncaminhamentoMaterial(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_PC_EncaminhamentoMaterial_Load");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// The XML is built by the caller and passed on unchanged as a string. Unlike
    /// ProcessoCrime_GravaDecisoes, this method does not build it.
    /// </summary>
    public static void GravaDados_DescricoesInfraccao(long idprocesso, string xmlDescricoesInfraccoes)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();


            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_AutoGravaDescricoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLDescricoes", xmlDescricoesInfraccoes));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();
             
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Reads the descriptions for a process back as a single table.
    /// </summary>
    public static DataTable GetDadosDescricaoInfraccoes(long idprocesso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();


            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_AutoGetDescricoesInfraccao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDProcesso", idprocesso));

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    //MÉTODOS PARA GERIR SEGURADORAS POR PEDIDO
    public static DataTable GetSeguradoras(int TipoAccao, long UserID)
    {
        // All four insurer methods run the same command, REP_GerirSeguradoras, and TipoAccao
        // selects the action. The caller must pass the code that matches the method, since nothing
        // here checks it. Each method also takes the user id from its caller rather than from
        // Utils.GetIDAccount.
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirSeguradoras");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", UserID));
            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Any failure, including a failed Open, returns false instead of throwing, and the finally
    /// block still closes the connection. Callers learn only whether the call succeeded, not why it
    /// failed.
    /// </summary>
    public static bool EliminarSeguradoras(int TipoAccao, int IDSeguradora, long UserID)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirSeguradoras");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDSeguradora", IDSeguradora));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", UserID));
            cmd.ExecuteNonQuery();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

    }
    public static bool AdicionarSeguradora(int TipoAccao, string Descricao, long UserID)
    {
        try
        {
            // ret is always true when this method returns, because any failure throws out of the
            // try first. Unlike EliminarSeguradoras, exceptions reach the caller.
            bool ret = false;
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirSeguradoras");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", UserID));
            cmd.ExecuteNonQuery();
            ret = true;
            return ret;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

    }
    /// <summary>
    /// Sends both IDSeguradora and Descricao. Like AdicionarSeguradora, it either returns true or
    /// throws.
    /// </summary>
    public static bool ActualizarSeguradora(int TipoAccao, int IDSeguradora, string Descricao, long UserID)
    {
        try
        {
            bool ret = false;
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REP_GerirSeguradoras");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@TipoAccao", TipoAccao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDSeguradora", IDSeguradora));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@LastUserID", UserID));
            cmd.ExecuteNonQuery();
            ret = true;
            return ret;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

    }

    public static string GetNumProcessoPorPedido(long idpedido)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_GetNumProcessoPorPedido");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));

            // Returns the first cell as text. A database null becomes an empty string through
            // DBNull.ToString instead of throwing, but an empty result still throws at Rows[0].
            return UtilsDB.GetDataTable(cmd).Rows[0][0].ToString();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    /// <summary>
    /// Returns the whole DataSet for an auto from UtilsDB.GetDataSet. Like CarregaDadosAuto, it
    /// sends no account id.
    /// </summary>
    public static DataSet AutoLoadInformation(long idauto)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "INF_AutoGetInformacao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAuto", idauto));

            return UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
}
