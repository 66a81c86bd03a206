using System;
using System.Web;

using System.Xml;

/// <summary>
/// Summary description for MenuLoader.
/// </summary>

public class MenuLoader
{

    public MenuLateral Menu;
    //Contains the name of the first submenu that should be loaded
    public string DefaultLoadedMenu = GetFirstVisibleSubMenu();

    /// <summary>
    /// The DefaultLoadedMenu initializer runs before this body and reads Session["BarraMenu"], so a
    /// MenuLoader can only be built once that session entry holds a BarraMenu.
    /// </summary>
    public MenuLoader()
    {
    }

    //Builds an XPath string literal for the given value, quoting it as needed.
    private static string XPathLiteral(string value)
    {
        if (value == null)
            value = "";
        // With no apostrophe, single quotes are enough: a"b becomes 'a"b'.
        if (value.IndexOf('\'') < 0)
            return "'" + value + "'";
        // An apostrophe but no double quote, so double quotes wrap it: a'b becomes "a'b".
        if (value.IndexOf('"') < 0)
            return "\"" + value + "\"";
        // XPath 1.0 literals cannot escape a quote, so a value holding both kinds is split at each
        // apostrophe: a'b"c becomes concat('a',"'",'b"c').
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }


    //Retrives the name of the first visible sub menu. it will be used to initiate the BarraLateral control.
    private static string GetFirstVisibleSubMenu()
    {

        BarraMenu SubMenus = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        // Submenus are checked in their stored order and the first visible one wins; null comes
        // back when none is visible.
        foreach (ButtonMenu bt in SubMenus.Menus)
        {
            if (bt.Visible)
                return bt.Nome_SubMenu;
        }
        return null;
    }

    /// <summary>
    /// Builds the side menu named NomeMenu from Menus.xml and the group file it points to, marking
    /// each group and item visible only when its permission code is in the session's
    /// UserPermissions.
    /// </summary>
    public static MenuLateral GetMenuLateral(string NomeMenu)
    {
        MenuLateral myMenu = new MenuLateral();

        BarraMenu SubMenus = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        //carrega o ficheiro do menu e guarda em memória.
        XmlDocument MenuXML = new XmlDocument();
        MenuXML.Load(HttpContext.Current.Server.MapPath(@"./App_Data/Menus.xml"));


        //obtem o nodo atravéz do nome
        XmlNode currNode = MenuXML.SelectSingleNode("/root/menus/menu[@nome=" + XPathLiteral(NomeMenu) + "]");

        // NomeMenu must match a menu's nome attribute; otherwise SelectSingleNode returns null and
        // this line throws.
        string nomeMenu = currNode.Attributes["nome"].Value;
        // The menu's first child must hold its text and the second the file name of its groups,
        // resolved under App_Data.
        string textoMenu = currNode.ChildNodes[0].InnerText;
        string filenameMenu = currNode.ChildNodes[1].InnerText;


        //carrega o ficheiro do menu e guarda em memória.
        XmlDocument doc = new XmlDocument();
        doc.Load(HttpContext.Current.Server.MapPath(@"./App_Data/" + filenameMenu));

        XmlNodeList nodeList = doc.SelectNodes("/root/grupo");
        int NumeroGrupos = nodeList.Count;

        myMenu.Nome = nomeMenu;//definições do menu a carregar.
        myMenu.Grupos = new MenuLateralGrupo[NumeroGrupos];

        //percorre o xml e carrega a informação para a estrutura do menu.
        for (int i = 0; i < NumeroGrupos; i++)
        {
            XmlNode nd = nodeList[i];
            // Every child node of a grupo is read as an item, so a grupo may contain only item
            // elements; an XML comment inside it would also be taken as an item.
            XmlNodeList nodeListItens = nd.ChildNodes;
            int nrItens = nodeListItens.Count;
            myMenu.Grupos[i] = new MenuLateralGrupo();

            // Attributes are read by position: the name must be the first attribute and the
            // permission code the third.
            myMenu.Grupos[i].Nome = nd.Attributes[0].InnerText;
            myMenu.Grupos[i].Perms = Convert.ToInt32(nd.Attributes[2].InnerText);

            // Group and item visibility are decided separately, so an item the user may see can
            // sit in a group marked hidden.
            if (SubMenus.UserPermissions.Contains(myMenu.Grupos[i].Perms))
                myMenu.Grupos[i].Visivel = true;
            else
                myMenu.Grupos[i].Visivel = false;

            myMenu.Grupos[i].Items = new MenuLateralItem[nrItens];
            for (int j = 0; j < nrItens; j++)
            {
                myMenu.Grupos[i].Items[j] = new MenuLateralItem();
                // Item fields are read by child position: Nome, Icone, Alt, Ctrl, Perms, in that
                // order.
                myMenu.Grupos[i].Items[j].Nome = nodeListItens[j].ChildNodes[0].InnerText;
                myMenu.Grupos[i].Items[j].Icone = nodeListItens[j].ChildNodes[1].InnerText;
                myMenu.Grupos[i].Items[j].Alt = nodeListItens[j].ChildNodes[2].InnerText;
                myMenu.Grupos[i].Items[j].Ctrl = nodeListItens[j].ChildNodes[3].InnerText;
                // Perms must parse as Int32, otherwise Convert throws FormatException and no menu
                // is returned.
                myMenu.Grupos[i].Items[j].Perms = Convert.ToInt32(nodeListItens[j].ChildNodes[4].InnerText);

                if (SubMenus.UserPermissions.Contains(myMenu.Grupos[i].Items[j].Perms))
                    myMenu.Grupos[i].Items[j].Visivel = true;
                else
                    myMenu.Grupos[i].Items[j].Visivel = false;
            }
        }
        return myMenu;
    }

    /// <summary>
    /// Same XML layout as GetMenuLateral; the result is kept in Menu and this loader is stored in
    /// the session.
    /// </summary>
    public void InitializeMenuLateral(string NomeMenu)
    {
        this.Menu = new MenuLateral();
        BarraMenu SubMenus = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        //load all menus to memory
        XmlDocument doc = new XmlDocument();
        doc.Load(HttpContext.Current.Server.MapPath(@"./App_Data/Menus.xml"));

        //search for the selected one
        XmlNode MenusNode = doc.SelectSingleNode("/root/menus/menu[@nome=" + XPathLiteral(NomeMenu) + "]");

        ////load all besic properties

        string nomeMenu = MenusNode.Attributes["nome"].Value;
        string textoMenu = MenusNode.ChildNodes[0].InnerText;
        string filenameMenu = MenusNode.ChildNodes[1].InnerText;

        //load the file that contains this menu
        XmlDocument doc2 = new XmlDocument();
        doc2.Load(HttpContext.Current.Server.MapPath(@"./App_Data/" + filenameMenu));

        XmlNodeList nodeList = doc2.SelectNodes("/root/grupo");
        int NumeroGrupos = nodeList.Count;

        //set retrived values
        this.Menu.Nome = nomeMenu;//definições do menu a carregar.
        this.Menu.Grupos = new MenuLateralGrupo[NumeroGrupos];

        //percorre o xml e carrega a informação para a estrutura do menu.
        for (int i = 0; i < NumeroGrupos; i++)
        {
            XmlNode nd = nodeList[i];
            XmlNodeList nodeListItens = nd.ChildNodes;
            int nrItens = nodeListItens.Count;
            this.Menu.Grupos[i] = new MenuLateralGrupo();

            this.Menu.Grupos[i].Nome = nd.Attributes[0].InnerText;
            this.Menu.Grupos[i].Perms = Convert.ToInt32(nd.Attributes[2].InnerText);

            if (SubMenus.UserPermissions.Contains(this.Menu.Grupos[i].Perms))
                this.Menu.Grupos[i].Visivel = true;
            else
                this.Menu.Grupos[i].Visivel = false;

            this.Menu.Grupos[i].Items = new MenuLateralItem[nrItens];
            for (int j = 0; j < nrItens; j++)
            {
                this.Menu.Grupos[i].Items[j] = new MenuLateralItem();
                this.Menu.Grupos[i].Items[j].Nome = nodeListItens[j].ChildNodes[0].InnerText;
                this.Menu.Grupos[i].Items[j].Icone = nodeListItens[j].ChildNodes[1].InnerText;
                this.Menu.Grupos[i].Items[j].Alt = nodeListItens[j].ChildNodes[2].InnerText;
                this.Menu.Grupos[i].Items[j].Ctrl = nodeListItens[j].ChildNodes[3].InnerText;
                this.Menu.Grupos[i].Items[j].Perms = Convert.ToInt32(nodeListItens[j].ChildNodes[4].InnerText);

                if (SubMenus.UserPermissions.Contains(this.Menu.Grupos[i].Items[j].Perms))
                    this.Menu.Grupos[i].Items[j].Visivel = true;
                else
                    this.Menu.Grupos[i].Items[j].Visivel = false;
            }
        }

        // Session.Add replaces any earlier MenuLDR, so the session holds the loader initialized
        // last.
        HttpContext.Current.Session.Add("MenuLDR", this);
    }



    /// <summary>
    /// Same structure as GetMenuLateral, but every group and item is marked visible regardless of
    /// UserPermissions.
    /// </summary>
    public static MenuLateral GetMenuLateralTodos(string NomeMenu)
    {
        MenuLateral myMenu = new MenuLateral();

        BarraMenu SubMenus = (BarraMenu)HttpContext.Current.Session["BarraMenu"];

        //carrega o ficheiro do menu e guarda em memória.
        XmlDocument MenuXML = new XmlDocument();
        MenuXML.Load(HttpContext.Current.Server.MapPath(@"./App_Data/Menus.xml"));


        //obtem o nodo atravéz do nome
        XmlNode currNode = MenuXML.SelectSingleNode("/root/menus/menu[@nome=" + XPathLiteral(NomeMenu) + "]");

        string nomeMenu = currNode.Attributes["nome"].Value;
        string textoMenu = currNode.ChildNodes[0].InnerText;
        string filenameMenu = currNode.ChildNodes[1].InnerText;


        //carrega o ficheiro do menu e guarda em memória.
        XmlDocument doc = new XmlDocument();
        doc.Load(HttpContext.Current.Server.MapPath(@"./App_Data/" + filenameMenu));

        XmlNodeList nodeList = doc.SelectNodes("/root/grupo");
        int NumeroGrupos = nodeList.Count;

        myMenu.Nome = nomeMenu;//definições do menu a carregar.
        myMenu.Grupos = new MenuLateralGrupo[NumeroGrupos];

        //percorre o xml e carrega a informação para a estrutura do menu.
        for (int i = 0; i < NumeroGrupos; i++)
        {
            XmlNode nd = nodeList[i];
            XmlNodeList nodeListItens = nd.ChildNodes;
            int nrItens = nodeListItens.Count;
            myMenu.Grupos[i] = new MenuLateralGrupo();

            myMenu.Grupos[i].Nome = nd.Attributes[0].InnerText;
            myMenu.Grupos[i].Perms = Convert.ToInt32(nd.Attributes[2].InnerText);
            LorsaNia.User.User user = (LorsaNia.User.User)HttpContext.Current.Session["User"];
            myMenu.Grupos[i].Visivel = true;
            myMenu.Grupos[i].Items = new MenuLateralItem[nrItens];
            for (int j = 0; j < nrItens; j++)
            {
                myMenu.Grupos[i].Items[j] = new MenuLateralItem();
                myMenu.Grupos[i].Items[j].Nome = nodeListItens[j].ChildNodes[0].InnerText;
                myMenu.Grupos[i].Items[j].Icone = nodeListItens[j].ChildNodes[1].InnerText;
                myMenu.Grupos[i].Items[j].Alt = nodeListItens[j].ChildNodes[2].InnerText;
                myMenu.Grupos[i].Items[j].Ctrl = nodeListItens[j].ChildNodes[3].InnerText;
                myMenu.Grupos[i].Items[j].Perms = Convert.ToInt32(nodeListItens[j].ChildNodes[4].InnerText);
                myMenu.Grupos[i].Items[j].Visivel = true;
            }
        }
        return myMenu;
    }
}
