using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>
    /// What the started program stored: rows read through the SQL Server stand-in, as the site
    /// reads them, and the mails written into the pickup folder of web.config.
    /// </summary>
    public static class Database
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("SITE_DB")
            ?? "Server=127.0.0.1,1433;Database=inscricoes;User ID=portal;Password=portal;Pooling=false;";
        public const string MailFolder = "/tmp/portal-inscricoes-mail";

        public static object Scalar(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static void Procedure(string name, string parameter, object value)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(name, conn) { CommandType = System.Data.CommandType.StoredProcedure })
            {
                cmd.Parameters.AddWithValue(parameter, value);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The body of the newest mail sent to the address (base64 bodies decoded).</summary>
        public static string LastMailTo(string address)
        {
            foreach (string file in Directory.GetFiles(MailFolder, "*.eml").OrderByDescending(File.GetLastWriteTimeUtc))
            {
                string text = File.ReadAllText(file);
                if (!text.Contains("<" + address + ">"))
                    continue;
                string body = text.Substring(text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4).Trim();
                return text.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(body)) : body;
            }
            return null;
        }

        /// <summary>The address of the link to the given control in a mail body.</summary>
        public static string Link(string body, string ctrl)
        {
            Match m = Regex.Match(body ?? "", "http\\S*Registo\\.aspx\\?ctrl=" + Regex.Escape(ctrl) + "&user=(\\w+)");
            Xunit.Assert.True(m.Success, "no link to " + ctrl + " in: " + body);
            return m.Value;
        }
    }
}
