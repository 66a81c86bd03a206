/*
 * Lists the default settings an institution can hold, one member per setting, used as lookup keys,
 * for example PortugalID in the country checks.
 */
namespace PriraTec.DAO
{
    /// <summary>
    /// Keys for the institution's default settings; Defaults.get sends the member's name.
    /// </summary>
    public enum ValoresDefault
    {
        IDENTIDADEINTERNA = 0,
        TipoDocumentoBI = 1,
        IDPRODUTOINSCRICAO = 2,
        PaisPortugal = 3,
        NrLinhasExtraPauta = 4,
        ID1CHAMADA = 5,
        IDTIPOMOEDA = 6,
        ModoPagDinheiro = 7,
        MotAlteracaoNovaEntidade = 8,
        EpocaExcepcional = 9,
        IDADEMINIMA = 10,
        /// <summary>
        /// From here on members have no explicit value and continue from 10, so EmailSMTP is 11 and
        /// IDUtilizadorSistema is 20; inserting a member above shifts them.
        /// </summary>
        EmailSMTP,
        emailFrom,
        passWordEmail,
        CodPostalDefault,
        ConnectionStringCPSys,
        EmailSMTPPorta,
        EmailSmtpSSL,
        PortugalID,
        TAXABILHETE,
        IDUtilizadorSistema,
    }
}
