using System;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Theory]
        [InlineData(123456789, true)]
        [InlineData(123456788, false)]
        [InlineData(12345678, false)]
        public void ValidarDocumento_checks_the_nine_digit_check_digit(int numero, bool valido)
        {
            Assert.Equal(valido, VELRIVEXUtils.Utilidades.ValidarDocumento(numero));
        }

        [Fact]
        public void TripleDES_password_round_trips_deterministically()
        {
            string cifra = Utilidades.Main.LorsaNiaSecEncryptTripleDES("Segredo#2024");
            Assert.NotEqual("Segredo#2024", cifra);
            Assert.Equal(cifra, Utilidades.Main.LorsaNiaSecEncryptTripleDES("Segredo#2024"));
            Assert.DoesNotContain("'", cifra);
            Assert.Equal("Segredo#2024", Utilidades.Main.LorsaNiaSecDecryptTripleDES(cifra));
        }

        [Fact]
        public void NewLorsaNiaData_is_refused_without_a_licence()
        {
            var ex = Assert.Throws<InvalidOperationException>(() =>
                new Utilidades.Main().NewLorsaNiaData(LorsaNia.Data.DataBaseType.SqlClient, "Server=127.0.0.1"));
            Assert.Equal("Uso não autorizado dos componentes", ex.Message);
        }
    
        [Fact]
        public void Log_and_parameters_are_refused_without_a_licence()
        {
            LorsaNia.Data.Data data = null;
            Refused(() => Utilidades.Main.LorsaNiaLogLogin(ref data, null, 1, "", "maquina", "browser", "127.0.0.1", "Unix", ""));
            Refused(() => Utilidades.Main.LorsaNiaLogError(ref data, new Exception("erro"), 1, "maquina", "IP:127.0.0.1"));
            Refused(() => Utilidades.Main.GetParameterValue(ref data, "PrioridadeDefault"));
        }

        [Fact]
        public void Password_change_of_the_session_user_is_refused_without_a_licence()
        {
            var user = (LorsaNia.User.User)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LorsaNia.User.User));
            Refused(() =>
            {
                LorsaNia.Data.Data data = new Utilidades.Main().NewLorsaNiaData(LorsaNia.Data.DataBaseType.SqlClient, Database.ConnectionString);
                user.ChangePassword(ref data, "Antiga#1", "Nova#1");
            });
        }

        [Fact]
        public void Security_administration_and_its_account_calls_are_refused_without_a_licence()
        {
            Refused(() =>
            {
                LorsaNia.Administration.Library.Utils.InicializaData("SqlServer", Database.ConnectionString);
                Utilidades.Main.CriaUtilizador("novo@teste.pt", "Novo", "Segredo#1", "novo@teste.pt");
            });
        }

        private static void Refused(Action call)
        {
            Assert.Equal("Uso não autorizado dos componentes", Assert.ThrowsAny<InvalidOperationException>(call).Message);
        }

        [Fact]
        public void Defaults_reads_a_value_through_the_session_connection()
        {
            InProcess.NewSession();
            Assert.Equal("1", PriraTec.DAO.Defaults.get(PriraTec.DAO.ValoresDefault.PortugalID));
        }
    }
}
