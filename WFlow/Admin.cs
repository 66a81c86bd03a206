/*
 * Each public static method wraps exactly one stored procedure for the admin screens, covering
 * Clientes, Utilizadores, Colaboradores, Grupos, Queues, FAQ categories, Destinos, Series,
 * permissions, ticket types, agencies, Filiais and Postos. Every method follows the same path. It
 * takes the DbConnection stored in the ASP.NET session under "conn" and opens it. It builds a
 * command with UtilsDB.GetCommand, adds typed parameters through UtilsDB.GetParameter, and then
 * either executes the command or returns the DataTable from UtilsDB.GetDataTable. A finally block
 * closes the connection on every exit. The methods expect that shared connection to be closed when
 * called and leave it closed on return.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELRIVEXUtils;
using System.Data.Common;

/// <summary>
/// Holds no fields; the only state the methods share is HttpContext.Current.Session["conn"]. Every
/// call therefore needs a live HTTP request whose session already holds a DbConnection, or the cast
/// or the Open call fails before any procedure runs.
/// </summary>
public class Admin
{

    /// <summary>
    /// Sends one navigation XML document for an application to ATD_SincronizaNavegacao and returns
    /// nothing. There is no catch block, so any failure propagates to the caller after finally has
    /// closed the session connection.
    /// </summary>
    public static void SicronizaNavegacao(string IDApplication, System.Text.StringBuilder xml)
    {
        // Open is inside the try, so even a failed Open reaches the finally Close, and the
        // connection is never left open by this method.
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ATD_SincronizaNavegacao");
            // IDApplication arrives as a string and is converted only after the connection is
            // open. "42" becomes 42, a null string becomes 0, and non-numeric text throws
            // FormatException, which still passes through the finally close.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAplicacao", Convert.ToInt32(IDApplication)));
            // The whole StringBuilder is flattened into a single string parameter at this point,
            // so anything appended to the builder after this call is not sent.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLNav", xml.ToString()));
            // The procedure is run for its side effects only; no rows or output values are read
            // back.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }


    }


    /// <summary>
    /// Returns all rows from uspAdminGetClientes2; no parameter is sent, so any filtering is up to
    /// the procedure.
    /// </summary>
    public static DataTable GetClientes()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetClientes2");
            
            // The return happens inside try, so finally closes the connection after GetDataTable
            // has produced the table. The caller receives an in-memory DataTable that is still
            // readable after the close.
            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            // On failure the catch closes the connection and rethrows the same exception object;
            // finally then calls Close again, so the connection ends closed on both the success
            // and failure paths.
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Same shape as GetClientes, reading uspAdminGetUtilizadores with no parameters.
    /// </summary>
    public static DataTable GetUtilizadores()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetUtilizadores");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Reads AdminGetUsers, optionally narrowed to one account. This method has no catch, so
    /// exceptions reach the caller directly once finally has closed the connection.
    /// </summary>
    public static DataTable GetUsers(long IDAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetUsers");
            // Only a positive id becomes a parameter. GetUsers(7) sends @IDAccount = 7, while
            // GetUsers(0) or a negative id sends no @IDAccount at all, leaving the procedure to
            // run without it.
            if (IDAccount >0)
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

            return UtilsDB.GetDataTable(cmd);
        }
         
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Runs spt_GetUsers instead of AdminGetUsers but otherwise matches GetUsers, including the
    /// rule that only a positive IDAccount is sent.
    /// </summary>
    public static DataTable GetDataUsers(long IDAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "spt_GetUsers");
            // A zero or negative IDAccount adds nothing, so the command goes out with an empty
            // parameter collection.
            if (IDAccount > 0)
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));

            return UtilsDB.GetDataTable(cmd);
        }

        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }



    /// <summary>
    /// Returns the rows of uspAdminGetColaboradores with no parameters.
    /// </summary>
    public static DataTable GetColaboradores()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetColaboradores");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Same as GetColaboradores but calls uspAdminGetColaboradores2; the two differ only in the
    /// procedure name used here.
    /// </summary>
    public static DataTable GetColaboradoresFull()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetColaboradores2");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of ATD_AdminGetGrupos with no parameters.
    /// </summary>
    public static DataTable GetGrupos()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ATD_AdminGetGrupos");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    

    public static DataTable GetGruposUtilizador(long idAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetGruposUtilizador");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    public static DataTable GetQueuesGrupo(int idGrupo)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetQueuesGrupo");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", idGrupo));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Returns every row of uspAdminGetQueues; no filter is applied on this side.
    /// </summary>
    public static DataTable GetQueues()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetQueues");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Returns the rows of uspAdminGetFAQCategorias with no parameters.
    /// </summary>
    public static DataTable GetFAQCategorias()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetFAQCategorias");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of uspAdminGetDestinos with no parameters.
    /// </summary>
    public static DataTable GetDestinos()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetDestinos");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of uspAdminGetCodigosSeries, the counterpart lookup for SetSerie's Codigo
    /// argument.
    /// </summary>
    public static DataTable GetCodigosSeries()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetCodigosSeries");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of uspAdminGetSeries with no parameters.
    /// </summary>
    public static DataTable GetSeries()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetSeries");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Both filters are always sent. A null or empty CodLogType is passed to GetParameter as given
    /// rather than being dropped, unlike the empty-string handling in SetSerie.
    /// </summary>
    public static DataTable GetLogs(int IDApplication, string CodLogType)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetLogs");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDApplication", IDApplication));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CodLogType", CodLogType));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Replaces or records the group links of one account in a single procedure call. The group ids
    /// travel as one string, which this method does not parse or validate.
    /// </summary>
    public static void SetGruposUtilizador(long idAccount, string ids, long idAccountUpdate)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetGruposUtilizador");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDsGrupo",ids));
            // idAccountUpdate is sent separately from idAccount, so the account being changed and
            // the account making the change can differ.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccountUpdate", idAccountUpdate));
            
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Passes a group's description, queue id string and owning account, plus the delete flag, to
    /// uspAdminSetGrupos. This method does not branch on delete, so saving and deleting share the
    /// same parameter set.
    /// </summary>
    public static void SetGrupos(int idGrupo, string descricao, long idAccount, string idsQueues, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetGrupos");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo",idGrupo));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            // Queue ids are passed as one unparsed string, in the same way as the ids argument of
            // SetGruposUtilizador.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDsQueues", idsQueues));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));
            
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Extends SetGrupos by also sending member ids and a list of responsible accounts to
    /// uspAdminSetGrupos2, so the group, its queues, its members and its responsible accounts are
    /// all written by one command.
    /// </summary>
    public static void SetGruposFull(int idGrupo, string descricao, long idAccount, string idsQueues,
        bool delete, string ids_membros, long[] idAccountsResp)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetGrupos2");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", idGrupo));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDsQueues", idsQueues));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDsMembros", ids_membros));
            
            // The responsible accounts are serialized into an XML string by hand before the
            // command runs. Each id gets its own IDR element under ROOT.
            string xml_resps = "<ROOT>";
            // For {5, 12} the result is
            // <ROOT><IDR><IDACCOUNT>5</IDACCOUNT></IDR><IDR><IDACCOUNT>12</IDACCOUNT></IDR></ROOT>.
            // An empty array yields <ROOT></ROOT>, and a null array throws NullReferenceException
            // here, which the catch closes and rethrows.
            foreach (long l in idAccountsResp)
                xml_resps += "<IDR><IDACCOUNT>" + l.ToString() + "</IDACCOUNT></IDR>";
            xml_resps += "</ROOT>";

            // The XML goes out as a plain string parameter, so the procedure receives exactly the
            // text built above.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLResps", xml_resps));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Sends a queue's id, description, account and delete flag to uspAdminSetQueues and reads
    /// nothing back.
    /// </summary>
    public static void SetQueues(int idQueue, string descricao, long idAccount, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetQueues");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDQueue", idQueue));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Sends a FAQ category's id, description, account and delete flag to uspAdminSetFAQCategorias
    /// in the same pattern as SetQueues.
    /// </summary>
    public static void SetFAQCategorias(int idCategoria, string descricao, long idAccount, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetFAQCategorias");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDCategoria", idCategoria));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    public static void SetDestinos(int idDestino, string descricao, int idQueue, long idAccount, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetDestinos");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDDestino", idDestino));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDQueue", idQueue));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }



    /// <summary>
    /// Writes one Clientes account through uspAdminSetClientes, sending every field on each call
    /// except the password.
    /// </summary>
    public static void SetClientes(long idAccount, string account, string nome, string password, string email, 
        string telemovel, long idClienteBCCS, bool ticketsEmpresa, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetClientes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            // The account argument is sent under the name @Username, so the parameter name and the
            // argument name differ here.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Username", account));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Nome", nome));
            
            // An empty password leaves @Password off the command entirely, so the stored password
            // is not overwritten with blank text. A null password throws NullReferenceException on
            // Length before the command executes.
            if (password.Length>0)
            { 
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Password", password));
            }

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", email));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telemovel", telemovel));
            // idClienteBCCS and ticketsEmpresa are always sent, whatever the value of delete.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDClienteBCCS", idClienteBCCS));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@TicketsEmpresa", ticketsEmpresa));
            
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Stores a series number for a Codigo and Ano and returns the procedure's error text. A
    /// successful run returns "", so callers treat any non-empty string as a rejection message.
    /// </summary>
    public static string SetSerie(string Codigo, int Ano, string Param1, string Param2, long Numero, long IDAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetSerie");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Codigo", Codigo));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Ano", Ano));
            // Empty Param1 or Param2 values are omitted from the command. A null value is not
            // equal to "", so it is still added and passed to GetParameter as null.
            if (Param1 != "")
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Param1", Param1));
            if (Param2 != "")
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Param2", Param2));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@Numero", Numero));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
            // @Erro is an output parameter of up to 255 characters, created with a null value for
            // the procedure to fill in.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Erro", null, 255, ParameterDirection.Output));
            
            cmd.ExecuteNonQuery();
            // The output value is read after ExecuteNonQuery and before finally closes the
            // connection. DBNull maps to "", and any other value is converted to a string and
            // returned.
            if (cmd.Parameters["@Erro"].Value == System.DBNull.Value)
                return "";
            else
                return Convert.ToString(cmd.Parameters["@Erro"].Value);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// The ids are typed as object so callers can pass boxed numbers or DBNull.Value. They are
    /// handed to GetParameter unchanged with DbType.Int64.
    /// </summary>
    public static DataTable GetPermissoesPassos(object IDAccount, object IDPasso)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSelectPermissoesPassos2");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPasso", IDPasso));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Works like GetPermissoesPassos but for a transition between two steps, identified by a from
    /// id and a to id plus the account.
    /// </summary>
    public static DataTable GetPermissoesTransicoes(object IDAccount, object IDPassoDe, object IDPassoPara)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSelectPermissoesTransicoes2");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPassoDe", IDPassoDe));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPassoPara", IDPassoPara));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Writes read and write flags for one account on one step through
    /// uspAdminInsertUpdatePermissaoPasso2. Both flags are always sent, so each call sets both.
    /// </summary>
    public static void SetPermissoesPasso(long IDPasso, long IDAccount, bool Ler, bool Escrever)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminInsertUpdatePermissaoPasso2");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPasso", IDPasso));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Ler", Ler));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Escrever", Escrever));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Writes the single execute flag for one account on the transition from IDPassoDe to
    /// IDPassoPara.
    /// </summary>
    public static void SetPermissaoTransicao(long IDAccount, long IDPassoDe, long IDPassoPara, bool Executar)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminInsertUpdatePermissaoTransicao2");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPassoDe", IDPassoDe));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDPassoPara", IDPassoPara));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Executar", Executar));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// ApenasActivos is always sent, so both true and false reach the procedure explicitly rather
    /// than relying on a default.
    /// </summary>
    public static DataTable GetTiposTickets(bool ApenasActivos)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSelectTiposTickets");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@ApenasActivos", ApenasActivos));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Sends a ticket type's id, description, account and delete flag to uspAdminSetTipoTicket,
    /// following the pattern of SetQueues.
    /// </summary>
    public static void SetTipoTicket(int id, string descricao, long idAccount, bool delete)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetTipoTicket");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoTicket",id));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@Delete", delete));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    public static void SetMembrosGrupo(int id, string ids_membros, long idAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetGrupoMembros");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo",id));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@IDsMembros", ids_membros));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Unlike most methods here, the responsible account id is an int and is sent with
    /// DbType.Int32, not Int64.
    /// </summary>
    public static void SetGrupoResponsavel(int id, int idAccountResponsavel)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetGrupoResponsavel");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", id));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDAccountResponsavel", idAccountResponsavel));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Overloaded by argument type: this version looks up the group by numeric id through
    /// uspAdminGetColaboradoresGrupo.
    /// </summary>
    public static DataTable GetColaboradoresGrupo(int idgrupo)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetColaboradoresGrupo");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", idgrupo));
            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// This overload looks up the group by its description string instead, through a separate
    /// procedure, uspAdminGetColaboradoresGrupoDesc.
    /// </summary>
    public static DataTable GetColaboradoresGrupo(string descricao)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetColaboradoresGrupoDesc");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descricao));
            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows uspAdminGetColabResponsavelGrupo yields for one group id; this method does
    /// not check how many rows come back.
    /// </summary>
    public static DataTable GetColabResponsavelGrupo(int idgrupo)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetColabResponsavelGrupo");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", idgrupo));
            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
    
    
    /// <summary>
    /// Takes a ticket id and an account id, both sent as Int64, and returns whatever
    /// uspAdminGetOutrosColabPorTicket selects for that pair.
    /// </summary>
    public static DataTable GetOutrosColabGrupoPorTicket(long idTicket, long idAccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetOutrosColabPorTicket");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTicket", idTicket));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the first column of the first row of uspAdminUserTemAgencia as a bool.
    /// </summary>
    public static bool UserNeedToSelectAgency(long id_account)
    {
        try
        {
            // This runs before the session connection is opened, and its return value is ignored.
            UtilsDB.GetConnection();    //o user tem que estar logado
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminUserTemAgencia");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", id_account));

            // Rows[0][0] needs at least one row. An empty result throws IndexOutOfRangeException,
            // and a DBNull cell makes Convert.ToBoolean throw; both are closed and rethrown. A
            // value of 1 gives true and 0 gives false.
            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Returns the agencies for one Filial id, with the same GetConnection call made first as in
    /// UserNeedToSelectAgency.
    /// </summary>
    public static DataTable GetAgenciasPorFilial(int id_filial)
    {
        try
        {
            UtilsDB.GetConnection();    //o user tem que estar logado
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminGetAgenciasPorFilial");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFilial", id_filial));

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Both ids are declared as int but sent with DbType.Int64, so values are widened rather than
    /// truncated.
    /// </summary>
    public static void SetAgenciaUtilizador(int idaccount, int idagencia)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspAdminSetAgenciaColaborador");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idaccount));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAgencia", idagencia));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }



    /// <summary>
    /// Reads a single boolean from ADSL_UserPodeCriarNumsServico. The int account id is sent as
    /// Int64, and the same empty-result and DBNull cases as UserNeedToSelectAgency apply.
    /// </summary>
    public static bool UserPodeCriarNumerosServico(int id_account)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ADSL_UserPodeCriarNumsServico");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", id_account));

            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of BCCS_GetCentrosCusto with no parameters.
    /// </summary>
    public static DataTable GetCentrosCusto()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "BCCS_GetCentrosCusto");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// The parameterless overload reads BCCS_GetFiliais. The int overload further down uses a
    /// different procedure and handles errors differently.
    /// </summary>
    public static DataTable GetFiliais()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "BCCS_GetFiliais");

            return UtilsDB.GetDataTable(cmd);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Returns a single bool read from the first cell of the result, with the same row and DBNull
    /// rules as UserNeedToSelectAgency.
    /// </summary>
    public static bool UserPodeEvitarCriacaoFactura(long idaccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspUserPodeEvitarCriacaoFactura");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idaccount));

            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    public static void SetUserSemCriacaoFactura(long id_ticket)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "uspSetClienteSemCriacaoFactura");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDTicket", id_ticket));

            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            throw ex;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }




    /// <summary>
    /// Returns the rows of AdminGetFiliaisNucleos. Like the methods after it, it has no catch and
    /// relies on finally alone to close the connection.
    /// </summary>
    public static DataTable GetFiliaisNucleos()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetFiliaisNucleos");

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the rows of spt_GetNucleosUtilizadores with no parameters.
    /// </summary>
    public static DataTable GetNucleosUtilizadores()
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "spt_GetNucleosUtilizadores");

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the Postos for one Filial id.
    /// </summary>
    public static DataTable GetPostosPorFilial(int idfilial)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetPostosPorFilial");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFilial", idfilial));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Adds or updates a Posto under a Filial with its description.
    /// </summary>
    public static void AddPostoFilial(int idfilial, int idposto, string descPosto)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminAddPostoFilial");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFilial", idfilial));
            // A positive idposto is sent as @IDPosto. With 0 or a negative value, @IDPosto is left
            // off, so the procedure receives only the Filial and the description.
            if (idposto > 0)
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPosto", idposto));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Descricao", descPosto));

            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the users attached to one Filial id through AdminGetUtilizadoresPorFilial.
    /// </summary>
    public static DataTable GetUtilizadoresPorFilial(int idfilial)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetUtilizadoresPorFilial");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFilial", idfilial));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns the users attached to one Posto id, the read side of SaveUtilizadoresPorPosto.
    /// </summary>
    public static DataTable GetUtilizadoresPorPosto(int idposto)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetUtilizadoresPorPosto");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPosto", idposto));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Saves the user list for a Posto from an XML string that the caller has already built. This
    /// method passes it through without checking it.
    /// </summary>
    public static void SaveUtilizadoresPorPosto(int idposto, string xmlusers)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminSaveUtilizadoresPorPosto");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPosto", idposto));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@XMLUtilizadores", xmlusers));
            
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// The int account id is sent with DbType.Int64, in the same way as SetAgenciaUtilizador.
    /// </summary>
    public static DataTable GetPostosPorUtilizador(int idaccount)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetPostosPorUtilizador");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idaccount));

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Unlike every other method here, this one swallows failures: any exception yields an empty
    /// DataTable with no columns instead of an error.
    /// </summary>
    public static DataTable GetFiliais(int idEmpresa)
    {
        // dt only matters on the failure path, because a successful call returns from inside try.
        DataTable dt = null;
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "AdminGetFiliaisEmpresa");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDEmpresa", idEmpresa));

            // When the call succeeds, the procedure's table is returned here, and finally closes
            // the connection afterwards.
            return UtilsDB.GetDataTable(cmd);
        }
        catch { dt = new DataTable(); }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        // This line is reached only through the catch, so it always returns the new empty table
        // and never null. Callers cannot tell a failure from a Filial list with no rows.
        return dt;
    }

}
