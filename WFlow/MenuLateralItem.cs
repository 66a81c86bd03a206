/// <summary>
/// Holds one menu item's values (four strings, an integer and a flag) as plain mutable state, with
/// get/set properties that store values unchecked; fill them through the six-argument constructor
/// or set them one at a time after the empty one.
/// </summary>
public class MenuLateralItem
{
    string _Nome;
    string _Icone;
    string _Alt;
    int _Perms;
    string _Ctrl;
    bool _Visivel;

    /// <summary>
    /// Leaves the strings null, the integer 0 and the flag false until the properties are set.
    /// </summary>
    public MenuLateralItem() { }

    /// <summary>
    /// Arguments are positional: the integer comes fourth and the flag last.
    /// </summary>
    public MenuLateralItem(string nome, string icone, string alt, int perms, string ctrl,bool visible)
    {
        _Nome = nome;
        _Perms = perms;
        _Icone = icone;
        _Alt = alt;
        _Ctrl = ctrl;
        _Visivel = visible;

    }

    public string Nome
    {

        get { return _Nome; }
        set { _Nome = value; }
    }
    public int Perms
    {

        get { return _Perms; }
        set { _Perms = value; }
    }
    public string Icone
    {

        get { return _Icone; }
        set { _Icone = value; }
    }
    public string Alt
    {

        get { return _Alt; }
        set { _Alt = value; }
    }
    public string Ctrl
    {

        get { return _Ctrl; }
        set { _Ctrl = value; }
    }
    public bool Visivel
    {

        get { return _Visivel; }
        set { _Visivel = value; }
    }

}
