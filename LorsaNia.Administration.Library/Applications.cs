/*
 * Reads and changes which applications a company (IDEmpresa) may use, through the AdminApplication
 * and AdminApplicationEmpresa tables. Each public method passes its three dialect constants to
 * Utils.GetSql and takes the SQL text it returns. It fills the placeholders by plain string
 * replacement and runs the result on the shared Utils.objData connection. A method opens that
 * connection only when it was closed on entry, and closes it again in finally only in that case.
 * Calls made inside an already open connection therefore leave it open.
 */
using System;
using System.Data;

namespace LorsaNia.Administration.Library {
  
  public class Applications {
    #region Querys BD's
    private const string SqlServer_GetApplicationsEmpresa = "SELECT" +
            "\ta.IDApplication, a.Application, a.IDParent, a.IDMainParent, ISNULL(e.IDEmpresa, 0) Acesso\n" +
            "FROM" +
            "\tAdminApplication a\n" +
            "\tLEFT JOIN AdminApplicationEmpresa e ON e.IDApplication = a.IDApplication AND e.IDEmpresa = @IDEmpresa\n" +
            "WHERE" +
            "\t@Condicao\n" +
            "ORDER BY a.Application" +
            "";

    private const string Access_GetApplicationsEmpresa =
            "";

    private const string Oracle_GetApplicationsEmpresa =
            "";

    private const string SqlServer_AddPermissionEmpresa =
            "INSERT INTO AdminApplicationEmpresa(IDEmpresa, IDApplication)\n" +
            "VALUES(@IDEmpresa, @IDApplication)" +
            "";

    private const string Access_AddPermissionEmpresa =
            "";

    private const string Oracle_AddPermissionEmpresa =
            "";

    private const string SqlServer_RemovePermissionEmpresa =
            "DELETE FROM AdminApplicationEmpresa \n" +
            "WHERE" +
            "\tIDEmpresa = @IDEmpresa AND IDApplication = @IDApplication" +
            "";

    private const string Access_RemovePermissionEmpresa =
            "";

    private const string Oracle_RemovePermissionEmpresa =
            "";
    #endregion

    #region Metodos Publicos
    
    /// <summary>
    /// IDParent is an object so that callers can pass null for top-level applications, or any value
    /// Convert.ToInt64 accepts for child levels.
    /// </summary>
    public static DataTable GetApplications(int IDEmpresa, object IDParent) {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        string _sql = "";

        _sql = Utils.GetSql(SqlServer_GetApplicationsEmpresa, Access_GetApplicationsEmpresa, Oracle_GetApplicationsEmpresa);
        // Only a C# null selects the root level. IDParent 7 gives "a.IDParent = 7", while
        // DBNull.Value reaches Convert.ToInt64 and throws InvalidCastException.
        if (IDParent == null)
          _sql = _sql.Replace("@Condicao", "a.IDParent is null");
        else
          _sql = _sql.Replace("@Condicao", "a.IDParent = " + Convert.ToInt64(IDParent).ToString());
        // @Condicao is replaced first. Its replacement text holds no @IDEmpresa, so this second
        // pass only touches the JOIN condition.
        _sql = _sql.Replace("@IDEmpresa", IDEmpresa.ToString());

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        return Utils.objData.GetDataTable(_sql);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }

    public static bool InserePermissao(int IDEmpresa, int IDApplication) {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        string _sql = Utils.GetSql(SqlServer_AddPermissionEmpresa, Access_AddPermissionEmpresa, Oracle_AddPermissionEmpresa);
        _sql = _sql.Replace("@IDEmpresa", IDEmpresa.ToString());
        _sql = _sql.Replace("@IDApplication", IDApplication.ToString());

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();
        
        // True only when ExecuteCommand returns more than zero. The connection state captured
        // above is restored in finally even if the insert throws.
        return (Utils.objData.ExecuteCommand(_sql) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }

    /// <summary>
    /// Uses the same placeholder replacement and connection handling as InserePermissao, targeting
    /// the single row for the IDEmpresa/IDApplication pair. Returns false when ExecuteCommand's
    /// result is not above zero.
    /// </summary>
    public static bool RemovePermissao(int IDEmpresa, int IDApplication) {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        string _sql = Utils.GetSql(SqlServer_RemovePermissionEmpresa, Access_RemovePermissionEmpresa, Oracle_RemovePermissionEmpresa);
        _sql = _sql.Replace("@IDEmpresa", IDEmpresa.ToString());
        _sql = _sql.Replace("@IDApplication", IDApplication.ToString());

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        return (Utils.objData.ExecuteCommand(_sql) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }
    #endregion
    
  }
}
