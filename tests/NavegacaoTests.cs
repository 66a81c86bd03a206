using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The frame of the screens behind the login (menu bar by permissions, logout, error page) over
    /// HTTP; navigation, permissions, side menu and infraction cases in-process.
    /// </summary>
    public class NavegacaoTests
    {
        private static readonly string[] Botoes = { "Início", "Novo Requerimento", "Inscrição em Exame", "Pagamentos Pendentes", "Dados do Utilizador", "Dados da Entidade" };

        private static List<string> BotoesDoMenu(string html)
        {
            return Botoes.Where(b => html.Contains("\">" + b + "</a>")).ToList();
        }

        /// <summary>A new infraction notice (auto) to open cases on.</summary>
        private static long NovoAuto()
        {
            return Convert.ToInt64(Database.Scalar("INSERT INTO INF_Autos (NumAuto, DataAuto, IDTipoInfraccao, IDConcelho) VALUES ('AN-TESTE', NOW(), 1, 1106); SELECT LAST_INSERT_ID()"));
        }

        [Fact]
        public void Frame_shows_only_the_buttons_of_the_users_group_and_logout_lands_on_the_landing_screen()
        {
            SiteClient candidato = SiteClient.NewSession("ide=101&idu=101&account=manuel.ferreira@localhost");
            Assert.Equal(Botoes, BotoesDoMenu(candidato.Html));

            SiteClient consulta = SiteClient.NewSession("ide=102&idu=1302&account=consulta@localhost");
            Assert.Contains("consulta@localhost", consulta.Html);
            Assert.Equal(new[] { "Início", "Dados do Utilizador" }, BotoesDoMenu(consulta.Html));

            // The page-level LinkButton posts back as __doPostBack('BtnLogout',''), with no naming prefix
            // for Post's pattern to match: "|BtnLogout" matches the bare name.
            consulta.Post(new Dictionary<string, string>(), "|BtnLogout");
            Assert.EndsWith("Registo.aspx?ctrl=~/Ctls/Autenticacao/Home.ascx", Uri.UnescapeDataString(consulta.Address.PathAndQuery));
            consulta.Get("Layout.aspx?ctrl=~/Ctls/Home/Home.ascx");
            Assert.Contains("Registo.aspx", consulta.Address.AbsolutePath);
        }

        [Fact]
        public void User_without_navigation_permissions_sees_no_menu_button()
        {
            SiteClient site = SiteClient.NewSession("ide=101&idu=1303&account=sem.acessos@localhost");
            Assert.Contains("sem.acessos@localhost", site.Html);
            Assert.Empty(BotoesDoMenu(site.Html));
        }

        [Fact]
        public void Error_redirect_lands_on_the_frame_showing_the_message()
        {
            SiteClient site = SiteClient.NewSession("ide=101&idu=101");
            site.Get("TestNavegacao.aspx?accao=AccaoInexistente");
            Assert.Equal("/Layout.aspx", site.Address.AbsolutePath);
            Assert.Contains("Ocorreu um erro:", site.Html);
            Assert.Contains("AccaoInexistente", site.Html);
        }

        [Fact]
        public void Group_permissions_written_are_read_back_and_build_its_side_menu()
        {
            InProcess.NewSession();
            var exames = new[] { 130, 131, 132 }.Select(p => new Permissoes { IDGrupo = 1301, Perms = p, Acesso = true }).ToList();
            Aplicacao.APP_EscrevePermissoesGrupo(exames);
            try
            {
                List<int> navegacao = Aplicacao.APP_GetGroupNavigation(1301);
                Assert.Equal(new[] { 100, 110, 111, 112, 130, 131, 132, 150, 151, 152 }, navegacao);
                Assert.Contains(PermissoesDAO.MapeiaNavegacaoEPermissoes(), p => p.IDGrupo == 1301 && p.Perms == 132 && p.Acesso);
                Assert.Equal(131, Convert.ToInt32(Aplicacao.APP_GetGruposPorAreaPrincipal(130).Rows[0]["ID"]));
                Assert.Equal(132, Convert.ToInt32(Aplicacao.APP_GetItemsPorGrupoMenu(131).Rows[0]["ID"]));


                SiteClient site = SiteClient.NewSession("ide=1301&idu=1302&account=consulta@localhost");
                Assert.Contains("\">Inscrição em Exame</a>", site.Html);
                site.Get("TestNavegacao.aspx?op=menu&nome=Exames");
                Assert.Equal("Inicio|True\nExames|True|~/Ctls/PedidoInscricao.ascx|True", site.Html.Trim());
                site.Get("TestNavegacao.aspx?op=menu&nome=Pagamentos");
                Assert.Equal("Inicio|False\nPagamentos|False|~/Ctls/PagamentosPendentes.ascx|False", site.Html.Trim());
            }
            finally
            {
                exames.ForEach(p => p.Acesso = false);
                Aplicacao.APP_EscrevePermissoesGrupo(exames);
            }
            Assert.DoesNotContain(132, Aplicacao.APP_GetGroupNavigation(1301));
        }

        [Fact]
        public void Module_info_and_navigation_xml_are_read_past_a_comment()
        {
            SiteClient site = SiteClient.NewSession("ide=101&idu=101");
            site.Get("TestNavegacao.aspx?op=nav");
            Assert.StartsWith("Inscricoes|100\n110|112|~/Ctls/Home/Home.ascx\n120|122|", site.Html);
            Assert.Equal(7, site.Html.Trim().Split('\n').Length);
        }

        [Fact]
        public void Infraction_case_saved_with_properties_is_read_back_by_its_request()
        {
            InProcess.NewSession(1, 101);
            long idAuto = NovoAuto();
            long idProcesso = Infraccoes.ProcessoGravaDadosGerais(idAuto, 2, 1301, new DateTime(2025, 10, 12, 8, 30, 0), null);
            long idPedido = WFlow.WF.AttatchToProcess("Processo de Infracção", idProcesso);
            Infraccoes.ProcessoGravaPropriedades(idPedido, "<ROOT><P><N>Tribunal</N><V>Tribunal Judicial da Comarca de Évora</V></P><P><N>NUIPC</N><V>123/25.0GBEVR</V></P></ROOT>");

            Hashtable propriedades = Infraccoes.ProcessoLePropriedades(idPedido);
            Assert.Equal("Tribunal Judicial da Comarca de Évora", propriedades["Tribunal"]);
            Assert.Equal("123/25.0GBEVR", propriedades["NUIPC"]);
            Assert.Equal(idProcesso, Infraccoes.GetIDProcessoPorPedido(idPedido));
            string numero = Infraccoes.GetNumProcessoPorPedido(idPedido);
            DataRow listado = PriraTec.DAO.InfraccoesFactory.PesquisaAutos().Rows.Cast<DataRow>().Single(r => (long)r["IDProcesso"] == idProcesso);
            Assert.Equal(numero, listado["NProcesso"]);
            Assert.Equal("Processo-crime", listado["tipoProcesso"]);
            Assert.Contains(Infraccoes.CarregaDadosAuto(idAuto).Tables[1].Rows.Cast<DataRow>(), r => Convert.ToInt64(r["IDProcesso"]) == idProcesso);
        }

        [Fact]
        public void Property_not_defined_for_the_case_type_is_refused()
        {
            InProcess.NewSession(1, 101);
            long idPedido = WFlow.WF.AttatchToProcess("Processo de Infracção", 1);
            Exception erro = Assert.ThrowsAny<Exception>(() => Infraccoes.ProcessoGravaPropriedades(idPedido, "<ROOT><P><N>Tribunal</N><V>X</V></P></ROOT>"));
            Assert.Contains("Propriedade não definida", erro.Message);
            Assert.Equal("250.00", Infraccoes.ProcessoLePropriedades(idPedido)["ValorCoima"]);
        }

        [Fact]
        public void Crime_decisions_close_the_case_and_inhibit_the_offender()
        {
            InProcess.NewSession(1, 101);
            long idProcesso = Infraccoes.ProcessoGravaDadosGerais(NovoAuto(), 2, 1301, new DateTime(2025, 11, 3), null);
            Infraccoes.ProcessoCrime_GravaDecisoes(idProcesso, new List<int> { 1, 6 }, new DateTime(2025, 12, 1), new DateTime(2025, 12, 1), null, "Espingarda", null);
            Assert.Equal(new[] { 1, 6 }, Infraccoes.GetDecisoesActivasPorProcesso(idProcesso).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["IDDecisao"])));
            Assert.True(Infraccoes.ProcessoVerificaInibicao(idProcesso));
            Assert.Equal("Transitado em julgado", PriraTec.DAO.InfraccoesFactory.PesquisaAutos().Rows.Cast<DataRow>().Single(r => (long)r["IDProcesso"] == idProcesso)["situacao"]);
        }

        [Fact]
        public void Insurer_added_is_listed_and_removed()
        {
            InProcess.NewSession();
            string nome = "Seguradora " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(Infraccoes.AdicionarSeguradora(2, nome, 101));
            DataRow nova = Infraccoes.GetSeguradoras(1, 101).Rows.Cast<DataRow>().Single(r => (string)r["Descricao"] == nome);
            Assert.Throws<System.Data.SqlClient.SqlException>(() => Infraccoes.AdicionarSeguradora(2, nome, 101));

            Assert.True(Infraccoes.EliminarSeguradoras(4, Convert.ToInt32(nova["IDSeguradora"]), 101));
            Assert.DoesNotContain(Infraccoes.GetSeguradoras(1, 101).Rows.Cast<DataRow>(), r => (string)r["Descricao"] == nome);
        }

        [Fact]
        public void Approval_right_is_refused_for_a_request_assigned_to_another_user()
        {
            InProcess.NewSession();
            long idReq = Convert.ToInt64(Database.Scalar(
                "INSERT INTO Requerimentos (IDEntidade, IDTipoRequerimento, DataPedido, DataRegisto) VALUES (101, 1, NOW(), NOW()); SELECT LAST_INSERT_ID()"));
            Database.Scalar("INSERT INTO WFPedido (IDTipoEntidade, IDEntidade, IDProcesso, IDPassoActual, IDAccountAtribuicao) VALUES (2, @p0, 2, 5, 101)", idReq);

            Assert.True(Permissoes.PermissoesParaDeferirRequerimento(idReq, 101));
            Assert.False(Permissoes.PermissoesParaDeferirRequerimento(idReq, 102));
        }
    }
}
