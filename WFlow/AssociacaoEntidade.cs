/*
 * Serializes a set of identifying fields for an entity into an XML string whose root element is
 * ROOT.
 */
using System.Web;

using System.IO;
using System.Xml.Serialization;

/// <summary>
/// XmlRoot names the root element ROOT instead of the class name, and each public field becomes a
/// child element.
/// </summary>
[XmlRoot("ROOT")]
public class AssociacaoEntidade
{
    public string NIF;
    public string NDocDI;
    public string Nome;
    public string DataNascimento;

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor.
    /// </summary>
    public AssociacaoEntidade()
    {

    }

    public static string ConvertInXml(AssociacaoEntidade entidade)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(AssociacaoEntidade));
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, entidade);
        return writer.ToString();
    }
}
