/*
 * Static helpers that read and change the administration tables: accounts and groups
 * (AdminAccount), group membership (AdminAccountGroup), account links to empresas and filiais
 * (AdminAccountEmpresaFilial), applications enabled per empresa (AdminApplicationEmpresa) and
 * granted permissions (AdminPermissionGranted). Almost every method follows one pattern: record
 * whether the shared Data object is already Connected, call LogOn if it is not, build a
 * parameterized SqlCommand, run it through GetDataTable or ExecuteCommand, and call LogOff in
 * finally only when that method did the LogOn. A caller can therefore open one session, make
 * several calls on it, and close it itself. Reads return DataTables or existence booleans, and
 * writes return whether ExecuteCommand reported more than zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LorsaNia.Data;
using LorsaNia.Security.System;

namespace LorsaNia.Administration.Library
{
    using Data = LorsaNia.Data.Data;

    /// <summary>
    /// Holds no fields or state of its own. Everything shared between calls lives in the Data
    /// object that callers pass in by ref, including whether a session is open.
    /// </summary>
    public class AdminFuncs
    {
        /// <summary>
        /// Returns one row for every filial of every empresa, ordered by empresa name and then
        /// filial name, with an Acesso column that shows whether idAccount is linked to that
        /// filial. The table suits a checklist UI where each row can later be toggled with
        /// AddUserToFilial or RemoveUserFromFilial.
        /// </summary>
        public static DataTable GetAccountEmpresasFiliais(ref Data ObjData, int idAccount)
        {
            // Records whether the caller had already logged on. The finally block uses this flag
            // so that it only closes a session this method opened, and never one a caller is still
            // using for further calls.
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // The LEFT JOIN keeps filiais that have no link row. ISNULL turns a missing link
                // into 0, so Acesso equals idAccount when a link exists and 0 otherwise. For
                // idAccount 12, a filial linked to account 12 shows Acesso 12 and an unlinked one
                // shows 0. The INNER JOIN drops empresas that have no filiais.
                String strSql = "SELECT e.IDEmpresa, e.Empresa, f.IDFilial, f.Filial, ISNULL(ef.IDAccount, 0) Acesso FROM AdminEmpresa e INNER JOIN AdminFilial f ON (f.IDEmpresa = e.IDEmpresa) LEFT JOIN AdminAccountEmpresaFilial ef ON ef.IDFilial = f.IDFilial AND ef.IDEmpresa = f.IDEmpresa AND ef.IDAccount = @IDAccount ORDER BY Empresa, Filial";

                SqlCommand comm = new SqlCommand(strSql);
                // idAccount is sent as a typed Int parameter instead of being pasted into the SQL
                // text. Any int value, including 0 or a negative one, just yields Acesso 0 on
                // every row if no link matches.
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = idAccount;

                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This runs on success and on failure alike, so a session opened here is closed
                // even when the query throws.
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        #region Empresas

        /// <summary>
        /// Despite its name, the sql argument is used as a connection string. The method builds an
        /// adapter whose select command lists every empresa with address and contact, ordered by
        /// name, and it runs nothing itself.
        /// </summary>
        public static SqlDataAdapter GetEmpresas(string sql)
        {
            SqlCommand adaptCmd = new SqlCommand("SELECT [IDEmpresa], [Empresa], [Morada], [Contacto]   FROM  [AdminEmpresa] ORDER BY Empresa");
            // This connection is created but not opened here. Whoever runs the adapter or its
            // SelectCommand decides when, or whether, it is used.
            adaptCmd.Connection = new SqlConnection(sql);
            return new SqlDataAdapter(adaptCmd);

        }
        /// <summary>
        /// Builds, without running, an adapter that joins every empresa to its filiais. The INNER
        /// JOIN leaves out empresas without filiais. There is no ORDER BY, so the row order is
        /// whatever the server returns. Empresa and filial both contribute Morada and Contacto
        /// columns.
        /// </summary>
        public static SqlDataAdapter GetEmpresasFiliais(string sql)
        {
            SqlCommand adaptCmd = new SqlCommand("SELECT [AdminEmpresa].[IDEmpresa], [Empresa], [AdminEmpresa].[Morada], [AdminEmpresa].[Contacto],[AdminFilial].[Morada], [AdminFilial].[Contacto] FROM  [AdminEmpresa] INNER JOIN [AdminFilial] ON [AdminEmpresa].[IDEmpresa] = [AdminFilial].[IDEmpresa]");
            adaptCmd.Connection = new SqlConnection(sql);
            return new SqlDataAdapter(adaptCmd);

        }

        /// <summary>
        /// Fetches the empresa list as a DataTable by reusing the command built by GetEmpresas,
        /// wrapped in the usual LogOn and LogOff handling.
        /// </summary>
        public static DataTable GetEmpresasDataTable(ref Data ObjData)
        {
            bool wasLogged = ObjData.Connected;
            DataTable Empresas = new DataTable();
            SqlDataAdapter tempDataAdapter = new SqlDataAdapter();
            try
            {
                if (!wasLogged) { ObjData.LogOn(); }
                // Only the adapter's SelectCommand is handed to GetDataTable. The connection
                // string comes from ObjData itself, so the query targets the same database as the
                // session.
                tempDataAdapter = GetEmpresas(ObjData.ConnectionString);
                Empresas = ObjData.GetDataTable(tempDataAdapter.SelectCommand);
                return Empresas;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the session only if this method opened it, which matches the flag taken
                // at entry.
                if (!wasLogged) { ObjData.LogOff(); }
            }
        }

        #endregion

        #region Filiais

       
        /// <summary>
        /// Builds, without running, an adapter over the filiais of one empresa, ordered by filial
        /// name. As in GetEmpresas, sql is used as the connection string. An idEmpresa with no
        /// filiais gives an empty result.
        /// </summary>
        public static SqlDataAdapter GetFiliais(string sql, int idEmpresa)
        {
            // WITH(NOLOCK) is the SQL Server hint that reads without taking shared locks, so rows
            // still being written by other transactions may show up in the result.
            SqlCommand adaptCmd = new SqlCommand("SELECT [IDEmpresa], [IDFilial], [Filial], [Morada], [Contacto]   FROM  [AdminFilial]  WITH(NOLOCK) WHERE [IDEmpresa] = @IDEmpresa ORDER BY Filial");
            adaptCmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
            adaptCmd.Connection = new SqlConnection(sql);
            return new SqlDataAdapter(adaptCmd);

        }

      
        /// <summary>
        /// Returns the filiais of IDEmpresa as a DataTable. It reuses the command from GetFiliais,
        /// so columns and ordering stay in step with that method.
        /// </summary>
        public static DataTable GetFiliaisDataTable(ref Data ObjData, int IDEmpresa)
        {
            bool wasLogged = ObjData.Connected;
            DataTable Filiais = new DataTable();
            SqlDataAdapter tempDataAdapter = new SqlDataAdapter();
            try
            {
                if (!wasLogged) { ObjData.LogOn(); }
                // The adapter is built from ObjData.ConnectionString, and only its SelectCommand,
                // carrying the @IDEmpresa value, is passed to GetDataTable.
                tempDataAdapter = GetFiliais(ObjData.ConnectionString, IDEmpresa);

                Filiais = ObjData.GetDataTable(tempDataAdapter.SelectCommand);
                return Filiais;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!wasLogged) { ObjData.LogOff(); }
            }


        }
        #endregion

        #region Users

        /// <summary>
        /// Lists individual user accounts only: rows with ISGroup 0 that are not deactivated,
        /// sorted by Description. The Password column is part of the returned table.
        /// </summary>
        public static DataTable GetUsers(ref Data ObjData)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // This overload of GetDataTable takes the SQL text directly because the query has
                // no parameters.
                DataTable dataTable = ObjData.GetDataTable(
                    "SELECT [IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount]  WITH(NOLOCK) WHERE [ISGroup] = 0 AND Desactivado = 0 ORDER BY Description");

                return dataTable;
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Returns the active accounts that are members of group GroupID, joined through
        /// AdminAccountGroup. Nothing filters on IsGroup, so a group that is itself a member of
        /// GroupID would also appear.
        /// </summary>
        public static DataTable GetUsersByGroupID(ref Data ObjData, int GroupID)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // Columns that exist only in AdminAccount stay unqualified, while IDAccount needs
                // the table prefix because both joined tables have it. Sorting is by Description.
                SqlCommand comm = new SqlCommand(
                    "SELECT [AdminAccount].[IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount] WITH(NOLOCK) INNER JOIN AdminAccountGroup ON AdminAccountGroup.IDAccount = AdminAccount.IDAccount   WHERE AdminAccountGroup.IDGroup = @IDGroup AND AdminAccount.Desactivado = 0 ORDER BY Description");
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = GroupID;

                return ObjData.GetDataTable(comm);
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Counterpart of GetUsersByGroupID: returns active non-group accounts that have no
        /// membership row for GroupID. Together the two methods feed an add/remove list pair for
        /// one group.
        /// </summary>
        public static DataTable GetUsersNotInGroup(ref Data ObjData, int GroupID)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // The NOT IN subquery gathers every member of @IDGroup. The outer filters then
                // keep only users (ISGroup 0) that are not deactivated.
                SqlCommand comm = new SqlCommand(
                    "SELECT [IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount]  WITH(NOLOCK) WHERE IDAccount NOT IN (SELECT IDAccount   FROM  AdminAccountGroup  WITH(NOLOCK) WHERE IDGroup =@IDGroup) AND ISGroup = 0 AND Desactivado = 0 ORDER BY Description");
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = GroupID;

                return ObjData.GetDataTable(comm);
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Returns the ID and Description of active accounts that hold at least one grant for the
        /// given empresa and application. The group flag picks either users or groups, so callers
        /// can list both kinds in two calls.
        /// </summary>
        public static DataTable GetUsersInPremission(ref Data ObjData, int IDEmpresa, int IDApplication, bool group)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // The IN subquery matches on empresa and application only, so any
                // AdminPermissionGranted row for that pair qualifies the account, whatever else
                // the row holds.
                SqlCommand comm = new SqlCommand(
                    "SELECT a.IDAccount, a.Description "
                    + " FROM AdminAccount a "
                    + " WHERE a.IDAccount IN (SELECT g.IDAccount "
                                            + "FROM AdminPermissionGranted g "
                                            + "WHERE g.IDEmpresa = @IDEmpresa"
                                            + " AND g.IDApplication = @IDApplication)"
                    + " AND a.Isgroup = @IsGroup"
                    + " AND a.Desactivado = 0 "
                    + "ORDER BY Description");
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                // The bool becomes 1 or 0 to match the Isgroup column. For example, group true
                // asks for group accounts, Isgroup = 1.
                comm.Parameters.Add("@IsGroup", System.Data.SqlDbType.Int).Value = (group == true ? 1 : 0);

                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Complement of GetUsersInPremission for the same empresa, application and kind: active
        /// accounts of the chosen kind with no grant for that pair. It is meant to fill the
        /// "available" side of a grant editor.
        /// </summary>
        public static DataTable GetUsersNotInPremission(ref Data ObjData, int IDEmpresa, int IDApplication, bool group)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // This is the same statement as in GetUsersInPremission except for NOT IN, so the
                // two results never share an account.
                SqlCommand comm = new SqlCommand(
                    "SELECT a.IDAccount, a.Description "
                    + "FROM AdminAccount a "
                    + "WHERE a.IDAccount NOT IN (SELECT g.IDAccount "
                            + "FROM AdminPermissionGranted g "
                            + "WHERE g.IDEmpresa = @IDEmpresa"
                            + " AND g.IDApplication = @IDApplication)"
                    + " AND a.Isgroup = @IsGroup"
                    + " AND a.Desactivado = 0 "
                    + "ORDER BY Description");
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IsGroup", System.Data.SqlDbType.Int).Value = (group == true ? 1 : 0);

                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }


        /// <summary>
        /// Reads the IsGroup flag of a single account and returns it as a bool.
        /// </summary>
        public static bool AccountIsGroup(ref Data ObjData, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }


                SqlCommand comm = new SqlCommand(
                    "SELECT [IsGroup] FROM [AdminAccount] WHERE [AdminAccount].[IDAccount] =@IDAccount");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                DataTable dataTable = ObjData.GetDataTable(comm);

                // If no account has this IDAccount, the table is empty, Rows[0] throws
                // IndexOutOfRangeException, and the catch block rethrows it to the caller.
                DataRow dr = dataTable.Rows[0];

                // The cast assumes the column comes back as a SQL bit, which the data layer maps
                // to bool.
                if ((bool)dr["IsGroup"]) { return true; }

                return false;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Lists the groups that UserID belongs to. The subquery collects IDGroup values from the
        /// user's membership rows, and ISGroup = 1 keeps only accounts that are groups. Deactivated
        /// groups are not filtered out.
        /// </summary>
        public static DataTable GetGroupByUserID(ref Data ObjData, int UserID)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // Inside the subquery IDAccount refers to AdminAccountGroup.IDAccount, the member,
                // and IDGroup is the group's account ID, which the outer query matches against
                // AdminAccount.IDAccount.
                SqlCommand comm = new SqlCommand(
                    "SELECT [AdminAccount].[IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount]  WITH(NOLOCK) WHERE IDAccount IN (SELECT IDGroup   FROM  AdminAccountGroup  WITH(NOLOCK) WHERE IDAccount = @UserID) AND ISGroup = 1  ORDER BY Description");
                comm.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = UserID;

                return ObjData.GetDataTable(comm);
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Lists the groups UserID is not yet in, so they can be offered for AddUserToGroup.
        /// Deactivated groups are included, since nothing filters on Desactivado.
        /// </summary>
        public static DataTable GetGroupsAvaibleForUserID(ref Data ObjData, int UserID)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // This mirrors GetGroupByUserID with NOT IN, so a group appears in exactly one of
                // the two lists for a given user.
                SqlCommand comm = new SqlCommand(
                    "SELECT DISTINCT [AdminAccount].[IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount]  WITH(NOLOCK) WHERE IDAccount NOT IN (SELECT IDGroup   FROM  AdminAccountGroup  WITH(NOLOCK) WHERE IDAccount =@UserID) AND ISGroup = 1 ORDER BY Description");
                comm.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = UserID;

                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Returns every group account, deactivated ones included, ordered by Description.
        /// </summary>
        public static DataTable GetGroups(ref Data ObjData)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                DataTable dt = new DataTable("Applications");

                // The table created just above is replaced by the result of GetDataTable, so the
                // returned table is the one the data layer builds.
                dt = ObjData.GetDataTable(
                    "SELECT [IDAccount], [Account], [Description], [Password], [IsGroup], [Email], [Desactivado], [IDParent]   FROM  [AdminAccount]  WITH(NOLOCK) WHERE [ISGroup] = 1 ORDER BY Description");

                return dt;

            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }
        #endregion

        #region Permissions

        /// <summary>
        /// Returns the applications enabled for idEmpresa at one level of the application tree:
        /// top-level ones when idParent is null, or the direct children of idParent. Each row
        /// carries an Acesso value for idAccount. Calling it again with a returned IDApplication as
        /// idParent walks one level down.
        /// </summary>
        public static DataTable GetApplications(ref Data ObjData, int idEmpresa, object idParent, int idAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {

                // The LEFT JOIN to AdminPermissionGranted is limited to this empresa and account,
                // so Acesso is idAccount when a grant exists and 0 when it does not. For example,
                // with idAccount 7, a granted application shows 7 and the others show 0.
                string strSQL = " SELECT a.IDApplication, a.Application, a.IDParent, a.IDMainParent, ISNULL(g.IDAccount, 0) Acesso FROM AdminApplication a INNER JOIN AdminApplicationEmpresa e ON (e.IDApplication = a.IDApplication) LEFT JOIN AdminPermissionGranted g ON (g.IDApplication = e.IDApplication AND g.IDEmpresa = e.IDEmpresa AND g.IDAccount = @IDAccount) WHERE e.IDEmpresa = @IDEmpresa ";

                // SQL equality never matches NULL, so top-level applications need IS NULL instead
                // of a parameter. The SQL text and the parameter list must take the same branch.
                if (idParent == null)
                {
                    strSQL += " AND a.IDParent is null";
                }
                else
                {
                    strSQL += " AND a.IDParent = @IDParent";
                }

                strSQL += " ORDER BY a.Application";

                System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(strSQL);
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = idAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
                if (idParent != null)
                {
                    // Unboxing to int only works when idParent holds a boxed int. A boxed long,
                    // short or string throws InvalidCastException here.
                    comm.Parameters.Add("@IDParent", System.Data.SqlDbType.Int).Value = (int)idParent;
                }

                // The command is complete before any session is needed, because it carries no
                // connection of its own. Only the GetDataTable call below depends on LogOn.
                if (!jaEstavaLigado) { ObjData.LogOn(); }


                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Same level-by-level walk as GetApplications, but it returns only ID and name and has no
        /// per-account access column. Use it when only the list of applications enabled for the
        /// empresa matters.
        /// </summary>
        public static DataTable GetApplicationsByIDEmpresa(ref Data ObjData, int idEmpresa, object idParent)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {

                string strSQL = " SELECT a.IDApplication, a.Application FROM AdminApplication a INNER JOIN AdminApplicationEmpresa e ON (e.IDApplication = a.IDApplication) WHERE e.IDEmpresa = @IDEmpresa";

                if (idParent == null)
                {
                    strSQL += " AND a.IDParent is null";
                }
                else
                {
                    strSQL += " AND a.IDParent = @IDParent";
                }

                strSQL += " ORDER BY a.Application";

                System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(strSQL);
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
                if (idParent != null)
                {
                    comm.Parameters.Add("@IDParent", System.Data.SqlDbType.Int).Value = (int)idParent;
                }

                if (!jaEstavaLigado) { ObjData.LogOn(); }


                return ObjData.GetDataTable(comm);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Reports whether IDApplication is enabled for IDEmpresa, meaning a matching
        /// AdminApplicationEmpresa row exists.
        /// </summary>
        public static bool EmpresaAsPermition(ref Data ObjData, int IDEmpresa, int IDApplication)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                DataTable dataTable = new DataTable();

                SqlCommand comm = new SqlCommand("SELECT [IDApplication],[IDEmpresa]   FROM  [AdminApplicationEmpresa]  WITH(NOLOCK) WHERE [IDApplication] = @IDApplication AND [IDEmpresa] = @IDEmpresa");
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                dataTable =
                    ObjData.GetDataTable(comm);

                // Only the row count is read. Zero rows means false, and one or more rows,
                // duplicates included, means true.
                if (dataTable.Rows.Count == 0)
                {
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Reports whether a grant row exists for this exact empresa, application and account. Only
        /// a direct row counts: a grant held through a group the account belongs to is not looked
        /// up here.
        /// </summary>
        public static bool IsPermitionGranted(ref Data ObjData, int IDEmpresa, int IDApplication, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                DataTable dataTable = new DataTable();

                SqlCommand comm = new SqlCommand("SELECT [IDEmpresa], [IDApplication], [IDAccount]  FROM [AdminPermissionGranted]  WITH(NOLOCK) WHERE [IDApplication] = @IDApplication AND [IDEmpresa] = @IDEmpresa AND [IDAccount] =@IDAccount");
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                dataTable =
                    ObjData.GetDataTable(comm);

                if (dataTable.Rows.Count == 0)
                {
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// True when the account is linked to at least one filial of IDEmpresa, because a link row
        /// in AdminAccountEmpresaFilial counts whatever its IDFilial is.
        /// </summary>
        public static bool UserInEmpresa(ref Data ObjData, int IDAccount, int IDEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                DataTable dataTable = new DataTable();

                SqlCommand comm = new SqlCommand("SELECT [IDAccount],[IDEmpresa]   FROM  [AdminAccountEmpresaFilial]  WITH(NOLOCK) WHERE [IDAccount] = @IDAccount AND [IDEmpresa] = @IDEmpresa");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                dataTable =
                    ObjData.GetDataTable(comm);

                if (dataTable.Rows.Count == 0)
                {
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// True only when a link row matches the account, filial and empresa together. Filial IDs
        /// are therefore always matched within their empresa.
        /// </summary>
        public static bool UserInFilial(ref Data ObjData, int IDAccount, int IDFilial, int IDEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                if (!jaEstavaLigado) { ObjData.LogOn(); }

                DataTable dataTable = new DataTable();

                SqlCommand comm = new SqlCommand("SELECT [IDAccount],[IDFilial]   FROM  [AdminAccountEmpresaFilial]  WITH(NOLOCK) WHERE [IDAccount] = @IDAccount AND [IDFilial] = @IDFilial AND [IDEmpresa] =@IDEmpresa");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = IDFilial;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                dataTable =
                    ObjData.GetDataTable(comm);

                if (dataTable.Rows.Count == 0)
                {
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Inserts one link between the account and a filial of an empresa. Nothing checks
        /// UserInFilial first, so whether a repeated call fails or adds a second row depends on the
        /// table's constraints.
        /// </summary>
        public static bool AddUserToFilial(ref Data ObjData, int IDAccount, int IDEmpresa, int IDFilial)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("INSERT INTO [AdminAccountEmpresaFilial]([IDEmpresa], [IDFilial], [IDAccount]) VALUES(@IDEmpresa, @IDFilial, @IDAccount)");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = IDFilial;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                // True when ExecuteCommand returns a value above zero, and false otherwise.
                // Database errors are not turned into false: they propagate through the catch
                // block.
                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Links the account to every filial of IDEmpresa it is not already linked to. It returns
        /// false when nothing was inserted, for example when the account already has every filial
        /// or the empresa has none.
        /// </summary>
        public static bool AddUserToAllFiliais(ref Data ObjData, int IDAccount, int IDEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                // The NOT EXISTS check skips existing links, so repeat calls add nothing. Example:
                // empresa 3 has filiais 1, 2 and 4 and the account is already linked to 2, so rows
                // for 1 and 4 are inserted and the method returns true.
                string strSql = "INSERT INTO AdminAccountEmpresaFilial(IDAccount, IDEmpresa, IDFilial) " +
                    "SELECT @IDAccount IDAccount, IDEmpresa, IDFilial FROM AdminFilial e WHERE " +
                    "NOT EXISTS (SELECT * FROM AdminAccountEmpresaFilial a WHERE a.IDAccount = @IDAccount AND e.IDEmpresa = a.IDEmpresa AND e.IDFilial = a.IDFilial) AND e.IDEmpresa = @IDEmpresa";

                SqlCommand comm = new SqlCommand(strSql);
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Deletes all of the account's filial links within IDEmpresa, after which UserInEmpresa
        /// returns false. It returns false when there was nothing to delete.
        /// </summary>
        public static bool RemoveUserFromEmpresa(ref Data ObjData, int IDAccount, int IDEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM  [AdminAccountEmpresaFilial] WHERE [IDEmpresa]= @IDEmpresa AND [IDAccount]= @IDAccount");

                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Deletes the one link for this account, empresa and filial. The account's other filiais
        /// in the same empresa keep their links.
        /// </summary>
        public static bool RemoveUserFromFilial(ref Data ObjData, int IDAccount, int IDEmpresa, int IDFilial)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM [AdminAccountEmpresaFilial] WHERE [IDEmpresa]= @IDEmpresa AND [IDFilial]=@IDFilial AND [IDAccount]= @IDAccount");

                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = IDFilial;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Runs the same statement as RemoveUserFromEmpresa, removing every filial link of the
        /// account within IDEmpresa. It is the undo of AddUserToAllFiliais.
        /// </summary>
        public static bool RemoveUserFromAllFiliais(ref Data ObjData, int IDAccount, int IDEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM [AdminAccountEmpresaFilial] WHERE [IDEmpresa]= @IDEmpresa AND [IDAccount]= @IDAccount");

                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Adds one membership row making IDAccount a member of IDGroup. Neither the group's
        /// IsGroup flag nor an existing membership is checked first.
        /// </summary>
        public static bool AddUserToGroup(ref Data ObjData, int IDAccount, int IDGroup)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("INSERT INTO [AdminAccountGroup]([IDAccount], [IDGroup]) VALUES(@IDAccount, @IDGroup)");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = IDGroup;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Puts every non-group account into IDGroup, skipping those already in it. Deactivated
        /// users are included, since nothing filters on Desactivado.
        /// </summary>
        public static bool AddAllUsersToGroup(ref Data ObjData, int IDGroup)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                // Each selected account becomes one row with the constant @IDGroup, and NOT EXISTS
                // drops accounts already paired with it. If all users are already members, nothing
                // is inserted and the method returns false.
                string strSql = "INSERT INTO AdminAccountGroup (IDAccount, IDGroup) " +
                    "SELECT a.IDAccount IDAccount, @IDGroup IDGroup FROM AdminAccount a WHERE " +
                    "NOT EXISTS (SELECT * FROM AdminAccountGroup g WHERE a.IDAccount = g.IDAccount AND @IDGroup = g.IDGroup) AND a.IsGroup = 0";

                SqlCommand comm = new SqlCommand(strSql);
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = IDGroup;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Adds IDAccount to every group it is not yet in. This is the mirror of
        /// AddAllUsersToGroup, with the account fixed and the groups varying.
        /// </summary>
        public static bool AddAllGroupsToUser(ref Data ObjData, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                // Here a.IDAccount is the group's ID and goes into the IDGroup column, while
                // @IDAccount fills the member column on every inserted row.
                string strSql = "INSERT INTO AdminAccountGroup (IDAccount, IDGroup)" +
                    "SELECT @IDAccount IDAccount, a.IDAccount IDGroup FROM AdminAccount a WHERE " +
                    "NOT EXISTS (SELECT * FROM AdminAccountGroup g WHERE @IDAccount = g.IDAccount AND a.IDAccount = g.IDGroup) AND a.IsGroup = 1";

                SqlCommand comm = new SqlCommand(strSql);
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Grants idApplication in idEmpresa to every account that lacks it, users and groups,
        /// active and deactivated alike.
        /// </summary>
        public static bool AddAllAccountsToPermission(ref Data ObjData, int idEmpresa, int idApplication)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                // The NOT IN subquery lists accounts that already hold this empresa and
                // application pair, so a repeat call inserts nothing and returns false.
                string strSql =
                    " INSERT INTO " +
                        "AdminPermissionGranted(IDAccount, IDEmpresa, IDApplication) " +
                    "SELECT " +
	                    "IDAccount, @IDEmpresa, @IDApplication " +
                    "FROM " +
	                    "AdminAccount " +
                    "WHERE " +
	                    "IDAccount NOT IN (SELECT IDAccount FROM AdminPermissionGranted WHERE IDEmpresa = @IDEmpresa AND IDApplication = @IDApplication)";

                SqlCommand comm = new SqlCommand(strSql);
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Deletes every grant for one application in one empresa. Note that the parameters come in
        /// the order application, empresa, which is the reverse of AddAllAccountsToPermission.
        /// </summary>
        public static bool RemoveAllAccountsFromPermission(ref Data ObjData, int idApplication, int idEmpresa)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                string strSql = "DELETE FROM AdminPermissionGranted WHERE IDApplication = @IDApplication AND IDEmpresa = @IDEmpresa";

                SqlCommand comm = new SqlCommand(strSql);
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Deletes every membership row of IDGroup. The group account itself stays in AdminAccount.
        /// </summary>
        public static bool RemoveAllUsersFromGroup(ref Data ObjData, int IDGroup)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM AdminAccountGroup WHERE IDGroup = @IDGroup");
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = IDGroup;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Deletes every membership row where IDAccount is the member. Rows where this account is
        /// the group are not touched.
        /// </summary>
        public static bool RemoveAllGroupsFromUser(ref Data ObjData, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM AdminAccountGroup WHERE IDAccount = @IDAccount");
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Removes a single membership. It returns false when the account was not in the group.
        /// </summary>
        public static bool RemoveUserFromGroup(ref Data ObjData, int IDAccount, int IDGroup)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM [AdminAccountGroup] WHERE [IDAccount] = @IDAccount AND [IDGroup]= @IDGroup ");

                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;
                comm.Parameters.Add("@IDGroup", System.Data.SqlDbType.Int).Value = IDGroup;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Inserts one grant row for empresa, application and account. It writes the same row as
        /// AddPermitionGranted, and IsPermitionGranted is not consulted first.
        /// </summary>
        public static bool InserePermissao(ref Data ObjData, int IDEmpresa, int IDApplication, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("INSERT INTO AdminPermissionGranted (IDEmpresa, IDApplication, IDAccount) VALUES(@IDEmpresa, @IDApplication, @IDAccount)");
                comm.Parameters.Add("@IDEmpresa", SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDAccount", SqlDbType.Int).Value = IDAccount;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Inserts one grant row, the same statement as InserePermissao. It returns true when
        /// ExecuteCommand returns more than zero.
        /// </summary>
        public static bool AddPermitionGranted(ref Data ObjData, int IDEmpresa, int IDApplication, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("INSERT INTO [AdminPermissionGranted]([IDEmpresa], [IDApplication], [IDAccount]) VALUES(@IDEmpresa, @IDApplication,@IDAccount)");
                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Deletes the grant for this exact empresa, application and account. It returns false when
        /// no such grant existed.
        /// </summary>
        public static bool DelPermitionGranted(ref Data ObjData, int IDEmpresa, int IDApplication, int IDAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM [AdminPermissionGranted] WHERE [IDEmpresa] = @IDEmpresa AND [IDApplication]= @IDApplication AND [IDAccount] = @IDAccount");

                comm.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDAccount;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Runs the same delete as DelPermitionGranted with the same argument order, so the two can
        /// be used interchangeably.
        /// </summary>
        public static bool RemovePermissao(ref Data ObjData, int IDEmpresa, int IDApplication, int idAccount)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm = new SqlCommand("DELETE FROM AdminPermissionGranted WHERE IDEmpresa = @IDEmpresa AND IDApplication = @IDApplication AND IDAccount = @IDAccount");

                comm.Parameters.Add("@IDEmpresa", SqlDbType.Int).Value = IDEmpresa;
                comm.Parameters.Add("@IDApplication", SqlDbType.Int).Value = IDApplication;
                comm.Parameters.Add("@IDAccount", SqlDbType.Int).Value = idAccount;


                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }

        }

        /// <summary>
        /// Overwrites the Password column of account IDUser with the given string exactly as
        /// passed, and the value is read back later by the user and group queries. It returns false
        /// when no account has that ID.
        /// </summary>
        public static bool MudaPassword(ref Data ObjData, int IDUser, string Password)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                SqlCommand comm =
                    new SqlCommand("UPDATE AdminAccount SET Password = @Password WHERE IDAccount = @IDUser");

                comm.Parameters.Add("@IDUser", System.Data.SqlDbType.Int).Value = IDUser;
                // The parameter is declared as NVarChar with size 100, which sets the most
                // characters sent for the value.
                comm.Parameters.Add("@Password", System.Data.SqlDbType.NVarChar, 100).Value = Password;

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                if (ObjData.ExecuteCommand(comm) > 0) { return true; }
                else { return false; }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }
        #endregion

        #region AWBilled

        /// <summary>
        /// Returns just the ID and name of every empresa, ordered by name. It is a lighter list
        /// than GetEmpresasDataTable, without address or contact.
        /// </summary>
        public static DataTable GetEmpresas(ref Data ObjData)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                string strSql = "SELECT IDEmpresa, Empresa FROM AdminEmpresa WITH(NOLOCK) ORDER BY Empresa";
                SqlCommand cmdExpert = new SqlCommand(strSql);

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                return ObjData.GetDataTable(cmdExpert);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        /// <summary>
        /// Returns every filial of every empresa, ordered by filial name. IDEmpresa is included so
        /// callers can group or filter the rows by empresa themselves.
        /// </summary>
        public static DataTable GetFiliais(ref Data ObjData)
        {
            bool jaEstavaLigado = ObjData.Connected;

            try
            {
                // The WHERE clause sits inside a SQL block comment, so the server ignores it and
                // no @IDEmpresa parameter is needed.
                string strSql = "SELECT IDEmpresa, IDFilial, Filial FROM AdminFilial WITH(NOLOCK) /*WHERE IDEmpresa = @IDEmpresa*/ ORDER BY Filial";
                SqlCommand cmdExpert = new SqlCommand(strSql);

                if (!jaEstavaLigado) { ObjData.LogOn(); }

                return ObjData.GetDataTable(cmdExpert);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!jaEstavaLigado) { ObjData.LogOff(); }
            }
        }

        #endregion

    }
}
