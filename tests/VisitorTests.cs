/*
 * Runs the visitor account flows end to end: sign-up, finishing the registration, password reset
 * and password change. It reads stored accounts, mailed links and tokens back from the database.
 * Each test takes a fresh random address from NewEmail, so runs don't collide with accounts left
 * earlier. SignUp posts the registration form. SignUpFinished then calls the finishing procedure
 * with the token from the mailed link, giving an account that the reset and change screens accept.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    /// <summary>The visitor screens end to end on the started program, its stand-in and MariaDB.</summary>
    public class VisitorTests
    {
        private static string NewEmail()
        {
            // Ten hex digits of a new GUID make the address unique per call.
            return "cand" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@teste.pt";
        }

        private static SiteClient SignUp(string email, string password)
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/RegistoCandidato.ascx");
            site.Post(new Dictionary<string, string> {
                { "TextNomeCand", "Ana Candidata" }, { "txtEmailCand", email },
                { "txtPasswordCand", password }, { "txtPasswordCandConfirm", password } }, "btnGravarRegisto");
            return site;
        }

        /// <summary>A sign-up finished by the test itself: the finishing screen stops at the licence check.</summary>
        private static void SignUpFinished(string email, string password)
        {
            SignUp(email, password);
            // The token is the text after the link's last '=', matching the &user= ending that the
            // sign-up test checks.
            string finish = Database.Link(Database.LastMailTo(email), "~/Ctls/Home/FinalizaRegisto.ascx");
            // Calls the finishing procedure directly, because opening the link stops at the
            // licence check, as shown below.
            Database.Procedure("EX_FinalizaRegistoCandidato", "@Token", finish.Substring(finish.LastIndexOf('=') + 1));
        }

        private static string StoredPassword(string email)
        {
            // The stored value is the encrypted password, compared below with the encrypt
            // routine's output.
            return (string)Database.Scalar("SELECT Password FROM AdminAccount WHERE Account = @p0", email);
        }

        [Fact]
        public void Help_popup_shows_the_text_stored_for_the_screen_title()
        {
            // Help text is keyed by the screen title. The Tipo argument carries the same title
            // URL-encoded.
            string stored = (string)Database.Scalar("SELECT HelperHTML FROM Helper WHERE HelperName = @p0", "Registo Candidato");
            SiteClient site = SiteClient.NewSession();
            site.Get("Ctls/PopupLoader.aspx?ctrl=~/ctls/Help.ascx&Tipo=Registo%20Candidato");
            Assert.Contains(stored, site.Html);
        }

        [Fact]
        public void Sign_up_stores_the_provisional_account_and_mails_the_finishing_link()
        {
            string email = NewEmail();
            SiteClient site = SignUp(email, "Caça#2026");

            Assert.Contains("Registo Criado.", site.Html);
            // The stored password must equal the encrypt routine's output for the same text.
            Assert.Equal(Utilidades.Main.LorsaNiaSecEncryptTripleDES("Caça#2026"), StoredPassword(email));
            // The account stays disabled until the registration is finished.
            Assert.Equal(true, Convert.ToBoolean(Database.Scalar("SELECT Desactivado FROM AdminAccount WHERE Account = @p0", email)));
            string link = Database.Link(Database.LastMailTo(email), "~/Ctls/Home/FinalizaRegisto.ascx");
            // The provisional token is found through the account row of this email.
            string token = (string)Database.Scalar("SELECT r.Token FROM RegistoProvisorio r JOIN AdminAccount a ON a.IDAccount = r.IDAccount WHERE a.Account = @p0", email);
            Assert.EndsWith("&user=" + token, link);
        }

        [Fact]
        public void Finishing_link_stops_at_the_licence_check()
        {
            string email = NewEmail();
            SiteClient site = SignUp(email, "Caça#2026");
            // Opening the finishing link refuses the request and leaves the account disabled.
            site.Get(Database.Link(Database.LastMailTo(email), "~/Ctls/Home/FinalizaRegisto.ascx"));
            Assert.Contains("Uso não autorizado dos componentes", site.Html);
            Assert.Equal(true, Convert.ToBoolean(Database.Scalar("SELECT Desactivado FROM AdminAccount WHERE Account = @p0", email)));
        }

        [Fact]
        public void Sign_up_checks_that_the_passwords_match()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/RegistoCandidato.ascx");
            site.Post(new Dictionary<string, string> {
                { "TextNomeCand", "Ana" }, { "txtEmailCand", NewEmail() },
                { "txtPasswordCand", "a1" }, { "txtPasswordCandConfirm", "a2" } }, "btnGravarRegisto");
            // The mismatch message comes from the form, with no account created for the random
            // address.
            Assert.Contains("A Password inserida não é igual á da Confirmação!", site.Html);
        }

        [Fact]
        public void Reset_request_for_an_unknown_email_shows_the_procedure_error()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/ResetPassword.ascx");
            // A random address has no account, so the procedure's error text is shown.
            site.Post(new Dictionary<string, string> { { "TxtBoxMail", NewEmail() } }, "btnOK");
            Assert.Contains("ERRO: Não existe nenhuma conta activa com este e-mail.", site.Html);
        }

        [Fact]
        public void Reset_link_lets_the_candidate_choose_a_new_password()
        {
            string email = NewEmail();
            // Only a finished account is used here, so the reset request goes through.
            SignUpFinished(email, "Antiga#1");

            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/ResetPassword.ascx");
            site.Post(new Dictionary<string, string> { { "TxtBoxMail", email } }, "btnOK");
            Assert.Contains("Reset de Password efectuado com Sucesso", site.Html);

            // The mailed link, opened in a browser with no session yet, shows its screen at once.
            string link = Database.Link(Database.LastMailTo(email), "~/Ctls/Autenticacao/AlterarPassword.ascx");
            // A new client with no session, as a browser opening the mailed link would be.
            site = new SiteClient();
            site.Get(link);
            Assert.Contains("AlterarPassword.ascx", site.Address.ToString());
            // The screen fills in the email taken from the link.
            Assert.Contains("value=\"" + email + "\"", site.Html);
            site.Post(new Dictionary<string, string> { { "TxtBoxNewPass", "Nova#2" }, { "TxtBoxNewPassConfirm", "Nova#2" } }, "btnOK");
            Assert.Contains("Alteração de Password efectuada com Sucesso.", site.Html);
            // The stored password now matches the encrypted new one.
            Assert.Equal(Utilidades.Main.LorsaNiaSecEncryptTripleDES("Nova#2"), StoredPassword(email));

            // The link serves once: opened again (as the screen's timer does), the screen shows but refuses a second change.
            site.Get(link);
            site.Post(new Dictionary<string, string> { { "TxtBoxNewPass", "Outra#3" }, { "TxtBoxNewPassConfirm", "Outra#3" } }, "btnOK");
            Assert.Contains("ERRO: Não existe nenhum pedido de nova password pendente para este e-mail.", site.Html);
        }

        [Fact]
        public void Change_password_refuses_a_wrong_old_password()
        {
            string email = NewEmail();
            // Sets up a finished account with a known password.
            SignUpFinished(email, "Certa#1");

            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/AlterarPassword.ascx");
            site.Post(new Dictionary<string, string> {
                { "TxtBoxMail", email }, { "TxtBoxOldPass", "Errada#1" },
                { "TxtBoxNewPass", "Nova#3" }, { "TxtBoxNewPassConfirm", "Nova#3" } }, "btnOK");
            Assert.Contains("ERRO: A password antiga está errada.", site.Html);
            // The refused change leaves the stored password as it was.
            Assert.Equal(Utilidades.Main.LorsaNiaSecEncryptTripleDES("Certa#1"), StoredPassword(email));
        }
    }
}
