/*
 * Workflow actions that each take an object array whose first two entries are converted to long
 * request and account ids. Two actions render a Crystal report and store it as a PDF attachment
 * through WFUtils.AnexaRelatorio. The five ProcessoCrime actions redirect the current HTTP
 * response to Default.aspx, keeping the existing query string and adding an opcao value from 0 to
 * 4. Every action logs failures through WFUtils.LogError and then rethrows them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace WFAccoes
{
	public class Accoes
	{
        /// <summary>
        /// parameters must hold at least two entries convertible to long; with fewer entries an
        /// IndexOutOfRangeException is raised, and a null entry converts to 0.
        /// </summary>
        public void AnexaCartaCacador(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                // A new report instance is created on each call, so no report state carries over
                // between requests.
                WFUtils.AnexaRelatorio(new VELRIVEXReports.rptEmiteCartaCacador(), "Carta de Caçador", IDPedido, IDAccount);

            }
            catch (Exception ex)
            {
                // The error is recorded before it is rethrown, so the caller still sees the
                // failure.
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }
        public void AnexaGuiaSubstituicao(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                WFUtils.AnexaRelatorio(new VELRIVEXReports.rptEmiteGuias(), "Guia Substituição", IDPedido, IDAccount);
             }
            catch (Exception ex)
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }

        public void ProcessoCrime_NaoTransitaJulgado(object[] parameters)
        {
            try
            {
                // The ids are converted before the redirect, so a malformed entry raises before
                // any navigation happens.
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                // Response.Redirect ends the response by throwing ThreadAbortException; the when
                // filter lets that exception pass unlogged, so only real failures are recorded.
                HttpContext.Current.Response.Redirect(ConstroiURL(0));

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }
        /// <summary>
        /// Redirects with opcao=1, using the same query string rebuilding and abort filtering as
        /// the opcao 0 action.
        /// </summary>
        public void ProcessoCrime_NaoCondenarPorCrime(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                HttpContext.Current.Response.Redirect(ConstroiURL(1));

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }
        /// <summary>
        /// Redirects with opcao=2.
        /// </summary>
        public void ProcessoCrime_CondenarPorCrime(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                HttpContext.Current.Response.Redirect(ConstroiURL(2));

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }
        /// <summary>
        /// Redirects with opcao=3.
        /// </summary>
        public void ProcessoCrime_CondenarPorCrimeE_CO(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                HttpContext.Current.Response.Redirect(ConstroiURL(3));

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }


        /// <summary>
        /// Redirects with opcao=4.
        /// </summary>
        public void ProcessoCrime_SuspensaoProvProcesso(object[] parameters)
        {
            try
            {
                long IDPedido = Convert.ToInt64(parameters[0]);
                long IDAccount = Convert.ToInt64(parameters[1]);

                HttpContext.Current.Response.Redirect(ConstroiURL(4));

            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                WFUtils.LogError(ex, HttpContext.Current);
                throw ex;
            }
        }


        /// <summary>
        /// Rebuilds the current request's query string on ~/Default.aspx, dropping any existing
        /// opcao key and appending the given one, so repeated actions never stack opcao values. The
        /// key comparison is case-sensitive, so a key spelled "Opcao" is kept.
        /// </summary>
        private string ConstroiURL(int opcao)
        {
            System.Text.StringBuilder retVal = new System.Text.StringBuilder("~/Default.aspx");

            for (int i = 0; i < HttpContext.Current.Request.QueryString.Count; i++)
            {
                if (HttpContext.Current.Request.QueryString.GetKey(i) != "opcao")
                {
                    // The first parameter appended gets '?' and every later one gets '&', judged
                    // by whether the builder already contains '?'.
                    if (retVal.ToString().IndexOf('?') < 0)
                        retVal.Append("?");
                    else
                        retVal.Append("&");
                    retVal.Append(HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString.GetKey(i)));
                    retVal.Append("=");
                    // Only the first value of a repeated key is kept; for example, ?a=1&a=2 yields
                    // a=1.
                    retVal.Append(HttpUtility.UrlEncode((string)HttpContext.Current.Request.QueryString.GetValues(i).GetValue(0)));

                }
            }
            // Example: a request with ?id=7&opcao=2 and opcao 3 gives ~/Default.aspx?id=7&opcao=3;
            // with no query string it gives ~/Default.aspx?opcao=3.
            retVal.Append((retVal.ToString().IndexOf('?') < 0 ? "?" : "&") + "opcao=" + opcao);

            return retVal.ToString();
        }
   
    }
}
