/*
 * Holds search fields for a person and turns them into XML, with each public string field written
 * as a child element under a root named ROOT.
 */
using System.IO;
using System.Xml.Serialization;

[XmlRoot("ROOT")]
public class SearchEntidade
{
    public string Nome;
    public string IdTipoDoc;
    public string NumDoc;
    public string CkDigit;
    public string NumContribuinte;
    public string NumCarta;
    public string DataNascimento;

    /// <summary>
    /// XmlSerializer needs a parameterless constructor to handle this type.
    /// </summary>
    public SearchEntidade()
    {
       
    }
    public static string ConvertInXml(SearchEntidade requerimento)
    {
        XmlSerializer x = new XmlSerializer(typeof(SearchEntidade));
        // StringWriter reports UTF-16, so the XML declaration in the returned string says utf-16.
        StringWriter writer = new StringWriter();
        x.Serialize(writer, requerimento);
        return writer.ToString();
    }
}
