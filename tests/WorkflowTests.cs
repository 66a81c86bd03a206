/*
 * Tests the workflow manager: defining processes with steps, transitions, code actions and
 * conditions, attaching requests and moving them, and refusing duplicate names, deletions and
 * attachment paths. DefineProcesso builds a two-step process with a unique name. It returns the
 * process id and the ids of the initial and final steps, which the tests read as p[0], p[1] and
 * p[2]. Calls that need the site's folders go through Pagina, which has a site page run them and
 * returns its trimmed text.
 */
using System;
using System.Linq;
using WFlowMngr.Business;
using WFlowMngr.MO;
using Xunit;

namespace Tests
{
    public class WorkflowTests
    {
        /// <summary>The site page that runs the workflow calls needing the site's paths (~/Bin, ~/Upload).</summary>
        private static string Pagina(string query)
        {
            var site = SiteClient.NewSession();
            // The reply is plain text, such as "ok" or an exception type name, and Trim removes
            // surrounding whitespace.
            return site.Get("TestWorkflow.aspx?idu=101&" + query).Trim();
        }

        /// <summary>Defines a process: Aberto (initial) -> Fechado (final) on "Fechar", with the code action AnexaCartaCacador.</summary>
        private static int[] DefineProcesso()
        {
            // A GUID suffix keeps the name unique across runs, since duplicate descriptions are
            // refused.
            string nome = "Teste WF " + Guid.NewGuid().ToString("N").Substring(0, 8);
            BS_Processo.SaveProcesso(101, new MO_Processo { Description = nome, Activo = true });
            // The new process id is found by its unique description.
            int id = BS_Processo.GetProcesso().Single(p => p.Description == nome).IDProcesso;
            BS_Processo.AddPasso(id, new MO_Passo { Description = "Aberto", Question = "Fechar?", Inicial = true });
            BS_Processo.AddPasso(id, new MO_Passo { Description = "Fechado", Final = true });
            var passos = BS_Processo.GetPassos(id);
            // Single works because the process has exactly one initial and one final step.
            int de = passos.Single(p => p.Inicial).IDPasso, para = passos.Single(p => p.Final).IDPasso;
            BS_Processo.SaveTransition(id, new MO_Transicao { IDStepFrom = de, IDStepTo = para, Answer = "Fechar", Active = true });
            int accao = BS_Accao.GetListaAccoes().Single(a => a.SPName == "AnexaCartaCacador").IDAccao;
            // Binds the action to the transition from the initial to the final step, so moving a
            // request along it runs the action.
            BS_Accao.AddActionTransitionAssociation(de, para, accao);
            return new[] { id, de, para };
        }

        [Fact]
        public void Process_is_defined_with_steps_transition_action_and_condition()
        {
            InProcess.NewSession(101, 101);
            int[] p = DefineProcesso();
            var cond = new MO_Condicao { Description = "Cond " + Guid.NewGuid().ToString("N"), Active = true, SPName = "sp_x" };
            // The ampersand checks that a sub-condition description survives storage and reading
            // back.
            cond.SubConditions.Add(new MO_Condicao { Description = "Sub A&B", Active = true, SPName = "sp_y" });
            BS_Condicoes.SaveCondicao(cond);
            int idCond = BS_Condicoes.GetListaCondicoes().Single(c => c.Description == cond.Description).ConditionID;
            // Ties the condition to the transition leaving step p[1] on the answer Fechar.
            BS_Condicoes.SaveAssociacaoCondicoes(p[1], "Fechar", idCond, 0, false);

            Assert.Equal(new[] { "Aberto", "Fechado" }, BS_Processo.GetPassos(p[0]).Select(x => x.Description));
            var t = BS_Processo.GetTransitionList(p[0]).Single();
            // After the association, the transition carries the condition id.
            Assert.Equal(new object[] { p[1], p[2], "Fechar", idCond }, new object[] { t.IDStepFrom, t.IDStepTo, t.Answer, t.IDCondition });
            Assert.Equal("AnexaCartaCacador", BS_Accao.GetAccoesPorTransicao(p[1], p[2]).Single().SPName);
            Assert.Equal("Sub A&B", BS_Condicoes.FindCondicaoByID(idCond).SubConditions.Single().Description);
            // On success the condition routes to the transition's destination step.
            Assert.Equal(p[2], BS_Condicoes.GetCondicoesByTransicao(p[1], "Fechar").Single().IDPassoParaSucesso);
        }

        [Fact]
        public void Request_moved_by_a_transition_gets_the_licence_pdf_and_its_history()
        {
            InProcess.NewSession(101, 101);
            int[] p = DefineProcesso();
            // The entity type links requests to the process, so attaching puts the request on the
            // initial step.
            int tipo = WFlow.WF.CriaTipoEntidade("Tipo " + p[0], null, p[0], 101);
            long pedido = WFlow.WF.AttatchToProcess((long)tipo, 101);
            Assert.Equal(p[1], WFlow.WF.PedidoGetIDPassoActual(pedido));

            // The page moves the request to the final step, which runs AnexaCartaCacador and needs
            // the site's folders.
            Assert.Equal("ok", Pagina("pedido=" + pedido + "&para=" + p[2]));

            Assert.Equal("Fechado", WFlow.WF.GetSituacaoPedido(pedido).PassoActual);
            // Two history rows: one for the attach and one for the move.
            Assert.Equal(2, WFlow.WF.GetHistoricoPedido(pedido).Rows.Count);
            var anexo = WFlow.WF.DevolveAnexos(pedido).Single();
            Assert.Equal(new object[] { "rptEmiteCartaCacador.pdf", "Carta de Caçador" }, new object[] { anexo.FicheiroNome, anexo.FicheiroDescricao });
            // The first four bytes of the stored attachment must be the PDF signature.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(WFlow.WF.DevolveAnexo((int)anexo.IDFicheiro), 0, 4));
        }

        [Fact]
        public void Ticket_search_by_xml_filter_finds_the_request()
        {
            InProcess.NewSession(101, 101);
            // Attaches entity 777001 to the process by name, so the ticket search below can filter
            // on it.
            long pedido = WFlow.WF.AttatchToProcess("Inscrição Exame", 777001);
            var dt = PriraTec.DAO.HDTicket.PesquisaTickets("<Filtro><IDTipoEntidade>1</IDTipoEntidade><IDEntidade>777001</IDEntidade><Abertos>1</Abertos></Filtro>");
            Assert.Contains(pedido, dt.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt64(r["IDTicket"])));
            // Every open ticket found for the entity sits on the process's first step.
            Assert.All(dt.Rows.Cast<System.Data.DataRow>(), r => Assert.Equal("Inscrição submetida", r["Passo"]));
        }

        [Fact]
        public void Duplicate_process_description_is_refused()
        {
            InProcess.NewSession(101, 101);
            Assert.Throws<WFlowMngr.Exceptions.ExceptionDuplicateProcessDescription>(() =>
                BS_Processo.SaveProcesso(101, new MO_Processo { Description = "Inscrição Exame", Activo = true }));
        }

        [Fact]
        public void Process_with_open_requests_is_not_deleted()
        {
            InProcess.NewSession(101, 101);
            int[] p = DefineProcesso();
            WFlow.WF.AttatchToProcess((long)WFlow.WF.CriaTipoEntidade("Tipo " + p[0], null, p[0], 101), 101);
            // A process with an open request refuses deletion and is still listed afterwards.
            Assert.Throws<WFlowMngr.Exceptions.ExceptionProcessoHasPedidos>(() => BS_Processo.DeleteProcesso(p[0]));
            Assert.Contains(BS_Processo.GetProcesso(), x => x.IDProcesso == p[0]);
        }

        [Fact]
        public void Condition_failure_routing_keeps_next_condition_and_step()
        {
            InProcess.NewSession(101, 101);
            string n = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Refs name steps and conditions inside the XML. The three Rota elements share one
            // transition and condition: success goes to B, and the two failure routes give the
            // next condition c2 and the step C. The asserts show these merge into one record.
            BS_Processo.ImportarXML("<Processo Descricao=\"Import " + n + "\"><Passo Ref=\"a\" Descricao=\"A\" Inicial=\"1\"/>"
                + "<Passo Ref=\"b\" Descricao=\"B\" Final=\"1\"/><Passo Ref=\"c\" Descricao=\"C\" Final=\"1\"/><Transicao De=\"a\" Para=\"b\" Resposta=\"Sim\"/>"
                + "<Condicao Ref=\"c1\" Descricao=\"Pago " + n + "\"/><Condicao Ref=\"c2\" Descricao=\"Isento " + n + "\"/>"
                + "<Rota De=\"a\" Resposta=\"Sim\" Condicao=\"c1\" Sucesso=\"1\" Para=\"b\"/><Rota De=\"a\" Resposta=\"Sim\" Condicao=\"c1\" Sucesso=\"0\" CondicaoNext=\"c2\"/>"
                + "<Rota De=\"a\" Resposta=\"Sim\" Condicao=\"c1\" Sucesso=\"0\" Para=\"c\"/></Processo>", 101);
            var passos = BS_Processo.GetPassos(BS_Processo.GetProcesso().Single(x => x.Description == "Import " + n).IDProcesso);
            int a = passos.Single(x => x.Description == "A").IDPasso;

            var ct = BS_Condicoes.GetCondicoesByTransicao(a, "Sim").Single();
            Assert.Equal(BS_Condicoes.GetListaCondicoes().Single(c => c.Description == "Isento " + n).ConditionID, ct.IDCondicaoInsucesso);
            Assert.Equal(passos.Single(x => x.Description == "C").IDPasso, ct.IDPassoParaInsucesso);
            Assert.Equal(passos.Single(x => x.Description == "B").IDPasso, ct.IDPassoParaSucesso);
        }

        [Fact]
        public void Attachment_outside_the_upload_folder_is_refused()
        {
            InProcess.NewSession(101, 101);
            long pedido = WFlow.WF.AttatchToProcess("Inscrição Exame", 777002);
            // A name climbing out with ../ is refused: the page reports
            // UnauthorizedAccessException and stores no attachment.
            Assert.StartsWith("UnauthorizedAccessException", Pagina("pedido=" + pedido + "&nome=../web.config"));
            Assert.Empty(WFlow.WF.DevolveAnexos(pedido));
        }
    }
}
