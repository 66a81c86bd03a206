/*
 * Shared helpers for the web application's modules. They read module descriptors and menu
 * definitions from XML files under App_Data into plain objects. They build provider-independent
 * database commands and parameters on a per-session connection. They also offer small utilities
 * for mail, Crystal Reports PDF export, string checks and a mod 11 check-digit test. The XML
 * readers find their files through HttpContext.Current.Server.MapPath, and UtilsDB keeps its
 * connection in Session["conn"], so all of these need a live HTTP request. UtilsDB.GetConnection
 * must have run in the session before Utilidades.GetAppParams, which opens and closes that same
 * connection and stores the result in a static table shared by every request.
 */
using System;
using System.Text;
using System.Xml;
using System.Data.Common;
using System.Configuration;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace VELRIVEXUtils
{
    /// <summary>
    /// Describes one installed module, filled from the first /root/modulo element of an
    /// InfoModulo.xml file. The static readers create the instances, and the properties only wrap
    /// the fields.
    /// </summary>
    public class Modulo
    {
        private string _Abrev;
        private string _Name;
        private string _RootPath;
        private string _ImagePath;
        private string _Descricao;
        /// <summary>
        /// Parsed with Convert.ToInt32 from the sixth child element, so a non-numeric value throws
        /// FormatException out of the readers.
        /// </summary>
        private int _Perms;

        /// <summary>
        /// Scans each subfolder of ~/Modules and returns one Modulo for each folder whose
        /// App_Data/InfoModulo.xml loads. Folders without the file are left out, so an empty list
        /// means no descriptor loaded.
        /// </summary>
        public static List<Modulo> ReadExistingModules()
        {
            string[] folders = Directory.GetDirectories(HttpContext.Current.Server.MapPath("~/Modules"));
            List<Modulo> modulos = new List<Modulo>();
            foreach (string folder in folders)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file aren't
                // fetched while loading.
                doc.XmlResolver = null;
                try
                {
                    // Any load failure, whether a missing file or malformed XML, skips the folder.
                    // Errors while reading the fields below are not caught.
                    doc.Load(folder + "/App_Data/InfoModulo.xml");
                }
                catch (Exception e)
                {
                    continue; //não existe xml , ignorar o modulo
                }
                XmlNode nd = doc.SelectNodes("/root/modulo")[0];
                Modulo mod = new Modulo();
                // Fields are read by position, not by element name: children 0 to 5 must be Abrev,
                // Name, RootPath, ImagePath, Descricao and Perms, in that order. A comment node
                // among them shifts every index, and fewer than six children throws.
                mod.Abrev = nd.ChildNodes[0].InnerText;
                mod.Name = nd.ChildNodes[1].InnerText;
                mod.RootPath = nd.ChildNodes[2].InnerText;
                mod.ImagePath = nd.ChildNodes[3].InnerText;
                mod.Descricao = nd.ChildNodes[4].InnerText;
                mod.Perms = Convert.ToInt32(nd.ChildNodes[5].InnerText);
                modulos.Add(mod);
            }
            return modulos;
        }


        /// <summary>
        /// Does the same scan as the parameterless overload, but the Modules folder sits under the
        /// given virtual path; for example "~/Site" maps "~/Site/Modules". The loop body matches
        /// the other overload, so a change in one needs the same change in the other.
        /// </summary>
        public static List<Modulo> ReadExistingModules(String path_site_principal)
        {
            string[] folders = Directory.GetDirectories(HttpContext.Current.Server.MapPath(path_site_principal+"/Modules"));
            List<Modulo> modulos = new List<Modulo>();
            foreach (string folder in folders)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    doc.Load(folder + "/App_Data/InfoModulo.xml");
                }
                catch (Exception e)
                {
                    continue; //não existe xml , ignorar o modulo
                }
                XmlNode nd = doc.SelectNodes("/root/modulo")[0];
                Modulo mod = new Modulo();
                mod.Abrev = nd.ChildNodes[0].InnerText;
                mod.Name = nd.ChildNodes[1].InnerText;
                mod.RootPath = nd.ChildNodes[2].InnerText;
                mod.ImagePath = nd.ChildNodes[3].InnerText;
                mod.Descricao = nd.ChildNodes[4].InnerText;
                mod.Perms = Convert.ToInt32(nd.ChildNodes[5].InnerText);
                modulos.Add(mod);
            }
            return modulos;
        }





        /// <summary>
        /// Reads the current application's own descriptor from ~/App_Data/InfoModulo.xml with the
        /// same positional layout. Unlike the folder scan, a missing or malformed file throws to
        /// the caller.
        /// </summary>
        public static Modulo ReadInfoOwnModule()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/InfoModulo.xml"));
            XmlNode nd = doc.SelectNodes("/root/modulo")[0];
            Modulo mod = new Modulo();
            mod.Abrev = nd.ChildNodes[0].InnerText;
            mod.Name = nd.ChildNodes[1].InnerText;
            mod.RootPath = nd.ChildNodes[2].InnerText;
            mod.ImagePath = nd.ChildNodes[3].InnerText;
            mod.Descricao = nd.ChildNodes[4].InnerText;
            mod.Perms = Convert.ToInt32(nd.ChildNodes[5].InnerText);
            return mod;
        }



        public string Abrev
        {
            get { return _Abrev; }
            set { _Abrev = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string RootPath
        {
            get { return _RootPath; }
            set { _RootPath = value; }
        }

        public string ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; }
        }

        public string Descricao
        {
            get { return _Descricao; }
            set { _Descricao = value; }
        }

        public int Perms
        {
            get { return _Perms; }
            set { _Perms = value; }
        }

    }

    /// <summary>
    /// Builds a module's menu tree from a Navegacao.xml file and checks a control ID against a
    /// permission list.
    /// </summary>
    public class Navegacao
    {
        /// <summary>
        /// Each /root/menus/menu element becomes a NavegMenu whose first two attributes, by
        /// position, give its name and numeric ID. A non-numeric ID throws.
        /// </summary>
        public static NavegModulo GetNavigation()
        {
            NavegModulo nav = new NavegModulo();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(HttpContext.Current.Server.MapPath("~/App_Data/Navegacao.xml"));
            XmlNodeList no = doc.SelectNodes("/root/menus/menu");
            foreach (XmlNode nd in no)
            {
                NavegMenu menu = new NavegMenu();
                menu.Nome = nd.Attributes[0].InnerText;
                menu.ID = Convert.ToInt32(nd.Attributes[1].InnerText);
                XmlNodeList itens = nd.ChildNodes;
                menu.Items = new List<ItemMenu>();
                // Every child element of a menu is an item. Its first attribute is the ID, and
                // its first three children are Nome, Tooltip and Controlo.
                foreach (XmlNode it in itens)
                {
                    if (it.NodeType != XmlNodeType.Element) continue;
                    ItemMenu item = new ItemMenu();
                    item.ID = Convert.ToInt32(it.Attributes[0].InnerText);
                    item.Nome = it.ChildNodes[0].InnerText;
                    item.Tooltip = it.ChildNodes[1].InnerText;
                    item.Controlo = it.ChildNodes[2].InnerText;
                    menu.Items.Add(item);
                }
                nav.MNS.Add(menu);
            }
            return nav;
        }

        /// <summary>
        /// Linear search that returns true as soon as IDCtrl appears in Permissoes and false for an
        /// empty list. A null list throws.
        /// </summary>
        public static bool UserIsAllowedToSee(List<int> Permissoes, int IDCtrl)
        {
            foreach (int i in Permissoes)
            {
                if (i == IDCtrl) return true;
            }
            return false;
        }

        /// <summary>
        /// Loads another module's menus. MapPath resolves "../" + mod_abrev relative to the current
        /// request's folder, so the result depends on where the calling page lives.
        /// </summary>
        public static NavegModulo GetNavigation(String mod_abrev)
        {
            NavegModulo nav = new NavegModulo();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(HttpContext.Current.Server.MapPath("../" + mod_abrev + "/App_Data/Navegacao.xml"));
            XmlNodeList no = doc.SelectNodes("/root/menus/menu");
            foreach (XmlNode nd in no)
            {
                NavegMenu menu = new NavegMenu();
                menu.Nome = nd.Attributes[0].InnerText;
                menu.ID = Convert.ToInt32(nd.Attributes[1].InnerText);
                XmlNodeList itens = nd.ChildNodes;
                menu.Items = new List<ItemMenu>();
                foreach (XmlNode it in itens)
                {
                    // Skipping non-element nodes keeps whitespace or comment nodes between items
                    // from being parsed as items. Each item's own children are still read by
                    // position.
                    if (it.NodeType != XmlNodeType.Element) continue;
                    ItemMenu item = new ItemMenu();
                    item.ID = Convert.ToInt32(it.Attributes[0].InnerText);
                    item.Nome = it.ChildNodes[0].InnerText;
                    item.Tooltip = it.ChildNodes[1].InnerText;
                    item.Controlo = it.ChildNodes[2].InnerText;
                    menu.Items.Add(item);
                }
                nav.MNS.Add(menu);
            }
            return nav;
        }
    }

    /// <summary>
    /// Root of the navigation tree. MNS starts as an empty list, so GetNavigation can add menus
    /// without creating the list.
    /// </summary>
    public class NavegModulo
    {
        private List<NavegMenu> _mns = new List<NavegMenu>();

        public List<NavegMenu> MNS
        {
            get { return _mns; }
            set { _mns = value; }
        }

    }
    
    public class NavegMenu
    {
        public NavegMenu()
        {
        }

        /// <summary>
        /// -1 marks a menu whose ID has not been set; GetNavigation overwrites it from the XML.
        /// </summary>
        private int _ID = -1;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Nome;

        public string Nome
        {
            get { return _Nome; }
            set { _Nome = value; }
        }
        /// <summary>
        /// Null until assigned; GetNavigation sets a new list for each menu it builds.
        /// </summary>
        private List<ItemMenu> _Items;

        public List<ItemMenu> Items
        {
            get { return _Items; }
            set { _Items = value; }
        }
    }

    public class ItemMenu
    {
        /// <summary>
        /// Same -1 default as NavegMenu.ID.
        /// </summary>
        private int _ID = -1;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Nome;

        public string Nome
        {
            get { return _Nome; }
            set { _Nome = value; }
        }
        private string _ToolTip;

        public string Tooltip
        {
            get { return _ToolTip; }
            set { _ToolTip = value; }
        }
        private string _Controlo;

        public string Controlo
        {
            get { return _Controlo; }
            set { _Controlo = value; }
        }
    }

    /// <summary>
    /// Thin wrappers that pass the string straight to LorsaNia.Security.Crypt and return its result
    /// unchanged.
    /// </summary>
    public class Cripto
    {
        public static string DecryptTripleDES(string value)
        {
            return LorsaNia.Security.Crypt.DecryptTripleDES(value);

        }

        public static string EncryptTripleDES(string value)
        {
            return LorsaNia.Security.Crypt.EncryptTripleDES(value);

        }

    }

    /// <summary>
    /// Provider-independent data access configured from the LocalSQLServer connection string. The
    /// provider factory is cached in a static field, and the connection lives in the user's
    /// session.
    /// </summary>
    public class UtilsDB
    {
        /// <summary>
        /// Instance field; the static methods below never read it.
        /// </summary>
        public DbConnection conn;
        /// <summary>
        /// Static, so one factory is shared by all sessions. Both GetFactory and GetConnection
        /// assign it.
        /// </summary>
        public static DbProviderFactory factory;

        /// <summary>
        /// Creates the factory from LocalSQLServer's provider name on first use and reuses it
        /// afterwards. A missing connection string entry leaves settings null and throws.
        /// </summary>
        private static DbProviderFactory GetFactory()
        {
            if(factory == null)
            {
                /* Key the name from the connectionStrings section  of the web.config file. */
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["LocalSQLServer"];
                
                factory = DbProviderFactories.GetFactory(settings.ProviderName);

            }
            return factory;
        }

        /// <summary>
        /// On the first call in each session, creates an unopened connection with the configured
        /// connection string and stores it in Session["conn"]. Later calls return that same object,
        /// so all commands in a session share one connection.
        /// </summary>
        public static DbConnection GetConnection()
        {
            if (HttpContext.Current.Session["conn"] == null)
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["LocalSQLServer"];

                factory = DbProviderFactories.GetFactory(settings.ProviderName);

                HttpContext.Current.Session.Add("conn", factory.CreateConnection());
                ((DbConnection)HttpContext.Current.Session["conn"]).ConnectionString = settings.ConnectionString;
            }
            return (DbConnection)HttpContext.Current.Session["conn"];
        }

        /// <summary>
        /// Builds a stored-procedure command on the session connection, so cmdText is a procedure
        /// name, not SQL text. The caller still has to open the connection or let a data adapter do
        /// it.
        /// </summary>
        public static DbCommand GetCommand(string cmdText)
        {
            DbCommand comm = GetConnection().CreateCommand();
            comm.CommandText = cmdText;
            comm.CommandType = CommandType.StoredProcedure;
            comm.CommandTimeout = 240;//em segundos
            comm.Connection = GetConnection();
            return comm;
        }

        /// <summary>
        /// Same as the other overload, but on a connection the caller supplies, as GetAppParams
        /// does.
        /// </summary>
        public static DbCommand GetCommand(DbConnection conn, string cmdText)
        {

            DbCommand comm = conn.CreateCommand();
            comm.CommandText = cmdText;
            comm.CommandType = CommandType.StoredProcedure;
            comm.CommandTimeout = 240;//em segundos
            return comm;
        }

        public static DbParameter GetParameter(DbType type, string paramName, object value, int size, ParameterDirection direction)
        {

            DbParameter pm = GetFactory().CreateParameter();
            pm.ParameterName = paramName;
            if (direction != ParameterDirection.Output)
            {
                pm.Value = value;
            }

            pm.DbType = type;
            if (size > 0) { pm.Size = size; }
            pm.Direction = direction;
            return pm;

        }

        public static DbParameter GetParameter(DbType type, string paramName, object value, int size)
        {
            return GetParameter(type, paramName, value, size, ParameterDirection.Input);

        }

        public static DbParameter GetParameter(DbType type, string paramName, object value, ParameterDirection direction)
        {
            return GetParameter(type, paramName, value, 0, direction);
        }

        /// <summary>
        /// Identical to the four-argument GetParameter overload that takes a direction.
        /// </summary>
        public static DbParameter GetParameter2(DbType type, string paramName, object value, ParameterDirection direction)
        {
            return GetParameter(type, paramName, value, 0, direction);
        }

        public static DbParameter GetParameter(DbType type, string paramName, object value)
        {
            return GetParameter(type, paramName, value, 0, ParameterDirection.Input);
        }

        /// <summary>
        /// Runs the command through a data adapter from the cached factory. Fill opens a closed
        /// connection and closes it again, but leaves an already open one open.
        /// </summary>
        public static DataSet GetDataSet(DbCommand myCommand)
        {
            DbDataAdapter myAdapter = GetFactory().CreateDataAdapter();
            myAdapter.SelectCommand = myCommand;
            DataSet ds = new DataSet();
            myAdapter.Fill(ds);
            return ds;
        }

        public static DataTable GetDataTable(DbCommand myCommand)
        {
            DbDataAdapter myAdapter = GetFactory().CreateDataAdapter();
            myAdapter.SelectCommand = myCommand;
            DataTable mytable = new DataTable();
            myAdapter.Fill(mytable);
            return mytable;
        }

        public static string GetPw()
        {
            return "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
        }

        /// <summary>
        /// Exact, case-sensitive comparison with GetPw; a null pw throws.
        /// </summary>
        public static bool CheckPW(string pw)
        {
            return pw.Equals(GetPw());
        }

        /// <summary>
        /// Reads Length bytes from the stream's current position, so the stream must support
        /// Length. Closing the reader in finally also closes the stream passed in.
        /// </summary>
        public static byte[] StreamToBytes(Stream myStream)
        {

            BinaryReader br = new BinaryReader(myStream);
            try
            {
                return br.ReadBytes((int)myStream.Length);
            }
            finally
            {
                br.Close();
            }
        }
    }

    /// <summary>
    /// Holds data-binding settings: which fields supply the text and the value, and the source
    /// object.
    /// </summary>
    public class DataMapper
    {
        private string _DataTextField;

        public string DataTextField
        {
            get { return _DataTextField; }
            set { _DataTextField = value; }
        }
        private string _DataValueField;

        public string DataValueField
        {
            get { return _DataValueField; }
            set { _DataValueField = value; }
        }
        private object _DataSource;

        public object DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
    }

    public class Utilidades
    {
        /// <summary>
        /// Static, so one table is shared by every request and session. GetAppParams replaces it
        /// whole.
        /// </summary>
        public static Hashtable AppParams = new Hashtable();

        public static void SetControlTitles(System.Web.UI.Control ctrl)
        {
            // SetTitles is invoked on ctrl itself. The type needs a public parameterless
            // SetTitles, or this throws.
            System.Reflection.MethodInfo metodo = ctrl.GetType().GetMethod("SetTitles");
            metodo.Invoke(ctrl, null);
        }

        /// <summary>
        /// Needs Session["conn"] to already hold a connection, as UtilsDB.GetConnection stores it.
        /// This method opens it, runs the SIGC_SELECT_AppParams procedure, and closes it in
        /// finally, even on error.
        /// </summary>
        public static Hashtable GetAppParams()
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand comm = UtilsDB.GetCommand(((DbConnection)HttpContext.Current.Session["conn"]), "SIGC_SELECT_AppParams");

                DataTable dt = UtilsDB.GetDataTable(comm);
                Hashtable tab = new Hashtable();
                foreach (DataRow r in dt.Rows)
                {
                    // Hashtable.Add throws on a repeated DataKey, and in that case AppParams keeps
                    // its previous contents.
                    tab.Add(r["DataKey"].ToString(), r["DataValue"].ToString());
                }
                Utilidades.AppParams = tab;

                return AppParams;

            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

        }

        /// <summary>
        /// True only if every character is an ASCII digit from 0 to 9, so "123" passes and "-1"
        /// fails. Signs, spaces and decimal points fail, an empty string returns true and null
        /// throws.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            for (int loop = 0; loop < s.Length; loop++)
            {
                if (s[loop] < '0' || s[loop] > '9') { return false; }
            }
            return true;
        }

        /// <summary>
        /// Like IsNumeric, but char.IsNumber also accepts Unicode numeric characters outside 0 to
        /// 9, such as other scripts' digits or superscripts.
        /// </summary>
        public static bool IsNumeric2(string s)
        {
            for (int loop = 0; loop < s.Length; loop++)
            {
                if (!char.IsNumber(s, loop)) { return false; }
            }
            return true;
        }

        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // 26 * NextDouble() lies in [0, 26), so after adding 65 and flooring, the code is
                // 65 to 90, the letters A to Z. For example 0.5 gives floor(78) = 78, the letter
                // N.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        /// <summary>
        /// Sends a plain-text message to one recipient, using SMTP settings from the
        /// system.net/mailSettings/smtp configuration section.
        /// </summary>
        public static void SendMail(string to, string nameTo, string Subject, string Body)
        {
            System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
            // Mono's SmtpClient takes only the network settings from mailSettings: the delivery
            // method and pickup folder are taken from it here.
            System.Net.Configuration.SmtpSection smtp = (System.Net.Configuration.SmtpSection)System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            client.DeliveryMethod = smtp.DeliveryMethod;
            client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
            System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
            mail.To.Add(new System.Net.Mail.MailAddress(to, nameTo));
            mail.Subject = Subject;
            mail.Body = Body;
            mail.IsBodyHtml = false;
            client.Send(mail);
        }

        /// <summary>
        /// Exports the report to a PDF under ~/Upload/Reports, then registers a script that opens
        /// it in a new browser window when the page renders.
        /// </summary>
        public static void WebReportResponse(System.Web.UI.Page WebForm, string filename, CrystalDecisions.CrystalReports.Engine.ReportDocument Rep)
        {
            try
            {
                String SourceUrl = WebForm.Page.Request.Url.ToString();
                String relativeFolder = "Upload/Reports/";

                String strFolder = WebForm.Page.Server.MapPath("~/" + relativeFolder);

                // The tick count makes the name unique per call; for example filename "Fatura"
                // becomes "Fatura", then the current tick count, then ".pdf".
                filename += DateTime.Now.Ticks.ToString() + ".pdf";
                Exportar(strFolder + filename, Rep);

                String strScript = "<script language='javascript'> " +
                    " window.open('" + relativeFolder + filename + "', '', 'status=0, toolbar=0, location=0, menubar=0, directories=0, resizable=1' ); </script>";

                // The block is registered under one fixed key, so if this runs twice in the same
                // request, both files are written but only the first report's window opens.
                if (!WebForm.ClientScript.IsClientScriptBlockRegistered("ReportResponseScript"))
                {
                    WebForm.ClientScript.RegisterClientScriptBlock(typeof(string), "ReportResponseScript", strScript);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Writes the report to FileName on disk as a PDF; the report must already be loaded with
        /// its data.
        /// </summary>
        public static void Exportar(String FileName, CrystalDecisions.CrystalReports.Engine.ReportDocument rep)
        {
            try
            {
                CrystalDecisions.Shared.DiskFileDestinationOptions diskDestOpt = new CrystalDecisions.Shared.DiskFileDestinationOptions();
                diskDestOpt.DiskFileName = FileName;
                rep.ExportOptions.ExportDestinationType = CrystalDecisions.Shared.ExportDestinationType.DiskFile;
                rep.ExportOptions.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.PortableDocFormat;
                rep.ExportOptions.DestinationOptions = diskDestOpt;
                rep.ExportOptions.ExportDestinationType = CrystalDecisions.Shared.ExportDestinationType.DiskFile;
                rep.Export();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Checks a nine-digit number whose last digit is a mod 11 check digit over the first
        /// eight.
        /// </summary>
        public static bool ValidarDocumento(int valor)
        {
            bool valida = true;
            try
            {
                int[] numeros;
                int i;
                int total;
                int rest;
                int digito;
                numeros = new int[9];
                for (i = 0; i < 9; i++)
                {
                    // Splits the decimal text into nine digits. A value with fewer than nine
                    // digits, or a negative one, throws here and the catch returns false; with ten
                    // digits, only the first nine are used.
                    numeros[i] = int.Parse(valor.ToString().Substring(i, 1));
                }

                // Weights run from 9 for the first digit down to 2 for the eighth. For 123456789:
                // 9+16+21+24+25+24+21+16 = 156.
                total = (Convert.ToInt32(numeros[7]) * 2)
                + (Convert.ToInt32(numeros[6]) * 3)
                + (Convert.ToInt32(numeros[5]) * 4)
                + (Convert.ToInt32(numeros[4]) * 5)
                + (Convert.ToInt32(numeros[3]) * 6)
                + (Convert.ToInt32(numeros[2]) * 7)
                + (Convert.ToInt32(numeros[1]) * 8)
                + (Convert.ToInt32(numeros[0]) * 9);

                // rest is total mod 11 and the expected digit is 11 - rest, except that a rest of
                // 0 or 1 gives 0. For 156, rest is 2 and the digit is 9, which matches the ninth
                // digit, so 123456789 is valid.
                rest = total / 11;
                rest = ((total) - (rest * 11));
                digito = 11 - rest;
                if (rest == 0 || rest == 1)
                {
                    digito = 0;
                }
                if (digito != Convert.ToInt16(numeros[8]) || total == 0)
                {
                    valida = false;
                }
            }
            catch
            {
                valida = false;
            }
            return valida;
        }
    }
}
