/*
 * Reads the navigation menu and its access permissions from stored procedures, and writes group
 * permissions back. Every method casts the session entry "conn" to a DbConnection, opens it, runs
 * one stored procedure through UtilsDB, and closes it in a finally block, so the connection is
 * closed even when the call throws. The whole menu comes from one call, or level by level: the
 * TipoMenu value picks the level and ParentID names the parent one level up. An open connection
 * cannot be opened again, so none of these methods may be called while the session connection is
 * already open.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using VELRIVEXUtils;

/// <summary>
/// Holds only static methods; the only shared state is the connection kept in the session.
/// </summary>
public class Aplicacao
{
    /// Obtem o menu da app pelas areas principais, pelos grupos, e pelos itens
    /// <summary>
    /// Obtem os menus de navegacao toda da aplicacao
    /// </summary>
    /// <returns></returns>
    public static DataTable APP_GetTodaNavegacao()
    {
        // Open sits inside the try, so the finally block still calls Close on the connection if
        // Open fails.
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            // Sent without @TipoMenu or @ParentID, unlike the level methods below, so the
            // procedure returns its rows with neither filter applied.
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "APP_GetNavegacao");
            cmd.CommandType = CommandType.StoredProcedure;
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Obtem a mesma lista de acessos de menu que aparece no predados
    /// </summary>
    /// <returns></returns>
    public static DataTable APP_GetAcessosNavegacao()
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            // Uses a different procedure from the menu reads, and hands back its rows unchanged as
            // a DataTable.
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "APP_GetNavegacaoPermissoes");
            cmd.CommandType = CommandType.StoredProcedure;
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Obtem os menus de navegacao da aplicacao pelo nivel maior, areas principais
    /// </summary>
    /// <returns></returns>
    public static DataTable APP_GetAreasPrincipais()
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            // The cast to SqlCommand is what allows the SqlDbType overload of Parameters.Add used
            // next; it throws if GetCommand returns another command type.
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "APP_GetNavegacao");
            cmd.CommandType = CommandType.StoredProcedure;
            // TipoMenu 1 with no ParentID asks for the top level only.
            cmd.Parameters.Add("@TipoMenu", SqlDbType.Int).Value = 1;
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Obtem os menus de navegacao da aplicacao pelo segundo nivel, grupos de menus
    /// </summary>
    /// <returns></returns>
    public static DataTable APP_GetGruposPorAreaPrincipal(int id_area)
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "APP_GetNavegacao");
            cmd.CommandType = CommandType.StoredProcedure;
            // TipoMenu 2 with ParentID set to the area id; for example, id_area 4 asks for the
            // groups whose parent is area 4.
            cmd.Parameters.Add("@TipoMenu", SqlDbType.Int).Value = 2;
            cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = id_area;
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Obtem os menus de navegacao da aplicacao pelo terceiro nivel, itens no menu
    /// </summary>
    /// <returns></returns>
    public static DataTable APP_GetItemsPorGrupoMenu(int id_grupo_menu)
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "APP_GetNavegacao");
            cmd.CommandType = CommandType.StoredProcedure;
            // TipoMenu 3 with ParentID set to a group id, such as one taken from
            // APP_GetGruposPorAreaPrincipal, asks for that group's items.
            cmd.Parameters.Add("@TipoMenu", SqlDbType.Int).Value = 3;
            cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = id_grupo_menu;
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Escreve as permissoes do grupo seleccionado
    /// </summary>
    /// <param name="perms"></param>
    public static void APP_EscrevePermissoesGrupo(List<Permissoes> perms)
    {
        try
        {
            // Builds a single XML string, so all the permissions reach the procedure in one call.
            // One entry with IDGrupo 5, Perms 12 and Acesso true gives
            // <ROOT><PS><G>5</G><P>12</P><A>1</A></PS></ROOT>, and an empty list gives
            // <ROOT></ROOT>. A null list throws in the foreach before the connection is opened.
            string xml = string.Empty;
            xml += "<ROOT>";
            foreach (Permissoes p in perms)
            {
                xml += "<PS>";
                xml += "<G>" + p.IDGrupo.ToString() + "</G>";
                xml += "<P>" + p.Perms.ToString() + "</P>";
                // The boolean is written as 1 or 0 rather than as true or false.
                if (p.Acesso)
                    xml += "<A>1</A>";
                else
                    xml += "<A>0</A>";
                xml += "</PS>";
            }
            // The connection is opened only after the XML is complete, so it stays open just for
            // the procedure call.
            xml += "</ROOT>";
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            SqlCommand cmd = (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "ATD_EscrevePermissoesGrupo");
            cmd.CommandType = CommandType.StoredProcedure;
            // Sent as NText, so the whole document travels as one parameter however many entries
            // the list holds.
            cmd.Parameters.Add("@Xml", SqlDbType.NText).Value = xml;
            // No rows are read back; the write counts as done only in that ExecuteNonQuery did not
            // throw.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }


    /// <summary>
    /// Obtem as permissoes no menu para um dado grupo
    /// </summary>
    /// <param name="id_grupo"></param>
    /// <returns></returns>
    public static List<int> APP_GetGroupNavigation(int id_grupo)
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            SqlCommand cmd =
            (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "ATD_GetGroupNavigation");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@IDGrupo", SqlDbType.Int).Value = id_grupo;
            DataTable dt = UtilsDB.GetDataTable(cmd);
            // A null or empty table gives an empty list, so callers get a list and never null.
            if (dt == null || dt.Rows.Count == 0)
                return new List<int>();
            else
            {
                // Capacity is preset to the row count, and the P column of each row becomes one
                // int, in the order the procedure returns the rows.
                List<int> list = new List<int>(dt.Rows.Count);
                foreach (DataRow row in dt.Rows)
                    list.Add(System.Convert.ToInt32(row["P"]));
                return list;
            }
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Obtem as permissoes na navegacao para o utilizador dado
    /// </summary>
    /// <param name="idaccount"></param>
    /// <returns></returns>
    internal static List<int> APP_GetUserNavigation(long idaccount)
    {
        try
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();
            SqlCommand cmd =
            (SqlCommand)UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "ATD_GetUserNavigation");
            cmd.CommandType = CommandType.StoredProcedure;
            // Reads rows in the same way as APP_GetGroupNavigation, keyed by one account instead
            // of one group.
            cmd.Parameters.Add("@IDAccount", SqlDbType.Int).Value = idaccount;
            DataTable dt = UtilsDB.GetDataTable(cmd);
            if (dt == null || dt.Rows.Count == 0)
                return new List<int>();
            else
            {
                List<int> list = new List<int>(dt.Rows.Count);
                foreach (DataRow row in dt.Rows)
                    list.Add(System.Convert.ToInt32(row["P"]));
                return list;
            }
        }
        finally
        {
            ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

}
