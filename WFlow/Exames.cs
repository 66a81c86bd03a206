/*
 * Returns DataTables from stored procedures run on the session connection "conn". Each method
 * opens that connection, runs one procedure through UtilsDB, and closes it in a finally block.
 * GetHistoricoInscricoesPorEntidade lets database errors reach the caller. The EX_ methods catch
 * any exception, log it with Utils.LogError and return an empty DataTable, so their callers cannot
 * tell a failure from a result with no rows.
 */
using System;
using System.Web;
using LorsaNia.User;
using VELRIVEXUtils;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

/// <summary>
/// Holds only static methods; the empty constructor keeps no state.
/// </summary>
public class Exames
{
    public Exames()
    {
    }

    /// <summary>
    /// Has no catch: an error from the procedure reaches the caller only after the finally block
    /// has closed the connection.
    /// </summary>
    public static DataTable GetHistoricoInscricoesPorEntidade(long idEntidade)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_GetHistoricoInscricoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            return UtilsDB.GetDataTable(cmd);

        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }



    /// <summary>
    /// Método que retorna os documentos anexados na tab de Documentos para preenchimento do Feedback de Validação de Documental;
    /// </summary>
    public static DataTable EX_ObterDocumentosAApreciarERespostas(int IDInscricao)
    {
        // The table starts empty and is replaced by the query result or, on error, by a new empty
        // table.
        DataTable dt = new DataTable();

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_ObterDocumentosAApreciarERespostas");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDInscricao", IDInscricao));
            dt = UtilsDB.GetDataTable(cmd);
        }
        catch (Exception e)
        {
            // Logged and replaced by an empty table, so callers get zero rows instead of an
            // exception.
            Utils.LogError(e);
            dt = new DataTable();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
        // Returned after the finally block, so the connection is already closed when the caller
        // gets the table.
        return dt;

    }

    /// <summary>
    /// Handles errors like the method above, taking the entity id as its only parameter.
    /// </summary>
    public static DataTable EX_ObterIDPedidoWF(int IDEntidade)
    {
        DataTable dt = new DataTable();

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_ObterIDPedidoWF");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));

            dt = UtilsDB.GetDataTable(cmd);
        }
        catch (Exception e)
        {
            Utils.LogError(e);
            dt = new DataTable();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
        return dt;

    }

    /// <summary>
    /// Takes no parameters, and the procedure it calls, EX_GetObservValidDocumento, has a different
    /// name from the method.
    /// </summary>
    public static DataTable EX_ObterObservValidDocument()
    {
        DataTable dt = new DataTable();

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_GetObservValidDocumento");

            dt = UtilsDB.GetDataTable(cmd);
        }
        catch (Exception e)
        {
            Utils.LogError(e);
            dt = new DataTable();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
        return dt;

    }







}
