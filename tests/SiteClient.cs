using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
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

        /// <summary>A new session primed by tests/Site/TestSessao.aspx with the query (ide, idu, account, ctrl).</summary>
        public static SiteClient NewSession(string sessao)
        {
            SiteClient c = NewSession();
            c.Get("TestSessao.aspx?" + sessao);
            return c;
        }

        public string Get(string path)
        {
            return Read(http.GetAsync(path).Result);
        }

        /// <summary>The bytes at the address (e.g. a PDF), leaving the page as it is.</summary>
        public byte[] Bytes(string path)
        {
            return http.GetByteArrayAsync(path).Result;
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

        /// <summary>
        /// Posts the whole form as a browser does (inputs, checked boxes, chosen options, text areas) as
        /// multipart/form-data, with a file when given (field id; a small PDF unless content is given).
        /// Fields are named by id or full name (one the page lacks is sent as named; null leaves it out).
        /// With an argument the button is the postback target (e.g. a grid with "Select$0").
        /// </summary>
        public string Post(IDictionary<string, string> fields, string button, string argument, string file = null, byte[] content = null)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
            {
                string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
                if (name != null && (type == "hidden" || type == "text" || (type == "checkbox" || type == "radio") && m.Value.Contains("checked")))
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]* name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!option.Success)
                    option = Regex.Match(m.Groups[2].Value, "<option[^>]* value=\"([^\"]*)\"");
                if (option.Success)
                    form[m.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]* name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (var f in fields ?? new Dictionary<string, string>())
            {
                Match field = Field(f.Key);
                string name = field.Success ? field.Groups[1].Value : f.Key;
                if (f.Value == null)
                    form.Remove(name);
                else
                    form[name] = f.Value;
            }
            if (argument != null)
            {
                Match target = Field(button);
                form["__EVENTTARGET"] = target.Success ? target.Groups[1].Value : Regex.Match(Html, "__doPostBack\\('([^']*\\$" + button + ")'").Groups[1].Value;
                form["__EVENTARGUMENT"] = argument;
            }
            else
                form[Name(button)] = "OK";
            var multipart = new MultipartFormDataContent();
            foreach (var f in form)
                multipart.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            if (file != null)
                multipart.Add(new ByteArrayContent(content ?? Encoding.ASCII.GetBytes("%PDF")), Name(file), "documento.pdf");
            return Read(http.PostAsync(Address, multipart).Result);
        }

        /// <summary>The full name of the form field whose name ends with the given id.</summary>
        public string Name(string id)
        {
            Match m = Field(id);
            if (!m.Success)
                throw new InvalidOperationException("No field " + id + " on " + Address);
            return m.Groups[1].Value;
        }

        private Match Field(string id)
        {
            return Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + "|" + Regex.Escape(id) + ")\"");
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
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
