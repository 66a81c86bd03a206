/*
 * Holds one entity's identity, address, birth date, licence dates and tax number as an XML record
 * whose root element is "Entidade". LoadDadosEntidade fills a record from the first row of the
 * first table returned by a stored procedure. It runs that procedure on the connection kept in the
 * session under "conn", opening it first and closing it in a finally block. ConvertInXml turns a
 * record into an XML string. The birth date is nullable and reaches the XML through a non-nullable
 * wrapper property, so an unset date produces no element.
 */
using VELRIVEXUtils;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Xml.Serialization;

[XmlRoot("Entidade")]
public class AlteracaoDadosEntidade
{
    public long IdEntidade;
    public string Ncarta;
    public string NomeEntidade;

    public string IdPais;
    public string Pais;

    public string Morada;
    public string Localidade;
    public string CodigoPostal;
    public string Lugar;

    public string IdDistrito;
    public string Distrito;

    public string IdConcelho;
    public string Concelho;

    public string IdFreguesia;
    public string Freguesia;

    [XmlIgnore]
    public DateTime? DataNascimento;
    /// <summary>
    /// The getter reads DataNascimento.Value, which throws when the date is null, so serializing
    /// depends on the ShouldSerialize method below. On deserialization, the setter fills the
    /// nullable field.
    /// </summary>
    [XmlElement("DataNascimento")]
    public DateTime DataNascimentoSerializable
    {
        get { return DataNascimento.Value; }
        set { DataNascimento = value; }
    }

    /// <summary>
    /// XmlSerializer looks for a ShouldSerialize method named after the property. Returning false
    /// leaves out the DataNascimento element and keeps the throwing getter from being called.
    /// </summary>
    public bool ShouldSerializeDataNascimentoSerializable()
    {
        return DataNascimento.HasValue;
    }

    /// <summary>
    /// These two dates stay as the raw text the query returned. They are not parsed, unlike
    /// DataNascimento.
    /// </summary>
    public string DataEmissaoCarta;
    public string DataValidade;
    public string NIF;

    public AlteracaoDadosEntidade()
    {
    }

    /// <summary>
    /// StringWriter reports UTF-16, so the XML declaration in the returned string names utf-16.
    /// </summary>
    public static string ConvertInXml(AlteracaoDadosEntidade entidade)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(AlteracaoDadosEntidade));
        StringWriter sw = new StringWriter();
        serializer.Serialize(sw, entidade);

        return sw.ToString();
    }

    public static AlteracaoDadosEntidade LoadDadosEntidade(Int64 IdEntidade, Int64 IdRequerimento)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand Cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "sph_SELECT_AlteracaoDadosEntidade");
            Cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdEntidade", IdEntidade));

            // The request id is passed only when it is positive. With 0 or a negative value the
            // procedure runs with just the entity id.
            if (IdRequerimento > 0)
            {
                Cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IdRequerimento", IdRequerimento));
            }

            DataSet ds = UtilsDB.GetDataSet(Cmd);

            AlteracaoDadosEntidade alteracao = new AlteracaoDadosEntidade();
            // Only the first row is read, and an empty result throws here while the finally block
            // still closes the connection. A NULL column turns into an empty string through
            // ToString, which Convert.ToInt64 rejects for the id.
            alteracao.IdEntidade = Convert.ToInt64(ds.Tables[0].Rows[0]["IdEntidade"].ToString());
            alteracao.Ncarta = ds.Tables[0].Rows[0]["Ncarta"].ToString();
            alteracao.NomeEntidade = ds.Tables[0].Rows[0]["NomeEntidade"].ToString();
            alteracao.Morada = ds.Tables[0].Rows[0]["Morada"].ToString();
            alteracao.IdPais = ds.Tables[0].Rows[0]["IdPais"].ToString();
            alteracao.Pais = ds.Tables[0].Rows[0]["Pais"].ToString();
            alteracao.Localidade = ds.Tables[0].Rows[0]["Localidade"].ToString();
            alteracao.CodigoPostal = ds.Tables[0].Rows[0]["CodigoPostal"].ToString();
            alteracao.Lugar = ds.Tables[0].Rows[0]["Lugar"].ToString();
            alteracao.IdDistrito = ds.Tables[0].Rows[0]["IdDistrito"].ToString();
            alteracao.Distrito = ds.Tables[0].Rows[0]["Distrito"].ToString();
            alteracao.IdConcelho = ds.Tables[0].Rows[0]["IdConcelho"].ToString();
            alteracao.Concelho = ds.Tables[0].Rows[0]["Concelho"].ToString();
            alteracao.IdFreguesia = ds.Tables[0].Rows[0]["IdFreguesia"].ToString();
            alteracao.Freguesia = ds.Tables[0].Rows[0]["Freguesia"].ToString();
            // The initial value of tempDate is discarded. A NULL or unparsable column (for
            // example, an empty string) leaves DataNascimento null, so the serialized record omits
            // the birth date. Parsing follows the current culture.
            DateTime tempDate = DateTime.Now;
            if (DateTime.TryParse(ds.Tables[0].Rows[0]["DataNascimento"].ToString(), out tempDate))
            alteracao.DataNascimento = tempDate; 
            alteracao.DataEmissaoCarta = ds.Tables[0].Rows[0]["DataEmissaoCarta"].ToString();
            alteracao.DataValidade = ds.Tables[0].Rows[0]["DataValidade"].ToString();
            alteracao.NIF = ds.Tables[0].Rows[0]["NIF"].ToString();

            return alteracao;
        }
        finally
        {

            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
}
