using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>
    /// A browser session against the started site (scripts/start.sh): keeps the cookies, follows
    /// redirects and posts WebForms forms back with their hidden fields.
    /// </summary>
    public class SiteClient
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
        private readonly HttpClient http;
        public string Html { get; private set; }
        public Uri Address { get; private set; }

        public SiteClient()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
            http.BaseAddress = new Uri(Url);
        }

        /// <summary>A new session: its first request lands on the landing screen (Global.asax).</summary>
        public static SiteClient NewSession()
        {
            SiteClient c = new SiteClient();
            c.Get("Registo.aspx");
            return c;
        }

        public string Get(string path)
        {
            return Read(http.GetAsync(path).Result);
        }

        /// <summary>
        /// Posts the current page's form: fields and the button are named by the end of their
        /// names (e.g. "txtLogin"), since the host pages prefix the ids of loaded controls.
        /// </summary>
        public string Post(IDictionary<string, string> fields, string button)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
                form[Attr(m.Value, "name")] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            foreach (var f in fields)
                form[Name(f.Key)] = f.Value;
            Match postBack = Regex.Match(Html, "__doPostBack\\('([^']*\\$" + button + ")'");
            if (postBack.Success)
                form["__EVENTTARGET"] = postBack.Groups[1].Value;
            else
                form[Name(button)] = "OK";
            return Read(http.PostAsync(Address, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>The full name of the form field whose name ends with the given id.</summary>
        public string Name(string id)
        {
            Match m = Regex.Match(Html, "name=\"([^\"]*\\$" + id + "|" + id + ")\"");
            if (!m.Success)
                throw new InvalidOperationException("No field " + id + " on " + Address);
            return m.Groups[1].Value;
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private string Read(HttpResponseMessage response)
        {
            Address = response.RequestMessage.RequestUri;
            Html = WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);
            return Html;
        }
    }
}
