using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;
using System.Web.SessionState;

// The test classes share one database: run them one after another, so their writes never deadlock.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Library calls in-process: an HttpContext with a session, as the site has, holding the
    /// connection that UtilsDB keeps in Session["conn"]. Outside a hosted site Mono's configuration
    /// reads no web.config, so the session starts with the site's connection already in it.
    /// </summary>
    public static class InProcess
    {
        static InProcess()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../Site")) + "/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            VELRIVEXUtils.UtilsDB.factory = SqlClientFactory.Instance;
        }

        /// <summary>A new request whose session holds the connection and the entity; returns that session.</summary>
        public static HttpSessionState NewSession(int idEntidade = 1)
        {
            HttpContext ctx = new HttpContext(new HttpRequest("Default.aspx", SiteClient.Url + "Default.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = ctx;
            ctx.Session["conn"] = new SqlConnection(Database.ConnectionString);
            ctx.Session["IDEntidade"] = idEntidade;
            return ctx.Session;
        }

        /// <summary>A new session as above whose Session["User"] (for Utils.GetIDAccount) is the given account, as the login leaves it.</summary>
        public static HttpSessionState NewSession(int idEntidade, int idAccount)
        {
            HttpSessionState session = NewSession(idEntidade);
            var user = (LorsaNia.User.User)FormatterServices.GetUninitializedObject(typeof(LorsaNia.User.User));
            typeof(LorsaNia.User.User).GetField("idAccount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(user, idAccount);
            session["User"] = user;
            return session;
        }
    }
}
