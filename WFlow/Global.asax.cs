using System;
using System.Web;

namespace ASP
{
    public class Global : HttpApplication
    {
        private void Application_Start(object sender, EventArgs e)
        {
        }

        private void Application_End(object sender, EventArgs e)
        {
        }

        private void Application_Error(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on each new session's first request, so whatever page a new visitor asks for, they
        /// land on the registration page's sign-in home control; a mailed link (sign-up finishing or
        /// password change, with its user token) opens its own screen.
        /// </summary>
        private void Session_Start(object sender, EventArgs e)
        {
            string ctrl = Request.QueryString["ctrl"] ?? "";
            if (Request.QueryString["user"] == null || !(ctrl.EndsWith("/FinalizaRegisto.ascx") || ctrl.EndsWith("/AlterarPassword.ascx")))
                Response.Redirect("~/Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx");
        }

        private void Session_End(object sender, EventArgs e)
        {
        }
    }
}
