/*
 * Reads and maintains companies (AdminEmpresa) and their branches (AdminFilial), loading both into
 * one DataSet linked by IDEmpresa and adding, updating and deleting rows. SQL text is chosen per
 * dialect through Utils.GetSql or Utils.objData.Type. Numeric IDs are filled with string.Replace,
 * while text values pass through Utils.AddPlicas and are placed by PreencheSql. Each public method
 * notes whether Utils.objData was connected on entry, logs on only if it was not, and logs off in
 * finally only in that case. Calls made inside an open connection therefore share it. Branches are
 * keyed by the IDEmpresa and IDFilial pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace LorsaNia.Administration.Library {
  public class EmpresasFiliais {
    #region Querys BD's
    private const string SqlServer_GetEmpresas =
            "SELECT" +
            "\tIDEmpresa, Empresa, Morada, Contacto \n" +
            "FROM" +
            "\tAdminEmpresa WITH(NOLOCK)\n" +
            "ORDER BY Empresa" +
            "";

    private const string Access_GetEmpresas =
            "";

    private const string Oracle_GetEmpresas =
            "";


    /// <summary>
    /// Same text as the second SELECT written inline in GetEmpresasFiliais. That method's SQL
    /// Server branch does not read this constant, so an edit here does not reach it.
    /// </summary>
    private const string SqlServer_GetFiliais =
            "SELECT" +
            "\tIDEmpresa, IDFilial, Filial, Morada, Contacto\n" +
            "FROM" +
            "\tAdminFilial WITH(NOLOCK) \n" +
            "ORDER BY Filial" +
            "";

    private const string Access_GetFiliais =
            "";

    private const string Oracle_GetFiliais =
            "";


    private const string SqlServer_AddEmpresa =
            "INSERT INTO AdminEmpresa (Empresa, Morada, Contacto)\n" +
            "VALUES (@Empresa, @Morada, @Contacto)" +
            "";

    private const string Access_AddEmpresa =
            "";

    private const string Oracle_AddEmpresa =
            "";


    /// <summary>
    /// Serves only as an existence check. AddFilial looks at the row count, not at the columns
    /// returned.
    /// </summary>
    private const string SqlServer_ValidaFilial =
            "SELECT" +
            "\tIDEmpresa, IDFilial\n" +
            "FROM" +
            "\tAdminFilial WITH(NOLOCK)\n" +
            "WHERE" +
            "\tIDEmpresa = @IDEmpresa AND IDFilial = @IDFilial" +
            "";

    private const string Access_ValidaFilial =
            "";

    private const string Oracle_ValidaFilial =
            "";


    /// <summary>
    /// The caller supplies IDFilial, which is inserted together with IDEmpresa. The statement does
    /// not generate the branch number.
    /// </summary>
    private const string SqlServer_AddFilial =
            "INSERT INTO AdminFilial (IDEmpresa, IDFilial, Filial, Morada, Contacto)\n" +
            "VALUES (@IDEmpresa,@IDFilial,@Filial , @Morada,  @Contacto)" +
            "";

    private const string Access_AddFilial =
            "";

    private const string Oracle_AddFilial =
            "";

    
    private const string SqlServer_UpdateEmpresa =
            "UPDATE" +
            "\tAdminEmpresa\n" +
            "SET" +
            "\tEmpresa = @Empresa,\n" +
            "\t\tMorada = @Morada,\n" +
            "\t\tContacto = @Contacto\n" +
            "WHERE" +
            "\tIDEmpresa = @IDEmpresa" +
            "";

    private const string Access_UpdateEmpresa =
            "";

    private const string Oracle_UpdateEmpresa =
            "";

    
    private const string SqlServer_UpdateFilial =
            "UPDATE AdminFilial \n" +
            "SET" +
            "\tFilial = @Filial,\n" +
            "\t\tMorada = @Morada,\n" +
            "\t\tContacto = @Contacto\n" +
            "WHERE" +
            "\tIDEmpresa = @IDEmpresa\n" +
            "\t\tAND IDFilial = @IDFilial" +
            "";

    private const string Access_UpdateFilial =
            "";

    private const string Oracle_UpdateFilial =
            "";


    private const string SqlServer_DeleteEmpresa =
            "DELETE\tFROM AdminEmpresa \n" +
            "WHERE\tIDEmpresa = @IDEmpresa" +
            "";

    private const string Access_DeleteEmpresa =
            "";

    private const string Oracle_DeleteEmpresa =
            "";


    /// <summary>
    /// Removes every branch of one company. DeleteEmpresa runs it ahead of SqlServer_DeleteEmpresa
    /// in the same batch.
    /// </summary>
    private const string SqlServer_DeleteFiliais =
            "DELETE\tFROM AdminFilial \n" +
            "WHERE\tIDEmpresa = @IDEmpresa" +
            "";

    private const string Access_DeleteFiliais =
            "";

    private const string Oracle_DeleteFiliais =
            "";


    private const string SqlServer_DeleteFilial =
            "DELETE FROM AdminFilial \n" +
            "WHERE\tIDFilial = @IDFilial \n" +
            "\t\tAND IDEmpresa = @IDEmpresa" +
            "";

    private const string Access_DeleteFilial =
            "";

    private const string Oracle_DeleteFilial =
            "";
    #endregion

    #region Metodos Publicos

    /// <summary>
    /// Returns a DataSet whose table 0 holds companies and table 1 holds branches, linked by the
    /// EmpresaFiliais relation on IDEmpresa.
    /// </summary>
    public static DataSet GetEmpresasFiliais() {
      bool _connectedBefore = Utils.objData.Connected;

      try {
        string _select = "";

        if (Utils.objData.Type == LorsaNia.Data.DataBaseType.SqlServer) {
          _select = SqlServer_GetEmpresas;
          // The two SELECTs are sent as one batch, and their order fixes the table indexes the
          // relation below relies on.
          _select += "\n\n" +
                    "SELECT" +
                    "\tIDEmpresa, IDFilial, Filial, Morada, Contacto\n" +
                    "FROM" +
                    "\tAdminFilial WITH(NOLOCK) \n" +
                    "ORDER BY Filial";
        
        }
        else if (Utils.objData.Type == LorsaNia.Data.DataBaseType.OleDb) {
          _select = Access_GetEmpresas;
          _select += "\n\n";
          _select += Access_GetFiliais;
        
        }
        else if (Utils.objData.Type == LorsaNia.Data.DataBaseType.Oracle) {
          _select = Oracle_GetEmpresas;
          _select += "\n\n";
          _select += Oracle_GetFiliais;
        }

        if (!_connectedBefore)  //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();
        
        
        DataSet _result = Utils.objData.GetDataSet(_select);
        // With createConstraints false, no unique or foreign-key constraint is added, so a branch
        // whose IDEmpresa matches no company loads without error. Company rows reach their
        // branches through GetChildRows("EmpresaFiliais"). Tables[1] must exist, so the batch has
        // to return two result sets.
        _result.Relations.Add("EmpresaFiliais", _result.Tables[0].Columns["IDEmpresa"], _result.Tables[1].Columns["IDEmpresa"], false);
        return _result;
      }
      finally {
        if (!_connectedBefore)  //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }

    /// <summary>
    /// Inserts only name, address and contact. The statement supplies no IDEmpresa.
    /// </summary>
    public static bool AddEmpresa(string Empresa, string Morada, string Contacto) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sql = "";
        _sql = Utils.GetSql(SqlServer_AddEmpresa, Access_AddEmpresa, Oracle_AddEmpresa);
        // Text values go through Utils.AddPlicas before PreencheSql places them. The keys include
        // the @ so that they match the regex tokens exactly.
        _sql = PreencheSql(_sql, new Dictionary<string, string> {
          { "@Empresa", Utils.AddPlicas(Empresa) },
          { "@Morada", Utils.AddPlicas(Morada) },
          { "@Contacto", Utils.AddPlicas(Contacto) }
        });

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();
        
        return (Utils.objData.ExecuteCommand(_sql) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }

    /// <summary>
    /// Returns false without writing when the IDEmpresa/IDFilial pair already exists, and otherwise
    /// inserts it. Both statements run on the same connection, opened once.
    /// </summary>
    public static bool AddFilial(int IDEmpresa, int IDFilial, string Filial, string Morada, string Contacto) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sql = "";
        
        _sql = Utils.GetSql(SqlServer_ValidaFilial, Access_ValidaFilial, Oracle_ValidaFilial);
        _sql = _sql.Replace("@IDEmpresa", IDEmpresa.ToString());
        _sql = _sql.Replace("@IDFilial", IDFilial.ToString());
        
        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();
        
        // This early return still passes through finally, so a connection opened above is closed
        // again.
        if (Utils.objData.GetDataTable(_sql).Rows.Count > 0)
          return false;
        
        // Example: IDEmpresa 3 and IDFilial 12 turn "@IDEmpresa,@IDFilial" into "3,12". The tokens
        // are found without spaces around the commas because \w+ stops at the first non-word
        // character.
        string _sql2 = Utils.GetSql(SqlServer_AddFilial, Access_AddFilial, Oracle_AddFilial);
        _sql2 = PreencheSql(_sql2, new Dictionary<string, string> {
          { "@IDEmpresa", IDEmpresa.ToString() },
          { "@IDFilial", IDFilial.ToString() },
          { "@Filial", Utils.AddPlicas(Filial) },
          { "@Morada", Utils.AddPlicas(Morada) },
          { "@Contacto", Utils.AddPlicas(Contacto) }
        });

        return (Utils.objData.ExecuteCommand(_sql2) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }


    /// <summary>
    /// Overwrites Empresa, Morada and Contacto together, matching by IDEmpresa only. Callers must
    /// therefore pass the current values for fields they do not mean to change.
    /// </summary>
    public static bool UpdateEmpresa(int IDEmpresa, string Empresa, string Morada, string Contacto) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sql = Utils.GetSql(SqlServer_UpdateEmpresa, Access_UpdateEmpresa, Oracle_UpdateEmpresa);
        _sql = PreencheSql(_sql, new Dictionary<string, string> {
          { "@IDEmpresa", IDEmpresa.ToString() },
          { "@Empresa", Utils.AddPlicas(Empresa) },
          { "@Morada", Utils.AddPlicas(Morada) },
          { "@Contacto", Utils.AddPlicas(Contacto) }
        });

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        return (Utils.objData.ExecuteCommand(_sql) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }


    /// <summary>
    /// Matches on the IDEmpresa and IDFilial pair, the same key AddFilial checks. The keys
    /// themselves are not changed, and all three text columns are overwritten.
    /// </summary>
    public static bool UpdateFilial(int IDEmpresa, int IDFilial, string Filial, string Morada, string Contacto) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sql = Utils.GetSql(SqlServer_UpdateFilial, Access_UpdateFilial, Oracle_UpdateFilial);
        _sql = PreencheSql(_sql, new Dictionary<string, string> {
          { "@IDEmpresa", IDEmpresa.ToString() },
          { "@IDFilial", IDFilial.ToString() },
          { "@Filial", Utils.AddPlicas(Filial) },
          { "@Morada", Utils.AddPlicas(Morada) },
          { "@Contacto", Utils.AddPlicas(Contacto) }
        });

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        return (Utils.objData.ExecuteCommand(_sql) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }


    /// <summary>
    /// Builds both deletes for the same IDEmpresa and sends them as one command. Branches go first
    /// and then the company, so no branch row is left pointing at a removed company.
    /// </summary>
    public static bool DeleteEmpresa(int IDEmpresa) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sqlDeleteFilial = Utils.GetSql(SqlServer_DeleteFiliais, Access_DeleteFiliais, Oracle_DeleteFiliais);
        string _sqlDeleteEmpresa = Utils.GetSql(SqlServer_DeleteEmpresa, Access_DeleteEmpresa, Oracle_DeleteEmpresa);
        
        _sqlDeleteFilial = _sqlDeleteFilial.Replace("@IDEmpresa", IDEmpresa.ToString());
        _sqlDeleteEmpresa = _sqlDeleteEmpresa.Replace("@IDEmpresa", IDEmpresa.ToString());

        if (!_connectedBefore) //Se não estava ligada a base de dados, faz ligação
          Utils.objData.LogOn();

        // Both statements go in one call, so a single return value covers the branch and company
        // deletes together.
        return (Utils.objData.ExecuteCommand(_sqlDeleteFilial+"\n\n"+_sqlDeleteEmpresa) > 0);
      }
      finally {
        if (!_connectedBefore) //Se não estava ligada ao principio, no fim da execução fica como estava
          Utils.objData.LogOff();
      }
    }
    
    /// <summary>
    /// Deletes one branch by the IDEmpresa/IDFilial pair. The company's other branches and the
    /// company row are left untouched.
    /// </summary>
    public static bool DeleteFilial(int IDEmpresa, int IDFilial) {
      bool _connectedBefore = Utils.objData.Connected;
      try {
        string _sql = Utils.GetSql(SqlServer_DeleteFilial, Access_DeleteFilial, Oracle_DeleteFilial);

        _sql = _sql.Replace("@IDEmpresa", IDEmpresa.ToString());
        _sql = _sql.Replace("@IDFilial", IDFilial.ToString());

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

    #region Metodos Privados
    private static string PreencheSql(string sql, Dictionary<string, string> valores) {
      // Because there is one pass, inserted values are never rescanned. A Morada containing
      // "@Contacto" stays literal, whereas chained string.Replace calls would substitute it again.
      // The lookup uses the dictionary's default case-sensitive comparer, so "@empresa" would not
      // match "@Empresa".
      return Regex.Replace(sql, @"@\w+", delegate(Match m) {
        string _valor;
        return valores.TryGetValue(m.Value, out _valor) ? _valor : m.Value;
      });
    }
    #endregion
    
  }
}
