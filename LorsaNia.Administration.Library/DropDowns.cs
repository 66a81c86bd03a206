/*
 * Supplies DataTables for dropdown lists: accounts that are not groups, and company/branch pairs.
 * Both methods reuse Utils.objData, opening it only if it was closed on entry and closing it again
 * in finally.
 */
using System;
using System.Data;
using LorsaNia.Data;

namespace LorsaNia.Administration.Library {

  public class DropDowns {

    /// <summary>
    /// IDs joins both keys with a pipe, so company 3 with branch 12 yields "3|12". The INNER JOIN
    /// leaves out companies that have no branch.
    /// </summary>
    private const string SqlServer_EmpresasFiliaisDefault =
            "SELECT" +
            "\tCAST(e.IDEmpresa AS VARCHAR(10)) + '|' + CAST(f.IDFilial AS VARCHAR(10)) AS IDs," +
            " e.Empresa, f.Filial " +
            "FROM" +
            "\tAdminEmpresa e WITH(NOLOCK) " +
            "\t\tINNER JOIN AdminFilial f WITH(NOLOCK) ON e.IDEmpresa = f.IDEmpresa";

    private const string Access_EmpresasFiliaisDefault =
            "";

    private const string Oracle_EmpresasFiliaisDefault =
            "";

    public static DataTable FillParentDropdown() {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        // The casts in the first SELECT fix the column names and types (INT, VARCHAR(200)) for the
        // UNION. They also add one row with IDAccount -1 alongside the non-group accounts. UNION
        // drops duplicate rows, and with no ORDER BY the SQL sets no row order.
        return Utils.objData.GetDataTable(
                "SELECT CAST (-1 AS INT) AS IDAccount, CAST('' AS VARCHAR(200)) AS Account\n" +
                "UNION\n" +
                "SELECT IDAccount, Account FROM AdminAccount WHERE ISGroup = 0");
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }

    public static DataTable GetEmpresasFiliaisParaDefault() {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        string _select = "";

        // Picks the dialect directly from Type rather than through Utils.GetSql. OleDb maps to the
        // Access text.
        if (Utils.objData.Type == DataBaseType.SqlServer)
          _select = SqlServer_EmpresasFiliaisDefault;
        else if (Utils.objData.Type == DataBaseType.OleDb)
          _select = Access_EmpresasFiliaisDefault;
        else if (Utils.objData.Type == DataBaseType.Oracle)
          _select = Oracle_EmpresasFiliaisDefault;

        return Utils.objData.GetDataTable(_select);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }
    
  }
}
