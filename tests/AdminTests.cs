/*
 * Exercises the back-office library in process against seeded collaborators, clients, groups,
 * series and posts. Each test opens a fresh session with InProcess.NewSession and calls an Admin
 * setter. It checks the result through the matching Admin getter or by reading tables directly
 * with Database.Scalar. Row finds a row by comparing string forms, and Unico builds names that
 * don't clash between runs. Tests that create accounts, groups or menus undo them in finally
 * blocks, while the permission, series and post tests leave their writes in place.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Back office (Admin), in-process, on the seeded back-office rows (collaborators 1201-1203,
    /// clients 1204-1205, helpdesk groups, queues, series, posts).
    /// </summary>
    public class AdminTests
    {
        static DataRow Row(DataTable dt, string column, object value)
        {
            // Both sides go through Convert.ToString, so an int argument such as 1203 matches a
            // long or string column holding the same digits; FirstOrDefault yields null when
            // nothing matches, which the tests use to assert that a row is gone.
            return dt.Rows.Cast<DataRow>().FirstOrDefault(r => Equals(Convert.ToString(r[column]), Convert.ToString(value)));
        }

        static string Unico(string prefixo)
        {
            // The "N" format has no hyphens, so the first 8 characters are hex digits: "cli."
            // becomes something like "cli.3f9a0c1e", keeping each run's account or group name
            // unique against seeded rows and earlier runs.
            return prefixo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void SicronizaNavegacao_writes_the_menus_and_items_of_the_xml()
        {
            InProcess.NewSession();
            // The XML names only menu 9120 and item 9122, yet the assertion below expects the
            // item's ParentID to be 9121, and the cleanup removes 9121 together with 9122.
            var xml = new StringBuilder("<root><menus><menu nome=\"Backoffice\" id=\"9120\">")
                .Append("<item id=\"9122\"><nome>Séries</nome><tooltip>Séries</tooltip><controlo>~/Ctls/Series.ascx</controlo></item>")
                .Append("</menu></menus></root>");
            try
            {
                // The first argument is passed as the string "1".
                Admin.SicronizaNavegacao("1", xml);
                Assert.Equal("~/Ctls/Series.ascx", Database.Scalar("SELECT Ctrl FROM Navegacao WHERE ID = 9122 AND TipoMenu = 3"));
                Assert.Equal(9121, Convert.ToInt32(Database.Scalar("SELECT ParentID FROM Navegacao WHERE ID = 9122")));
            }
            finally
            {
                // The item and 9121 are removed before menu 9120 in a separate statement, so
                // nothing that was written under the menu remains when the menu row goes.
                Database.Scalar("DELETE FROM Navegacao WHERE ID IN (9122, 9121)");
                Database.Scalar("DELETE FROM Navegacao WHERE ID = 9120");
            }
        }

        [Fact]
        public void SetClientes_saves_a_client_that_GetClientes_lists()
        {
            InProcess.NewSession();
            string user = Unico("cli.");
            // Id 0 creates a new client; the eighth argument (true) is what GetClientes reports as
            // TicketsEmpresa, and the last argument is the delete flag the next test sets.
            Admin.SetClientes(0, user, "Clube de Teste", "", user + "@exemplo.pt", "911111111", 7001, true, false);
            try
            {
                DataRow r = Row(Admin.GetClientes(), "Account", user);
                Assert.NotNull(r);
                Assert.Equal("911111111", r["Telemovel"]);
                Assert.True(Convert.ToBoolean(r["TicketsEmpresa"]));
            }
            finally
            {
                // The test never reads the new id, so cleanup deletes by the unique account name.
                Database.Scalar("DELETE FROM AdminAccount WHERE Account = @p0", user);
            }
        }

        [Fact]
        public void SetClientes_delete_flag_deactivates_the_account_and_drops_it_from_the_list()
        {
            InProcess.NewSession();
            string user = Unico("cli.");
            Admin.SetClientes(0, user, "Cliente a apagar", "x", user + "@exemplo.pt", "", 0, false, false);
            // The id is read back by account name so that the second SetClientes call can target
            // this exact row.
            long id = Convert.ToInt64(Database.Scalar("SELECT IDAccount FROM AdminAccount WHERE Account = @p0", user));

            try
            {
                // Same account, now with its real id and the delete flag set to true: the row is
                // kept but marked Desactivado = 1, and GetClientes no longer lists it.
                Admin.SetClientes(id, user, "Cliente a apagar", "", user + "@exemplo.pt", "", 0, false, true);

                Assert.Null(Row(Admin.GetClientes(), "Account", user));
                Assert.Equal(1, Convert.ToInt32(Database.Scalar("SELECT Desactivado FROM AdminAccount WHERE IDAccount = @p0", id)));
            }
            finally
            {
                // The deactivated row still exists, so it is deleted here for real.
                Database.Scalar("DELETE FROM AdminAccount WHERE IDAccount = @p0", id);
            }
        }

        [Fact]
        public void SetGruposFull_saves_members_and_responsible_and_SetGrupoResponsavel_replaces_it()
        {
            InProcess.NewSession();
            string nome = Unico("Grupo ");
            // Id 0 creates the group; "1,2" lists its two queues, "1201,1202" its members and the
            // array its responsible collaborator, so the checks below expect two queue rows,
            // members 1201 and 1202, and 1202 as responsible.
            Admin.SetGruposFull(0, nome, 1201, "1,2", false, "1201,1202", new long[] { 1202 });
            // The new id is found by its unique description in GetGrupos.
            int id = Convert.ToInt32(Row(Admin.GetGrupos(), "Descricao", nome)["IDGrupo"]);
            try
            {
                // Sorting the ids makes the comparison independent of the order in which rows come
                // back.
                Assert.Equal(new[] { 1201, 1202 }, Admin.GetColaboradoresGrupo(id).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["IDAccount"])).OrderBy(x => x));
                Assert.Equal(2, Admin.GetQueuesGrupo(id).Rows.Count);
                Assert.Equal(1202, Convert.ToInt32(Admin.GetColabResponsavelGrupo(id).Rows.Cast<DataRow>().Single()["IDAccount"]));

                // Single() after this call also proves the responsible was replaced rather than a
                // second one added.
                Admin.SetGrupoResponsavel(id, 1201);
                Assert.Equal(1201, Convert.ToInt32(Admin.GetColabResponsavelGrupo(id).Rows.Cast<DataRow>().Single()["IDAccount"]));
            }
            finally
            {
                // Cleanup goes through SetGrupos on the same id with an empty queue list and true
                // as its last argument, not through a direct DELETE.
                Admin.SetGrupos(id, nome, 1201, "", true);
            }
        }

        [Fact]
        public void Step_and_transition_permissions_are_saved_and_read_back()
        {
            InProcess.NewSession();
            // The setter takes the step (3) before the collaborator (1202), while
            // GetPermissoesPassos takes the collaborator first; the two flags come back as Ler =
            // true and Escrever = false.
            Admin.SetPermissoesPasso(3, 1202, true, false);
            // Execute permission for collaborator 1202 on the transition from step 2 to step 3,
            // read back as Executar.
            Admin.SetPermissaoTransicao(1202, 2, 3, true);

            DataRow passo = Admin.GetPermissoesPassos(1202L, 3L).Rows.Cast<DataRow>().Single();
            Assert.True(Convert.ToBoolean(passo["Ler"]));
            Assert.False(Convert.ToBoolean(passo["Escrever"]));
            Assert.True(Convert.ToBoolean(Admin.GetPermissoesTransicoes(1202L, 2L, 3L).Rows.Cast<DataRow>().Single()["Executar"]));
        }

        [Fact]
        public void SetSerie_sets_the_number_that_GetSeries_lists()
        {
            InProcess.NewSession();
            // IFNULL gives 0 when the series has no row yet; adding 1 always stays above the last
            // number, so the test still passes when run again.
            long actual = Convert.ToInt64(Database.Scalar("SELECT IFNULL(MAX(Numero), 0) FROM AdminSeries WHERE Codigo = 'GUIA' AND Ano = 2026"));

            // SetSerie reports success as an empty string instead of a status value.
            Assert.Equal("", Admin.SetSerie("GUIA", 2026, "", "", actual + 1, 1201));

            DataRow r = Admin.GetSeries().Rows.Cast<DataRow>().Single(x => (string)x["Codigo"] == "GUIA" && Convert.ToInt32(x["Ano"]) == 2026);
            Assert.Equal(actual + 1, Convert.ToInt64(r["Numero"]));
        }

        [Fact]
        public void SetSerie_refuses_a_number_below_the_last_one_with_its_error_text()
        {
            InProcess.NewSession();
            // The seeded last number of this series is 125, so 1 is below it; SetSerie returns the
            // error text rather than throwing, and the stored number stays 125.
            string erro = Admin.SetSerie("INSC", 2026, "", "", 1, 1201);

            Assert.Contains("inferior ao último número", erro);
            Assert.Equal(125L, Convert.ToInt64(Database.Scalar("SELECT Numero FROM AdminSeries WHERE Codigo = 'INSC' AND Ano = 2026")));
        }

        [Fact]
        public void SaveUtilizadoresPorPosto_reads_the_users_from_the_xml()
        {
            InProcess.NewSession();
            // Two UTILIZADOR elements each carry an IDACCOUNT; afterwards the post lists exactly
            // 1202 and 1203, and the reverse lookup from user 1203 finds post 2.
            Admin.SaveUtilizadoresPorPosto(2, "<ROOT><UTILIZADOR><IDACCOUNT>1202</IDACCOUNT></UTILIZADOR><UTILIZADOR><IDACCOUNT>1203</IDACCOUNT></UTILIZADOR></ROOT>");

            Assert.Equal(new[] { 1202, 1203 }, Admin.GetUtilizadoresPorPosto(2).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["IDAccount"])).OrderBy(x => x));
            Assert.NotNull(Row(Admin.GetPostosPorUtilizador(1203), "IDPosto", 2));
        }

        [Fact]
        public void User_flags_follow_each_collaborator()
        {
            InProcess.NewSession();
            // The seeded collaborators differ in these flags: 1201 may do both, while 1202 may not
            // create service numbers and 1203 may not skip invoice creation.
            Assert.True(Admin.UserPodeCriarNumerosServico(1201));
            Assert.False(Admin.UserPodeCriarNumerosServico(1202));
            Assert.True(Admin.UserPodeEvitarCriacaoFactura(1201));
            Assert.False(Admin.UserPodeEvitarCriacaoFactura(1203));
        }
    }
}
