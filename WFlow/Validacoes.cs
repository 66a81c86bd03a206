using System;

/// <summary>
/// Validações dos dados introduzidos nos ecrãs: número de contribuinte e datas dos documentos.
/// </summary>
public static class Validacoes
{
    /// <summary>Número de contribuinte português: nove dígitos com dígito de controlo módulo 11.</summary>
    public static bool validaNumeroContribuinte(long numero)
    {
        return numero >= 100000000 && numero <= 999999999 && VELRIVEXUtils.Utilidades.ValidarDocumento((int)numero);
    }

    /// <summary>
    /// Um documento do requerimento não pode ter sido emitido depois de hoje; o atestado médico (tipo 2)
    /// e o registo criminal (tipo 3) seguem a sua regra dos três meses.
    /// </summary>
    public static bool ValidaDataEmissaoDocumentoRequerimento(DateTime data, string idTipoDoc)
    {
        if (idTipoDoc == "2")
            return ValidaDataEmissaoAtestadoMedico(data);
        if (idTipoDoc == "3")
            return ValidaDataEmissaoRegistoCriminal(data);
        return data.Date <= DateTime.Today;
    }

    /// <summary>O documento de identificação não pode estar caducado.</summary>
    public static bool ValidaDataValidadeDocumentoIdentificacao(DateTime data, int idTipoDocIdent)
    {
        return data.Date >= DateTime.Today;
    }

    /// <summary>O registo criminal é válido por três meses a contar da emissão.</summary>
    public static bool ValidaDataEmissaoRegistoCriminal(DateTime data)
    {
        return data.Date <= DateTime.Today && data.Date >= DateTime.Today.AddMonths(-3);
    }

    /// <summary>O atestado médico é válido por três meses a contar da emissão.</summary>
    public static bool ValidaDataEmissaoAtestadoMedico(DateTime data)
    {
        return data.Date <= DateTime.Today && data.Date >= DateTime.Today.AddMonths(-3);
    }
}
