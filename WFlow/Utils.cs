/*
 * Static helpers for the web pages, most reading shared state from the ASP.NET session:
 * Session["myData"] holds the Data connection, Session["User"] the current user and
 * Session["IDLogin"] the login record id. The database helpers follow one pattern: fetch mData,
 * call LogOn, run a command or library call, then LogOff in finally only if it is still connected.
 * Other helpers render controls to HTML through reflection, bind tables to combo boxes and grids,
 * build XML from checked list items, export Crystal Reports to PDF, check dates against fixed
 * ranges and read required appSettings.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Reflection;

using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LorsaNia.Data;
using LorsaNia.User;
using Utilidades;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Web.SessionState;

/// <summary>
/// Summary description for Utils
/// </summary>
public class Utils
{
    /// <summary>
    /// Read from HttpContext.Current when the type is first initialized, so the first use of Utils
    /// must happen inside a request.
    /// </summary>
    public static HttpServerUtility Servidor = HttpContext.Current.Server;
    /// <summary>
    /// Must be set before WebControlHTML takes its failure path, because that path loads Erro.ascx
    /// through this control.
    /// </summary>
    public static TemplateControl Controlo;
    public static string ControlTitle;
    public static string ControlSubTitle;

    /// <summary>Tipos de mensagem, com os códigos de Ctls_Home_MessagesGeral.ShowMessageGeral.</summary>
    public enum TipoMensagem
    {
        Erro = -1,
        Aviso = 0,
        /// <summary>
        /// Aviso and Info share the value 0, so the code 0 converts back to a single enum value and
        /// the two cannot be told apart.
        /// </summary>
        Info = 0
    }
    //A variável myData sempre que se altera esta variável de session tem que
    //se alterar aqui também
    public Data myData = Set_Connection();

    #region Database

    public static Data Set_Connection()
    {
        // Returns null if the session has no "myData" entry; callers then fail at their first
        // LogOn.
        return (Data)HttpContext.Current.Session["myData"];
    }

    #endregion

    #region Controls


    /// <summary>
    /// Picks FetchInfo when parametros is non-null and DefaultInputParams otherwise, invokes it on
    /// ctrl, and renders ctrl to HTML if it returns true. A null parametros invokes
    /// DefaultInputParams with no arguments, so that method must take none.
    /// </summary>
    public static string WebControlHTML(Control ctrl, Object[] parametros)
    {
        Type mytype;
        MethodInfo met;

        //Se existe informação parametrizada, invoca o fetch info, caso contrário
        //chama a defaultInputParams Que inicializa os campos de um control, seja ele
        //réplica de outro ou um controlo normal de interface de utilizador.
        if (parametros != null)
        {
            mytype = ctrl.GetType();
            met = mytype.GetMethod("FetchInfo");
        }
        else
        {
            mytype = ctrl.GetType();
            met = mytype.GetMethod("DefaultInputParams");
        }

        // The method runs on ctrl and must return bool; a true result renders ctrl, false renders
        // Erro.ascx. GetMethod throws AmbiguousMatchException if the name is overloaded and returns
        // null if it is absent.
        bool sucesso = (bool)met.Invoke(ctrl, parametros);

        //Se o invoke para fetchinfo ou para DefaultInputParams der erro envia html de activo inválido
        //Caso contrario envia o html do control
        if (sucesso)
            return WebControlHTML(ctrl);
        else
            //Envia html de AtivoInválido
            return WebControlHTML((UserControl)Controlo.LoadControl("~/Ctls/Erro.ascx"));

    }

    /// <summary>
    /// Renders ctrl into an in-memory StringBuilder instead of the page response, so the caller can
    /// place the markup anywhere, for example in an AJAX reply.
    /// </summary>
    public static string WebControlHTML(Control ctrl)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            StringWriter ostream = new StringWriter(sb);

            HtmlTextWriter singlePageWriter = new HtmlTextWriter(ostream);
            ctrl.RenderControl(singlePageWriter);

            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    #endregion

    #region Logging



    /// <summary>
    /// Writes a login record through the library and stores its id in Session["IDLogin"]. LogOff
    /// needs that id to close the record, so LogIn must run after Session["User"] is set and before
    /// LogOff.
    /// </summary>
    public static void LogIn(HttpContext context)
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];

        try
        {
            mData.LogOn();
            Int64 IDLogin = Utilidades.Main.LorsaNiaLogLogin(ref mData, (User)context.Session["User"], GetIDApplication(), "",
                context.Request.UserHostName, context.Request.Browser.Browser, context.Request.UserHostAddress,
                context.Request.Browser.Platform, "");
            context.Session.Add("IDLogin", IDLogin);
        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }



    public static void LogOff(HttpContext context)
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];

        try
        {
            // Only a session that went through LogIn has IDLogin; for such a session the logoff is
            // recorded and the session is abandoned, while any other session is just cleared.
            if (context.Session["IDLogin"] != null)
            {
                mData.LogOn();
                Utilidades.Main.LorsaNiaLogLogOff(ref mData, (Int64)context.Session["IDLogin"], "");
                context.Session.Clear();
                context.Session.Abandon();
            }
            context.Session.Clear();
        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }



    /// <summary>
    /// Logs with the user when the session has one and anonymously otherwise. With no session or no
    /// Data object it returns without logging, and the finally block still runs safely because it
    /// checks mData for null.
    /// </summary>
    public static void LogError(Exception ex, HttpContext context)
    {
        Data mData = HttpContext.Current.Session != null ? (Data)HttpContext.Current.Session["myData"] : null;

        try
        {
            if (mData == null)
                return;

            mData.LogOn();
            if (context.Session != null)
            {
                if (context.Session["User"] != null)
                    Utilidades.Main.LorsaNiaLogError(ref mData, (User)context.Session["User"], ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);
                else
                    Utilidades.Main.LorsaNiaLogError(ref mData, ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);
            }
            else
                Utilidades.Main.LorsaNiaLogError(ref mData, ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);


        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }



    public static int GetIDApplication()
    {
        // Throws ConfigurationErrorsException when IDApplication is missing and FormatException
        // when it is not an integer.
        return Convert.ToInt32(GetAppParam("IDApplication"));
    }

    public static void LogInfo(HttpContext context, string obs)
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];

        try
        {
            mData.LogOn();

            // A known user goes through the library. Without one, the INSERT ... SELECT takes the
            // log type id from AdminLogType by code, so if no row has CodLogType 'INF' nothing is
            // inserted and no error is raised.
            if (context.Session["User"] != null)
                Utilidades.Main.LorsaNiaLogInformation(ref mData, (User)context.Session["User"], GetIDApplication(),
                    context.Request.UserHostName + " IP:" + context.Request.UserHostAddress, obs);
            else
            {
                const string INSERT_INF = @"INSERT INTO AdminLog (IDLogType, DataInicio, DataFim, IDApplication, MachineName, Observacoes) " +
                                         "SELECT IDLogType, GETDATE(), GETDATE(), @IDApplication, @MachineName, @Observacoes " +
                                         "FROM AdminLogType WHERE CodLogType = @CodLogType";

                SqlCommand sqlComm = new SqlCommand(INSERT_INF);
                sqlComm.Parameters.Add("@IDApplication", SqlDbType.Int).Value = GetIDApplication();
                sqlComm.Parameters.Add("@MachineName", SqlDbType.VarChar).Value = context.Request.UserHostName + " IP:" + context.Request.UserHostAddress;
                sqlComm.Parameters.Add("@Observacoes", SqlDbType.Text).Value = obs;
                sqlComm.Parameters.Add("@CodLogType", SqlDbType.VarChar).Value = "INF";

                mData.ExecuteCommand(sqlComm);

            }
        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }

    /// <summary>
    /// Reads Length bytes from the stream's current position, so a stream that was already read
    /// returns fewer bytes. Length is cast to int, so the stream must be under 2 GB. Closing the
    /// BinaryReader also closes myStream.
    /// </summary>
    static public byte[] StreamToBytes(Stream myStream)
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
    #endregion

    #region Config

    public static string GetPw()
    {
        return "<PASSWORD>";
    }

    public static string GetServerRoot()
    {
        return "~/";
    }

    public static string GetGalleryPath()
    {
        return GetAppParam("GalleryPath");
    }
    #endregion

    #region Application Settings

    private static string GetAppParam(string paramName)
    {
        // A missing key throws at once instead of returning null, so a missing setting fails with
        // its name in the message.
        if (ConfigurationManager.AppSettings[paramName] == null)
            throw new ConfigurationErrorsException("Configuration about " + paramName + " is missing");

        return ConfigurationManager.AppSettings[paramName];
    }

    private static string GetConnectionString(string connStringName)
    {
        if (ConfigurationManager.ConnectionStrings[connStringName] == null)
            throw new ConfigurationErrorsException("Configuration about " + connStringName + " is missing");

        return ConfigurationManager.ConnectionStrings[connStringName].ConnectionString;
    }

    #endregion

    #region Menu Management


    /* Gets some configuration parameters */

    public static int GetPrioridadeDefault()
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];
        string param = Utilidades.Main.GetParameterValue(ref mData, "PrioridadeDefault");

        // An empty parameter value means no default is configured and gives 0; any other value
        // must parse as an integer.
        if (param == "")
            return 0;
        else
            return Convert.ToInt32(param);
    }



    public static string GetPreferencia(Int64 idAccount, string codigo)
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];

        try
        {
            mData.LogOn();

            SqlCommand sqlComm = new SqlCommand("uspSelectPreferencia");
            sqlComm.CommandType = CommandType.StoredProcedure;

            sqlComm.Parameters.Add("@IDAccount", SqlDbType.BigInt).Value = idAccount;
            sqlComm.Parameters.Add("@Codigo", SqlDbType.VarChar, 50).Value = codigo;

            Object value = mData.GetValue(sqlComm);

            // A missing preference and a database NULL both come back as the empty string, so
            // callers cannot tell them apart.
            if (value == null || value is DBNull)
                return "";
            else
                return value.ToString();
        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }

    public static string GetConnection()
    {
        return GetConnectionString("LocalSQLServer");
    }

    public static void SetPreferencia(Int64 idAccount, string codigo, string valor)
    {
        Data mData = (Data)HttpContext.Current.Session["myData"];

        try
        {
            mData.LogOn();

            SqlCommand sqlComm = new SqlCommand("uspSetPreferencia");
            sqlComm.CommandType = CommandType.StoredProcedure;

            sqlComm.Parameters.Add("@IDAccount", SqlDbType.BigInt).Value = idAccount;
            sqlComm.Parameters.Add("@Codigo", SqlDbType.VarChar, 50).Value = codigo;
            // Values longer than the declared 250 characters are cut to fit the parameter size
            // before they are sent.
            sqlComm.Parameters.Add("@Value", SqlDbType.VarChar, 250).Value = valor;

            mData.ExecuteCommand(sqlComm);
        }
        finally
        {
            if (mData != null && mData.Connected == true)
                mData.LogOff();
        }
    }


    #endregion

    #region Data Grid Fillers

    /// <summary>
    /// Builds "[d dia|dias ]hh:mm:ss.fff" from the TimeSpan components. For 1 day 2 h 3 min 4.005 s
    /// it gives "1 dia 02:03:04.005". Each negative component gets its own minus sign: -1 h 30 min
    /// gives "-01:-30:00.000". A negative day count adds no text.
    /// </summary>
    public static string TimeSpanToString(TimeSpan ts)
    {
        string Resultado = "";
        int days = ts.Days;

        int hours = ts.Hours;

        int minutes = ts.Minutes;

        int seconds = ts.Seconds;

        int milliseconds = ts.Milliseconds;

        if (ts.Days == 1)
            Resultado = Resultado + "1 dia ";
        else if (ts.Days > 1)
            Resultado = Resultado + ts.Days.ToString() + " dias ";

        if (hours < 0)
        {
            Resultado += "-";
            hours = -hours;

        }

        if (hours < 10)
            Resultado += "0";

        Resultado += hours.ToString() + ":";

        if (minutes < 0)
        {
            Resultado += "-";
            minutes = -minutes;
        }

        if (minutes < 10)
            Resultado += "0";

        Resultado += minutes.ToString() + ":";

        if (seconds < 0)
        {
            Resultado += "-";
            seconds = -seconds;
        }

        // The millisecond sign is written only when seconds did not already write one. For -0.5 s:
        // hours and minutes give "00:00:", this adds "-", and the result is "00:00:-00.500".
        if (milliseconds < 0 && ts.Seconds >= 0)
            Resultado += "-";

        if (milliseconds < 0)
            milliseconds = -milliseconds;

        if (seconds < 10)
            Resultado += "0";

        Resultado += seconds.ToString() + ".";

        // Pads milliseconds to three digits: 5 becomes "005" and 42 becomes "042".
        if (milliseconds < 100)
            Resultado += "0";

        if (milliseconds < 10)
            Resultado += "0";

        Resultado += milliseconds.ToString();

        return Resultado;
    }

    public static void FillComboBox(ref System.Web.UI.HtmlControls.HtmlSelect cbo, DataTable dt, string DataMember, string DataTextField)
    {
        FillComboBox(ref cbo, dt, DataMember, DataTextField, null, null);
    }

    /// <summary>
    /// When NullString is given, a placeholder row is inserted at index 0 of dt itself, so the
    /// caller's table keeps that row, and binding the same table twice adds two placeholders.
    /// DataMember serves as both the value column and the DataMember property.
    /// </summary>
    public static void FillComboBox(ref System.Web.UI.HtmlControls.HtmlSelect cbo, DataTable dt, string DataMember, string DataTextField, object NullValue, object NullString)
    {
        if (NullString != null)
        {
            DataRow NewRow = dt.NewRow();
            NewRow[DataMember] = NullValue;
            NewRow[DataTextField] = NullString;
            dt.Rows.InsertAt(NewRow, 0);
        }

        cbo.DataMember = DataMember;
        cbo.DataValueField = DataMember;
        cbo.DataTextField = DataTextField;

        cbo.DataSource = dt;
        cbo.DataBind();
    }

    public static void FillComboBox(ref System.Web.UI.WebControls.DropDownList cbo, DataTable dt, string DataMember, string DataTextField)
    {
        FillComboBox(ref cbo, dt, DataMember, DataTextField, null, null);
    }

    /// <summary>
    /// Same as the HtmlSelect overload, including the placeholder row being added to dt itself.
    /// </summary>
    public static void FillComboBox(ref System.Web.UI.WebControls.DropDownList cbo, DataTable dt, string DataMember, string DataTextField, object NullValue, object NullString)
    {
        if (NullString != null)
        {
            DataRow NewRow = dt.NewRow();
            NewRow[DataMember] = NullValue;
            NewRow[DataTextField] = NullString;
            dt.Rows.InsertAt(NewRow, 0);
        }

        cbo.DataMember = DataMember;
        cbo.DataValueField = DataMember;
        cbo.DataTextField = DataTextField;

        cbo.DataSource = dt;
        cbo.DataBind();
    }


    // Preenche uma data grid
    public static void FillDataGrid(System.Web.UI.WebControls.DataGrid dg, DataTable dt, string DataMember)
    {
        dg.DataMember = DataMember;
        dg.DataSource = dt;
        // Resets paging to the first page, so callers that rebind after a page change should use
        // the overload that takes page.
        dg.CurrentPageIndex = 0;

        dg.DataBind();
    }

    public static void FillDataGrid(System.Web.UI.WebControls.DataGrid dg, DataTable dt, string DataMember, int page)
    {
        dg.DataMember = DataMember;
        dg.DataSource = dt;
        dg.CurrentPageIndex = page;

        dg.DataBind();
    }

    public static void FillDataGrid(System.Web.UI.WebControls.DataGrid dg, DataTable dt, string DataMember, int page, string sort)
    {
        dg.DataMember = DataMember;
        // The sort string uses DataView syntax, for example "Nome DESC". An empty string binds dt
        // in its stored order, and a null sort string counts as non-empty.
        if (sort != "")
        {
            DataView dv = new DataView(dt);
            dv.Sort = sort;
            dg.DataSource = dv;
        }
        else
            dg.DataSource = dt;
        dg.CurrentPageIndex = page;

        dg.DataBind();
    }

    public static void FillDataGrid(System.Web.UI.WebControls.DataGrid dg, DataTable dt, int page, string sort)
    {
        // Same as the previous overload but leaves dg.DataMember unchanged.
        if (sort != "")
        {
            DataView dv = new DataView(dt);
            dv.Sort = sort;
            dg.DataSource = dv;
        }
        else
            dg.DataSource = dt;

        dg.CurrentPageIndex = page;

        dg.DataBind();
    }

    public static void FillDataList(ref System.Web.UI.WebControls.DataList dl, DataTable dt)
    {
        dl.DataSource = dt;
        dl.DataBind();
    }
    #endregion

    #region XML

    /// <summary>
    /// Expects each DataList item to have a CheckBox at Controls[1] and a bound literal at
    /// Controls[2]. For every checked item it takes the text between the first and last single
    /// quote of the literal; a literal with no quote makes Substring throw.
    /// </summary>
    public static string GetCheckBoxListXML(ref System.Web.UI.WebControls.DataList chkDataList, string Tag, string innerTag)
    {
        string retVal = "";

        for (int i = 0; i < chkDataList.Items.Count; i++)
            if (((System.Web.UI.WebControls.CheckBox)(object)chkDataList.Items[i].Controls[1]).Checked)
            {
                string aux = ((System.Web.UI.DataBoundLiteralControl)(object)chkDataList.Items[i].Controls[2]).Text;
                // For a literal containing value='42', with Tag "ID" and innerTag "", this item
                // adds "<ID>42</ID>".
                aux = aux.Substring(aux.IndexOf("'") + 1, aux.LastIndexOf("'") - aux.IndexOf("'") - 1);
                retVal += "<" + Tag + ">";
                if (innerTag != "")
                    retVal += "<" + innerTag + ">";
                retVal += aux;
                if (innerTag != "")
                    retVal += "</" + innerTag + ">";
                retVal += "</" + Tag + ">";
            }
        // With no checked items the result is the empty string rather than an empty ROOT element.
        if (retVal.Length > 0)
            retVal = "<ROOT>" + retVal + "</ROOT>";
        return retVal;
    }

    public static int GetNumeroContactos()
    {
        return Convert.ToInt32(GetAppParam("NumeroContactos"));
    }

    public static int GetNumeroCPE()
    {
        return Convert.ToInt32(GetAppParam("NumeroCPE"));
    }

    #endregion

    #region Reports

    public static string GetReportsPath()
    {
        try
        {
            string Dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

            Dir = Dir.Replace(@"file:\", "");
            char[] charSeparatorsDir = new char[] { '\\', '/' }; // Ele pode preencher o caminho com \ ou com /
            // Drops the last folder, so "C:\app\bin" becomes "C:\app" and the result is
            // "C:\app\Reports\".
            int PosArr = Dir.LastIndexOfAny(charSeparatorsDir); // encontra o último separador
            string PathToApp;
            if (PosArr > -1)//Validação
                PathToApp = Dir.Substring(0, PosArr);
            else
                PathToApp = Dir;

            return PathToApp + "\\" + "Reports" + "\\";
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    #endregion

    #region Exceptions

    public static void LogError(Exception ex)
    {
        LogError(ex, false);
    }

    /// <summary>
    /// Logs first, so the error is recorded even when the redirect is not wanted.
    /// </summary>
    public static void LogError(Exception ex, bool redirectToError)
    {
        LogError(ex, HttpContext.Current);
        if (redirectToError)
        {
            try
            {
                HttpContext.Current.Session["Exception"] = ex;
                // Redirect with endResponse true aborts the thread; that ThreadAbortException is
                // swallowed below. Erro.ascx reads the exception from Session["Exception"].
                HttpContext.Current.Response.Redirect("~/Layout.aspx?ctrl=~/Ctls/Erro.ascx", true);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
        }
    }
    #endregion

    #region Outros
    public static void SetControlTitles(Control ctrl)
    {
        MethodInfo met;

        // The control must expose a public SetTitles with no parameters; GetMethod returns null
        // otherwise and Invoke then fails.
        met = ctrl.GetType().GetMethod("SetTitles");
        met.Invoke(ctrl, null);
    }

    /// <summary>
    /// Exports rep as a PDF to the disk path FileName and replaces the report's previous export
    /// options.
    /// </summary>
    public static void Exportar(string FileName, ReportDocument rep)
    {
        try
        {
            //define o nomedo ficheiro de output
            DiskFileDestinationOptions myDiskFileDestination = new DiskFileDestinationOptions();
            myDiskFileDestination.DiskFileName = FileName;

            rep.ExportOptions.ExportDestinationType = ExportDestinationType.DiskFile;
            rep.ExportOptions.ExportFormatType = ExportFormatType.PortableDocFormat;
            rep.ExportOptions.DestinationOptions = myDiskFileDestination;
            rep.ExportOptions.ExportDestinationType = ExportDestinationType.DiskFile;
            rep.Export();
        }
        catch (Exception Ex)
        {
            throw Ex;
        }
    }

    public static void WebReportResponse(System.Web.UI.Page WebForm, string filename, ReportDocument Rep)
    {
        try
        {
            //Coloca a página actual no histórico
            string sURL = WebForm.Page.Request.Url.ToString();

            string stPasta = "Upload/Reports/";
            string stFile = WebForm.Page.Server.MapPath("~/Upload/Reports/");
            // The tick count makes each export's file name distinct: "Rel" becomes "Rel" followed
            // by the ticks and ".pdf".
            filename = filename + System.DateTime.Now.Ticks + ".pdf";
            Exportar(stFile + filename, Rep);

            // The path is relative, so the browser resolves it against the current page's URL; the
            // page must sit at the site root for it to reach ~/Upload/Reports/.
            string sScript = "<script language='javascript'>  window.open('" + stPasta + filename + "', '', 'status=0, toolbar=0, location=0, menubar=0, directories=0, resizable=1' ); </script>";
            // The script key is registered once per page, so only the first report exported in a
            // request opens a window.
            if (!WebForm.ClientScript.IsClientScriptBlockRegistered("ReportResponseScript"))
            {
                WebForm.ClientScript.RegisterClientScriptBlock(typeof(string), "ReportResponseScript",
                        sScript);
            }
        }
        catch (Exception ex) { throw ex; }

    }

    /// <summary>
    /// Accepts only ASCII digits, so "-1" and "1.5" give false. The empty string gives true, and a
    /// null string throws.
    /// </summary>
    public static bool IsNumeric(string s)
    {
        for (int i = 0; i < s.Length; i++)
            if (s[i] < '0' || s[i] > '9')
                return false;

        return true;
    }

    private static System.DateTime getMaxSqlDate()
    {
        return new System.DateTime(2099, 6, 6, 0, 0, 0);
    }

    private static System.DateTime getMinSqlDate()
    {
        return new System.DateTime(1900, 1, 1, 0, 0, 0);
    }

    /// <summary>
    /// O Sistema aceita a datas mínimas e máximas que o SQL Server aceita.
    /// Para que a submissão à net time
    /// </summary>
    private static System.DateTime getMaxSqlDate_AsSQLDatetime()
    {
        return new System.DateTime(9999, 12, 31, 0, 0, 0);
    }

    /// <summary>
    /// O Sistema aceita a datas mínimas e máximas que o SQL Server aceita.
    /// Para que a submissão à net time
    /// </summary>
    private static System.DateTime getMinSqlDate_AsSQLDatetime()
    {
        return new System.DateTime(1753, 1, 1, 0, 0, 0);
    }

    public static string validaDataSQL(System.DateTime data, string tipoData)
    {
        string erro = "";

        try
        {
            // Both bounds are inclusive and the upper bound is midnight, so any time later on
            // 06/06/2099 is rejected.
            if (data > getMaxSqlDate() || data < getMinSqlDate())
            {
                erro = "A data de " + tipoData + " não é válida, introduza uma data entre 01/01/1900 e 06/06/2099!";
            }
        }
        catch
        {
            erro = "A data de " + tipoData + " não é válida. Utilize o formato 'dd-mm-aaaa'!";
        }

        // An empty string means the date is accepted; otherwise the text is a message ready to
        // show the user.
        return erro;
    }

    /// <summary>
    /// Valida data  segundo regras do SQL
    /// O Sistema aceita a datas mínimas e máximas que o SQL Server aceita.
    /// Para que a submissão à net time
    /// </summary>
    public static string validaDataSQL_AsSQLDateTime(System.DateTime data, string tipoData)
    {
        string erro = "";

        try
        {
            // The upper bound is midnight of 31/12/9999, so any later time that day is rejected.
            if (data > getMaxSqlDate_AsSQLDatetime() || data < getMinSqlDate_AsSQLDatetime())
            {
                erro = "A data de " + tipoData + " não é válida, introduza uma data entre 01-01-1753 e 31-12-9999!";
            }
        }
        catch
        {
            erro = "A data de " + tipoData + " não é válida. Utilize o formato 'dd-mm-aaaa'!";
        }

        return erro;
    }

    public static User GetUser()
    {
        return (User)HttpContext.Current.Session["User"];
    }
    //O actual IdAccount está guardado na sessão, o valor devolvido em IDUser é do aceso corrente
    public static int GetIDAccount()
    {
        // Throws NullReferenceException when no user is in the session.
        return Convert.ToInt32(((User)HttpContext.Current.Session["User"]).IDUser);
    }
    // Foi adaptado para funcionar pelo código do utilizador
    public static void RevalidaUser()
    {
        User User = (User)GetUser();
        bool ChgPassword = true;
        Data mData = Set_Connection();
        // Validates again with the account and password stored on the session user and replaces
        // Session["User"] with the result. The ChgPassword flag the call returns is not read.
        HttpContext.Current.Session["User"] = Utilidades.Main.UserValidate(ref mData, User.Account, User.Password, GetIDApplication(), ref ChgPassword);
    }

    public static void alert(string Msg)
    {
        // JavaScriptStringEncode escapes quotes and line breaks so Msg cannot end the alert's
        // string literal. The script is written straight into the response at the current output
        // position.
        HttpContext.Current.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(Msg) + "');</script>");
    }
    #endregion
}

/// <summary>Códigos de Ctls_Home_MessagesGeral.ShowMessageGeral, passados directamente como int.</summary>
public static class MessageType_Geral
{
    /// <summary>
    /// Constants for callers that pass the message code as an int instead of an enum.
    /// </summary>
    public const int Erro = -1;
    public const int Sucesso = 1;
}

/// <summary>Tipos de mensagem, com os códigos de Ctls_Home_MessagesGeral.ShowMessageGeral.</summary>
public enum MessageContextEnumerator
{
    /// <summary>
    /// Unlike TipoMensagem, each member here has its own code, so the code 0 maps only to Warning.
    /// </summary>
    Error = -1,
    Warning = 0,
    Success = 1
}
