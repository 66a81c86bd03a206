/*
 * Reads the menu entries in App_Data/BarraMenu.xml into ButtonMenu objects for the menu bar.
 * LoadBarraMenu fills the instance's Menus and shows an entry only when its flag element is 1 and
 * the session user's permission list holds its Perms value. LoadBarraMenuTodas builds a fresh
 * array on each call and sets visibility from the flag alone. Both need a live HttpContext.
 */
using System;
using System.Collections.Generic;
using System.Xml;


public class BarraMenu
{
    public ButtonMenu[] Menus;
    public List<int> UserPermissions;
    public BarraMenu() {}

    public void LoadUserPermissions()
    {
        // Session["User"] must hold a LorsaNia.User.User. If it is absent, reading IDUser throws
        // NullReferenceException.
        UserPermissions = Aplicacao.APP_GetUserNavigation(((LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"]).IDUser);
    }

    public void LoadBarraMenu()
    {
        // Menus is built once per instance, so later calls keep the first result even if the
        // user's permissions have changed since.
        if (Menus != null)
        {
            return;
        }

        // Permissions are fetched from the session user only when none were set, so a caller can
        // assign UserPermissions beforehand and skip the session lookup.
        if (UserPermissions == null)
        {
            LoadUserPermissions();
        }


        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(System.Web.HttpContext.Current.Server.MapPath("./App_Data/BarraMenu.xml"));

        XmlNodeList nodes = xml.SelectNodes("/root/menus/menu");
        int count = nodes.Count;

        Menus = new ButtonMenu[count];
        
        for (int i = 0; i < count; i++)
        {
            // Fields are read by position: the first attribute is Nome, and child elements 0 to 3
            // are Alt, Nome_SubMenu, Perms and the visible flag. An extra or reordered child, or
            // an XML comment, shifts this mapping, and non-numeric Perms or flag text throws
            // outside the try.
            XmlNode node = nodes[i];

            Menus[i] = new ButtonMenu();
            Menus[i].Nome = node.Attributes[0].InnerText;
            Menus[i].Alt = node.ChildNodes[0].InnerText;
            Menus[i].Nome_SubMenu = node.ChildNodes[1].InnerText;
            Menus[i].Perms = Convert.ToInt32(node.ChildNodes[2].InnerText);
            
            int UserVisible = Convert.ToInt32(node.ChildNodes[3].InnerText);
            try
            {
                // With flag 1, Perms 7 and permissions {3, 7}, the entry is visible. With flag 0
                // it is hidden whatever the permissions are. A null UserPermissions throws here
                // and is caught, which hides the entry.
                Menus[i].Visible = UserVisible == 1 && UserPermissions.Contains(Menus[i].Perms);
            }
            catch (Exception)
            {
                Menus[i].Visible = false;
            }
        }
    }


    public static ButtonMenu[] LoadBarraMenuTodas()
    {
        ButtonMenu[] Menus = null;

        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(System.Web.HttpContext.Current.Server.MapPath("./App_Data/BarraMenu.xml"));

        XmlNodeList nodes = xml.SelectNodes("/root/menus/menu");
        int count = nodes.Count;

        Menus = new ButtonMenu[count];

        for (int i = 0; i < count; i++)
        {
            XmlNode node = nodes[i];

            Menus[i] = new ButtonMenu();
            Menus[i].Nome = node.Attributes[0].InnerText;
            Menus[i].Alt = node.ChildNodes[0].InnerText;
            Menus[i].Nome_SubMenu = node.ChildNodes[1].InnerText;
            Menus[i].Perms = Convert.ToInt32(node.ChildNodes[2].InnerText);

            int UserVisible = Convert.ToInt32(node.ChildNodes[3].InnerText);
            try
            {
                // If there is no session, or Session["User"] is not a User, this line throws and
                // the entry is hidden. Otherwise only the flag decides.
                LorsaNia.User.User user = (LorsaNia.User.User)System.Web.HttpContext.Current.Session["User"];

                if (UserVisible == 1)
                {
                    Menus[i].Visible = true;
                }
                else
                {
                    Menus[i].Visible = false;
                }
            }
            catch (Exception)
            {
                Menus[i].Visible = false;
            }
        }

        return Menus;
    }
}

public class ButtonMenu
{
    private string _Nome;
    private string _Alt;
    private string _Nome_SubMenu;
    private int _Perms;
    private bool _Visible;


    public ButtonMenu()
    { }

    public string Nome
    {
        get { return _Nome; }
        set { _Nome = value; }
    }

    public string Alt
    {
        get { return _Alt; }
        set { _Alt = value; }
    }

    public string Nome_SubMenu
    {
        get { return _Nome_SubMenu; }
        set { _Nome_SubMenu = value; }
    }
      
    public int Perms
    {
        get { return _Perms; }
        set { _Perms = value; }
    }

    public bool Visible
    {
        get { return _Visible; }
        set { _Visible = value; }
    }
}
