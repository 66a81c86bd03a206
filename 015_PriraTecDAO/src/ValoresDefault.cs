using PriraTec.BO;

namespace PriraTec.DAO
{
    /// <summary>
    /// Keys for the institution's default settings, numbered 0 to 10 without gaps.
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
    }
}
