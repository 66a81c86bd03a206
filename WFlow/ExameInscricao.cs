/*
 * Builds an exam registration record and serializes it to XML under the root "ItemsExame".
 * InsertInscricaoWithFiles maps the fields of an Entidade.Inscricao into that record and sets the
 * data-collection entity to the configured system user id. It serializes the file list with
 * ListObjectSaveFile.ConvertInXml and passes both XML strings to
 * InscricoesFactory.InsertInscricaoExameWithFiles. The acting user id taken from the session
 * "User" object goes along with them, and the long returned by the factory is passed back to the
 * caller.
 */
using PriraTec.DAO;
using System;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Xml.Serialization;

[XmlRoot("ItemsExame")]
public class ExameInscricao
{
    public int IDApplication;
    public long IDEntidadeUtente;
    public long IDEntidadeRecepcao;
    public long IDEntidadeRecolhaDados;
    public long IDEntidadeEmissora;
    public int IDMetodo;
    public string NDocPagamento;
    public DateTime DataRecepcao;
    public string NumeroCartaCacador;
    public bool SabeLer;
    public int IDServicoNucleo;
    public long IDPlanoExame;

    public ExameInscricao()
    {
    }

    /// <summary>
    /// The parameter order differs from the field order: idServicoNucleo comes before idMetodo.
    /// Positional callers must follow the signature, because both are ints and a swap would compile
    /// unnoticed.
    /// </summary>
    public static ExameInscricao getNewInscricao(int idApp, long idEntidadeUtente, long idEntidadeRecepcao, long idEntidadeRecolhaDados, long idEntidadeEmissora,
        string nDocPagamento, DateTime dataRecepcao, string numeroCartaCacador, bool sabeLer, int idServicoNucleo, int idMetodo, long idPlanoExame)
    {
        ExameInscricao newInscricao = new ExameInscricao();

        newInscricao.IDApplication = idApp;
        newInscricao.IDEntidadeUtente = idEntidadeUtente;
        newInscricao.IDEntidadeRecepcao = idEntidadeRecepcao;
        newInscricao.IDEntidadeRecolhaDados = idEntidadeRecolhaDados;
        newInscricao.IDEntidadeEmissora = idEntidadeEmissora;
        newInscricao.IDMetodo = idMetodo;
        newInscricao.NDocPagamento = nDocPagamento;
        newInscricao.DataRecepcao = dataRecepcao;
        newInscricao.NumeroCartaCacador = numeroCartaCacador;
        newInscricao.SabeLer = sabeLer;
        newInscricao.IDServicoNucleo = idServicoNucleo;
        newInscricao.IDPlanoExame = idPlanoExame;
        return newInscricao;
    }

    public static string ConvertInXml(ExameInscricao inscricao)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ExameInscricao));
        StringWriter sw = new StringWriter();
        serializer.Serialize(sw, inscricao);

        return sw.ToString();
    }

    /// <summary>
    /// The session must hold a User object under "User". Without it the IDUser read fails before
    /// anything is inserted.
    /// </summary>
    public static long InsertInscricaoWithFiles( long idEntidade, long idPlanoExame, Entidade.Inscricao inscricao, ListObjectSaveFile ListFiles, int IdServicoNucleo)
    {
        try
        {
            int idUtilizador = Convert.ToInt32(Defaults.get(ValoresDefault.IDUtilizadorSistema));

            // IDEntidadeRecolhaDados gets the configured system user id.
            ExameInscricao inscricaoToInsert = getNewInscricao(Utils.GetIDApplication(), idEntidade, inscricao.IDEntidadeReceptora, idUtilizador, inscricao.IDEntidadeEmissora,
                inscricao.NDocPagamento, inscricao.DataRecepcao, inscricao.CartaCacador, inscricao.SabeLer, IdServicoNucleo, inscricao.IDMetodo, idPlanoExame);

            // The registration and the file list travel as two separate XML strings, so their root
            // elements come from each class's own serialization settings.
            string inscricaoInXml = ConvertInXml(inscricaoToInsert);
            string listFilesInXml = ListObjectSaveFile.ConvertInXml(ListFiles);
            // IDUser is widened to long for the factory call.
            return InscricoesFactory.InsertInscricaoExameWithFiles((long)((LorsaNia.User.User)HttpContext.Current.Session["User"]).IDUser, inscricaoInXml, listFilesInXml);
        }

        catch (Exception ex)
        {
            // Nothing is logged here, and every failure reaches the caller.
            throw ex;
        }
    }
}
