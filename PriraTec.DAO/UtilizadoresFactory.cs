/*
 * Runs the account stored procedures through one helper, Executa. It takes the DbConnection kept
 * in the session under "conn", opens it for a single command and closes it again in finally, so
 * every call in a request reuses that connection but it is only open during one. Sign-up and
 * password reset each create a random token, store it through their procedure and then mail a link
 * built by Ligacao whose user parameter carries that token. FinalizaRegistoCandidato and
 * getUserMail later receive that same value back. The other methods send ids or already-encrypted
 * passwords and read back either nothing or a scalar.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using VELRIVEXUtils;

namespace PriraTec.DAO
{
    /// <summary>
    /// Candidate accounts of the portal: provisional sign-up and its completion, password reset and
    /// change, and the user's own data. Sign-up and reset send their mail with the link the screens read.
    /// </summary>
    public class UtilizadoresFactory
    {
        /// <summary>
        /// Requires a closed DbConnection in Session["conn"]; opening a connection that is already
        /// open throws, so these calls can't be nested. With escalar true the first column of the
        /// first row is returned (null when there are no rows); otherwise the command is run for
        /// its effects and null is returned.
        /// </summary>
        private static object Executa(string procedimento, bool escalar, params DbParameter[] parametros)
        {
            DbConnection conn = (DbConnection)HttpContext.Current.Session["conn"];
            try
            {
                conn.Open();
                DbCommand command = UtilsDB.GetCommand(conn, procedimento);
                command.Parameters.AddRange(parametros);
                if (escalar)
                    return command.ExecuteScalar();
                command.ExecuteNonQuery();
                return null;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Joins the current request's scheme, host and port with the application-root path of
        /// Registo.aspx, then appends ctrl and user as given, so the mailed link reaches the same
        /// site and application folder that served the request.
        /// </summary>
        private static string Ligacao(string ctrl, string token)
        {
            HttpRequest request = HttpContext.Current.Request;
            return request.Url.GetLeftPart(UriPartial.Authority) + VirtualPathUtility.ToAbsolute("~/Registo.aspx")
                + "?ctrl=" + ctrl + "&user=" + token;
        }

        public static void InsereUserProvisorio(int idGrupo, string nome, string password, string passwordSemCifra, string email)
        {
            // Format "N" gives 32 hex digits without hyphens, so the token can go into the query
            // string without escaping.
            string token = Guid.NewGuid().ToString("N");
            // The row is inserted before the mail is built; if the procedure throws, no mail is
            // sent. The password parameter is what gets stored, while the mail text uses
            // passwordSemCifra.
            Executa("EX_InsereUserProvisorio", false,
                UtilsDB.GetParameter(DbType.Int32, "@IDGrupo", idGrupo),
                UtilsDB.GetParameter(DbType.String, "@Nome", nome),
                UtilsDB.GetParameter(DbType.String, "@Password", password),
                UtilsDB.GetParameter(DbType.String, "@Email", email),
                UtilsDB.GetParameter(DbType.String, "@Token", token));

            Utilidades.SendMail(email, nome, "Registo no Portal Inscrições",
                "Caro(a) " + nome + ",\n\nO seu registo foi criado com o utilizador " + email + " e a password " + passwordSemCifra + ".\n" +
                "Para finalizar o registo siga a ligação:\n" + Ligacao("~/Ctls/Home/FinalizaRegisto.ascx", token) + "\n");
        }

        public static void FinalizaRegistoCandidato(string user)
        {
            // user is the token carried by the link's user parameter, not an account name.
            Executa("EX_FinalizaRegistoCandidato", false, UtilsDB.GetParameter(DbType.String, "@Token", user));
        }

        public static void ResetPassword(string mail)
        {
            string token = Guid.NewGuid().ToString("N");
            Executa("EX_ResetPassword", false,
                UtilsDB.GetParameter(DbType.String, "@Email", mail),
                UtilsDB.GetParameter(DbType.String, "@Token", token));

            Utilidades.SendMail(mail, mail, "Pedido de nova password",
                "Foi pedida uma nova password para o utilizador " + mail + ".\n" +
                "Para a definir siga a ligação:\n" + Ligacao("~/Ctls/Autenticacao/AlterarPassword.ascx", token) + "\n");
        }

        public static string getUserMail(string protectedMail)
        {
            // Convert.ToString turns a null result into an empty string, so an unknown token
            // yields "" rather than null.
            return Convert.ToString(Executa("EX_GetUserMail", true, UtilsDB.GetParameter(DbType.String, "@Token", protectedMail)));
        }

        /// <summary>
        /// Estado "Reset" (from the mailed link) sets the new password without the old one.
        /// </summary>
        public static void AlterarPassword(string oldPassword, string newPassword, string newPasswordSemCifra, string mail, string estado)
        {
            // Nothing is returned, so a failure only shows up as an exception from the procedure.
            Executa("EX_AlterarPassword", false,
                UtilsDB.GetParameter(DbType.String, "@OldPassword", oldPassword),
                UtilsDB.GetParameter(DbType.String, "@NewPassword", newPassword),
                UtilsDB.GetParameter(DbType.String, "@Email", mail),
                UtilsDB.GetParameter(DbType.String, "@Estado", estado));
        }

        public static bool AlterarPassword(long idUser, string password)
        {
            // True when the procedure's scalar is above zero; a null result converts to 0 and so
            // gives false.
            return Convert.ToInt32(Executa("EX_AlterarPasswordUser", true,
                UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idUser),
                UtilsDB.GetParameter(DbType.String, "@Password", password))) > 0;
        }

        public static bool UpdateUser(long idUser, string login, string nome, string email)
        {
            // Same result rule as the password overload above: the scalar must be greater than
            // zero.
            return Convert.ToInt32(Executa("EX_UpdateUser", true,
                UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idUser),
                UtilsDB.GetParameter(DbType.String, "@Login", login),
                UtilsDB.GetParameter(DbType.String, "@Nome", nome),
                UtilsDB.GetParameter(DbType.String, "@Email", email))) > 0;
        }
    }
}
