/*
 * Checks the site's entry and login routing through a browser-like client. It covers the redirect
 * of an anonymous home request to the authentication landing, the login messages, the fallback for
 * unknown controls and the redirect to login for screens that need a session user. TestSessao.aspx
 * sets that user up in the last test.
 */
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public class SiteTests
    {
        [Fact]
        public void A_new_session_lands_on_the_landing_screen()
        {
            // A bare client, not NewSession, so no session exists when the home screen is asked
            // for.
            SiteClient site = new SiteClient();
            site.Get("Layout.aspx?ctrl=~/Ctls/Home/Home.ascx");
            Assert.Contains("ctrl=~/Ctls/Autenticacao/Home.ascx", site.Address.ToString());
            Assert.Contains("Ctls/Autenticacao/LoginUser.ascx", site.Html);
            Assert.Contains("Ctls/Autenticacao/RegistoCandidato.ascx", site.Html);
        }

        [Fact]
        public void Login_asks_for_the_email_first()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx");
            // An empty email is refused before the password is checked.
            site.Post(new Dictionary<string, string> { { "txtLogin", "" }, { "txtPassword", "x" } }, "btnOK");
            Assert.Contains("O Email é obrigatorio!!!", site.Html);
        }

        [Fact]
        public void Login_stops_at_the_licence_check()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/Autenticacao/LoginUser.ascx");
            // The credentials are refused with the licence-check message, and the address stays on
            // the login control.
            site.Post(new Dictionary<string, string> { { "txtLogin", "candidato@teste.pt" }, { "txtPassword", "segredo" } }, "btnOK");
            Assert.Contains("Não foi possível efectuar o login", site.Html);
            Assert.Contains("LoginUser.ascx", site.Address.ToString());
        }

        [Fact]
        public void An_unknown_control_falls_back_to_em_construcao()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Registo.aspx?ctrl=~/Ctls/NaoExiste.ascx");
            Assert.Contains("Em Construção", site.Html);
            // A known control that needs a user renders without its edit field for this anonymous
            // session.
            site.Get("Registo.aspx?ctrl=~/Ctls/EditarDadosUtilizador.ascx");
            Assert.DoesNotContain("txtNome", site.Html);
        }

        [Fact]
        public void A_screen_behind_the_login_needs_the_session_user()
        {
            SiteClient site = SiteClient.NewSession();
            site.Get("Layout.aspx?ctrl=~/Ctls/PagamentosPendentes.ascx");
            Assert.Contains("Registo.aspx?ctrl=~/Ctls/Autenticacao/loginUser.ascx", site.Address.ToString());
            Assert.Contains("txtLogin", site.Html);

            // TestSessao sets entity 1 as session user. The same screen then opens in the layout
            // and shows that user's email.
            site.Get("TestSessao.aspx?ide=1&ctrl=~/Ctls/PagamentosPendentes.ascx");
            Assert.Contains("Layout.aspx", site.Address.ToString());
            Assert.Contains("candidato@teste.pt", site.Html);
        }
    }
}
