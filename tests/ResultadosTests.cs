/*
 * Runs exam-result, jury and exam-permission data calls in process against a throwaway exam
 * session. NovaSessao copies seeded session 16 into a new PlanoExame row numbered 99 with status
 * 1. Inscreve enrols candidate 101 in it, and Apaga removes the enrolments, the jury rows and the
 * session. Each test wraps its work in try/finally so Apaga runs even when an assertion fails. The
 * permission test instead deletes the rule it wrote, by its four keys.
 */
using System;
using System.Data;
using System.Linq;
using PriraTec.DAO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// In-process: exam results, session juries and exam permission rules, on a session copied
    /// from the seeded session 16 (Faro) with one enrolment of candidate 101; all removed afterwards.
    /// </summary>
    public class ResultadosTests
    {
        static int NovaSessao()
        {
            // LAST_INSERT_ID in the same batch returns the id of the copied row.
            return Convert.ToInt32(Database.Scalar("INSERT INTO PlanoExame (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, NumeroSessao, " +
                "LocalExame, MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Status) SELECT IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, " +
                "IDTipoProva, IDDistrito, 99, LocalExame, MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, 1 FROM PlanoExame WHERE IDPlanoExame = 16; SELECT LAST_INSERT_ID()"));
        }

        static int Inscreve(int plano)
        {
            // The second LAST_INSERT_ID follows the item insert, so the value returned is the
            // enrolment item's id, not the header's.
            return Convert.ToInt32(Database.Scalar("INSERT INTO Inscricoes (IDEntidadeUtente, Ano, IDEpoca, IDStatus) SELECT 101, Ano, IDEpoca, 3 FROM PlanoExame WHERE IDPlanoExame = @p0; " +
                "INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDStatus) VALUES (LAST_INSERT_ID(), @p0, 1); SELECT LAST_INSERT_ID()", plano));
        }

        static void Apaga(int plano)
        {
            // The multi-table delete removes headers and items together. Jury rows go before the
            // session they point to.
            Database.Scalar("DELETE i, ii FROM Inscricoes i JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao WHERE ii.IDPlanoExame = @p0; " +
                "DELETE FROM PlanosExamesInscricoesJuri WHERE IDPlanoExame = @p0; DELETE FROM PlanoExame WHERE IDPlanoExame = @p0", plano);
        }

        [Fact]
        public void A_result_entered_is_read_listed_and_confirmed()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            try
            {
                int item = Inscreve(plano);
                // 27 right and 3 wrong, present, theoretical result A.
                Assert.True(ResultadoExamesFactory.ActualizarInscricaoExame(item, 27, 3, false, "A", DBNull.Value, "Sem incidentes"));
                DataRow r = ResultadoExamesFactory.GetInscricaoExame(item).Rows[0];
                Assert.Equal(27, Convert.ToInt32(r["RespostasCertas"]));
                Assert.Equal("A", r["ResultadoTeorico"]);
                // The list must include this item for the session's year and the filter values
                // given.
                Assert.Contains(ResultadoExamesFactory.ListaCandidatosResultadoExame(8, Convert.ToInt32(r["Ano"]), 1, 1, 11, "A", DBNull.Value).Rows.Cast<DataRow>(),
                    c => Convert.ToInt32(c["IDInscricaoExames"]) == item);
                // A session with entered but unconfirmed results is offered for confirmation once.
                Assert.Equal(1, ResultadoExamesFactory.SessoesParaConfirmar(plano).Rows.Count);

                // After confirmation the session reports itself confirmed with status 2, drops off
                // the list and refuses further result changes.
                FasesCustomFactory.ConfirmarResultados(plano, false, 1);
                r = ResultadoExamesFactory.Get_EX_ResultadoExames(0, 0, 0, 0, 0, plano).Rows[0];
                Assert.True(Convert.ToBoolean(r["ResultadoConfirmado"]));
                Assert.Equal(2, Convert.ToInt32(r["IDStatus"]));
                Assert.Equal(0, ResultadoExamesFactory.SessoesParaConfirmar(plano).Rows.Count);
                Assert.ThrowsAny<Exception>(() => ResultadoExamesFactory.ActualizarInscricaoExame(item, 10, 20, false, "R", DBNull.Value, ""));
            }
            finally
            {
                Apaga(plano);
            }
        }

        [Fact]
        public void A_count_below_zero_and_an_absence_are_stored_as_null()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            try
            {
                int item = Inscreve(plano);
                // A count of -1 is stored as null, while the wrong count of 4 is kept.
                ResultadoExamesFactory.EX_ActualizarInscricaoExame(item, -1, 4, false, "R", DBNull.Value, "");
                DataRow r = ResultadoExamesFactory.EX_GetInscricaoExame(item).Rows[0];
                Assert.True(r.IsNull("RespostasCertas"));
                Assert.Equal(4, Convert.ToInt32(r["RespostasErradas"]));

                // With the absence flag set, the wrong count and result passed in are not stored;
                // both read back null.
                ResultadoExamesFactory.ActualizarInscricaoExame(item, 20, 4, true, "R", DBNull.Value, "Faltou");
                r = ResultadoExamesFactory.GetInscricaoExame(item).Rows[0];
                Assert.True(r.IsNull("RespostasErradas") && r.IsNull("ResultadoTeorico"));
                Assert.True(Convert.ToBoolean(r["Falta"]));
            }
            finally
            {
                Apaga(plano);
            }
        }

        [Fact]
        public void A_jury_member_is_saved_listed_and_deleted()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            try
            {
                // The member is stored with user 101, and the test reads that back from the table.
                PlanosExamesInscricoesJuriFactory.setJurisSessoesExames(new PlanosExamesInscricoesJuriFactory
                    { IDPlanoExame = plano, NomeJuri = "Teresa Vaz", IDEntidadeRepresentante = 1, EntidadeRepresentante = "ICNF", Presidente = true, IDUser = 101 });
                JurisSessoesExames j = JurisSessoesExames.getJurisSessoesExames(plano).Single();
                Assert.Equal("Teresa Vaz", j.NomeJuri);
                Assert.True(j.Presidente);
                Assert.Equal(101L, Convert.ToInt64(Database.Scalar("SELECT IDUser FROM PlanosExamesInscricoesJuri WHERE IDPlanoExameJuri = @p0", j.IDPlanoExameJuri)));

                // Deleting by the jury row id leaves the session with no members.
                PlanosExamesInscricoesJuriFactory.delete(j.IDPlanoExameJuri);
                Assert.Empty(JurisSessoesExames.getJurisSessoesExames(plano));
            }
            finally
            {
                Apaga(plano);
            }
        }

        [Fact]
        public void A_session_has_one_president()
        {
            InProcess.NewSession();
            int plano = NovaSessao();
            try
            {
                // Both members go in with the same flag arguments. The single president found
                // afterwards is the member added last, so adding a president demotes the earlier
                // one.
                PlanosExamesInscricoesFactory.ActualizarExamesInscricoesJuri(0, plano, "Rui Costa", "ICNF", 1, 1, 101, 2);
                PlanosExamesInscricoesFactory.ActualizarExamesInscricoesJuri(0, plano, "Paula Lopes", "GNR", 1, 1, 101, 2);
                DataRow presidente = PlanosExamesInscricoesFactory.GetExameInscricoesJuri(plano).Rows.Cast<DataRow>().Single(m => Convert.ToBoolean(m["Presidente"]));
                Assert.Equal("Paula Lopes", presidente["NomeJuri"]);
            }
            finally
            {
                Apaga(plano);
            }
        }

        [Fact]
        public void A_permission_rule_is_set_and_read_back()
        {
            InProcess.NewSession();
            try
            {
                // Exam types and test types go in as XML lists. They read back comma-joined, so
                // types 1 and 3 give "1,3".
                Assert.True(RegrasFactory.SetConfigExamePermissao(2, 2, 2, 3, true, true, false, false, 1,
                    "<TiposExame><IDTipoExame>1</IDTipoExame><IDTipoExame>3</IDTipoExame></TiposExame>", "<TiposProva><IDTipoProva>1</IDTipoProva></TiposProva>"));
                DataRow r = RegrasFactory.GetConfigExamePermissao(2, 2, 2, 3).Rows[0];
                Assert.True(Convert.ToBoolean(r["CartaValida"]) && Convert.ToBoolean(r["TeoricaAprovado"]) && !Convert.ToBoolean(r["PraticaAprovado"]));
                Assert.Equal("1,3", r["TiposExame"]);
                // Reading by configuration id gives the same test types as the four-key read.
                Assert.Equal("1", Functions.GetConfigExamePermissao(Convert.ToInt32(r["IDConfiguracao"])).Rows[0]["TiposProva"]);
            }
            finally
            {
                Database.Scalar("DELETE FROM ConfigExamePermissao WHERE IDEpoca = 2 AND IDTipoProva = 2 AND IDChamada = 2 AND IDTipoExame = 3");
            }
        }
    }
}
