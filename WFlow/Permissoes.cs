/*
 * Permissoes is a record of group, account, permission value and access flag. It also asks the
 * REC_VerificaPermissoes procedure, on the session connection, whether a given user may act on a
 * given request. PermissoesDAO builds a flat list pairing each navigation entry id with each
 * group's access flag. The entries and flags come from two tables returned by Aplicacao.
 */
using System;
using System.Web;
using VELRIVEXUtils;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

public class Permissoes
{
    #region Atributos

    public int IDGrupo;
    public int IDAccount;
    public int Perms;
    public bool Acesso;
    #endregion

    #region Construtor

    public Permissoes()
    {
    }

    #endregion

    #region Utilizadores

    public static bool PermissoesParaDeferirRequerimento(Int64 IDReq, int IDUser)
    {
        bool Result = false;
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "REC_VerificaPermissoes");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDReq", IDReq));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDUser", IDUser));
            // ExecuteScalar returns the first column of the first row. No rows gives null, which
            // Convert.ToBoolean turns into false. A database NULL cannot be converted and ends in
            // the catch block instead.
            Result = Convert.ToBoolean(cmd.ExecuteScalar());
        }
        catch (Exception err)
        {
            // Any error is logged and treated as no permission.
            Result = false;
            Utils.LogError(err);
            
        }
        finally
        {

            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
        return Result;
    }

    #endregion
}

public class PermissoesDAO
{
    public PermissoesDAO()
    {
    }

    #region Mapeia Navegação e Permissões


    /// <summary>
    /// In each entry, Perms holds the navigation id rather than a permission value, and IDAccount
    /// stays 0.
    /// </summary>
    public static System.Collections.Generic.List<Permissoes> MapeiaNavegacaoEPermissoes()
    {
        DataTable dtAllChildren_1 = Aplicacao.APP_GetTodaNavegacao();
        DataTable dtAcessos = Aplicacao.APP_GetAcessosNavegacao();
        System.Collections.Generic.List<Permissoes> mapa = new System.Collections.Generic.List<Permissoes>();

        // A null or empty navigation table yields an empty list.
        if (dtAllChildren_1 != null && dtAllChildren_1.Rows.Count > 0)
        {
            foreach (DataRow dr in dtAllChildren_1.Rows)
            {
                // The filter matches access rows whose P column equals this id; for example, with
                // id 5 the filter is "P = 5". An entry with no matching rows adds nothing, and one
                // with three matching rows adds three entries.
                int idChild = Convert.ToInt32(dr["ID"]);
                // Each group's access to this navigation entry.
                foreach (DataRow acesso in dtAcessos.Select("P = " + idChild))
                {
                    Permissoes p = new Permissoes();
                    p.IDGrupo = Convert.ToInt32(acesso["IDGrupo"]);
                    p.Perms = idChild;
                    p.Acesso = Convert.ToBoolean(acesso["Acesso"]);
                    mapa.Add(p);
                }
            }

        }
        return mapa;
    }

    #endregion
}
