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
        public void Defaults_reads_a_value_through_the_session_connection()
        {
            InProcess.NewSession();
            Assert.Equal("620", PriraTec.DAO.Defaults.get(PriraTec.DAO.ValoresDefault.PortugalID));
        }
    }
}
