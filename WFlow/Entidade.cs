/*
 * Loads, updates and checks entity records through the single DbConnection kept in the ASP.NET
 * session under "conn". The two loaders run one command that returns three result sets: one entity
 * row, the registration rows, and exam-session rows that are attached to their registration by
 * IDInscricao. The update methods send Entidade, DadosEntidade or Contactos values back, and the
 * many yes/no checks each run one command and read a single cell. Each database method opens the
 * shared connection at its start and closes it in finally, so a call made while another holds it
 * open would find it already open, and the inner Close would shut it under the outer call.
 */
using System;
using System.Collections.Generic;
using System.Web;
using VELRIVEXUtils;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using PriraTec.DAO;

/// <summary>
/// An entity as the loaders build it: identification and residence data in dados_entidade, the
/// second address and phones in contacto, and one Inscricao per registration row. The three member
/// objects are created with the instance, so callers can write into them without null checks.
/// </summary>
public class Entidade
{
    public long IDEntidade;   
    public DadosEntidade dados_entidade = new DadosEntidade();
    /// <summary>
    /// Filled in the order of the second result set; stays empty when that set has no rows.
    /// </summary>
    public  List<Inscricao> inscricoes = new List<Inscricao>();
    public Contactos contacto = new Contactos();
    
    public Entidade()
    {

    }

    /// <summary>
    /// Identification, residence address (fields ending in P) and card data. The date fields are
    /// typed object because the loaders store DataEmissao, DataEmissaoCarta and DataValidadeCarta
    /// as short-date strings but DataValidade and DataNascimento as DateTime; each stays null when
    /// its column is null.
    /// </summary>
    public class DadosEntidade
    {
        public string Documento;
        public int ITipoDocumento;
        public string NDoc1;
        public int NDoc2= -1;
        public object DataEmissao;
        public string LocalEmissao;
        public object DataValidade;
        public string NContribuinte;
        public object DataNascimento;
        public string Nome;
        public string Cargo;
        public string Nacionalidade;
        public int IDPaisNacionalidade;
        public string StatusInfraccoes;
        public string Sexo;
        public string Nucleo;
        public int IDNucleo;
        public string PaisMoradaP;
        public int IDPaisMoradaP;
        public string MoradaP;
        public string LocalidadeP;
        public string CPostalP;        
        public string CodPostalDescP;
        public string DistritoP;
        public int IDDistritoP;
        public string ConcelhoP;
        public int IDConcelhoP;
        public string FreguesiaP;
        public int IDFreguesiaP;
        /// <summary>
        /// These two start as empty strings, so ActualizaEntidade can call ToString on them even
        /// for a DadosEntidade that was never loaded.
        /// </summary>
        public string CPostalEstrangeiroP = string.Empty;
        public string CPostalEstrangeiroDescP = string.Empty;
        public string NumeroCarta;
        public string EstadoCarta;
        /// <summary>
        /// Set from the IDStatus column when the entity row has an NCarta, and 0 otherwise.
        /// </summary>
        public int IDStatusCarta;
        public int IDCodigoPostalP;
        /// <summary>
        /// Read from the IDServicoNucleo column, whose name is spelled without the cedilla.
        /// </summary>
        public int IDServiçoNucleo;
        public object DataValidadeCarta;
        public object DataEmissaoCarta;
    }

    public class Contactos
    {
        public string PaisMoradaA;
        public int IDPaisMoradaA;
        public string MoradaA;
        public string LocalidadeA;
        public string CPostalA;
        public string ConcelhoA;
        public string Telefone1;
        public string NomeContacto1;
        public string Telefone2;
        public string NomeContacto2;
        public string Email;
        /// <summary>
        /// Stays 0 when the column is null; ActualizaMoradaContactos sends it only when above 0.
        /// </summary>
        public int IDCodigoPostalA;
        public int IDDA2;
        public string DistritoA;
        public string ConcelhoA2;
        public string FreguesiaA;
        public string Fax;
        public string CPEstrangeiroA = string.Empty;
        public string CPEstrangeiroDescA = string.Empty;
        /// <summary>
        /// These three start at -1 rather than 0 and keep it when the matching column is null;
        /// ActualizaMoradaContactos sends IDFreguesiaA only when above 0, so -1 and 0 are both left
        /// out.
        /// </summary>
        public int IDDistritoA = -1;
        public int IDConcelhoA = -1;
        public int IDFreguesiaA = -1;
    }

    /// <summary>
    /// Wrapper that XmlSerializer writes as a ROOT element; the serializer needs the public
    /// parameterless constructor below to handle the type.
    /// </summary>
    [XmlRoot("ROOT")]
    public class ListSessaoExame
    {
        /// <summary>
        /// XmlElement on a list writes each SessaoExame straight under ROOT as an ItemsExame
        /// element, with no wrapper element around the list.
        /// </summary>
        [XmlElement("ItemsExame")]
        public List<SessaoExame> lista;
        public ListSessaoExame() { }              


        /// <summary>
        /// Serialises through a StringWriter, so the XML declaration names UTF-16. Example: one
        /// session with Ano 2020 and IDEpoca 3 gives ROOT holding one ItemsExame with child
        /// elements Ano, IDEpoca, IDChamada, TipoProva, IDTipoProva, IDTipoExame and IDPlanoExame;
        /// a null TipoProva is left out, and a null lista gives an empty ROOT.
        /// </summary>
        public static string ConvertInXml(ListSessaoExame files)
        {
            XmlSerializer xmlS = new XmlSerializer(typeof(ListSessaoExame));
            StringWriter textWritter = new StringWriter();
            xmlS.Serialize(textWritter, files);
            return textWritter.ToString();
        }
    }

    /// <summary>
    /// One exam session of a registration. In the XML only the fields with XmlElement appear, plus
    /// TipoProva, which has no attribute and is written under its own name; the descriptive texts
    /// and internal keys are XmlIgnore.
    /// </summary>
    public class SessaoExame
    {
        [XmlElement("Ano")]
        public int Ano;
        [XmlIgnore]
        public string Epoca;

        [XmlElement("IDEpoca")]
        public int IDEpoca;

        [XmlIgnore]
        public string Chamada;
        [XmlElement("IDChamada")]
        public int IDChamada;

        /// <summary>
        /// Without XmlIgnore this public field becomes a TipoProva element whenever it is not null.
        /// </summary>
        public string TipoProva;
        [XmlElement("IDTipoProva")]
        public int IDTipoProva;

        [XmlIgnore]
        public string TipoExame;
        [XmlElement("IDTipoExame")]
        public int IDTipoExame;

        [XmlIgnore]
        public string Distrito;
        [XmlIgnore]
        public int IDDistrito;

        /// <summary>
        /// Filled from the IDPlanoNacionalExames column when it is not null, and 0 otherwise.
        /// </summary>
        [XmlIgnore]
        public int IDPlanoFases;
        /// <summary>
        /// Holds the column value's ToString text, not a DateTime.
        /// </summary>
        [XmlIgnore]
        public string DataExame;
        [XmlIgnore]
        public long IDInscricaoExames;
        [XmlElement("IDPlanoExame")]
        public int IDPlanoExame;
        /// <summary>
        /// Only EX_LoadDados fills MoradaExame and Estado; after LoadDados both stay null.
        /// </summary>
        [XmlIgnore]
        public string MoradaExame;
        [XmlIgnore]
        public string Estado;
    }

    /// <summary>
    /// One registration row from the second result set together with its exam sessions.
    /// CartaCacador and StatusCarta repeat the entity row's NCarta and EstadoCarta, so every
    /// registration of an entity carries the same card values.
    /// </summary>
    public class Inscricao
    {
        public long IDInscricao;
        public string CartaCacador;
        public string StatusCarta;
        /// <summary>
        /// The DateTime fields keep DateTime.MinValue when their column is null, because the
        /// loaders then skip the assignment.
        /// </summary>
        public DateTime DataRecepcao;
        public string EntidadeReceptora;
        public long IDEntidadeReceptora;
        public DateTime DataRegisto;
        public bool SabeLer;
        public List<SessaoExame> SessoesExames;
        public int Ano;
        public string StatusInfraccoes;
        public int IDEpoca;
        public string Epoca;
        public string RefInscricao;
        public string Estado;       
        public double SubTotal;
        public double Taxa;
        public double Imposto;
        public double ValorPagar;
        public string Metodo;
        public int IDMetodo;
        public string NDocPagamento;
        public string EntidadeEmissora;
        public long IDEntidadeEmissora;

        /// <summary>
        /// SessoesExames is created here so the loaders can add sessions without a null check.
        /// </summary>
        public Inscricao()
        {
            this.SessoesExames= new List<SessaoExame>();            
        }
    }
        
    /// <summary>
    /// Field-by-field copy of dados_entidade into a new DadosEntidade. Every field is a string, an
    /// int or a boxed date or string, so reassigning a field of the copy leaves the original as it
    /// was. Cargo is not among the copied fields, so the copy's Cargo is null.
    /// </summary>
    public DadosEntidade DadosEntidade_Clone()
    {
        DadosEntidade de = new DadosEntidade();

        de.ConcelhoP = dados_entidade.ConcelhoP;
        de.CPostalEstrangeiroDescP = dados_entidade.CPostalEstrangeiroDescP;
        de.CPostalEstrangeiroP = dados_entidade.CPostalEstrangeiroP;
        de.CPostalP = dados_entidade.CPostalP;
        de.DataEmissao = dados_entidade.DataEmissao;
        de.DataNascimento = dados_entidade.DataNascimento;
        de.DataValidade = dados_entidade.DataValidade;
        de.DistritoP = dados_entidade.DistritoP;
        de.Documento = dados_entidade.Documento;
        de.EstadoCarta = dados_entidade.EstadoCarta;
        de.FreguesiaP = dados_entidade.FreguesiaP;
        de.IDCodigoPostalP = dados_entidade.IDCodigoPostalP;
        de.IDConcelhoP = dados_entidade.IDConcelhoP;
        de.IDDistritoP = dados_entidade.IDDistritoP;
        de.IDFreguesiaP = dados_entidade.IDFreguesiaP;
        de.IDNucleo = dados_entidade.IDNucleo;
        de.IDPaisMoradaP = dados_entidade.IDPaisMoradaP;
        de.IDPaisNacionalidade = dados_entidade.IDPaisNacionalidade;
        de.IDServiçoNucleo = dados_entidade.IDServiçoNucleo;
        de.IDStatusCarta = dados_entidade.IDStatusCarta;
        de.ITipoDocumento = dados_entidade.ITipoDocumento;
        de.LocalEmissao = dados_entidade.LocalEmissao;
        de.LocalidadeP = dados_entidade.LocalidadeP;
        de.MoradaP = dados_entidade.MoradaP;
        de.Nacionalidade = dados_entidade.Nacionalidade;
        de.NContribuinte = dados_entidade.NContribuinte;
        de.NDoc1 = dados_entidade.NDoc1;
        de.NDoc2 = dados_entidade.NDoc2;
        de.Nome = dados_entidade.Nome;
        de.Nucleo = dados_entidade.Nucleo;
        de.NumeroCarta = dados_entidade.NumeroCarta;
        de.PaisMoradaP = dados_entidade.PaisMoradaP;
        de.StatusInfraccoes = dados_entidade.StatusInfraccoes;
        de.Sexo = dados_entidade.Sexo;
        de.DataEmissaoCarta = dados_entidade.DataEmissaoCarta;
        de.DataValidadeCarta = dados_entidade.DataValidadeCarta;
        de.CodPostalDescP = dados_entidade.CodPostalDescP;

        return de;
    }
    
    /// <summary>
    /// Carregar dados da BD Exames
    /// </summary>
    /// <param name="IDEntidade"> ID da Entidade (IDExames)</param>
    /// <returns></returns>
    public static Entidade EX_LoadDados(long IDEntidade)
    {

        // -1 means no entity and returns null without touching the database; every other value, 0
        // included, runs the query.
        if (IDEntidade == -1) return null;

        Entidade e = new Entidade();
        // Set before the query, so the returned entity carries the requested ID even where the row
        // leaves other fields empty.
        e.IDEntidade = IDEntidade;
        DataSet ds = null;

        // Open sits inside try so the finally Close also runs when Open itself fails; Close on an
        // already closed DbConnection does nothing.
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                        
            // Command built for EX_DevolveDadosEntidade on the session connection opened just
            // above.
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "EX_DevolveDadosEntidade");
            // Allows the three-result query up to 120 seconds.
            cmd.CommandTimeout = 120;
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
            // Table 0 is read as one entity row, table 1 as registrations and table 2 as exam
            // sessions carrying IDInscricao. A query that returns no entity row makes Rows[0]
            // below throw IndexOutOfRangeException.
            ds = UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        // Everything below reads the DataSet after the connection is closed. Columns read through
        // ToString or Convert.ToString become an empty string when null, while Convert.ToInt32,
        // Convert.ToDateTime and Convert.ToBoolean throw on DBNull, which is why most numeric and
        // date columns are checked first.
        e.dados_entidade.Documento = ds.Tables[0].Rows[0]["TipoDocumento"].ToString();
        // IDDI has no null check, so the entity row must always carry it.
        e.dados_entidade.ITipoDocumento = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDI"]);
        e.dados_entidade.NDoc1 = Convert.ToString(ds.Tables[0].Rows[0]["Ndoc1"]);

        // The length check skips an empty string, which Convert.ToInt32 would reject with
        // FormatException; a column holding 3 sets NDoc2 to 3, and null or empty leaves it at -1.
        if (ds.Tables[0].Rows[0]["Ndoc2"] != DBNull.Value &&
            (ds.Tables[0].Rows[0]["Ndoc2"]).ToString().Length > 0)
        {
            e.dados_entidade.NDoc2 = Convert.ToInt32(ds.Tables[0].Rows[0]["Ndoc2"]);
        }
        if (ds.Tables[0].Rows[0]["DtEmissaoDI"] != DBNull.Value)
        {
            // Stored as short-date text in the current culture, while DataValidade below keeps the
            // DateTime value itself.
            e.dados_entidade.DataEmissao = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtEmissaoDI"]).ToShortDateString();
        }
        e.dados_entidade.LocalEmissao = Convert.ToString(ds.Tables[0].Rows[0]["LocalEmissaoDI"]);
        if (ds.Tables[0].Rows[0]["DtValidadeDI"] != DBNull.Value)
        {
            // Kept as a boxed DateTime; ActualizaEntidade later passes it through
            // Convert.ToDateTime.
            e.dados_entidade.DataValidade = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtValidadeDI"]);
        }
        e.dados_entidade.NContribuinte = Convert.ToString(ds.Tables[0].Rows[0]["NContribuinte"]);

        if (ds.Tables[0].Rows[0]["DtNascimento"] != DBNull.Value)
        {
            e.dados_entidade.DataNascimento = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtNascimento"]);
        }
        // Convert.ToString turns a null name into an empty string, so Nome is never null after
        // loading.
        e.dados_entidade.Nome = Convert.ToString(ds.Tables[0].Rows[0]["NomeEntidade"]);        

        e.dados_entidade.Nacionalidade = Convert.ToString(ds.Tables[0].Rows[0]["Nacionalidade"]);

        if (ds.Tables[0].Rows[0]["IDPaisNacionalidade"] != DBNull.Value)
        {
            e.dados_entidade.IDPaisNacionalidade = Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisNacionalidade"]);
        }
        if (ds.Tables[0].Rows[0]["Nucleo"] != DBNull.Value)
        {
            e.dados_entidade.Nucleo = Convert.ToString(ds.Tables[0].Rows[0]["Nucleo"]);
        }
        if (ds.Tables[0].Rows[0]["IDNucleo"] != DBNull.Value)
        {
            e.dados_entidade.IDNucleo = Convert.ToInt32(ds.Tables[0].Rows[0]["IDNucleo"]);
        }
        // MORADA DE Residência
        if (ds.Tables[0].Rows[0]["PaisMoradaP"] != DBNull.Value)
        {
            // PaisMoradaP and IDPaisMoradaP are checked separately, so one can be set while the
            // other stays at its default.
            e.dados_entidade.PaisMoradaP = ds.Tables[0].Rows[0]["PaisMoradaP"].ToString();
        }
        if (ds.Tables[0].Rows[0]["IDPaisMoradaP"] != DBNull.Value)
        {
            e.dados_entidade.IDPaisMoradaP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisMoradaP"]);
        }
        // ActualizaEntidade calls ToString on MoradaP and LocalidadeP, which Convert.ToString
        // keeps non-null here.
        e.dados_entidade.MoradaP = Convert.ToString(ds.Tables[0].Rows[0]["MoradaP"]);
        e.dados_entidade.LocalidadeP = Convert.ToString(ds.Tables[0].Rows[0]["LocalidadeP"]);
        if (ds.Tables[0].Rows[0]["Sexo"] != DBNull.Value)
        {
            e.dados_entidade.Sexo = Convert.ToString(ds.Tables[0].Rows[0]["Sexo"]);
        }
        
        // CodigoPostalP wins; the CPostalP column is read only when CodigoPostalP is null, and the
        // field stays null when both are.
        if (ds.Tables[0].Rows[0]["CodigoPostalP"] != DBNull.Value)
        {
            e.dados_entidade.CPostalP = Convert.ToString(ds.Tables[0].Rows[0]["CodigoPostalP"]);
        }
        else if (ds.Tables[0].Rows[0]["CPostalP"] != DBNull.Value)
        {
            e.dados_entidade.CPostalP = Convert.ToString(ds.Tables[0].Rows[0]["CPostalP"]);
        }
        // The entity row names its residence columns without the P suffix (Distrito, Concelho,
        // Freguesia and their IDs).
        e.dados_entidade.DistritoP = Convert.ToString(ds.Tables[0].Rows[0]["Distrito"]);


        if (ds.Tables[0].Rows[0]["IDDistrito"] != DBNull.Value)
        {
            e.dados_entidade.IDDistritoP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistrito"]);
        }

        e.dados_entidade.ConcelhoP = Convert.ToString(ds.Tables[0].Rows[0]["Concelho"]);

        if (ds.Tables[0].Rows[0]["IDConcelho"] != DBNull.Value)
        {
            e.dados_entidade.IDConcelhoP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelho"]);
        }


        // Same fallback as the postal code: CPDescricaoP first, then CPostalP_Desc, else the field
        // stays null.
        if (ds.Tables[0].Rows[0]["CPDescricaoP"] != DBNull.Value)
        {
            e.dados_entidade.CodPostalDescP = Convert.ToString(ds.Tables[0].Rows[0]["CPDescricaoP"]);
        }
        else if (ds.Tables[0].Rows[0]["CPostalP_Desc"] != DBNull.Value)
        {
            e.dados_entidade.CodPostalDescP = Convert.ToString(ds.Tables[0].Rows[0]["CPostalP_Desc"]);
        }

        e.dados_entidade.FreguesiaP = Convert.ToString(ds.Tables[0].Rows[0]["Freguesia"]);

        if (ds.Tables[0].Rows[0]["StatusInfraccoes"] != DBNull.Value)
        {
            e.dados_entidade.StatusInfraccoes = ds.Tables[0].Rows[0]["StatusInfraccoes"].ToString();
        }
        if (ds.Tables[0].Rows[0]["Sexo"] != DBNull.Value)
        {
            e.dados_entidade.Sexo = ds.Tables[0].Rows[0]["Sexo"].ToString();
        }

        if (ds.Tables[0].Rows[0]["IDFreguesia"] != DBNull.Value)
        {
            e.dados_entidade.IDFreguesiaP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDFreguesia"]);
        }
        // C. Postal Estrangeiro
        e.dados_entidade.CPostalEstrangeiroP = ds.Tables[0].Rows[0]["CPEstrangeiroP"].ToString();
        // ToString keeps both foreign postal fields as empty strings rather than null when the
        // columns are null.
        e.dados_entidade.CPostalEstrangeiroDescP = ds.Tables[0].Rows[0]["CPEstgPDesc"].ToString();
        
         if (ds.Tables[0].Rows[0]["IDCodigoPostalP"] != DBNull.Value)
        {
             // Stays 0 when null; ActualizaMoradaResidencia sends it only when above 0.
             e.dados_entidade.IDCodigoPostalP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDCodigoPostalP"]);
        }
      

        // ID Serviço Núcleo

        if (ds.Tables[0].Rows[0]["IDServicoNucleo"] != DBNull.Value)
        {
            e.dados_entidade.IDServiçoNucleo = Convert.ToInt32(ds.Tables[0].Rows[0]["IDServicoNucleo"]);
        } 
       
        // A non-null NCarta requires IDStatus, DataEmissaoCarta and DataValidadeCarta to be
        // non-null as well, since they are converted without checks.
        if (ds.Tables[0].Rows[0]["NCarta"] != DBNull.Value)
        {
            e.dados_entidade.NumeroCarta = ds.Tables[0].Rows[0]["NCarta"].ToString();
            // Convert.ToInt32 on DBNull throws InvalidCastException, so a card row without
            // IDStatus aborts the whole load.
            e.dados_entidade.IDStatusCarta = Convert.ToInt32(ds.Tables[0].Rows[0]["IDStatus"]);
            e.dados_entidade.EstadoCarta = ds.Tables[0].Rows[0]["EstadoCarta"].ToString();

            // Both card dates become short-date text, like DataEmissao.
            e.dados_entidade.DataEmissaoCarta = Convert.ToDateTime(ds.Tables[0].Rows[0]["DataEmissaoCarta"]).ToShortDateString(); 
            e.dados_entidade.DataValidadeCarta = Convert.ToDateTime(ds.Tables[0].Rows[0]["DataValidadeCarta"]).ToShortDateString(); 
        }
        else
        {
            // Without a card the two text fields read "N/A" and IDStatusCarta 0, while the card
            // dates stay null.
            e.dados_entidade.NumeroCarta = "N/A";
            e.dados_entidade.IDStatusCarta = 0;
            e.dados_entidade.EstadoCarta = "N/A";
        }

        // cargo

        e.dados_entidade.Cargo = ds.Tables[0].Rows[0]["Cargo"].ToString();

        /* -----------  Contactos ------------- */
        e.contacto.PaisMoradaA = Convert.ToString(ds.Tables[0].Rows[0]["PaisMoradaA"]);

        
        if (ds.Tables[0].Rows[0]["IDPaisMoradaA"] != DBNull.Value)
        {
            e.contacto.IDPaisMoradaA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisMoradaA"]);
        }
        e.contacto.MoradaA = Convert.ToString(ds.Tables[0].Rows[0]["MoradaA"]);
        e.contacto.LocalidadeA = Convert.ToString(ds.Tables[0].Rows[0]["LocalidadeA"]);
        // CPostalA holds the whole code as one string; ActualizaMoradaContactos splits it on '-'
        // when saving.
        e.contacto.CPostalA = Convert.ToString(ds.Tables[0].Rows[0]["CodigoPostalA"]);
        e.contacto.ConcelhoA = Convert.ToString(ds.Tables[0].Rows[0]["ConcelhoA"]);
        e.contacto.ConcelhoA2 = Convert.ToString(ds.Tables[0].Rows[0]["CPDescricaoA"]);
        e.contacto.Telefone1 = Convert.ToString(ds.Tables[0].Rows[0]["Telefone1"]);
        e.contacto.NomeContacto1 = Convert.ToString(ds.Tables[0].Rows[0]["NomeTelefone1"]);
        e.contacto.Telefone2 = Convert.ToString(ds.Tables[0].Rows[0]["Telefone2"]);
        e.contacto.NomeContacto2 = Convert.ToString(ds.Tables[0].Rows[0]["NomeTelefone2"]);
        e.contacto.Email = Convert.ToString(ds.Tables[0].Rows[0]["Email"]);

        // ToString keeps these strings non-null, which ActualizaEntidade relies on when it calls
        // ToString on them.
        e.contacto.CPEstrangeiroA = ds.Tables[0].Rows[0]["CPEstrangeiroA"].ToString();
        e.contacto.CPEstrangeiroDescA = ds.Tables[0].Rows[0]["CPEstgADesc"].ToString();
        e.contacto.Fax = ds.Tables[0].Rows[0]["Fax"].ToString();

        if (ds.Tables[0].Rows[0]["IDCodigoPostalA"] != DBNull.Value)
        {
            e.contacto.IDCodigoPostalA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDCodigoPostalA"]);
        }

        if (ds.Tables[0].Rows[0]["IDDA2"] != DBNull.Value)
        {
            e.contacto.IDDA2 = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDA2"]);
        }

            // Distrito, ConcelhoA e FreguesiaA

        if (ds.Tables[0].Rows[0]["IDDistritoA"] != DBNull.Value)
        {
            e.contacto.IDDistritoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistritoA"]);
        }
        if (ds.Tables[0].Rows[0]["DistritoA"] != DBNull.Value)
        {
            e.contacto.DistritoA = ds.Tables[0].Rows[0]["DistritoA"].ToString();
        }
        if (ds.Tables[0].Rows[0]["IDConcelhoA"] != DBNull.Value)
        {
            e.contacto.IDConcelhoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelhoA"]);
        }

        // FreguesiaA is read unchecked, so a null column gives an empty string.
        e.contacto.FreguesiaA = ds.Tables[0].Rows[0]["FreguesiaA"].ToString();

        // IDDA2, IDDistritoA, IDConcelhoA , IDFreguesiaA

        if (ds.Tables[0].Rows[0]["IDDA2"] != DBNull.Value)
        {
            e.contacto.IDDA2 = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDA2"]);
        }

        if (ds.Tables[0].Rows[0]["IDDistritoA"] != DBNull.Value)
        {
            e.contacto.IDDistritoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistritoA"]);
        }

        if (ds.Tables[0].Rows[0]["IDConcelhoA"] != DBNull.Value)
        {
            e.contacto.IDConcelhoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelhoA"]);
        }

        if (ds.Tables[0].Rows[0]["IDFreguesiaA"] != DBNull.Value)
        {
            // The -1 default of IDFreguesiaA survives when this column is null.
            e.contacto.IDFreguesiaA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDFreguesiaA"]);
        }


        // Para cada inscrição
        foreach (DataRow r in ds.Tables[1].Rows)
        {

            // One Inscricao per row of the second result set, added in that set's order.
            Inscricao i = new Inscricao();

            i.IDInscricao = Convert.ToInt64(r["IDInscricao"]);
            // Taken directly from the entity row, so an entity without a card gets an empty string
            // here while dados_entidade.NumeroCarta reads "N/A".
            i.CartaCacador = ds.Tables[0].Rows[0]["NCarta"].ToString();
            i.StatusCarta = ds.Tables[0].Rows[0]["EstadoCarta"].ToString();

            if (r["DataRecepcao"] != DBNull.Value)
            {
                // A null DataRecepcao leaves DateTime.MinValue in place.
                i.DataRecepcao = Convert.ToDateTime(r["DataRecepcao"]);
            }
            i.RefInscricao = r["RefInscricao"].ToString();
            i.EntidadeReceptora = r["EntidadeRecepcao"].ToString();
            // IDEntidadeRecepcao is converted without a null check, so every registration row must
            // carry it.
            i.IDEntidadeReceptora = Convert.ToInt64(r["IDEntidadeRecepcao"]);

            if (r["DataInscricao"] != DBNull.Value)
            {
                i.DataRegisto = Convert.ToDateTime(r["DataInscricao"]);
            }

            // Convert.ToBoolean throws on DBNull, so SabeLer must also be present in each
            // registration row.
            i.SabeLer = Convert.ToBoolean(r["SabeLer"]);

            if (r["Ano"] != DBNull.Value)
            {
                // Ano stays 0 when null, and every session below copies this value instead of
                // reading one of its own.
                i.Ano = Convert.ToInt32(r["Ano"]);
            }

            // para cada Sessão de Exame
            foreach (DataRow rx in ds.Tables[2].Select(
                                            "IDInscricao" + "=" + i.IDInscricao.ToString()))
            {

                // Sessions come from the third table through a DataTable.Select filter such as
                // "IDInscricao=42" for registration 42; a registration without matching rows keeps
                // an empty SessoesExames.
                SessaoExame sessao = new SessaoExame();
                sessao.Ano = i.Ano;
                sessao.Chamada = rx["Chamada"].ToString();
                // IDChamada, IDEpoca, IDTipoExame, IDTipoProva, IDInscricaoExames and IDPlanoExame
                // are converted without checks, so session rows must carry all of them.
                sessao.IDChamada = Convert.ToInt32(rx["IDChamada"]);
                // Distrito is read only together with a non-null IDDistrito, so both stay unset
                // otherwise.
                if (rx["IDDistrito"] != DBNull.Value)
                {
                    sessao.IDDistrito = Convert.ToInt32(rx["IDDistrito"]);
                    sessao.Distrito = rx["Distrito"].ToString();
                }

                sessao.Epoca = rx["Epoca"].ToString();
                sessao.IDEpoca = Convert.ToInt32(rx["IDEpoca"]);
                if (rx["IDPlanoNacionalExames"] != DBNull.Value)
                {
                    sessao.IDPlanoFases =
                        Convert.ToInt32(rx["IDPlanoNacionalExames"]);
                }
                sessao.IDTipoExame = Convert.ToInt32(rx["IDTipoExame"]);
                sessao.IDTipoProva = Convert.ToInt32(rx["IDTipoProva"]);
                sessao.TipoProva = rx["TipoProva"].ToString();
                sessao.TipoExame = rx["TipoExame"].ToString();
                // DataExame keeps the column's ToString text and is not parsed.
                sessao.DataExame = rx["DataExame"].ToString();
                sessao.IDInscricaoExames = Convert.ToInt64(rx["IDInscricaoExames"]);
                sessao.IDPlanoExame = Convert.ToInt32(rx["IDPlanoExame"]);
                sessao.MoradaExame = rx["MoradaExame"].ToString();
                sessao.Estado = rx["Estado"].ToString();
                // Sessions are attached only to the registration whose ID matches, so a session
                // row whose IDInscricao is in no registration row is never loaded.
                i.SessoesExames.Add(sessao);
            }

            e.inscricoes.Add(i);

        }

        // The entity is built fresh on every call; nothing is kept between calls.
        return e;
    }
    /// <summary>
    /// Carregar dados da entidade
    /// </summary>
    /// <param name="IDEntidade"> ID da Entidade</param>
    /// <returns></returns>
    public static Entidade LoadDados(long IDEntidade)
    {
        // Same mapping as EX_LoadDados but from DevolveDadosEntidade, without the -1 shortcut and
        // without MoradaExame and Estado on the sessions.
        Entidade e = new Entidade();
        e.IDEntidade = IDEntidade;        
        DataSet ds = null;

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            // DevolveDadosEntidade is read as the same three result sets that the code below
            // indexes as Tables[0], [1] and [2].
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "DevolveDadosEntidade");
            cmd.CommandTimeout = 120;
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));            
            ds = UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        // An ID of -1 or any unknown ID reaches the database here, and a result without an entity
        // row throws at Rows[0].
        e.dados_entidade.Documento = ds.Tables[0].Rows[0]["TipoDocumento"].ToString();
        e.dados_entidade.ITipoDocumento = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDI"]);
        e.dados_entidade.NDoc1 = Convert.ToString(ds.Tables[0].Rows[0]["Ndoc1"]);

        // Example: a column value of 7 gives NDoc2 7; an empty string or null keeps -1.
        if (ds.Tables[0].Rows[0]["Ndoc2"] != DBNull.Value &&
            (ds.Tables[0].Rows[0]["Ndoc2"]).ToString().Length > 0)
        {
            e.dados_entidade.NDoc2 = Convert.ToInt32(ds.Tables[0].Rows[0]["Ndoc2"]);
        }

        if (ds.Tables[0].Rows[0]["DtEmissaoDI"] != DBNull.Value)
        {
            e.dados_entidade.DataEmissao = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtEmissaoDI"]).ToShortDateString();
        }
        e.dados_entidade.LocalEmissao = Convert.ToString(ds.Tables[0].Rows[0]["LocalEmissaoDI"]);
        if (ds.Tables[0].Rows[0]["DtValidadeDI"] != DBNull.Value)
        {
            e.dados_entidade.DataValidade = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtValidadeDI"]);
        }
        e.dados_entidade.NContribuinte = Convert.ToString(ds.Tables[0].Rows[0]["NContribuinte"]);

        // DataNascimento stays null when the column is null, and ActualizaIdentificacao then
        // leaves @DataNascimento out.
        if (ds.Tables[0].Rows[0]["DtNascimento"] != DBNull.Value)
        {
            e.dados_entidade.DataNascimento = Convert.ToDateTime(ds.Tables[0].Rows[0]["DtNascimento"]);
        }
        e.dados_entidade.Nome = Convert.ToString(ds.Tables[0].Rows[0]["NomeEntidade"]);
        e.dados_entidade.Nacionalidade = Convert.ToString(ds.Tables[0].Rows[0]["Nacionalidade"]);
        if (ds.Tables[0].Rows[0]["IDPaisNacionalidade"] != DBNull.Value)
        {
            e.dados_entidade.IDPaisNacionalidade =
                                    Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisNacionalidade"]);
        }
        if (ds.Tables[0].Rows[0]["Nucleo"] != DBNull.Value)
        {
            e.dados_entidade.Nucleo = Convert.ToString(ds.Tables[0].Rows[0]["Nucleo"]);
        }
        if (ds.Tables[0].Rows[0]["IDNucleo"] != DBNull.Value)
        {
            e.dados_entidade.IDNucleo = Convert.ToInt32(ds.Tables[0].Rows[0]["IDNucleo"]);
        }
        // MORADA DE Residência
        if (ds.Tables[0].Rows[0]["PaisMoradaP"] != DBNull.Value)
        {
            e.dados_entidade.PaisMoradaP = ds.Tables[0].Rows[0]["PaisMoradaP"].ToString();
        }
        if (ds.Tables[0].Rows[0]["IDPaisMoradaP"] != DBNull.Value)
        {
            e.dados_entidade.IDPaisMoradaP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisMoradaP"]);
        }
        e.dados_entidade.MoradaP = Convert.ToString(ds.Tables[0].Rows[0]["MoradaP"]);
        e.dados_entidade.LocalidadeP = Convert.ToString(ds.Tables[0].Rows[0]["LocalidadeP"]);
        if (ds.Tables[0].Rows[0]["Sexo"] != DBNull.Value)
        {
            e.dados_entidade.Sexo = Convert.ToString(ds.Tables[0].Rows[0]["Sexo"]);
        }
        // Same postal-code fallback as in EX_LoadDados: CodigoPostalP first, then CPostalP.
        if (ds.Tables[0].Rows[0]["CodigoPostalP"] != DBNull.Value)
        {
            e.dados_entidade.CPostalP = Convert.ToString(ds.Tables[0].Rows[0]["CodigoPostalP"]);
        }
        else if (ds.Tables[0].Rows[0]["CPostalP"] != DBNull.Value)
        {
            e.dados_entidade.CPostalP = Convert.ToString(ds.Tables[0].Rows[0]["CPostalP"]);
        }
        e.dados_entidade.DistritoP = Convert.ToString(ds.Tables[0].Rows[0]["Distrito"]);


        if (ds.Tables[0].Rows[0]["IDDistrito"] != DBNull.Value)
        {
            e.dados_entidade.IDDistritoP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistrito"]);
        }

        e.dados_entidade.ConcelhoP = Convert.ToString(ds.Tables[0].Rows[0]["Concelho"]);

        if (ds.Tables[0].Rows[0]["IDConcelho"] != DBNull.Value)
        {
            e.dados_entidade.IDConcelhoP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelho"]);
        }


        // Description fallback: CPDescricaoP first, then CPostalP_Desc.
        if (ds.Tables[0].Rows[0]["CPDescricaoP"] != DBNull.Value)
        {
            e.dados_entidade.CodPostalDescP = Convert.ToString(ds.Tables[0].Rows[0]["CPDescricaoP"]);
        }
        else if (ds.Tables[0].Rows[0]["CPostalP_Desc"] != DBNull.Value)
        {
            e.dados_entidade.CodPostalDescP = Convert.ToString(ds.Tables[0].Rows[0]["CPostalP_Desc"]);
        }

        e.dados_entidade.FreguesiaP = Convert.ToString(ds.Tables[0].Rows[0]["Freguesia"]);

        if (ds.Tables[0].Rows[0]["StatusInfraccoes"] != DBNull.Value)
        {
            e.dados_entidade.StatusInfraccoes =  ds.Tables[0].Rows[0]["StatusInfraccoes"].ToString();
        }

        if (ds.Tables[0].Rows[0]["Sexo"] != DBNull.Value)
        {
            e.dados_entidade.Sexo = ds.Tables[0].Rows[0]["Sexo"].ToString();
        }

        if (ds.Tables[0].Rows[0]["IDFreguesia"] != DBNull.Value)
        {
            e.dados_entidade.IDFreguesiaP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDFreguesia"]);
        }
        // C. Postal Estrangeiro
        e.dados_entidade.CPostalEstrangeiroP = ds.Tables[0].Rows[0]["CPEstrangeiroP"].ToString();
        e.dados_entidade.CPostalEstrangeiroDescP = ds.Tables[0].Rows[0]["CPEstgPDesc"].ToString();

        if (ds.Tables[0].Rows[0]["IDCodigoPostalP"] != DBNull.Value)
        {
            e.dados_entidade.IDCodigoPostalP = Convert.ToInt32(ds.Tables[0].Rows[0]["IDCodigoPostalP"]);
        }

        // ID Serviço Núcleo
        if (ds.Tables[0].Rows[0]["IDServicoNucleo"] != DBNull.Value)
        {
            e.dados_entidade.IDServiçoNucleo = Convert.ToInt32(ds.Tables[0].Rows[0]["IDServicoNucleo"]);
        }
        
        // The card block needs IDStatus and both card dates whenever NCarta is present; otherwise
        // the "N/A" values are used.
        if (ds.Tables[0].Rows[0]["NCarta"] != DBNull.Value)
        {
            e.dados_entidade.NumeroCarta = ds.Tables[0].Rows[0]["NCarta"].ToString();
            e.dados_entidade.IDStatusCarta = Convert.ToInt32(ds.Tables[0].Rows[0]["IDStatus"]);
            e.dados_entidade.EstadoCarta = ds.Tables[0].Rows[0]["EstadoCarta"].ToString();

            e.dados_entidade.DataEmissaoCarta = Convert.ToDateTime(ds.Tables[0].Rows[0]["DataEmissaoCarta"]).ToShortDateString();
            e.dados_entidade.DataValidadeCarta = Convert.ToDateTime(ds.Tables[0].Rows[0]["DataValidadeCarta"]).ToShortDateString(); 
        }
        else
        {
            e.dados_entidade.NumeroCarta = "N/A";
            e.dados_entidade.IDStatusCarta = 0;
            e.dados_entidade.EstadoCarta = "N/A";
        }

        // cargo
        
        e.dados_entidade.Cargo = ds.Tables[0].Rows[0]["Cargo"].ToString();

        /* -----------  Contactos ------------- */
        e.contacto.PaisMoradaA = Convert.ToString(ds.Tables[0].Rows[0]["PaisMoradaA"]);

        if (ds.Tables[0].Rows[0]["IDPaisMoradaA"] != DBNull.Value)
        {
            e.contacto.IDPaisMoradaA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDPaisMoradaA"]);
        }

        e.contacto.MoradaA = Convert.ToString(ds.Tables[0].Rows[0]["MoradaA"]);
        e.contacto.LocalidadeA = Convert.ToString(ds.Tables[0].Rows[0]["LocalidadeA"]);
        e.contacto.CPostalA = Convert.ToString(ds.Tables[0].Rows[0]["CodigoPostalA"]);
        e.contacto.ConcelhoA = Convert.ToString(ds.Tables[0].Rows[0]["ConcelhoA"]);
        // ConcelhoA2 is filled from CPDescricaoA, the description ActualizaMoradaContactos sends
        // as @CPostalADesc.
        e.contacto.ConcelhoA2 = Convert.ToString(ds.Tables[0].Rows[0]["CPDescricaoA"]);
        e.contacto.Telefone1 = Convert.ToString(ds.Tables[0].Rows[0]["Telefone1"]);
        e.contacto.NomeContacto1 = Convert.ToString(ds.Tables[0].Rows[0]["NomeTelefone1"]);
        e.contacto.Telefone2 = Convert.ToString(ds.Tables[0].Rows[0]["Telefone2"]);
        e.contacto.NomeContacto2 = Convert.ToString(ds.Tables[0].Rows[0]["NomeTelefone2"]);
        e.contacto.Email = Convert.ToString(ds.Tables[0].Rows[0]["Email"]);
        e.contacto.CPEstrangeiroA = ds.Tables[0].Rows[0]["CPEstrangeiroA"].ToString();
        e.contacto.CPEstrangeiroDescA = ds.Tables[0].Rows[0]["CPEstgADesc"].ToString();
        e.contacto.Fax = ds.Tables[0].Rows[0]["Fax"].ToString();

        if (ds.Tables[0].Rows[0]["IDCodigoPostalA"] != DBNull.Value)
        {
            e.contacto.IDCodigoPostalA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDCodigoPostalA"]);
        }

        if (ds.Tables[0].Rows[0]["IDDA2"] != DBNull.Value)
        {
            e.contacto.IDDA2 = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDA2"]);
        }

        // Distrito, ConcelhoA e FreguesiaA

        if (ds.Tables[0].Rows[0]["IDDistritoA"] != DBNull.Value)
        {
            e.contacto.IDDistritoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistritoA"]);
        }
        if (ds.Tables[0].Rows[0]["DistritoA"] != DBNull.Value)
        {
            e.contacto.DistritoA = ds.Tables[0].Rows[0]["DistritoA"].ToString();
        }
        if (ds.Tables[0].Rows[0]["IDConcelhoA"] != DBNull.Value)
        {
            e.contacto.IDConcelhoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelhoA"]);
        }

        // Read without a check, so a null FreguesiaA becomes an empty string.
        e.contacto.FreguesiaA = ds.Tables[0].Rows[0]["FreguesiaA"].ToString();

        if (ds.Tables[0].Rows[0]["IDDA2"] != DBNull.Value)
        {
            e.contacto.IDDA2 = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDA2"]);
        }

        if (ds.Tables[0].Rows[0]["IDDistritoA"] != DBNull.Value)
        {
            e.contacto.IDDistritoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDDistritoA"]);
        }

        if (ds.Tables[0].Rows[0]["IDConcelhoA"] != DBNull.Value)
        {
            e.contacto.IDConcelhoA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDConcelhoA"]);
        }

        if (ds.Tables[0].Rows[0]["IDFreguesiaA"] != DBNull.Value)
        {
            e.contacto.IDFreguesiaA = Convert.ToInt32(ds.Tables[0].Rows[0]["IDFreguesiaA"]);
        }

                
        // Para cada inscrição
        foreach (DataRow r in ds.Tables[1].Rows)
        {
         
            Inscricao i = new Inscricao();

            i.IDInscricao = Convert.ToInt64(r["IDInscricao"]);
            // Raw entity-row values, so without a card these are empty strings rather than "N/A".
            i.CartaCacador = ds.Tables[0].Rows[0]["NCarta"].ToString();
            i.StatusCarta = ds.Tables[0].Rows[0]["EstadoCarta"].ToString();

            if (r["DataRecepcao"] != DBNull.Value)
            {
                i.DataRecepcao = Convert.ToDateTime(r["DataRecepcao"]);
            }
            i.RefInscricao = r["RefInscricao"].ToString();
            i.EntidadeReceptora = r["EntidadeRecepcao"].ToString();
            i.IDEntidadeReceptora = Convert.ToInt64(r["IDEntidadeRecepcao"]);

            if (r["DataInscricao"] != DBNull.Value)
            {
                i.DataRegisto = Convert.ToDateTime(r["DataInscricao"]);
            }
             
            // SabeLer, IDInscricao and IDEntidadeRecepcao are converted unchecked and must be
            // present in each registration row.
            i.SabeLer = Convert.ToBoolean(r["SabeLer"]);

            if (r["Ano"] != DBNull.Value)
            {
                i.Ano = Convert.ToInt32(r["Ano"]);
            }
            
            // para cada Sessão de Exame
            foreach (DataRow rx in ds.Tables[2].Select(
                                            "IDInscricao" + "=" + i.IDInscricao.ToString()))
            {

                SessaoExame sessao = new SessaoExame();
                // The session year comes from the registration, so a registration with a null Ano
                // gives its sessions Ano 0.
                sessao.Ano = i.Ano;
                sessao.Chamada = rx["Chamada"].ToString();
                sessao.IDChamada = Convert.ToInt32(rx["IDChamada"]);
                if (rx["IDDistrito"] != DBNull.Value)
                {
                    sessao.IDDistrito = Convert.ToInt32(rx["IDDistrito"]);
                    sessao.Distrito = rx["Distrito"].ToString();
                }

                sessao.Epoca = rx["Epoca"].ToString();
                sessao.IDEpoca = Convert.ToInt32(rx["IDEpoca"]);
                if (rx["IDPlanoNacionalExames"] != DBNull.Value)
                {
                    sessao.IDPlanoFases =
                        Convert.ToInt32(rx["IDPlanoNacionalExames"]);
                }
                sessao.IDTipoExame = Convert.ToInt32(rx["IDTipoExame"]);
                sessao.IDTipoProva = Convert.ToInt32(rx["IDTipoProva"]);
                sessao.TipoProva = rx["TipoProva"].ToString();
                sessao.TipoExame = rx["TipoExame"].ToString();
                sessao.DataExame = rx["DataExame"].ToString();
                sessao.IDInscricaoExames = Convert.ToInt64(rx["IDInscricaoExames"]);
                sessao.IDPlanoExame = Convert.ToInt32(rx["IDPlanoExame"]);
                // Unlike EX_LoadDados, MoradaExame and Estado are not read here.
                i.SessoesExames.Add(sessao);
            }

            e.inscricoes.Add(i);
          
        }
        
        // Returns the filled entity; registrations and sessions keep the order in which they were
        // read.
        return e;
    }

    public static bool SaveDados2(Entidade ent, int IDNLiquidacao)
    {
        return false;
    }

    /// <summary>
    /// Sends the whole entity to EntidadesActualizacaoFactory.ActualizarEntidade_new under its own
    /// IDEntidade and returns true once that call returns; any failure reaches the caller as an
    /// exception rather than as false.
    /// </summary>
    public static bool ActualizaEntidade(Entidade ent, int IDmotivo)
    {

        // Every field passed through ToString must be non-null, or NullReferenceException is
        // thrown before the call; after a load most are at least empty strings. A null
        // DataNascimento or DataValidade becomes DateTime.MinValue through Convert.ToDateTime,
        // while DataEmissao goes as the object it holds, often short-date text. IDEntidade must
        // fit in an int, or Convert.ToInt32 throws OverflowException. The acting user's ID comes
        // from the session "User" object.
        DataTable dt = EntidadesActualizacaoFactory.ActualizarEntidade_new(
                        Convert.ToInt32(ent.IDEntidade),
                        ent.dados_entidade.NContribuinte.ToString(),
                        Convert.ToInt32(ent.dados_entidade.ITipoDocumento),
                        ent.dados_entidade.NDoc1.ToString(),
                        ent.dados_entidade.NDoc2,
                        Convert.ToDateTime(ent.dados_entidade.DataNascimento),
                        ent.dados_entidade.DataEmissao,
                        ent.dados_entidade.LocalEmissao.ToString(),
                        Convert.ToDateTime(ent.dados_entidade.DataValidade),
                        Convert.ToInt32(ent.dados_entidade.IDPaisNacionalidade),
                        ent.dados_entidade.Nome.ToString(),
                        ent.dados_entidade.MoradaP.ToString(),
                        ent.dados_entidade.LocalidadeP.ToString(),
                        Convert.ToInt32(ent.dados_entidade.IDCodigoPostalP),
                        ent.dados_entidade.CPostalEstrangeiroP.ToString(),
                        ent.dados_entidade.CPostalEstrangeiroDescP.ToString(),
                        Convert.ToInt32(ent.dados_entidade.IDPaisMoradaP),
                        Convert.ToInt32(ent.dados_entidade.IDFreguesiaP),
                        Convert.ToInt32(ent.dados_entidade.IDServiçoNucleo),
                        ent.contacto.MoradaA.ToString(),
                        ent.contacto.LocalidadeA.ToString(),
                        Convert.ToInt32(ent.contacto.IDCodigoPostalA),
                        ent.contacto.CPEstrangeiroA.ToString(),
                        ent.contacto.CPEstrangeiroDescA.ToString(),
                        Convert.ToInt32(ent.contacto.IDPaisMoradaA),
                        ent.contacto.Telefone1.ToString(),
                        ent.contacto.NomeContacto1,
                        ent.contacto.Telefone2.ToString(),
                        ent.contacto.NomeContacto2,
                        ent.contacto.Email.ToString(),
                        1,
                        IDmotivo,
                        Convert.ToInt64(((LorsaNia.User.User)HttpContext.Current.Session["User"]).IDUser),
                        Convert.ToInt32(ent.contacto.IDDA2), ent.contacto.Fax,
                        ent.dados_entidade.Cargo,
                        ent.dados_entidade.Sexo);

        return true;
    }

    /// <summary>
    /// Makes the same call as ActualizaEntidade but with 0 in place of the entity ID, and returns
    /// the first cell of the first row it gives back, converted to int; an empty result throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int InsereEntidade(Entidade ent, int IDmotivo)
    {

        // The same rules on non-null strings and date conversions apply as in ActualizaEntidade.
        DataTable dt = EntidadesActualizacaoFactory.ActualizarEntidade_new(
                        0,
                        ent.dados_entidade.NContribuinte.ToString(),
                        Convert.ToInt32(ent.dados_entidade.ITipoDocumento),
                        ent.dados_entidade.NDoc1.ToString(),
                        ent.dados_entidade.NDoc2, 
                        Convert.ToDateTime(ent.dados_entidade.DataNascimento),
                        ent.dados_entidade.DataEmissao,
                        ent.dados_entidade.LocalEmissao.ToString(),
                        Convert.ToDateTime(ent.dados_entidade.DataValidade),
                        Convert.ToInt32(ent.dados_entidade.IDPaisNacionalidade),
                        ent.dados_entidade.Nome.ToString(),
                        ent.dados_entidade.MoradaP.ToString(),
                        ent.dados_entidade.LocalidadeP.ToString(),
                        Convert.ToInt32(ent.dados_entidade.IDCodigoPostalP),
                        ent.dados_entidade.CPostalEstrangeiroP.ToString(),
                        ent.dados_entidade.CPostalEstrangeiroDescP.ToString(),
                        Convert.ToInt32(ent.dados_entidade.IDPaisMoradaP),
                        Convert.ToInt32(ent.dados_entidade.IDFreguesiaP),
                        Convert.ToInt32(ent.dados_entidade.IDServiçoNucleo),
                        ent.contacto.MoradaA.ToString(),
                        ent.contacto.LocalidadeA.ToString(),
                        Convert.ToInt32(ent.contacto.IDCodigoPostalA),
                        ent.contacto.CPEstrangeiroA.ToString(),
                        ent.contacto.CPEstrangeiroDescA.ToString(),
                        Convert.ToInt32(ent.contacto.IDPaisMoradaA),
                        ent.contacto.Telefone1.ToString(),
                        ent.contacto.NomeContacto1,
                        ent.contacto.Telefone2.ToString(),
                        ent.contacto.NomeContacto2,
                        ent.contacto.Email.ToString(),
                        1,
                        IDmotivo,
                        Convert.ToInt64(((LorsaNia.User.User)HttpContext.Current.Session["User"]).IDUser),
                        Convert.ToInt32(ent.contacto.IDDA2),ent.contacto.Fax,
                        ent.dados_entidade.Cargo,
                        ent.dados_entidade.Sexo);

        return Convert.ToInt32(dt.Rows[0][0]);
    }

    /// <summary>
    /// Looks up by card number and returns the first cell of the first row as text.
    /// </summary>
    public static string GetNomePorNumCarta(string ncarta)
    {

        DataTable dt;
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_GetNomePorNumCarta");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NCarta", ncarta));
            dt = UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        // A null table or no rows gives string.Empty; a DBNull cell also ends as string.Empty
        // through ToString.
        if (dt != null
            && dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString(); 
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first cell of the first row as a bool.
    /// </summary>
    public static bool ActualizaNumeroContribuinte(long idEntidade, string nif)
    {
        bool result = false;

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "Entidade_Actualiza_NIF");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NIF", nif));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));
            // Any exception here, such as no rows, a DBNull cell or a failed Open, is caught below
            // and gives false. The account ID comes from Utils.GetIDAccount.
            result = Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch
        {
            result = false;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return result;
    }

    /// <summary>
    /// Reads the card status ID for the entity.
    /// </summary>
    public static int GetStatusCarta(long idEntidade)
    {
        int IDStatus = 0;
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_GetStatusCarta");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            // Any failure gives 0, the same value the loaders put in IDStatusCarta when there is
            // no card.
            IDStatus = Convert.ToInt32(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch
        {
            IDStatus = 0;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return IDStatus;
    }

    /// <summary>
    /// Starts at true and keeps true on any exception, so no rows, a DBNull cell or a connection
    /// failure all report the card as expired; only a stored false gives false.
    /// </summary>
    public static bool CartaCaducada(long idEntidade)
    {
        bool caducada = true;


        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaCaducada");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));


            // GetDataTable plus Rows[0] throws on an empty result, which the catch turns into
            // true.
            Object o =  UtilsDB.GetDataTable(cmd).Rows[0][0];

            caducada = Convert.ToBoolean(o);
        }
        catch
        {
            caducada = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return caducada;
   }

    /// <summary>
    /// Unlike CartaCaducada this uses ExecuteScalar: an empty result gives null, which
    /// Convert.ToBoolean turns into false, while a DBNull first cell throws InvalidCastException
    /// and is caught as true.
    /// </summary>
    public static bool CartaCaducadaPrazo(long idEntidade)
    {
        bool caducada = true;


        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaCaducadaPrazo");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            // ExecuteScalar runs on the session connection opened just above and returns only the
            // first column of the first row.
            Object o = cmd.ExecuteScalar();

            caducada = Convert.ToBoolean(o);
        }
        catch
        {
            caducada = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return caducada;
    }

    /// <summary>
    /// Same ExecuteScalar pattern as CartaCaducadaPrazo: no rows gives false, while an error or a
    /// DBNull cell gives true.
    /// </summary>
    public static bool CartaCaducadaInfraccao(long idEntidade)
    {
        bool caducada = true;


        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaCaducadaInfraccao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            Object o = cmd.ExecuteScalar();

            caducada = Convert.ToBoolean(o);
        }
        catch
        {
            caducada = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return caducada;
    }

    /// <summary>
    /// The local is named caducada but holds the GEC_CartaAnuladaDNC answer; no rows gives false,
    /// an error or DBNull gives true.
    /// </summary>
    public static bool CartaAnuladaDNC(long idEntidade)
    {
        bool caducada = true;


        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaAnuladaDNC");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            Object o = cmd.ExecuteScalar();

            caducada = Convert.ToBoolean(o);
        }
        catch
        {
            caducada = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return caducada;
    }

    /// <summary>
    /// Same ExecuteScalar rule: an empty result reads as false, any exception as true.
    /// </summary>
    public static bool CartaCaducadaPorDoenca(long idEntidade)
    {
        bool caducada = true;


        try
        {           
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaCaducadaPorDoenca");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            Object o = cmd.ExecuteScalar();

            caducada = Convert.ToBoolean(o);
        }
        catch
        {
            caducada = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return caducada;
    }

    /// <summary>
    /// Defaults the other way from the expiry checks: any failure, no rows included, gives false,
    /// so only a stored true reports the card valid.
    /// </summary>
    public static bool CartaValida(long idEntidade)
    {
        bool valida = false;

        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaValida");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            Object o = UtilsDB.GetDataTable(cmd).Rows[0][0];

            valida = Convert.ToBoolean(o);
        }
        catch
        {
            valida = false;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return valida;
    }

    /// <summary>
    /// Any failure, no rows included, gives true, as in the expiry checks.
    /// </summary>
    public static bool CartaCassada(long idEntidade)
    {
        bool valida = true;


        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_CartaCassada");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            Object o = UtilsDB.GetDataTable(cmd).Rows[0][0];

            valida = Convert.ToBoolean(o);
        }
        catch
        {
            valida = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return valida;
    }

    /// <summary>
    /// Any failure gives true, so an entity whose check cannot be read counts as infractora.
    /// </summary>
    public static bool EntidadeEInfractora(long idEntidade)
    {
        bool infractora = true;

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_EntidadeInfractora");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            infractora = Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch
        {
            infractora = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return infractora;
    }

    /// <summary>
    /// Same rule as EntidadeEInfractora: every failure path returns true.
    /// </summary>
    public static bool EntidadeEOuFoiInfractora(long idEntidade)
    {
        bool infractora = true;

        try
        {            
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_EntidadeEOuFoiInfractora");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            infractora = Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch
        {
            infractora = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return infractora;
    }

    /// <summary>
    /// Joins the status descriptions of the entity's card into one text, separated by " / ".
    /// </summary>
    public static string ObterEstadoCarta(long idEntidade)
    {
        StringBuilder estado = new StringBuilder();
        DataSet ds = Infraccoes.CarregaDadosEntidade(idEntidade);

        // Statuses come from the third table of Infraccoes.CarregaDadosEntidade; a row with a null
        // DescricaoAbreviada adds nothing, not even a separator.
        foreach (DataRow r in ds.Tables[2].Rows)
        {
            // Nao dar estado é considerado de quando a carta foi criada e ainda não modificada desde essa altura
            if (r["DescricaoAbreviada"] != DBNull.Value)
            {
                // separador
                if (estado.Length > 0)
                {
                    // The separator goes before every part after the first, so descriptions A and
                    // B give "A / B".
                    estado.Append(" / ");
                }
                int idStatus = Convert.ToInt32(r["IDStatus"]); 
                // For IDStatus 1, CartaCacador.CartaValidaEValidadeDentroDosUltimos12Meses is
                // called with the ID as text once per such row; when it returns true the fixed
                // text replaces the row's description.
                if (idStatus == 1)
                {
                    // estado válido vamos verificar se não é válido p.n.r.
                    if (CartaCacador.CartaValidaEValidadeDentroDosUltimos12Meses(idEntidade.ToString()))
                    {
                        estado.Append("Válida p.n.r.");
                    }
                    else
                    {
                        estado.Append(r["DescricaoAbreviada"]);
                    }
                }
                else
                {
                    estado.Append(r["DescricaoAbreviada"]);
                }
            }
        }

        // Empty string when no row has a description.
        return estado.ToString(); 
    }

    /// <summary>
    /// Reads GEC_InibidoCacar; any failure, no rows included, gives true.
    /// </summary>
    public static bool CartaInibida(long idEntidade)
    {
        bool inibida = true;

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_InibidoCacar");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            Object o = UtilsDB.GetDataTable(cmd).Rows[0][0];
            inibida = Convert.ToBoolean(o);
        }
        catch
        {
            inibida = true;
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return inibida;
   }

    /// <summary>
    /// No catch here: a database error or a missing row reaches the caller, and the return inside
    /// try still runs finally, so the connection is closed either way.
    /// </summary>
    public static bool VerificaSeResidente(long identidade)
    {
        
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_VerificaEntidadeResidente");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));
            return Convert.ToBoolean(UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

    }

    /// <summary>
    /// Also without catch; no rows throws, while a DBNull NIF becomes string.Empty through
    /// ToString.
    /// </summary>
    public static string GetNIF(long idEntidade)
    {
        string nif = String.Empty;

        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "GEC_EntidadeGetNIF");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            nif = UtilsDB.GetDataTable(cmd).Rows[0][0].ToString();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

        return nif;
    }

    /// <summary>
    /// Sends the identification fields to ENT_Update_Identificacao, adding several parameters only
    /// when they hold a value, so the set of parameters differs between calls.
    /// </summary>
    public static void ActualizaIdentificacao(long identidade, DadosEntidade ent,
                                                                    Object idmotivo)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ENT_Update_Identificacao");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));
            // NContribuinte must not be null, since Length would throw NullReferenceException; an
            // empty NIF is left out.
            if (ent.NContribuinte.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NContribuinte", ent.NContribuinte));
            }
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Nome", ent.Nome));
            // Dates are sent only when set; DataNascimento may hold a DateTime and DataEmissao
            // short-date text from the loaders, both passed as DbType.DateTime.
            if (ent.DataNascimento != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataNascimento", ent.DataNascimento));
            }
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDNacionalidade", ent.IDPaisNacionalidade));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTipoDocumento", ent.ITipoDocumento));
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDoc1", ent.NDoc1));
            // Example: type 1 with NDoc2 5 sends @NDoc2 5, while type 2 with NDoc2 5, or type 1
            // with the -1 default, sends nothing.
            if (ent.ITipoDocumento == 1 && ent.NDoc2 >= 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NDoc2", ent.NDoc2));
            }
            if (ent.DataEmissao != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataEmissao", ent.DataEmissao));
            }
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalEmissao", ent.LocalEmissao));

            if (ent.DataValidade != null)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.DateTime, "@DataValidade", ent.DataValidade));
            }
            // A null idmotivo is sent as DBNull.Value, so this parameter is always present.
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IdMotivoAlteracao", idmotivo ?? DBNull.Value));

            // Needs the connection opened above; the affected-row count is not used.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// The return inside try still closes the connection through finally, and the DataTable stays
    /// usable after Close.
    /// </summary>
    public static DataTable GetTiposEntidade()
    {
        try
        {           
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ENT_GetTiposEntidade");

            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
                
    }

    /// <summary>
    /// Sends only contact fields that carry a value: null or empty strings and IDs of 0 or less,
    /// including the -1 defaults, are left out of ENT_Update_MoradaContacto rather than sent empty.
    /// </summary>
    public static void ActualizaMoradaContactos(long identidade, Entidade.Contactos contactos)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ENT_Update_MoradaContacto");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));


            // IDPaisMoradaA goes only when above 0.
            if (contactos.IDPaisMoradaA > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaA", contactos.IDPaisMoradaA));
            }

            if (contactos.MoradaA != null && contactos.MoradaA.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaA", contactos.MoradaA));
            }

            if (contactos.LocalidadeA != null && contactos.LocalidadeA.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeA", contactos.LocalidadeA));
            }

            // IDPaisMoradaA 1 sends the split postal code, its description, IDFreguesiaA and
            // IDCodigoPostalA; any other value sends only the foreign postal code and description,
            // even if the other fields are filled.
            if (contactos.IDPaisMoradaA == 1)
            {

                // CPostalA is split on '-': "4700-123" gives @CPostal1 "4700" and @CPostal2 "123".
                if (contactos.CPostalA != null && contactos.CPostalA.Length > 0)
                {
                    // devolve aprtir do - index 0
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostal1",
                                            contactos.CPostalA.Split('-')[0]));
                }

                // A code without '-' gives a one-element array, so Split('-')[1] throws
                // IndexOutOfRangeException and the update does not run; "4700-12-3" sends only
                // "12" as the second part.
                if (contactos.CPostalA != null && contactos.CPostalA.Length > 0)
                {
                    // devolve a partir do - index 1
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostal2",
                                        contactos.CPostalA.Split('-')[1]));
                }

                // ConcelhoA2 carries the description loaded from CPDescricaoA.
                if (contactos.ConcelhoA2 != null && contactos.ConcelhoA2.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostalADesc", contactos.ConcelhoA2));
                }
                if (contactos.IDFreguesiaA > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFreguesiaA", contactos.IDFreguesiaA));
                }

                if (contactos.IDCodigoPostalA > 0)
                {
                    // Sent as DbType.Int64 although the field is an int.
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDCodigoPostalA", contactos.IDCodigoPostalA));
                }
            }
            else
            {
                // Both foreign fields start as empty strings in Contactos, so an untouched object
                // sends neither.
                if (contactos.CPEstrangeiroA != null && contactos.CPEstrangeiroA.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiroA", contactos.CPEstrangeiroA));
                }

                if (contactos.CPEstrangeiroDescA != null && contactos.CPEstrangeiroDescA.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiroDescA", contactos.CPEstrangeiroDescA));
                }

            }

            // Dados de contacto
            if (contactos.Telefone1 != null && contactos.Telefone1.Length > 0)
            {
                // Phones, contact names, fax and email follow the same rule: a null or empty value
                // is left out.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone1", contactos.Telefone1));
            }

            if (contactos.NomeContacto1 != null && contactos.NomeContacto1.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeTelefone1", contactos.NomeContacto1));
            }

            if (contactos.Telefone2 != null && contactos.Telefone2.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Telefone2", contactos.Telefone2));
            }

            if (contactos.NomeContacto2 != null && contactos.NomeContacto2.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@NomeTelefone2", contactos.NomeContacto2));
            }

            if (contactos.Fax != null && contactos.Fax.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Fax", contactos.Fax));
            }
            if (contactos.Email != null && contactos.Email.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Email", contactos.Email));
            }


            // Runs once all optional parameters are attached.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Counterpart of ActualizaMoradaContactos for the residence fields of DadosEntidade, sent to
    /// ENT_Update_MoradaResidencia with the same leave-out-when-empty rule and the same switch on a
    /// country ID of 1.
    /// </summary>
    public static void ActualizaMoradaResidencia(long identidade, Entidade.DadosEntidade de)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ENT_Update_MoradaResidencia");

            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));

            /*Dados de Morada de Domicilio */
            if (de.IDPaisMoradaP > 0)
            {
                // IDPaisMoradaP goes only when above 0, so the 0 left by a null column is not
                // sent.
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDPaisMoradaP", de.IDPaisMoradaP));
            }

            if (de.MoradaP != null && de.MoradaP.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MoradaP", de.MoradaP));
            }

            if (de.LocalidadeP != null && de.LocalidadeP.Length > 0)
            {
                cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@LocalidadeP", de.LocalidadeP));
            }

            // IDPaisMoradaP 1 sends the split code, CodPostalDescP, IDFreguesiaP and
            // IDCodigoPostalP; any other value sends only the foreign postal code and description.
            if (de.IDPaisMoradaP == 1)
            {

                // CPostalP must hold both parts around '-': "1000-100" sends "1000" and "100",
                // while "1000100" throws at index 1 and nothing is saved.
                if (de.CPostalP != null && de.CPostalP.Length > 0)
                {
                    // devolve aprtir do - index 0
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostal1",
                                            de.CPostalP.Split('-')[0]));
                }

                if (de.CPostalP != null && de.CPostalP.Length > 0)
                {
                    // devolve a partir do - index 1
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostal2",
                                        de.CPostalP.Split('-')[1]));
                }

                // CodPostalDescP is sent as @CPostalPDesc.
                if (de.CodPostalDescP != null && de.CodPostalDescP.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPostalPDesc", de.CodPostalDescP));
                }
                if (de.IDFreguesiaP > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDFreguesiaP", de.IDFreguesiaP));
                }

                if (de.IDCodigoPostalP > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDCodigoPostalP", de.IDCodigoPostalP));
                }
            }
            else
            {
                // The foreign code fields start as empty strings, so they are left out unless
                // filled.
                if (de.CPostalEstrangeiroP != null && de.CPostalEstrangeiroP.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiroP", de.CPostalEstrangeiroP));
                }

                if (de.CPostalEstrangeiroDescP != null && de.CPostalEstrangeiroDescP.Length > 0)
                {
                    cmd.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@CPEstrangeiroDescP", de.CPostalEstrangeiroDescP));
                }

            }

            // Runs once the optional parameters are attached; the affected-row count is not used.
            cmd.ExecuteNonQuery();
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }

    }
    
    /// <summary>
    /// Returns the ENT_GetMoradaActual rows for the entity as a DataTable that stays usable after
    /// the connection closes; errors reach the caller after finally runs.
    /// </summary>
    public static DataTable GetMoradaActual(long identidade)
    {
        try
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Open();
            DbCommand cmd = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "ENT_GetMoradaActual");
            cmd.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));
            return UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)HttpContext.Current.Session["conn"]).Close();
        }
    }
}
