using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exam phases, sessions, juries and the confirmation of results, in-process. Each test
    /// makes its own session in Coimbra (district 6) of this year's seeded phase and enrols the seeded
    /// entities 101 (Manuel), 102 (Ana) and 2 (GNR) in it.
    /// </summary>
    public class PlanosExamesTests : IDisposable
    {
        private static readonly int Ano = DateTime.Today.Year;

        /// <summary>Removes the sessions made by NovaSessao (and their copies) with their enrolments, so the seeded candidates keep theirs only.</summary>
        public void Dispose()
        {
            const string sessoes = "p.LocalExame LIKE 'Coimbra %' AND LENGTH(p.LocalExame) = 40";
            Database.Scalar("DELETE i FROM Inscricoes i JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao " +
                "JOIN PlanoExame p ON p.IDPlanoExame = ii.IDPlanoExame WHERE " + sessoes + "; DELETE p FROM PlanoExame p WHERE " + sessoes);
        }

        [Fact]
        public void A_phase_is_saved_listed_dated_and_deleted()
        {
            InProcess.NewSession();
            int ano = Ano + 3;
            Assert.True(FasesCustomFactory.GuardarRegistoFase(0, ano, 2, 2, "2029-01-10", "", 1, -1));
            DataRow fase = FasesCustomFactory.GetFasesGrid().Rows.Cast<DataRow>()
                .Where(r => (int)r["Ano"] == ano && (int)r["IDEpoca"] == 2 && (int)r["IDChamada"] == 2)
                .OrderByDescending(r => (int)r["IDPlanoNacionalExames"]).First();
            int id = (int)fase["IDPlanoNacionalExames"];
            Assert.Equal("Planeado", fase["Estado"]);
            Assert.True(FasesCustomFactory.VerificarExisteFaseProcesso(ano, 2, (int)fase["IDFase"], 2));

            Assert.True(FasesCustomFactory.AlteraDataFase(id, "2029-02-10", 1));
            Assert.Equal(new DateTime(2029, 2, 10), FasesCustomFactory.DevolveInfoPlanosFaseActivo(id).Rows[0]["DataFim"]);
            Assert.True(FasesCustomFactory.EliminarFase(id, 1));
            Assert.Equal(0, FasesCustomFactory.DevolveInfoPlanosFaseActivo(id).Rows.Count);
        }

        [Fact]
        public void A_session_is_created_given_a_jury_and_split()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            Inscreve(plano, 101);
            Inscreve(plano, 102);
            Inscreve(plano, 2);
            Assert.True(PlanosExamesInscricoesFactory.ActualizarExamesInscricoesJuri(0, plano, "Rui Teste", "ICNF", 1, 1, 5, 2));
            Assert.Equal("Rui Teste", PlanosExamesInscricoesFactory.GetExameInscricoesJuri(plano).Rows[0]["NomeJuri"]);
            DataRow sessao = PlanosExamesInscricoesFactory.GetExameInscricoesDados(plano).Rows[0];
            Assert.Equal(3, Convert.ToInt32(sessao["NumInscritos"]));

            string mensagem = PlanosExamesInscricoesFactory.DesdobrarExamesInscricoes(plano, 1, 5);
            Match novo = Regex.Match(mensagem, @"^Sessão desdobrada: 1 candidato\(s\) passaram para a sessão n\.º (\d+) \(IDPlanoExame (\d+)\)\.$");
            Assert.True(novo.Success, mensagem);
            Assert.Equal((int)sessao["NumeroSessao"] + 1, int.Parse(novo.Groups[1].Value));
            Assert.Equal(new[] { "Ana Sofia Martins", "GNR - Guarda Nacional Republicana" }, Nomes(PlanosExamesInscricoesFactory.GetDadosInscritosExame(plano)));
            Assert.Equal(new[] { "Manuel Joaquim Ferreira" }, Nomes(PlanosExamesInscricoesFactory.GetDadosInscritosExame(int.Parse(novo.Groups[2].Value))));
        }

        [Fact]
        public void Convocations_are_numbered_once_and_reprinted_by_enrolment()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            long item = Inscreve(plano, 101);
            Inscreve(plano, 102);
            int sessao = (int)PlanosExamesInscricoesFactory.GetExameInscricoesDados(plano).Rows[0]["NumeroSessao"];

            DataTable primeira = PlanosExamesInscricoesFactory.GetDadosConvocatoria(6, Ano, 1, 1, 11, 0, true, false, sessao, 5);
            Assert.Equal(new[] { "Ana Sofia Martins", "Manuel Joaquim Ferreira" }, Nomes(primeira));
            Assert.Equal(0, PlanosExamesInscricoesFactory.GetDadosConvocatoria(6, Ano, 1, 1, 11, 0, true, false, sessao, 5).Rows.Count);
            DataRow reimpressa = ReportsFactory.Convocatoria((int)item, 5).Rows[0];
            Assert.Equal(primeira.Rows[1]["NumeroConvocatoria"], reimpressa["NumeroConvocatoria"]);
            Assert.Equal(primeira.Rows[1]["LocalExame"], reimpressa["LocalExame"]);
        }

        [Fact]
        public void Confirmed_results_set_the_outcome_and_send_absentees_to_the_second_call()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            long aprovado = Inscreve(plano, 101), reprovado = Inscreve(plano, 102), faltou = Inscreve(plano, 2);
            ResultadoExamesFactory.ActualizarInscricaoExame((int)aprovado, 28, 2, false, "A", DBNull.Value, "");
            ResultadoExamesFactory.ActualizarInscricaoExame((int)reprovado, 12, 18, false, "R", DBNull.Value, "");
            ResultadoExamesFactory.ActualizarInscricaoExame((int)faltou, -1, -1, true, DBNull.Value, DBNull.Value, "");
            Assert.False(PlanosExamesInscricoesFactory.VerificaResultadosConfirmadosIDPlanoExame(plano));

            Assert.True(FasesCustomFactory.ConfirmarResultados(plano, true, 1));
            Assert.True(PlanosExamesInscricoesFactory.VerificaResultadosConfirmadosIDPlanoExame(plano));
            Assert.True(PlanosExamesInscricoesFactory.VerificaResultadosConfirmadosIDInscricaoItem((int)aprovado));
            Assert.Equal(new[] { 2, 3, 4 }, new[] { aprovado, reprovado, faltou }.Select(i =>
                Convert.ToInt32(Database.Scalar("SELECT IDStatus FROM InscricoesItems WHERE IDInscricaoExames = @p0", i))));
            Assert.Equal(new[] { 0L, 0L, 1L }, new[] { aprovado, reprovado, faltou }.Select(i => Convert.ToInt64(Database.Scalar(
                "SELECT COUNT(*) FROM InscricoesItems s JOIN PlanoExame pe ON pe.IDPlanoExame = s.IDPlanoExame JOIN InscricoesItems x ON x.IDInscricao = s.IDInscricao " +
                "WHERE x.IDInscricaoExames = @p0 AND pe.IDChamada = 2", i))));
        }

        [Fact]
        public void A_session_with_one_candidate_cannot_be_split_nor_deleted()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            Inscreve(plano, 101);
            Assert.Equal("A sessão tem 1 candidato(s): não pode ser desdobrada.", PlanosExamesInscricoesFactory.DesdobrarExamesInscricoes(plano, 1, 1));
            Assert.Equal("A sessão tem 1 inscrição(ões) e não pode ser apagada.", PlanosExamesInscricoesFactory.ApagarPlanoExameInscricoesSessao(plano, 1));
            Assert.Equal(2, FasesCustomFactory.EliminarPlanoExameSessao(Ano, 1, 6, 11, 1, 1, plano, 1));
            Assert.Single(PlanosExamesInscricoesFactory.GetDadosInscritosExame(plano).Rows);
        }

        [Fact]
        public void An_enrolment_moves_only_to_a_session_of_the_same_exam_and_test()
        {
            InProcess.NewSession();
            int origem = NovaSessao(), destino = NovaSessao();
            long item = Inscreve(origem, 101);
            Exception erro = Assert.ThrowsAny<Exception>(() => FasesCustomFactory.AlteraInscricaoItem(destino, item, Ano, 1, 1, 2, 11, 1));
            Assert.Contains("não é do mesmo exame e prova", erro.Message);
            Assert.True(FasesCustomFactory.EX_AlteraInscricaoItem(destino, item, 1));
            Assert.Empty(PlanosExamesInscricoesFactory.GetDadosInscritosExame(origem).Rows);
            Assert.Equal(new[] { "Manuel Joaquim Ferreira" }, Nomes(PlanosExamesInscricoesFactory.GetDadosInscritosExame(destino)));
        }

        /// <summary>A new session of this year's first call (exam 11, theory) in Coimbra, found by its unique place.</summary>
        private static int NovaSessao()
        {
            string local = "Coimbra " + Guid.NewGuid().ToString("N");
            Assert.True(PlanosExamesInscricoesFactory.InsereDadosNovoExame(1, 6, local, "Rua Larga, 1", DateTime.Today.AddDays(40).AddHours(9), 11, 1, Ano, 1, 10, 1));
            return PlanosExamesInscricoesFactory.DevolveListaPlanosExamesSessoes(Ano, 6, 1, 1, 11, 1).Rows.Cast<DataRow>()
                .Where(r => (string)r["LocalExame"] == local).Select(r => (int)r["IDPlanoExame"]).Single();
        }

        /// <summary>A paid enrolment of the entity in the session (as the enrolment screen leaves it); returns its item id.</summary>
        private static long Inscreve(int plano, int entidade)
        {
            return Convert.ToInt64(Database.Scalar("INSERT INTO Inscricoes (IDEntidadeUtente, Ano, IDEpoca, SabeLer, IDDistrito, IDStatus) VALUES (@p0, @p1, 1, 1, 6, 2); " +
                "INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDProduto, Valor, IDStatus) VALUES (LAST_INSERT_ID(), @p2, 1, 40, 1); SELECT LAST_INSERT_ID()", entidade, Ano, plano));
        }

        private static string[] Nomes(DataTable t)
        {
            return t.Rows.Cast<DataRow>().Select(r => (string)r["NomeEntidade"]).ToArray();
        }
    }
}
