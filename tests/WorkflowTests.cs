using System;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class WorkflowTests
    {
        /// <summary>An in-process session with the user (as the login would put it) of account 101.</summary>
        private static void Sessao(int idAccount = 101)
        {
            var s = InProcess.NewSession(101);
            var user = (LorsaNia.User.User)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LorsaNia.User.User));
            typeof(LorsaNia.User.User).GetField("idAccount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(user, idAccount);
            s["User"] = user;
        }

        [Fact]
        public void Request_starts_for_an_enrolment_at_the_initial_step()
        {
            Sessao();
            long id = WFlow.WF.AttatchToProcess("Inscrição Exame", 424242);
            Assert.True(id > 0);
            Assert.Equal(1, WFlow.WF.PedidoGetIDPassoActual(id));
            Assert.Equal("Inscrição submetida", WFlow.WF.GetSituacaoPedido(id).PassoActual);
        }
    }
}
namespace Tests
{
    public class WorkflowProbe
    {
        [Fact]
        public void Probe()
        {
            InProcess.NewSession(101);
            throw new Exception(System.Web.HttpContext.Current.Server.MapPath("~/Bin/WFAccoes.dll") + " | " + System.Web.HttpContext.Current.Server.MapPath("~/Upload/"));
        }
    }
}
