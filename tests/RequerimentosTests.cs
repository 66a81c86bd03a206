/*
 * Drives the new licence-request screen through a browser-like client, and calls the data classes
 * directly for licence lookups, licence states, fees and saved requests. Every screen test starts
 * from NovoRequerimento, which opens a session for an entity and posts the chosen reason. Id then
 * turns a document's label on the page into the posted name of a field in that document's row, and
 * Anexar uses it to upload a file. The in-process tests open a session for the entity and assert
 * on the values and tables returned. The licence-state test puts the seeded licence row back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Licence requests (the new request and its print) and hunting licences. Seeds:
    /// Manuel (entity 101) holds licence 1105400, in its last 12 months; Ana (entity 102) has none.
    /// </summary>
    public class RequerimentosTests
    {
        /// <summary>
        /// Control path sent in the ctrl query argument, so the layout page loads the new-request
        /// control.
        /// </summary>
        private const string Novo = "~/Ctls/Requerimentos/RequerimentoNovo.ascx";

        [Fact]
        public void A_request_with_documents_is_saved_mailed_and_printed()
        {
            // Reason 1 for the entity with no licence; the page then shows its fee.
            SiteClient site = NovoRequerimento(102, "1");
            Assert.Contains("30,00 €", site.Html);
            Anexar(site, "Documento de identificação", null, "primeira versão");
            // Posting this row's checkbox empty, with the checkbox as event target, drops the
            // first upload. The later checks that three documents are stored and that the identity
            // file holds the second text depend on this step.
            string caixa = Id(site, "Documento de identificação", "ckfileUpload");
            site.Post(new Dictionary<string, string> { { caixa, null } }, caixa, "");
            Anexar(site, "Documento de identificação", null, "segunda versão");
            // Dates three and thirty days back are accepted. The refusal test below shows that
            // future or old dates stop the upload.
            Anexar(site, "Atestado médico", DateTime.Today.AddDays(-3), "atestado");
            Anexar(site, "Certificado de aprovação em exame", DateTime.Today.AddDays(-30), "certificado");
            site.Post(new Dictionary<string, string> { { "txtObservacoes", "Primeira carta." } }, "btnFinalizar", null);
            Assert.Contains("Requerimento Gravado com Sucesso", site.Html);

            // MAX picks the newest matching request, because earlier runs can leave rows for
            // entity 102 with the same observations.
            long id = Convert.ToInt64(Database.Scalar("SELECT MAX(IDRequerimento) FROM Requerimentos WHERE IDEntidade = 102 AND Observacoes = 'Primeira carta.'"));
            // Three rows and not four: the cleared first version of the identity document must not
            // be stored.
            Assert.Equal(3L, Convert.ToInt64(Database.Scalar("SELECT COUNT(*) FROM RequerimentoDocumentos WHERE IDRequerimento = @p0", id)));
            Assert.Equal("segunda versão", Encoding.UTF8.GetString((byte[])Database.Scalar(
                "SELECT Ficheiro FROM RequerimentoDocumentos WHERE IDRequerimento = @p0 AND IDTipoDocumento = 1", id)));
            // The `as string` turns a DBNull column into null, so this fails when no entity-change
            // XML was written.
            Assert.NotNull(Database.Scalar("SELECT XmlChangeEntidade FROM Requerimentos WHERE IDRequerimento = @p0", id) as string);
            // A mail to the entity's account, with the submit-success origin, must be queued for
            // this request.
            Assert.Equal("ana.martins@localhost", Database.Scalar(
                "SELECT Destinatario FROM EmailsOutbox WHERE IDRequerimento = @p0 AND Origem = 'sph_SendEmail_SubmitSucess'", id));

            // Without an id the print control prints the request just finished in this session.
            // Its page opens the generated PDF through a window.open call, which the regex
            // captures.
            site.Get("Layout.aspx?ctrl=~/Ctls/Requerimentos/RequerimentoImpressao.ascx");
            Match pdf = Regex.Match(site.Html, "window.open\\('(Upload/Reports/Requerimento\\d+\\.pdf)'");
            Assert.True(pdf.Success, site.Html);
            // Decodes the downloaded bytes to text so the PDF signature and the request-number
            // marker can be searched as strings.
            string texto = Encoding.GetEncoding(28591).GetString(site.Bytes(pdf.Groups[1].Value));
            Assert.StartsWith("%PDF", texto);
            // The report must carry the request number read from the database, which ties the PDF
            // to this request.
            Assert.Contains("NumRequerimento = " + Database.Scalar("SELECT NumRequerimento FROM Requerimentos WHERE IDRequerimento = @p0", id), texto);
            // With an explicit id the print control loads the stored request and shows its
            // observations in a textarea.
            site.Get("Layout.aspx?ctrl=~/Ctls/Requerimentos/RequerimentoImpressao.ascx&id=" + id);
            Assert.Contains("Primeira carta.</textarea>", site.Html);
        }

        [Fact]
        public void A_missing_required_document_stops_the_request()
        {
            SiteClient site = NovoRequerimento(102, "1");
            // Finalising with nothing attached stops on the identity document, the first required
            // one.
            site.Post(new Dictionary<string, string> { { "txtObservacoes", "Sem documentos." } }, "btnFinalizar", null);
            Assert.Contains("Falta o Documento Documento de identificação", site.Html);
        }

        [Fact]
        public void A_document_issued_in_the_future_or_a_certificate_older_than_three_months_is_refused()
        {
            SiteClient site = NovoRequerimento(102, "1");
            // An issue date one day ahead is refused for the exam certificate.
            Anexar(site, "Certificado de aprovação em exame", DateTime.Today.AddDays(1), "certificado");
            Assert.Contains("Inserir data válida e depois o Documento", site.Html);
            site = NovoRequerimento(102, "1");
            // An old issue date on the medical certificate is refused with the same message.
            Anexar(site, "Atestado médico", new DateTime(2023, 5, 10), "atestado");
            Assert.Contains("Inserir data válida e depois o Documento", site.Html);
            // Day and month both 31 cannot be read as dd-MM-yyyy, so this post is refused too. The
            // file field is posted without bytes.
            site.Post(new Dictionary<string, string> { { Id(site, "Atestado médico", "txtDataEmissao"), "31-31-2026" } },
                      Id(site, "Atestado médico", "btnHidenFU"), null, Id(site, "Atestado médico", "fileUpload"));
            Assert.Contains("Inserir data válida e depois o Documento", site.Html);
            Anexar(site, "Certificado de aprovação em exame", new DateTime(2023, 5, 10), "certificado");
            // After this post the certificate row no longer renders its upload field. The trailing
            // quote keeps the match on the whole field name.
            Assert.DoesNotContain(Id(site, "Certificado de aprovação em exame", "fileUpload") + "\"", site.Html);
        }

        [Fact]
        public void The_issue_date_field_shows_only_for_documents_that_ask_one()
        {
            SiteClient site = NovoRequerimento(102, "1");
            // Id builds the name whether or not the field exists, so the name followed by a quote
            // tells whether the page rendered it.
            Assert.DoesNotContain(Id(site, "Documento de identificação", "txtDataEmissao") + "\"", site.Html);
            Assert.Contains(Id(site, "Atestado médico", "txtDataEmissao") + "\"", site.Html);
        }

        [Fact]
        public void Changing_the_reason_drops_the_sub_reason_chosen_before()
        {
            SiteClient site = NovoRequerimento(101, "2");
            // Entity 101 asks for a second copy, and the loss sub-reason shows a 7,50 € fee.
            site.Post(new Dictionary<string, string> { { "rbMotivo2Via", "Extravio" } }, "rbMotivo2Via", "");
            Assert.Contains("7,50 €", site.Html);
            // Changing the reason to 3 and answering the renewal question must give the renewal
            // fee. No trace of the earlier second-copy fee may remain.
            site.Post(new Dictionary<string, string> { { "cbMotivoRequerimento", "3" } }, "cbMotivoRequerimento", "");
            site.Post(new Dictionary<string, string> { { "rbMotivoRenovacao", "N" } }, "rbMotivoRenovacao", "");
            Assert.Contains("25,00 €", site.Html);
            Assert.DoesNotContain("7,50 €", site.Html);
        }

        [Fact]
        public void Licence_lookup_and_the_renewal_window_rule()
        {
            InProcess.NewSession(101);
            CartaCacador carta = CartaCacador.LoadCarta(101).Single(c => c.NCarta == "1105400");
            Assert.Equal(1, carta.IDStatus);
            Assert.Equal(101, CartaCacador.GetIDEntidade("1105400"));
            // These checks take the entity id as a string, unlike LoadCarta.
            Assert.True(CartaCacador.CartaValidaEValidadeDentroDosUltimos12Meses("101"));
            Assert.False(CartaCacador.CartaExpiradaValidaDentroDos5Anos("101"));
            // With a reference date one day past five years after expiry, the check must report
            // that date as later.
            Assert.True(CartaCacador.DataActualPosteriorValidadeCartaMais5Anos("101", carta.DataValidade.AddYears(5).AddDays(1)));
        }

        [Fact]
        public void Lifting_a_licence_state_lifts_its_inhibition()
        {
            InProcess.NewSession(101, 1201);
            string carta = Convert.ToString(Database.Scalar("SELECT IDCartaCacador FROM CartasCacador WHERE NCarta = '1105400'"));
            try
            {
                // States go in as comma-separated ids, here 1 and 5, with an inhibition date 30
                // days ahead and a reason. This set must mark the entity as inhibited.
                CartaCacador.ActualizaEstadosCarta(carta, "1,5", DateTime.Today.AddDays(30), "Apreendida pela GNR");
                Assert.True(Entidade.CartaInibida(101));
                // Passing state 1 alone with no date lifts the inhibition and must clear
                // DataInibicao to null.
                CartaCacador.ActualizaEstadosCarta(carta, "1", null, "");
                Assert.False(Entidade.CartaInibida(101));
                Assert.Equal(DBNull.Value, Database.Scalar("SELECT DataInibicao FROM CartasCacador WHERE IDCartaCacador = @p0", carta));
            }
            finally
            {
                // Restores the seed, a licence in state 1 with no inhibition, which the lookup
                // test expects through IDStatus 1.
                Database.Scalar("DELETE FROM CartaCacadorEstados WHERE IDCartaCacador = @p0 AND IDStatus <> 1", carta);
                Database.Scalar("UPDATE CartasCacador SET IDStatus = 1, DataInibicao = NULL WHERE IDCartaCacador = @p0", carta);
            }
        }

        [Fact]
        public void An_entity_with_no_licence_is_offered_only_first_licence_reasons()
        {
            InProcess.NewSession(102);
            Assert.Empty(CartaCacador.LoadCarta(102));
            // An entity with no licence gets an empty string, not null.
            Assert.Equal(string.Empty, CartasCacadorFactory.GetNumeroCartaCacador(102));
            DataSet ds = RequerimentoFactory.GetMotivosRequerimentoPorEntidade(102, 1, 102);
            // Only reasons 1 and 5 are offered, and the third table says no licence has to be
            // handed in.
            Assert.Equal(new[] { "1", "5" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["Value"].ToString()));
            Assert.False(Convert.ToBoolean(ds.Tables[2].Rows[0]["EntregaCarta"]));
        }

        [Fact]
        public void Second_copy_and_renewal_fees_depend_on_the_sub_reason()
        {
            InProcess.NewSession(101);
            // For product 4 the fee follows the sub-reason text, and for product 5 the S or N
            // answer. Loss costs 25,00 and other reasons 15,00; S costs 20,00 and N 25,00.
            Assert.Equal(25.00m, Licencas.SELECT_ValorAPagar(4, 101, DateTime.Now, "Extravio", ""));
            Assert.Equal(15.00m, Licencas.SELECT_ValorAPagar(4, 101, DateTime.Now, "Outros", ""));
            Assert.Equal(20.00m, Licencas.SELECT_ValorAPagar(5, 101, DateTime.Now, "", "S"));
            Assert.Equal(25.00m, Licencas.SELECT_ValorAPagar(5, 101, DateTime.Now, "", "N"));
        }

        [Fact]
        public void A_saved_request_is_listed_for_validation_and_renewed_from()
        {
            var session = InProcess.NewSession(101, 101);
            var docs = new ListDocumentosRequerimento();
            docs.lista.Add(new DocumentoRequerimento { IdTipoDocumento = 1, Nome = "CC", Ficheiro = new byte[] { 1, 2 }, NBytes = 2, Obrigatorio = true, FileExtension = ".pdf" });
            // Saves a second-copy request with one required document and returns the new request
            // id.
            long id = ModelRequerimento.Save(new ModelRequerimento { IdEntidade = 101, IdTipoRequerimento = 2, IdProduto = 4, ValorLiquidar = 30m, Observacoes = "Extravio." }, docs, "");

            DataTable lista = RequerimentoFactory.EX_GCC_ListaReqParaValidacao((int)id);
            Assert.Equal(id, Convert.ToInt64(lista.Rows.Cast<DataRow>().Single()["IDRequerimento"]));

            // EX_NovoRequerimentoCarta works on the session's connection, so the test opens it and
            // checks that the call leaves it open.
            var conn = (System.Data.Common.DbConnection)session["conn"];
            conn.Open();
            // expirado carries the saved request id in. A returned id above it means a new request
            // was made from the saved one.
            int novo = 0, expirado = (int)id, conta = 101;
            bool erro = true;
            Assert.True(RequerimentoFactory.EX_NovoRequerimentoCarta(ref novo, ref expirado, ref conta, ref erro) > id);
            Assert.False(erro);
            Assert.Equal(ConnectionState.Open, conn.State);
            // An id of -1 must come back with the error flag set.
            expirado = -1;
            RequerimentoFactory.EX_NovoRequerimentoCarta(ref novo, ref expirado, ref conta, ref erro);
            Assert.True(erro);
            conn.Close();
        }

        /// <summary>A session of the entity on the new-request screen with the reason chosen.</summary>
        private static SiteClient NovoRequerimento(int ide, string motivo)
        {
            // Builds the test-session query. The entity id doubles as user id, and the account
            // follows the entity.
            SiteClient site = SiteClient.NewSession("ide=" + ide + "&idu=" + ide + "&account=" + (ide == 102 ? "ana.martins@localhost" : "manuel.ferreira@localhost") + "&ctrl=" + Novo);
            // Posting the reason combo as its own event target runs the postback that loads the
            // reason's documents and fee.
            site.Post(new Dictionary<string, string> { { "cbMotivoRequerimento", motivo } }, "cbMotivoRequerimento", "");
            return site;
        }

        /// <summary>The name of the field whose name ends with the id, in the repeater row of the document.</summary>
        private static string Id(SiteClient site, string documento, string id)
        {
            // The label span's id ends in _FileName, and its prefix is the row's client id. For
            // example, rpt_ctl00_FileName gives rpt$ctl00$ followed by the suffix, the form used
            // in posted names.
            Match m = Regex.Match(site.Html, "id=\"([^\"]*)_FileName\">" + Regex.Escape(documento) + "<");
            Assert.True(m.Success, "no document " + documento);
            return m.Groups[1].Value.Replace('_', '$') + "$" + id;
        }

        /// <summary>Uploads a file for the document, with its issue date when given.</summary>
        private static void Anexar(SiteClient site, string documento, DateTime? data, string conteudo)
        {
            var fields = new Dictionary<string, string>();
            if (data.HasValue)
                fields[Id(site, documento, "txtDataEmissao")] = data.Value.ToString("dd-MM-yyyy");
            // The hidden button is the event target that makes the row take the file. The content
            // is posted as UTF-8 bytes.
            site.Post(fields, Id(site, documento, "btnHidenFU"), null, Id(site, documento, "fileUpload"), Encoding.UTF8.GetBytes(conteudo));
        }
    }
}
