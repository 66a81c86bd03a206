using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reference tables, drop-downs, defaults, reports and listings, custom controls and utilities:
    /// library calls in-process, the controls and the PDF export over HTTP on the test-only page
    /// tests/Site/TestControlos.aspx.
    /// </summary>
    public class ReferenciaTests : IDisposable
    {
        private const string Pagina = "TestControlos.aspx";

        /// <summary>Removes the sessions of the test years (NovoAno) and their enrolments, so the seeded candidates keep theirs only.</summary>
        public void Dispose()
        {
            Database.Scalar("DELETE i FROM Inscricoes i JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao " +
                "JOIN PlanoExame p ON p.IDPlanoExame = ii.IDPlanoExame WHERE p.Ano >= 3000; DELETE FROM PlanoExame WHERE Ano >= 3000");
        }

        private static SiteClient Controlos()
        {
            SiteClient c = SiteClient.NewSession();
            c.Get(Pagina);
            return c;
        }

        private static string[] Opcoes(string html, string select)
        {
            string lista = Regex.Match(html, "<select name=\"[^\"]*" + select + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Matches(lista, "value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>An exam session of its own year (the listings count by year), with its enrolled candidates.</summary>
        private static int Sessao(int ano)
        {
            Database.Scalar("INSERT INTO PlanoExame (Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, LocalExame, MoradaExame, DataHoraExame, " +
                "DataInscricaoInicio, DataInscricaoFim, Vagas, Status, NumeroSessao) VALUES (@p0, 1, 1, 11, 1, 11, 'Lisboa', 'Av. da República, 16', " +
                "'2030-06-01 10:00', '2030-05-01', '2030-05-30', 40, 1, 1)", ano);
            return Convert.ToInt32(Database.Scalar("SELECT MAX(IDPlanoExame) FROM PlanoExame WHERE Ano = @p0", ano));
        }

        /// <summary>A paid enrolment of the entity in the session, its item(s) in the given state (4 = absent).</summary>
        private static long Inscreve(int plano, int entidade, int estado, int itens = 1)
        {
            string refInscricao = "T14-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Database.Scalar("INSERT INTO Inscricoes (RefInscricaoNum, IDEntidadeUtente, Ano, IDEpoca, DataInscricao, IDStatus) " +
                "SELECT @p0, @p1, Ano, IDEpoca, NOW(), 2 FROM PlanoExame WHERE IDPlanoExame = @p2", refInscricao, entidade, plano);
            Database.Scalar("INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDStatus, Falta) SELECT i.IDInscricao, @p1, @p2, @p2 = 4 " +
                "FROM Inscricoes i JOIN seq_1_to_30 s ON s.seq <= @p3 WHERE i.RefInscricaoNum = @p0", refInscricao, plano, estado, itens);
            return Convert.ToInt64(Database.Scalar("SELECT MAX(ii.IDInscricaoExames) FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao " +
                "WHERE i.RefInscricaoNum = @p0", refInscricao));
        }

        private static int NovoAno()
        {
            return 3000 + new Random().Next(6000);
        }

        [Fact]
        public void Reference_row_is_added_updated_listed_and_deleted()
        {
            InProcess.NewSession();
            string epoca = "Época " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(ReportorioFactory.AdicionarEpocas(2, epoca, 1, 101));
            DataRow linha = ReportorioFactory.GetEpocas(1, 101).Select("Descricao = '" + epoca + "'").Single();
            int id = Convert.ToInt32(linha["IDEpoca"]);
            Assert.Contains(DropDowns.getDropDown((int)CustomComponents.TD.Epocas, null).Rows.Cast<DataRow>(), r => r["Texto"].ToString() == epoca);

            ReportorioFactory.ActualizarEpocas(3, id, epoca + " (inactiva)", 0, 101);
            Assert.Equal(0, Convert.ToInt32(ReportorioFactory.GetEpocas(1, 101).Select("IDEpoca = " + id).Single()["Estado"]));
            Assert.DoesNotContain(DropDowns.getDropDown((int)CustomComponents.TD.Epocas, null).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["ID"]) == id);

            ReportorioFactory.EliminarEpocas(4, id, 101);
            Assert.Empty(ReportorioFactory.GetEpocas(1, 101).Select("IDEpoca = " + id));
        }

        [Fact]
        public void Combo_lists_its_TD_rows_after_a_blank_line()
        {
            SiteClient site = Controlos();
            string[] distritos = Opcoes(site.Html, "cbDistrito");
            Assert.Equal("-1", distritos[0]);
            Assert.Equal(19, distritos.Length);
            Assert.Contains("<option value=\"11\">Lisboa</option>", site.Html);
            Assert.Equal(Enumerable.Range(1, 12).Select(m => m.ToString()), Opcoes(site.Html, "cbMes"));
        }

        [Fact]
        public void Child_combo_is_reloaded_when_its_parent_changes()
        {
            SiteClient site = Controlos();
            Assert.Contains("1312", Opcoes(site.Html, "cbConcelho"));
            site.Post(new Dictionary<string, string> { { "cbDistrito", "11" } }, "btnOk");
            Assert.Equal(new[] { "1105", "1106", "1110", "1111" }, Opcoes(site.Html, "cbConcelho"));
        }

        [Fact]
        public void ListBox_and_FormBuilder_render_their_items()
        {
            SiteClient site = Controlos();
            Assert.Contains("724", Opcoes(site.Html, "lbPaises"));
            Assert.Equal(12, Opcoes(site.Html, "lbMeses").Length);
            Assert.Contains("Ficha do candidato<fieldset><legend>Dados do candidato</legend><label for=\"fbFicha_txtNome\">Nome *</label>", site.Html);
            Assert.Matches("<label for=\"fbFicha_chkSabeLer\">Sabe ler</label><input id=\"fbFicha_chkSabeLer\" type=\"checkbox\"", site.Html);
            Assert.Equal(new[] { "-1", "4", "1", "2", "3" }, Opcoes(site.Html, "cbDocumento"));
        }

        [Theory]
        [InlineData("VELRIVEXUtils")]
        [InlineData("WFlow")]
        public void Report_is_exported_to_a_PDF_that_names_its_values(string biblioteca)
        {
            SiteClient site = Controlos();
            if (biblioteca == "WFlow")
                site.Get(Pagina + "?utils=WFlow");
            site.Post(new Dictionary<string, string> { { "txtParametro", "Infraccao 36" } }, "btnRelatorio");
            Match pdf = Regex.Match(site.Html, "window.open\\('(Upload/Reports/Infractores\\d+\\.pdf)'");
            Assert.True(pdf.Success, site.Html);
            string texto = site.Get(pdf.Groups[1].Value);
            Assert.StartsWith("%PDF", texto);
            Assert.Contains("rptListaInfractoresPorInfraccao", texto);
            Assert.Contains("Parameter 0: Infraccao 36", texto);
        }

        [Fact]
        public void Listing_counts_the_seeded_enrolments_per_municipality()
        {
            int ano = NovoAno();
            int plano = Sessao(ano);
            Inscreve(plano, 101, 2);
            Inscreve(plano, 101, 3);
            Inscreve(plano, 102, 4);
            InProcess.NewSession();
            DataTable totais = ListagemConsultasFactory.TotaisCandidatosPorConcelho(1, ano, 1, 1, 11);
            Assert.Equal(new[] { "Lisboa 2 1 1 0", "Porto 1 0 0 1" }, totais.Rows.Cast<DataRow>()
                .Select(r => r["Concelho"] + " " + r["Inscritos"] + " " + r["Aprovados"] + " " + r["Reprovados"] + " " + r["Faltas"]));
        }

        [Fact]
        public void Exam_sheet_gets_the_extra_blank_lines_unless_its_last_page_is_nearly_full()
        {
            int ano = NovoAno();
            int plano = Sessao(ano), cheio = Sessao(ano);
            Inscreve(plano, 101, 1);
            Inscreve(plano, 102, 4);
            Inscreve(cheio, 101, 1, 27);
            InProcess.NewSession();
            int extra = Convert.ToInt32(Defaults.get(ValoresDefault.NrLinhasExtraPauta));

            DataTable pauta = ReportsFactory.EX_DevolvePauta(11, ano, 11, 1, plano, 1, false);
            Assert.Equal(1 + extra, pauta.Rows.Count);
            Assert.Equal("Manuel Joaquim Ferreira", pauta.Rows[0]["NomeEntidade"]);
            Assert.All(pauta.Rows.Cast<DataRow>().Skip(1), r => Assert.Equal(DBNull.Value, r["NomeEntidade"]));
            Assert.Equal(2 + extra, ReportsFactory.EX_DevolvePauta(11, ano, 11, 1, plano, 1, true).Rows.Count);
            Assert.Equal(27, ReportsFactory.EX_DevolvePauta(11, ano, 11, 1, cheio, 1, true).Rows.Count);
        }

        [Fact]
        public void Convocation_is_found_by_the_enrolment_reference()
        {
            InProcess.NewSession(1, 1201);
            DataRow convocatoria = ReportsFactory.DevolveConvocatoriaEspecifica((string)Database.Scalar("SELECT RefInscricaoNum FROM Inscricoes WHERE IDInscricao = 1"), 1201).Rows.Cast<DataRow>().Single();
            Assert.Equal("Ana Sofia Martins", convocatoria["NomeEntidade"]);
            Assert.Equal(1L, Convert.ToInt64(ReportsFactory.DevolveConvocatoriaEspecifica("1", 1201).Rows[0]["IDInscricao"]));
        }

        [Fact]
        public void Absence_is_marked_only_before_the_results_are_confirmed()
        {
            int plano = Sessao(NovoAno());
            long item = Inscreve(plano, 101, 1), confirmado = Inscreve(plano, 102, 2);
            Database.Scalar("UPDATE InscricoesItems SET ResultadoConfirmado = 1 WHERE IDInscricaoExames = @p0", confirmado);
            InProcess.NewSession();
            Assert.True(ListagemConsultasFactory.EntidadeMarcarFalta((int)item, 101));
            Assert.Equal(4, Convert.ToInt32(Database.Scalar("SELECT IDStatus FROM InscricoesItems WHERE IDInscricaoExames = @p0 AND Falta = 1", item)));
            var ex = Assert.Throws<SqlException>(() => ListagemConsultasFactory.EntidadeMarcarFalta((int)confirmado, 101));
            Assert.Contains("já foram confirmados", ex.Message);
        }

        [Fact]
        public void Default_key_with_no_value_reads_as_empty()
        {
            InProcess.NewSession();
            Assert.Equal("", Defaults.get(ValoresDefault.passWordEmail));
            Assert.Equal(DBNull.Value, Functions.GetValorDefault("ChaveSemValor"));
            Assert.Equal("5", Functions.GetValorDefault("NrLinhasExtraPauta"));
        }

        [Fact]
        public void Mail_template_is_saved_and_read_by_its_key()
        {
            InProcess.NewSession();
            string codigo = "Teste" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(AutoEmailMensagemFactory.EmailTemplates(2, -1, codigo, "Assunto de teste", "Texto", null, false, 101));
            DataRow modelo = AutoEmailMensagemFactory.GetAutoEmailMessages(null, codigo).Rows.Cast<DataRow>().Single();
            Assert.Equal("Assunto de teste", modelo["Assunto"]);
            Assert.Contains(AutoEmailMensagemFactory.EmailTemplates(1, 101).Rows.Cast<DataRow>(), r => r["Codigo"].ToString() == codigo);
        }

        [Fact]
        public void Currency_symbol_comes_from_the_currency_type()
        {
            InProcess.NewSession();
            Assert.Equal("€", TiposMoedaCustomFactory.GetSimboloMoedaByTipo(1));
        }

        /// <summary>A control whose FetchInfo takes the parameters WebControlHTML is given.</summary>
        public class ControloComDados : System.Web.UI.WebControls.Label
        {
            public bool FetchInfo(string texto)
            {
                Text = texto;
                return true;
            }
        }

        [Fact]
        public void WebControlHTML_renders_the_given_control_with_its_parameters()
        {
            InProcess.NewSession();
            Assert.Equal("<span>Época 2025</span>", Utils.WebControlHTML(new ControloComDados(), new object[] { "Época 2025" }));
        }

        /// <summary>Utils.GetPreferencia/SetPreferencia run on LorsaNia.Data (behind the licence): their calls, as they send them.</summary>
        [Fact]
        public void Preference_is_set_and_read_back()
        {
            using (SqlConnection conn = new SqlConnection(Database.ConnectionString))
            {
                conn.Open();
                SqlCommand set = new SqlCommand("uspSetPreferencia", conn) { CommandType = CommandType.StoredProcedure };
                set.Parameters.Add("@IDAccount", SqlDbType.BigInt).Value = 101L;
                set.Parameters.Add("@Codigo", SqlDbType.VarChar, 50).Value = "LinhasPorPagina";
                set.Parameters.Add("@Value", SqlDbType.VarChar, 250).Value = "25";
                set.ExecuteNonQuery();
                SqlCommand get = new SqlCommand("uspSelectPreferencia", conn) { CommandType = CommandType.StoredProcedure };
                get.Parameters.Add("@IDAccount", SqlDbType.BigInt).Value = 101L;
                get.Parameters.Add("@Codigo", SqlDbType.VarChar, 50).Value = "LinhasPorPagina";
                Assert.Equal("25", get.ExecuteScalar());
            }
        }
    }
}
