/*
 * Covers exam enrolment for seeded entity 901, both through the enrolment screen and through the
 * library calls the screen makes. Preparar walks the screen in the order it needs: district, then
 * the first exam row, then the identity document, criminal record and medical certificate.
 * Pendente finds the newest enrolment in status 1 or 2 for an entity. Limpar cancels those until
 * none remains, so each test starts and ends with nothing pending for 901. InscreverEmProcesso
 * stores an enrolment the way the screen's save does and attaches it to the workflow, so tests get
 * a pending row without going through the screen.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>Exam enrolment, pending payments and the enrolment library calls.</summary>
    public class InscricoesTests
    {
        const string Ecra = "~/Ctls/PedidoInscricao.ascx";

        /// <summary>The enrolment screen of entity 901 with the first Lisbon session chosen and its three documents attached.</summary>
        static SiteClient Preparar()
        {
            SiteClient site = SiteClient.NewSession("ide=901&idu=901&ctrl=" + Ecra);
            // The district change posts back with the combo as event target, and the grid then
            // selects row 0 of its current page.
            site.Post(new Dictionary<string, string> { { "cbDistritoExame", "11" } }, "cbDistritoExame", "");
            site.Post(null, "GridViewExames", "Select$0");
            string hoje = DateTime.Today.ToString("yyyy-MM-dd");
            // The identity document is given a validity two years ahead and document type 2, and
            // each attach posts a file under the named upload input.
            site.Post(new Dictionary<string, string> { { "txtDataValidadeCC", DateTime.Today.AddYears(2).ToString("yyyy-MM-dd") }, { "cbDocumentosDocIdentificacao", "2" } }, "btnAnexarDocIdent", null, "FileDocumentosDocIdentificacao");
            // The criminal record and medical certificate are dated today; a record four months
            // old is refused, as a later test shows.
            site.Post(new Dictionary<string, string> { { "txtDataEmissaoRC", hoje } }, "btnAnexarRC", null, "FileRegistoCriminal");
            site.Post(new Dictionary<string, string> { { "txtDataEmissaoAM", hoje } }, "btnAnexarAM", null, "FileAtestadoMedico");
            return site;
        }

        static long Pendente(int idEntidade)
        {
            // MAX picks the newest open enrolment, and IFNULL turns "none" into 0, which ends the
            // loop in Limpar.
            return Convert.ToInt64(Database.Scalar("SELECT IFNULL(MAX(IDInscricao), 0) FROM Inscricoes WHERE IDEntidadeUtente = @p0 AND IDStatus IN (1, 2)", idEntidade));
        }

        /// <summary>Cancels what a test left pending for entity 901.</summary>
        static void Limpar()
        {
            long id;
            // Each cancellation must take the enrolment out of statuses 1 and 2; otherwise
            // Pendente returns the same id again.
            while ((id = Pendente(901)) > 0)
                Database.Procedure("GEC_UPDATE_AnulaInscricao", "@IDInscricao", id);
        }

        /// <summary>An enrolment of entity 901 in session 1 stored in-process, as the screen's save does, with its workflow request.</summary>
        static long InscreverEmProcesso()
        {
            InProcess.NewSession(901, 901);
            // The new enrolment is serialised to the XML shape that InsertInscricaoExameWithFiles
            // expects.
            string xml = ExameInscricao.ConvertInXml(ExameInscricao.getNewInscricao(1, 901, 1, 1, 901, null, DateTime.Now, null, true, 1, 4, 1));
            var ficheiro = new ObjectSaveFile { IdEntidade = 901, id = 2, fileName = "bi.pdf", tableName = "DocumentosIdentificacao", dataEmissao = DateTime.Today.AddYears(1), fileData = new byte[] { 1, 2 }, fileType = ".pdf" };
            // The list holds one file and one null entry; only one document row results (checked
            // in the first test), so the null entry adds nothing.
            string ficheiros = ListObjectSaveFile.ConvertInXml(new ListObjectSaveFile { lista = new List<ObjectSaveFile> { ficheiro, null } });
            long id = InscricoesFactory.InsertInscricaoExameWithFiles(901, xml, ficheiros);
            // The description given here is the one the tests use to find the WFPedido row for the
            // enrolment.
            WFlow.WF.AttatchToProcess("Inscrição Exame", id);
            return id;
        }

        [Fact]
        public void An_enrolment_stored_in_process_has_its_payment_order_and_a_second_one_is_refused()
        {
            Limpar();
            try
            {
                long id = InscreverEmProcesso();
                Assert.Equal(id, Pendente(901));
                Assert.Equal(1L, Convert.ToInt64(Database.Scalar("SELECT COUNT(*) FROM InscricoesDocumentos WHERE IDInscricao = @p0", id)));
                // The payment order of the enrolment totals 41.00 × 1.23 = 50.43.
                Assert.Equal(41.00m * 1.23m, (decimal)Database.Scalar("SELECT o.ValorTotal FROM OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao WHERE i.IDInscricao = @p0", id));
                // While one enrolment is pending, a second one for the same entity throws, and the
                // message starts with "100".
                Exception e = Assert.ThrowsAny<Exception>(() => InscreverEmProcesso());
                Assert.StartsWith("100", e.Message);
                Assert.True(InscricoesFactory.EliminarInscricao(id));
                Assert.Equal(0L, Pendente(901));
            }
            finally { Limpar(); }
        }

        [Fact]
        public void Sessions_sent_as_one_row_each_are_all_priced()
        {
            InProcess.NewSession(101, 101);
            // Each call wraps the given ItemsExame rows in a NewDataSet root before pricing them
            // for entity 101.
            Func<string, double> valor = linhas => InscricoesFactory.CalculaValorItems("<NewDataSet>" + linhas + "</NewDataSet>", 1, 101);
            string linha3 = "<ItemsExame><IDPlanoExame>3</IDPlanoExame></ItemsExame>", linha13 = "<ItemsExame><IDPlanoExame>13</IDPlanoExame></ItemsExame>";
            // One call with both rows must equal the two single-row prices added together, to 2
            // decimal places, so every row is priced and not just the first.
            Assert.Equal(valor(linha3) + valor(linha13), valor(linha3 + linha13), 2);
        }

        [Fact]
        public void A_pending_enrolment_is_cancelled_from_the_screen()
        {
            Limpar();
            try
            {
                long id = InscreverEmProcesso();
                SiteClient site = SiteClient.NewSession("ide=901&idu=901&ctrl=" + Ecra);
                Assert.Contains("Inscrições por validar", site.Html);
                Assert.Contains((string)Database.Scalar("SELECT RefInscricaoNum FROM Inscricoes WHERE IDInscricao = @p0", id), site.Html);

                // confirm_value "Sim" answers the screen's confirmation prompt; after this, the
                // enrolment is in status 4, its workflow step is "Cancelada", its payment order is
                // in status 3, and the exam grid offers "Seleccionar" again.
                site.Post(new Dictionary<string, string> { { "confirm_value", "Sim" } }, "btnCancelarInscricao", null);
                Assert.Equal(4, Convert.ToInt32(Database.Scalar("SELECT IDStatus FROM Inscricoes WHERE IDInscricao = @p0", id)));
                Assert.Equal("Cancelada", Database.Scalar("SELECT s.Descricao FROM WFPedido p JOIN WFTipoEntidade t ON t.IDTipoEntidade = p.IDTipoEntidade AND t.Descricao = 'Inscrição Exame' JOIN WFPasso s ON s.IDPasso = p.IDPassoActual WHERE p.IDEntidade = @p0", id));
                Assert.Equal(3, Convert.ToInt32(Database.Scalar("SELECT o.IDStatus FROM OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao WHERE i.IDInscricao = @p0", id)));
                Assert.Contains("Seleccionar", site.Html);
            }
            finally { Limpar(); }
        }

        [Fact]
        public void The_price_of_an_exam_chosen_on_page_2_is_its_own()
        {
            SiteClient site = SiteClient.NewSession("ide=901&idu=901&ctrl=" + Ecra);
            site.Post(new Dictionary<string, string> { { "cbDistritoExame", "11" } }, "cbDistritoExame", "");
            // Page 2 is opened before row 0 is selected, so the chosen exam is the first one on
            // that page.
            site.Post(null, "GridViewExames", "Page$2");
            site.Post(null, "GridViewExames", "Select$0");

            // The query repeats the grid's filter and order; with 10 exams per page, LIMIT 10, 1
            // takes the 11th one, which is row 0 of page 2.
            decimal preco = (decimal)Database.Scalar("SELECT INS_PrecoSessao(IDPlanoExame, 2) FROM PlanoExame WHERE IDDistrito = 11 AND Status = 1 AND IDTipoExame = 11 AND IDTipoProva = 1 AND DataHoraExame > NOW() ORDER BY DataHoraExame, IDPlanoExame LIMIT 10, 1");
            var pt = new System.Globalization.CultureInfo("pt-PT");
            // "###,###.00" in pt-PT with "€" appended turns a price of 41 into "41,00€"; the
            // amount to pay is the price × 1.23 rounded to 2 places, so 41 gives "50,43€".
            Assert.Equal(preco.ToString("###,###.00", pt) + "€", Regex.Match(site.Html, "lbltxtSubTotal\">([^<]*)<").Groups[1].Value);
            Assert.Equal(Math.Round(preco * 1.23m, 2).ToString("###,###.00", pt) + "€", Regex.Match(site.Html, "lblValorPagar\">([^<]*)<").Groups[1].Value);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void The_infraction_status_decides_whether_the_enrolment_is_saved(int codigo)
        {
            Limpar();
            try
            {
                // Case 2 adds an infraction process, numbered 900000000 plus the highest existing
                // id so it can't clash with another. Cases 3 and 4 add a card record in status 4
                // whose inhibition date is 30 days ahead (3) or yesterday (4).
                if (codigo == 2)
                    Database.Scalar("INSERT INTO INF_Processos (NumProcesso, IDAuto, IDTipoProcesso, IDEntidadeInfractora, DataInfraccao, IDEstado, DataEstado) SELECT 900000000 + IFNULL(MAX(IDProcesso), 0), 1, 1, 901, NOW(), 1, NOW() FROM INF_Processos");
                else
                    Database.Scalar("INSERT INTO CartasCacador (IDEntidade, IDStatus, DataInibicao) VALUES (901, 4, @p0)", DateTime.Today.AddDays(codigo == 3 ? 30 : -1));
                SiteClient site = Preparar();
                site.Post(null, "btnGuardarInscricao", null);
                if (codigo == 2)
                {
                    // With an infraction process, the save only emits the confirmation script and
                    // stores nothing; btnProsseguirInscricao then goes ahead and saves.
                    Assert.Contains("ConfirmaInscricaoComInfracao();", site.Html);
                    Assert.Equal(0L, Pendente(901));
                    site.Post(null, "btnProsseguirInscricao", null);
                }
                if (codigo == 3)
                    Assert.Contains("Existem Infrações que impedem a sua inscrição", site.Html);
                // Case 3 ends with nothing pending, and cases 2 and 4 with one pending enrolment.
                Assert.Equal(codigo != 3, Pendente(901) > 0);
            }
            finally
            {
                // Both tables are cleared for 901 whatever the case, since each case inserted into
                // only one of them.
                Database.Scalar("DELETE FROM INF_Processos WHERE IDEntidadeInfractora = 901");
                Database.Scalar("DELETE FROM CartasCacador WHERE IDEntidade = 901");
                Limpar();
            }
        }

        [Fact]
        public void Turning_the_exam_page_clears_the_chosen_exam()
        {
            Limpar();
            try
            {
                SiteClient site = Preparar();
                // Turning the page after a selection drops the chosen exam, so the save that
                // follows reports that no exam was chosen and stores nothing.
                site.Post(null, "GridViewExames", "Page$2");
                site.Post(null, "btnGuardarInscricao", null);
                Assert.Contains("Tem de selecionar o exame pretendido!", site.Html);
                Assert.Equal(0L, Pendente(901));
            }
            finally { Limpar(); }
        }

        [Fact]
        public void A_criminal_record_older_than_three_months_is_refused()
        {
            SiteClient site = SiteClient.NewSession("ide=901&idu=901&ctrl=" + Ecra);
            // An issue date four months back is refused, and the upload input is rendered again
            // for another try.
            site.Post(new Dictionary<string, string> { { "txtDataEmissaoRC", DateTime.Today.AddMonths(-4).ToString("yyyy-MM-dd") } }, "btnAnexarRC", null, "FileRegistoCriminal");
            Assert.Contains("Data do Registo Criminal Invalida!", site.Html);
            Assert.Contains("FileRegistoCriminal", site.Html);
            // A date that cannot be parsed gets the same refusal.
            site.Post(new Dictionary<string, string> { { "txtDataEmissaoRC", "31-31-2026" } }, "btnAnexarRC", null, "FileRegistoCriminal");
            Assert.Contains("Data do Registo Criminal Invalida!", site.Html);
        }

        [Fact]
        public void An_enrolment_with_documents_starts_its_workflow_and_its_payment_is_pending()
        {
            Limpar();
            try
            {
                SiteClient site = Preparar();
                site.Post(null, "btnGuardarInscricao", null);
                Assert.Contains("Operação efectuada com sucesso.", site.Html);

                long id = Pendente(901);
                Assert.True(id > 0);
                // All three attachments from Preparar are stored, each with a Ficheiro of length
                // 4.
                Assert.Equal(3L, Convert.ToInt64(Database.Scalar("SELECT COUNT(*) FROM InscricoesDocumentos WHERE IDInscricao = @p0 AND LENGTH(Ficheiro) = 4", id)));
                Assert.Equal(1L, Convert.ToInt64(Database.Scalar("SELECT COUNT(*) FROM WFPedido p JOIN WFTipoEntidade t ON t.IDTipoEntidade = p.IDTipoEntidade WHERE t.Descricao = 'Inscrição Exame' AND p.IDEntidade = @p0", id)));
                // Only a payment order in status 1 is read, so a null result here would mean the
                // payment is not pending.
                string referencia = (string)Database.Scalar("SELECT ReferenciaMB FROM OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao WHERE i.IDInscricao = @p0 AND o.IDStatus = 1", id);

                // The same session then opens the pending payments control, which must list that
                // payment reference.
                site.Get("Layout.aspx?ctrl=~/Ctls/PagamentosPendentes.ascx");
                Assert.Contains(referencia, site.Html);
            }
            finally { Limpar(); }
        }
    }
}
