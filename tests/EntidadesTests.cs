/*
 * Drives the entity screens over HTTP through SiteClient sessions, opened with ide, idu and ctrl
 * query values, and calls the entity and account libraries in process after InProcess.NewSession.
 * The data change screen only opens inside a request, so NovoRequerimento saves one before
 * AlteracaoDados loads TestEntidades.aspx for it. Alterar then posts a field's checkbox first and
 * the value with the save button second. NovaConta inserts a fresh account per test, so name, mail
 * and password changes never touch seeded accounts. Checks read messages from the page HTML and
 * query tables with Database.Scalar; tests that change seeded entities restore them in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The entity card, the user's own data and the entity data change over HTTP, and the entity
    /// and account libraries in-process, on the seeded entities 101 (with a
    /// second document number and dates) and 102 (without).
    /// </summary>
    public class EntidadesTests
    {
        private static SiteClient Ecra(int ide, long idu, string ctrl)
        {
            // For example, Ecra(102, 5, "~/Ctls/X.ascx") opens "ide=102&idu=5&ctrl=~/Ctls/X.ascx";
            // the entity and the user may differ, as the account tests show.
            return SiteClient.NewSession("ide=" + ide + "&idu=" + idu + "&ctrl=" + ctrl);
        }

        /// <summary>A new candidate account (the tests change its name, mail and password).</summary>
        private static long NovaConta()
        {
            // Ten hex digits of a new Guid keep the account unique; the same string is used as
            // both Account and Email.
            string conta = "ent" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@teste.pt";
            Database.Scalar("INSERT INTO AdminAccount (Account, Description, Email, IsGroup) VALUES (@p0, 'Conta de Teste', @p0, 0)", conta);
            return Convert.ToInt64(Database.Scalar("SELECT IDAccount FROM AdminAccount WHERE Account = @p0", conta));
        }

        /// <summary>The data change screen of the entity, inside a request of that entity (TestEntidades.aspx).</summary>
        private static SiteClient AlteracaoDados(int ide, long idr)
        {
            // The session is opened as the entity itself on the home control, and then the request
            // page is loaded with the request id and entity id.
            SiteClient site = Ecra(ide, ide, "~/Ctls/Home/Home.ascx");
            site.Get("TestEntidades.aspx?idr=" + idr + "&ide=" + ide);
            return site;
        }

        /// <summary>A request of the entity saved as the request screen saves it; the data change screen is opened inside it.</summary>
        private static long NovoRequerimento(int ide)
        {
            InProcess.NewSession(ide, ide);
            // The request is saved with an empty document list and an empty last argument; Save's
            // return value is the request id used to scope the snapshot rows.
            return ModelRequerimento.Save(new ModelRequerimento { IdEntidade = ide, IdTipoRequerimento = 1, IdProduto = 1, ValorLiquidar = 30m, Observacoes = "Alteração de dados." },
                new ListDocumentosRequerimento(), "");
        }

        private static string Alterar(SiteClient site, string caixa, string campo, string valor)
        {
            // The first post only ticks the checkbox, with the checkbox as the event target, so
            // that the page posts back with that field enabled.
            site.Post(new Dictionary<string, string> { { caixa, "on" } }, caixa);
            // The box must stay "on" in the second post together with the new value, and BtnSave
            // submits both; the returned HTML is that of the save response.
            return site.Post(new Dictionary<string, string> { { caixa, "on" }, { campo, valor } }, "BtnSave");
        }

        [Fact]
        public void Card_shows_the_entity_name_NIF_and_document()
        {
            string html = Ecra(101, 101, "~/Ctls/Home/Home.ascx").Html;
            Assert.Contains("Manuel Joaquim Ferreira", html);
            Assert.Contains("123456789", html);
            // Entity 101 has a second document number, so the card must show it next to the NIF.
            Assert.Contains("102345674", html);
            Assert.Contains("1400-206 LISBOA", html);
        }

        [Fact]
        public void Card_of_an_entity_without_second_number_or_dates_leaves_them_empty()
        {
            string html = Ecra(102, 102, "~/Ctls/Home/Home.ascx").Html;
            Assert.Contains("Ana Sofia Martins", html);
            Assert.Contains("13579246", html);
            // Entity 102 has no second number or dates, so neither the suffixed document form nor
            // the date fragment may appear.
            Assert.DoesNotContain("13579246-1", html);
            Assert.DoesNotContain("/0001", html);
        }

        [Fact]
        public void Edit_user_data_saves_name_mail_and_the_password_cipher()
        {
            long conta = NovaConta();
            SiteClient site = Ecra(102, conta, "~/Ctls/EditarDadosUtilizador.ascx");
            Assert.Contains("Conta de Teste", site.Html);

            string mail = "alterado" + conta + "@teste.pt";
            // Name and mail are saved through btnGravar2, and the password through btnGravar; each
            // test posts only the fields of the form it submits.
            site.Post(new Dictionary<string, string> { { "txtNome", "Nome Alterado" }, { "txtEMail", mail } }, "btnGravar2");
            Assert.Contains("Actualização do utilizador realizada com sucesso!", site.Html);
            Assert.Equal("Nome Alterado", Database.Scalar("SELECT Description FROM AdminAccount WHERE IDAccount = @p0", conta));
            Assert.Equal(mail, Database.Scalar("SELECT Email FROM AdminAccount WHERE IDAccount = @p0", conta));

            site.Post(new Dictionary<string, string> { { "txtPassword", "Nova#2026" }, { "txtPassword2", "Nova#2026" } }, "btnGravar");
            Assert.Contains("Actualização de Password efectuada com sucesso!", site.Html);
            // The stored value is compared with the same LorsaNiaSecEncryptTripleDES call on the
            // plain text, so the check only holds while that function gives the same output for
            // the same input.
            Assert.Equal(Utilidades.Main.LorsaNiaSecEncryptTripleDES("Nova#2026"),
                         Database.Scalar("SELECT Password FROM AdminAccount WHERE IDAccount = @p0", conta));
        }

        [Fact]
        public void Edit_user_data_rejects_a_password_mismatch()
        {
            long conta = NovaConta();
            SiteClient site = Ecra(102, conta, "~/Ctls/EditarDadosUtilizador.ascx");
            site.Post(new Dictionary<string, string> { { "txtPassword", "Uma#2026" }, { "txtPassword2", "Outra#2026" } }, "btnGravar");
            Assert.Contains("O campo \"Confirmar Password\" não coincide com o campo \"Nova Password\".", site.Html);
            // The mismatch is refused before anything is written, so Password still holds the
            // value NovaConta left.
            Assert.Equal("", Database.Scalar("SELECT Password FROM AdminAccount WHERE IDAccount = @p0", conta));
        }

        [Fact]
        public void Edit_user_data_requires_name_and_mail()
        {
            long conta = NovaConta();
            SiteClient site = Ecra(102, conta, "~/Ctls/EditarDadosUtilizador.ascx");
            // An empty name is refused; the second post fills the name back in but blanks the
            // mail, and the final check shows that neither post changed Description.
            site.Post(new Dictionary<string, string> { { "txtNome", "" } }, "btnGravar2");
            Assert.Contains("O campo \"Nome de Utilizador\" é de preenchimento obrigatório.", site.Html);
            site.Post(new Dictionary<string, string> { { "txtNome", "Conta de Teste" }, { "txtEMail", "" } }, "btnGravar2");
            Assert.Contains("O campo \"E-Mail\" é de preenchimento obrigatório.", site.Html);
            Assert.Equal("Conta de Teste", Database.Scalar("SELECT Description FROM AdminAccount WHERE IDAccount = @p0", conta));
        }

        [Fact]
        public void Entity_data_change_is_saved_as_the_request_snapshot()
        {
            long idr = NovoRequerimento(102);
            SiteClient site = AlteracaoDados(102, idr);
            Assert.Contains("Ana Sofia Martins", site.Html);
            Assert.Contains("4200-001", site.Html);

            try
            {
                // Only the name box is ticked, so only the name is sent for change.
                Alterar(site, "ckNome", "txtNome", "Ana Sofia Martins Costa");
                Assert.Contains("Ana Sofia Martins Costa", site.Html);
                // The new name goes to EntidadesAlteracaoDados, keyed by request and entity, while
                // the Entidades row keeps its old name; the change is a snapshot attached to the
                // request.
                Assert.Equal("Ana Sofia Martins Costa", Database.Scalar(
                    "SELECT NomeEntidade FROM EntidadesAlteracaoDados WHERE IdRequerimento = @p0 AND IdEntidade = 102", idr));
                Assert.Equal("Ana Sofia Martins", Database.Scalar("SELECT NomeEntidade FROM Entidades WHERE IDEntidade = 102"));
            }
            finally
            {
                // Only the snapshot is removed; the request saved by NovoRequerimento stays.
                Database.Scalar("DELETE FROM EntidadesAlteracaoDados WHERE IdRequerimento = @p0", idr);
            }
        }

        [Fact]
        public void Entity_data_change_rejects_an_invalid_NIF()
        {
            SiteClient site = AlteracaoDados(101, NovoRequerimento(101));
            // 123456780 fails the NIF check, so the screen reports a wrong contributor number.
            Alterar(site, "ckNIF", "txtNIF", "123456780");
            Assert.Contains("ERRO: Número contribuinte errado", site.Html);
        }

        [Fact]
        public void Entity_data_change_rejects_a_NIF_held_by_another_entity()
        {
            SiteClient site = AlteracaoDados(101, NovoRequerimento(101));
            // 234567899 is the NIF that entity 102 holds (checked below through EX_LoadDados), so
            // entity 101 cannot take it.
            Alterar(site, "ckNIF", "txtNIF", "234567899");
            Assert.Contains("ERRO: Esse número de contribuinte já se encontra associado", site.Html);
        }

        [Fact]
        public void Entity_data_change_rejects_a_postal_code_that_does_not_exist()
        {
            SiteClient site = AlteracaoDados(101, NovoRequerimento(101));
            Alterar(site, "ckCodigoPostal", "txtCodigoPostal", "9999-999");
            Assert.Contains("Código Postal não encontrado!", site.Html);
            // The missing code must block the save, so no success text may appear.
            Assert.DoesNotContain("SUCESSO", site.Html);
        }

        [Fact]
        public void Postal_code_lookup_fills_the_place_and_the_divisions()
        {
            SiteClient site = AlteracaoDados(102, NovoRequerimento(102));
            site.Post(new Dictionary<string, string> { { "ckCodigoPostal", "on" } }, "ckCodigoPostal");
            // The lookup button fills the place box and selects the matching division in the
            // drop-down, which the two regular expressions read from the rendered tags.
            site.Post(new Dictionary<string, string> { { "ckCodigoPostal", "on" }, { "txtCodigoPostal", "1400-206" } }, "btnVerLugarCP");
            Assert.Matches("value=\"LISBOA\"[^>]*txtLugarCP", site.Html);
            Assert.Matches("selected=\"selected\" value=\"110607\"", site.Html);
        }

        [Fact]
        public void Identification_update_keeps_the_change_reason()
        {
            InProcess.NewSession(102);
            Entidade entidade = Entidade.EX_LoadDados(102);
            Assert.Equal("234567899", entidade.dados_entidade.NContribuinte);
            // A missing second number loads as -1 and a missing birth date as null.
            Assert.Equal(-1, entidade.dados_entidade.NDoc2);
            Assert.Null(entidade.dados_entidade.DataNascimento);
            try
            {
                entidade.dados_entidade.LocalEmissao = "Porto";
                // The third argument is the change reason; it is read back from the newest history
                // row of the entity (highest IDHistorico).
                Entidade.ActualizaIdentificacao(102, entidade.dados_entidade, 3);
                Assert.Equal("Porto", Database.Scalar("SELECT LocalEmissaoDI FROM Entidades WHERE IDEntidade = 102"));
                Assert.Equal(3, Convert.ToInt32(Database.Scalar(
                    "SELECT IdMotivoAlteracao FROM EntidadesHistorico WHERE IDEntidade = 102 ORDER BY IDHistorico DESC LIMIT 1")));
            }
            finally
            {
                // Restores the seeded empty value so that later runs see the same entity.
                Database.Scalar("UPDATE Entidades SET LocalEmissaoDI = NULL WHERE IDEntidade = 102");
            }
        }

        [Fact]
        public void Portuguese_address_updates_send_the_postal_code_and_parish()
        {
            InProcess.NewSession(102);
            Entidade entidade = Entidade.EX_LoadDados(102);
            Assert.Equal(1, entidade.dados_entidade.IDPaisMoradaP);
            try
            {
                entidade.dados_entidade.MoradaP = "Rua de Faro, 1";
                entidade.dados_entidade.CPostalP = "8000-001";
                entidade.dados_entidade.IDFreguesiaP = 80501;
                // Traced through the assertion below: both addresses carry CPostal "8000-001", and
                // both store IDCodigoPostal 8, even though IDCodigoPostalA = 7 was passed; the
                // stored code id follows the postal code text. The parish 80501 lands in IDDA and
                // IDDA2.
                Entidade.ActualizaMoradaResidencia(102, entidade.dados_entidade);
                Entidade.ActualizaMoradaContactos(102, new Entidade.Contactos { IDPaisMoradaA = 1, MoradaA = "Rua de Faro, 2", CPostalA = "8000-001", IDFreguesiaA = 80501, IDCodigoPostalA = 7 });
                Assert.Equal("Rua de Faro, 1|8|80501|Rua de Faro, 2|8|80501", Database.Scalar(
                    "SELECT CONCAT_WS('|', MoradaP, IDCodigoPostalP, IDDA, MoradaA, IDCodigoPostalA, IDDA2) FROM Entidades WHERE IDEntidade = 102"));
            }
            finally
            {
                // Puts back the seeded residence address and clears every contact-address column
                // that the test filled.
                Database.Scalar("UPDATE Entidades SET MoradaP = 'Rua de Santa Catarina, 45', CPostalP = NULL, IDCodigoPostalP = 7, IDDA = 131203, " +
                    "MoradaA = NULL, CPostalA = NULL, IDCodigoPostalA = NULL, IDPaisMoradaA = NULL, IDDA2 = NULL WHERE IDEntidade = 102");
            }
        }

        [Fact]
        public void Document_checks_leave_out_the_entity_itself_and_match_the_check_digit()
        {
            InProcess.NewSession(101);
            // The last argument is the entity to check for: the same number and check digit give 0
            // for entity 101 and 1 for entity 102, so the holder's own row is not counted.
            Assert.Equal(0, EntidadesActualizacaoFactory.GetValidadeEntidade(1, "10234567", "4", 101));
            Assert.Equal(1, EntidadesActualizacaoFactory.GetValidadeEntidade(1, "10234567", "4", 102));
            Assert.Equal(0, EntidadesActualizacaoFactory.VerificaExisteEntidade(101, 1, "10234567", "4").Rows.Count);
            // With check digit "5" no row is found, and with "4" one is; the digit must match as
            // well as the number.
            Assert.Equal(0, EntidadesActualizacaoFactory.VerificaExisteEntidade(102, 1, "10234567", "5").Rows.Count);
            Assert.Equal(1, EntidadesActualizacaoFactory.VerificaExisteEntidade(102, 1, "10234567", "4").Rows.Count);
        }

        [Fact]
        public void Extra_permissions_are_saved_and_read_as_column_flags()
        {
            long conta = NovaConta();
            InProcess.NewSession(102);
            // A fresh account has no extra permissions, so the out-of-date flag starts false.
            Assert.False(AdminAccountExtrasFactory.GetPermissoesForaData(conta));
            // The table maps a permission name to its value, and GetPermissoesUser returns the
            // flags keyed by that same name.
            AdminAccountExtrasFactory.ActualizarPermissoesExtra(conta, new Hashtable { { "PermissaoForaData", true } });
            Hashtable permissoes = AdminAccountExtrasFactory.GetPermissoesUser(conta);
            Assert.Equal(true, permissoes["PermissaoForaData"]);
            Assert.True(AdminAccountExtrasFactory.GetPermissoesForaData(conta));
        }
    }
}
