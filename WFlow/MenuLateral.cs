/*
 * Plain data holders for a side menu: a MenuLateral has a name and an array of MenuLateralGrupo,
 * and each group has a name, an array of MenuLateralItem, a visibility flag and an integer
 * permissions value. Nothing in this file reads or acts on these values.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class MenuLateral
{
	public String Nome;
    public MenuLateralGrupo[] Grupos;

    /// <summary>
    /// Leaves Nome and Grupos null until they are assigned.
    /// </summary>
    public MenuLateral()
    {}

    public MenuLateral(String nome, MenuLateralGrupo[] grupos)
    {
        Nome = nome;
        Grupos = grupos;
    }
}

public class MenuLateralGrupo
{
	private String _Nome;
	private MenuLateralItem[] _Items;
    private Boolean _Visivel;
    private int _Perms;

    /// <summary>
    /// Leaves Nome and Items null, Visivel false and Perms 0 until the properties are set.
    /// </summary>
    public MenuLateralGrupo()
    {}

	public MenuLateralGrupo(String nome, MenuLateralItem[] items, Boolean visivel, int perms)
	{
		_Nome = nome;
		_Items = items;
        _Visivel = visivel;
        _Perms = perms;
	}

    public String Nome
    {
        get { return _Nome; }
        set { _Nome = value; }
    }

    public MenuLateralItem[] Items
    {
        get { return _Items; }
        set { _Items = value; }
    }

    public Boolean Visivel
    {
        get { return _Visivel; }
        set { _Visivel = value; }
    }

    public int Perms
    {
        get { return _Perms; }
        set { _Perms = value; } 
    }
}
