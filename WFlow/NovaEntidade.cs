/*
 * Holds a record of string fields, two Morada addresses and a list of TipoEntidade as public
 * fields that XmlSerializer maps to elements under a ROOT element. ConvertInXml turns one instance
 * into that XML text. Morada and TipoEntidade are plain nested records, and each keeps a public
 * parameterless constructor because XmlSerializer needs one.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using PriraTec;

[XmlRoot("ROOT")]
public class NovaEntidade
{
    public string IdPaisNacionalidade;
    public string NIF;
    public string Nome;
    public string DataNascimento;
    public string Sexo;
    public string IdTipoDocumento;
    public string NDocDi;
    public string CkDigit;
    public string DataEmissao;
    public string LocalEmissao;
    public string DataValidade;
    [XmlElement("MoradaP")]
    public Morada MoradaP;
    [XmlElement("MoradaC")]
    public Morada MoradaC;


    public string Telefone1;
    public string Nome1; //v2.23
    public string Telefone2;
    public string Nome2;//v2.23
    public string Fax;
    public string Email;

    /// <summary>
    /// XmlElement on a list writes each TipoEntidade as a repeated TiposEntidade element directly
    /// under ROOT, with no wrapping element; a null list writes nothing.
    /// </summary>
    [XmlElement("TiposEntidade")]
    public List<TipoEntidade> ListTiposEntidade;

    public NovaEntidade()
    {

    }


    public static string ConvertInXml(NovaEntidade entidade)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(NovaEntidade));

        StringWriter stringWriter = new StringWriter();
        // A StringWriter reports UTF-16, so the XML declaration in the returned text names utf-16.
        xmlSerializer.Serialize(stringWriter, entidade);

        return stringWriter.ToString();
    }

}

public class Morada
{
    public string IdPais;
    public string Endereco;
    public string Localidade;
    public string IdCodigoPostal;
    public string CodigoPostal;
    public string CodigoPostalDesc;
    public string CodigoPostalEst;
    public string CodigoPostalDescEst;
    public string IdDistrito;
    public string IdConcelho;
    public string IdFreguesia;

    public Morada()
    {
    }
}

public class TipoEntidade
{
    public string IdTipoEntidade;
    public string DescTipoEntidade;

    public TipoEntidade()
    {

    }
}
