/*
 * Reads and writes CartaCacador and Requerimento data through named stored procedures, and turns
 * request and upload data into XML strings for saving. Every database method here shares the
 * DbConnection kept in Session["conn"]: it opens that connection, builds a command on it with
 * VELRIVEXUtils.UtilsDB, reads a DataTable, DataSet or scalar, and closes it again in finally, so
 * each call leaves the shared connection closed when it returns. Several check methods read only
 * the first cell of the first row and fall back to a fixed value when anything fails, while others
 * let exceptions reach the caller. Uploaded files become DocumentoRequerimento or ObjectSaveFile
 * objects and are gathered in list wrappers with a Files root. ModelRequerimento.Save serializes a
 * request and its documents before handing both strings to RequerimentoFactory.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web.UI.WebControls;
using System.IO;
using System.Xml;
using PriraTec.DAO;
using System.Xml.Serialization;

/// <summary>
/// Holds one uploaded document for a request; its public fields carry no XML attributes, so when
/// serialized inside ListDocumentosRequerimento each field becomes an element with the field's own
/// name.
/// </summary>
public class DocumentoRequerimento
{
    #region Public Atributes
    public long IdDocumento;
    public int IdTipoDocumento;
    public string Nome;
    public byte[] Ficheiro;
    /// <summary>
    /// Byte count of Ficheiro stored as a double; both factory methods set it from the upload's
    /// byte array length, so 2048 bytes gives 2048.0.
    /// </summary>
    public double NBytes;
    public bool Obrigatorio;
    /// <summary>
    /// Kept as a string and set only by the six-argument GetNewDocRequerimento; the other overload
    /// leaves it null, and XmlSerializer then writes no DataEmissao element.
    /// </summary>
    public string DataEmissao;
    /// <summary>
    /// Comes from Path.GetExtension, so it keeps the leading dot: "scan.pdf" gives ".pdf", and a
    /// name with no extension gives an empty string.
    /// </summary>
    public string FileExtension;
    #endregion

    #region Constructors
    public DocumentoRequerimento()
    {
    }
    #endregion

    #region Public Methods
    #region GetNewDocRequerimento

    /// <summary>
    /// Copies the upload's bytes, length and extension into a new model and leaves DataEmissao
    /// null; file must not be null, since FileBytes and FileName are read without a check.
    /// </summary>
    public static DocumentoRequerimento GetNewDocRequerimento(long id, int idTipo, string nome, FileUpload file, bool obrigatorio)
    {
        DocumentoRequerimento model = new DocumentoRequerimento();
        model.IdDocumento = id;
        model.IdTipoDocumento = idTipo;
        model.Nome = nome;
        model.Ficheiro = file.FileBytes;
        model.NBytes = file.FileBytes.Length;
        model.Obrigatorio = obrigatorio;
        model.FileExtension = Path.GetExtension(file.FileName);

        return model;
    }

    /// <summary>
    /// Same as the five-argument overload, but also stores data in DataEmissao exactly as given,
    /// with no parsing or format check.
    /// </summary>
    public static DocumentoRequerimento GetNewDocRequerimento(long id, int idTipo, string nome, FileUpload file, bool obrigatorio, string data)
    {
        DocumentoRequerimento model = new DocumentoRequerimento();
        model.IdDocumento = id;
        model.IdTipoDocumento = idTipo;
        model.Nome = nome;
        model.Ficheiro = file.FileBytes;
        model.NBytes = file.FileBytes.Length;
        model.Obrigatorio = obrigatorio;
        model.DataEmissao = data;
        model.FileExtension = Path.GetExtension(file.FileName);

        return model;
    }
    #endregion
    #endregion
}

/// <summary>
/// Serializes with a Files root; because lista is marked XmlElement instead of XmlArray, each
/// document is written as a File element directly under Files, with no wrapper element around the
/// list.
/// </summary>
[XmlRoot("Files")]
public class ListDocumentosRequerimento
{
    [XmlElement("File")]
    public List<DocumentoRequerimento> lista;

    public ListDocumentosRequerimento()
    {
        // Starting with an empty list lets callers add documents at once; an empty list serializes
        // to a Files element with no children.
        lista = new List<DocumentoRequerimento>();
    }

    public static string ConvertInXml(ListDocumentosRequerimento files)
    {
        // Writing to a StringWriter yields a string whose XML declaration names utf-16, because
        // StringWriter reports UTF-16 as its encoding; serializer errors reach the caller.
        XmlSerializer serializer = new XmlSerializer(typeof(ListDocumentosRequerimento));
        StringWriter writer = new StringWriter();
        
        serializer.Serialize(writer, files);

        return writer.ToString();
    }
}

/// <summary>
/// One row of the GetDadosCarta result as filled by LoadCarta; a column that comes back as DBNull
/// leaves its field at the default, such as 0, null or DateTime.MinValue.
/// </summary>
public class CartaCacador
{
    #region Public Attributes
    public long IDCartaCacador;
    public long IDEntidade;
    public string NCarta;
    public int NVia;
    public DateTime DataSituacao;
    public DateTime DataValidade;
    public int IDStatus;
    public DateTime DataEmissao;
    /// <summary>
    /// Read with Convert.ToInt32, unlike the Int64 identifiers above, so a stored value outside the
    /// Int32 range throws OverflowException during loading.
    /// </summary>
    public int IDRequerimento;
    #endregion

    #region Constructor

    public CartaCacador()
    {}

    #endregion

    #region METHODS

    public static List<CartaCacador> LoadCarta(long IDEntidade)
    {
        return CartaCacador.LoadCarta(IDEntidade, 0);
    }

    public static List<CartaCacador> LoadCartaPorID(long IDCartaCacador)
    {
        return CartaCacador.LoadCarta(0, IDCartaCacador);
    }

    public static List<CartaCacador> LoadCarta(long IDEntidade, long IDCartaCacador)
    {
        List<CartaCacador> lstCarta = new List<CartaCacador>();

        DataTable dt = null;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            //get the command
            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GetDadosCarta");

            if (IDEntidade > 0)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));
            }

            if (IDCartaCacador > 0)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDCartaCacador", IDCartaCacador));
            }


            dt = VELRIVEXUtils.UtilsDB.GetDataTable(cmd);

            // A null table or one without rows returns the empty list, never null.
            if (dt == null || dt.Rows.Count == 0)
            {
                return lstCarta;
            }

            // Each row maps column by column; a column name missing from the result makes the
            // DataRow indexer throw ArgumentException.
            foreach (DataRow dr in dt.Rows)
            {
                CartaCacador c = new CartaCacador();

                // The DBNull checks stop the Convert calls from throwing InvalidCastException on
                // null columns.
                if (dr["IDCartaCacador"] != DBNull.Value)
                {
                    c.IDCartaCacador = Convert.ToInt64(dr["IDCartaCacador"]);
                }

                if (dr["IDEntidade"] != DBNull.Value)
                {
                    c.IDEntidade = Convert.ToInt64(dr["IDEntidade"]);
                }

                if (dr["NCarta"] != DBNull.Value)
                {
                    c.NCarta = dr["NCarta"].ToString() ;
                }

                if (dr["NVia"] != DBNull.Value)
                {
                    c.NVia = Convert.ToInt32(dr["NVia"]);
                }

                if (dr["DataSituacao"] != DBNull.Value)
                {
                    c.DataSituacao = Convert.ToDateTime(dr["DataSituacao"]);
                }

                if (dr["DataValidade"] != DBNull.Value)
                {
                    c.DataValidade = Convert.ToDateTime(dr["DataValidade"]);
                }

                if (dr["IDStatus"] != DBNull.Value)
                {
                    c.IDStatus = Convert.ToInt32(dr["IDStatus"]);
                }

                if (dr["DataEmissao"] != DBNull.Value)
                {
                    c.DataEmissao = Convert.ToDateTime(dr["DataEmissao"]);
                }

                if (dr["IDRequerimento"] != DBNull.Value)
                {
                    c.IDRequerimento = Convert.ToInt32(dr["IDRequerimento"]);
                }

                lstCarta.Add(c);
            }

            return lstCarta;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Delegates to CartasCacadorFactory without touching Session["conn"] here; any exception is
    /// logged and null returned, so callers must check for null.
    /// </summary>
    public static DataTable GetListaCartasPorEmitir(object NTicket, object Ncarta, object DataInicio, object DataFim, object IDDI, object NumDoc, object NomeEntidade)
    {
        try
        {
            return CartasCacadorFactory.GetListaCartasPorEmitir(NTicket, Ncarta, DataInicio, DataFim, IDDI, NumDoc, NomeEntidade);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            return null;
        }
    }

    /// <summary>
    /// All eight filters are always added with the DbType shown, whatever their value; errors are
    /// logged and yield null.
    /// </summary>
    public static DataTable PesquisaCartas(object nome, object tipoDocumentoID, object numDocumento, object numCarta, object estadoCartaID, object freguesiaID, object concelhoID, object distritoID)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            //get the command
            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "PesquisaCartas");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Nome", nome));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@TipoDocumentoID", tipoDocumentoID));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumDocumento", numDocumento));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumCarta", numCarta));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@EstadoCartaID", estadoCartaID));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@FreguesiaID", freguesiaID));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@ConcelhoID", concelhoID));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@DistritoID", distritoID));

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            return null;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }
    }

    public static bool CartaExpiradaValidaDentroDos5Anos(string idEntidade)
    {
        return CartaExpiradaValidaDentroDos5Anos(idEntidade, null, null);
    }

    public static bool CartaExpiradaValidaDentroDos5Anos(string idEntidade, DateTime? dataEntradaPedidoRequerimento)
    {
        return CartaExpiradaValidaDentroDos5Anos(idEntidade, null, dataEntradaPedidoRequerimento);
    }

    public static bool CartaExpiradaValidaDentroDos5Anos(string idEntidade, object idRequerimento)
    {
        return CartaExpiradaValidaDentroDos5Anos(idEntidade, idRequerimento, null);
    }

    /// <summary>
    /// Shared body for the three public overloads: each optional parameter is added only when not
    /// null, then the first cell of the first row is converted to bool.
    /// </summary>
    private static bool CartaExpiradaValidaDentroDos5Anos(string idEntidade, object idRequerimento, DateTime? dataEntradaPedidoRequerimento)
    {
        bool val = false;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "ValidadeCartaExpiradaDentroDos5Anos");

            // idEntidade arrives as a string but is sent with DbType.Int64.
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            if (idRequerimento != null)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDRequerimento", idRequerimento));
            }

            if(dataEntradaPedidoRequerimento != null)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataPedido", dataEntradaPedidoRequerimento));
            }

            // An empty table makes Rows[0] throw, and a DBNull cell makes Convert.ToBoolean throw;
            // both land in catch, are logged and give false.
            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = false;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    /// <summary>
    /// Returns the first result cell as bool; any failure, including a table with no rows, is
    /// logged and gives false.
    /// </summary>
    public static bool CartaValidaEValidadeDentroDosUltimos12Meses(string idEntidade)
    {
        bool val = false;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "CartaValidaEDentroDosUltimos12MesesDeValidade");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);

        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = false;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;

    }

    /// <summary>
    /// Both parameters are always sent, even when dataRequerimentoCamara is null; failures are
    /// logged and give false.
    /// </summary>
    public static bool DataActualAnteriorAosUltimos12MesesDeValidadeCarta(string idEntidade, DateTime? dataRequerimentoCamara)
    {
        bool val = false;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "DataActualAnteriorAosUltimos12MesesDeValidadeCarta");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataPedido", dataRequerimentoCamara));

            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = false;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;

    }

    /// <summary>
    /// Same shape as the previous check: both parameters are always sent, and any failure is logged
    /// and gives false.
    /// </summary>
    public static bool DataActualPosteriorValidadeCartaMais5Anos(string idEntidade, DateTime? dataRequerimentoCamara)
    {
        bool val = false;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "DataActualPosteriorValidadeCartaMais5Anos");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataPedido", dataRequerimentoCamara));

            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = false;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    public static bool DataActualPosteriorDataLimiteRequerimentoConcessaoCarta(string idEntidade, DateTime? dataRequerimentoCamara)
    {
        // Starts at true and is set back to true on failure, the opposite default of the preceding
        // checks, so an error here reads as the true outcome.
        bool val = true;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "DataActualPosteriorDataLimiteRequerimentoConcessaoCarta");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataPedido", dataRequerimentoCamara));

            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = true;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    public static bool CartaCacadorObtidaPorEquivalencia(string idEntidade)
    {
        // Defaults to true on any logged failure, in the same way as
        // DataActualPosteriorDataLimiteRequerimentoConcessaoCarta.
        bool val = true;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_CartaCacadorObtidaPorEquivalencia");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));
            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = true;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    /// <summary>
    /// Reads the first cell of GEC_GetValidadeCarta as a DateTime; any failure, including an empty
    /// table or a DBNull cell, is swallowed without logging and gives DateTime.MinValue, which
    /// callers can test for.
    /// </summary>
    public static DateTime DataValidadeCarta(long idEntidade)
    {

        DateTime val = DateTime.MinValue;
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GEC_GetValidadeCarta");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            val = Convert.ToDateTime(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);

        }
        catch
        {
            val = DateTime.MinValue;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    /// <summary>
    /// Takes no parameters; errors are logged and give null.
    /// </summary>
    public static DataTable ListaEstadoCarta()
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_ListaEstadoDaCarta");

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            return null;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

    }

    /// <summary>
    /// No catch: errors reach the caller after the connection closes.
    /// </summary>
    public static DataTable ListaEstadoDaCartaPorEntidade(long IDEntidade)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_ListaEstadoDaCartaPorEntidade");
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", IDEntidade));

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

    }

    public static DataTable GetDistritosParaNumeracao(int CodDistrito)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_GetDistritos");
            // CodDistrito is declared int but the parameter is typed Int16.
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int16, "@CodDistrito", CodDistrito));

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            return null;
        }

        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

    }

    /// <summary>
    /// Returns the first result cell as bool; failures are swallowed without logging and give
    /// false.
    /// </summary>
    public static bool ActualizaNumeroSerieCarta(int Cod_Distrito, string NumeracaoCarta)
    {
        bool val = false;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            // The procedure name contains a non-ASCII character and must match the database name
            // exactly.
            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GEC_ActualizaCartaNumeraçao");
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int16, "@Cod_Distrito", Cod_Distrito));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NumeracaoCarta", NumeracaoCarta));

            val = Convert.ToBoolean(VELRIVEXUtils.UtilsDB.GetDataTable(cmd).Rows[0][0]);


        }
        catch
        {
            val = false;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    /// <summary>
    /// Unlike DataValidadeCarta, this calls GCC_GetValidadeCarta, returns the whole table and lets
    /// errors propagate.
    /// </summary>
    public static DataTable GetDataValidadeCarta(long idEntidade)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_GetValidadeCarta");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Runs GCC_AlteraEstadoCarta as a non-query and returns nothing, so the caller learns of
    /// success only by the absence of an exception.
    /// </summary>
    public static void ActualizaEstadosCarta(string idcarta, string idsEstados, object dtInibicao, string obs)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_AlteraEstadoCarta");
            // idcarta is a string sent with DbType.Int64.
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDCartaCacador", idcarta));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@IDEstadosSTR", idsEstados));
            // A null dtInibicao leaves @DataInibicao out of the call.
            if (dtInibicao != null) 
            { 
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.DateTime, "@DataInibicao", dtInibicao)); 
            }
            // obs must not be null, since Length is read directly; an empty string leaves
            // @Observacoes out.
            if (obs.Length > 0)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Observacoes", obs));
            }
            // The current account id from Utils.GetIDAccount is always sent.
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            cmd.ExecuteNonQuery();

        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }
    }

    /// <summary>
    /// Returns a DataSet, which can hold several result tables, and sends the current account id;
    /// errors propagate.
    /// </summary>
    public static DataSet GetHistoricoCartas(long identidade)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_GetHistoricoCartasPorEntidade");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", identidade));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            return VELRIVEXUtils.UtilsDB.GetDataSet(cmd);

        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }


    }

    public static long GetIDEntidade(string nCarta)
    {
        long val = 0;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GEC_GetIDEntidadePorNCarta");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NCarta", nCarta));

            // ExecuteScalar returns null when there are no rows, and Convert.ToInt64(null) gives
            // 0; a DBNull value throws InvalidCastException, which is logged and also gives 0. So
            // 0 covers not found, null and error alike.
            val = Convert.ToInt64(cmd.ExecuteScalar());

        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = 0;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    public static bool EntidadeTemCartaCaducada(string numCarta)
    {
        // The fallback is true only on a logged error.
        bool val = true;

        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GEC_VerifEntidadeTemCartaCaducada");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NCarta", numCarta));

            // With no rows, ExecuteScalar returns null and Convert.ToBoolean(null) returns false,
            // so an unknown NCarta yields false rather than the true fallback.
            val = Convert.ToBoolean(cmd.ExecuteScalar());
        }
        catch (Exception exc)
        {
            Utils.LogError(exc);
            val = true;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    #endregion
}


/// <summary>
/// One file lorsania saved for a holder. Element names here differ from the field names: id is written
/// as IdFileType, and fileType as ExtensaoFile.
/// </summary>
public class ObjectSaveFile
{
    [XmlElement("IdEntidade")]
    public long IdEntidade;
    [XmlElement("IdFileType")]
    public int id;
    [XmlElement("FileName")]
    public string fileName;
    [XmlElement("TableName")]
    public string tableName;
    /// <summary>
    /// A value type, so it is always written, as DateTime.MinValue if never set.
    /// </summary>
    [XmlElement("DataEmissao")]
    public DateTime dataEmissao;
    /// <summary>
    /// XmlSerializer writes byte arrays as base64 text, which is about a third larger than the raw
    /// file: 3000 bytes become 4000 characters.
    /// </summary>
    [XmlElement("FileData")]
    public byte[] fileData;
    [XmlElement("ExtensaoFile")]
    public string fileType;

    public ObjectSaveFile()
    {
    }

    /// <summary>
    /// Stores the upload's FileName as reported, its bytes and its extension with the leading dot;
    /// file must not be null.
    /// </summary>
    public static ObjectSaveFile getNewObjectSaveFile(long idEntidade, FileUpload file, int id, string tableName, DateTime data)
    {
        ObjectSaveFile objFile = new ObjectSaveFile();
        objFile.IdEntidade = idEntidade;
        objFile.id = id;
        objFile.fileName = file.FileName;
        objFile.tableName = tableName;
        objFile.dataEmissao = data;
        objFile.fileData = file.FileBytes;
        objFile.fileType = Path.GetExtension(file.FileName);

        return objFile;
        
    }
}

[XmlRoot("Files")]
public class ListObjectSaveFile
{
    [XmlElement("File")]
    public List<ObjectSaveFile> lista;

    /// <summary>
    /// Unlike ListDocumentosRequerimento, the constructor leaves lista null, so callers must assign
    /// a list before adding files.
    /// </summary>
    public ListObjectSaveFile()
    {

    }

    /// <summary>
    /// Works the same way as ListDocumentosRequerimento.ConvertInXml: one File element per entry
    /// directly under Files, returned as a UTF-16-declared string.
    /// </summary>
    public static string ConvertInXml(ListObjectSaveFile files)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ListObjectSaveFile));
        StringWriter writer = new StringWriter();

        serializer.Serialize(writer, files);

        return writer.ToString();
    }
}

/// <summary>
/// Serializes with a Requerimento root; every public field becomes an element named after it, and
/// decimal and bool values use XML's invariant formats, such as 12.5 and true.
/// </summary>
[XmlRoot("Requerimento")]
public class ModelRequerimento
{
    public long IdRequerimento;
    public int IdApplication;
    public long IdEntidade;
    public int IdTipoRequerimento;
    public int IdProduto;
    public decimal ValorTaxa;
    public decimal ValorCartao;
    public decimal ValorLiquidar;
    public decimal ValorTaxaCamara;
    public decimal ValorCartaoCamara;
    public int IdMetodoPagamento;
    public bool Liquidado;
    public bool PagamentoJaContabilizado;
    public string IdFilialCamara;
    /// <summary>
    /// Kept as a string, so it is written to the XML exactly as the caller formatted it.
    /// </summary>
    public string DataPedido;
    public string Observacoes;
    public bool TemEntregarCarta;
    public bool EntregouCarta;
    public bool Status;

    public ModelRequerimento()
    {

    }

    public static string ConvertInXml(ModelRequerimento requerimento)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ModelRequerimento));
        StringWriter writer = new StringWriter();

        serializer.Serialize(writer, requerimento);

        return writer.ToString();
    }

    /// <summary>
    /// Serializes the request and its document list first, then passes both strings, xmlEntidade as
    /// given and the account id converted to long to RequerimentoFactory.SaveRequerimento,
    /// returning its long result; serialization or factory errors reach the caller.
    /// </summary>
    public static long Save(ModelRequerimento requerimento, ListDocumentosRequerimento listDocs, string xmlEntidade)
    {
        try
        {
            string xmlRequerimento = ModelRequerimento.ConvertInXml(requerimento);
            string xmlFiles = ListDocumentosRequerimento.ConvertInXml(listDocs);

            return RequerimentoFactory.SaveRequerimento(xmlRequerimento, xmlFiles, xmlEntidade, Convert.ToInt64(Utils.GetIDAccount()));
        }
        catch (Exception exc)
        {
            throw exc;
        }
    }
}

public class Requerimento
{
    /// <summary>
    /// Returns the scalar as text; no rows (null), a DBNull value or any error all give
    /// string.Empty, and errors are not logged.
    /// </summary>
    public static string GetObservacoes(long idRequerimento)
    {
        string val = string.Empty;
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_Requerimento_GetObservacoes");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDRequerimento", idRequerimento));

            object obj = cmd.ExecuteScalar();

            if(obj != null && obj != DBNull.Value)
            {
                val = obj.ToString();
            }
        }
        catch
        {
            val = string.Empty;
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

        return val;
    }

    /// <summary>
    /// Sends the current account id along with the request id; errors propagate after the
    /// connection closes.
    /// </summary>
    public static System.Data.DataTable RptRequerimento(long idrequerimento)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "RPT_Requerimento");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDRequerimento", idrequerimento));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

            return VELRIVEXUtils.UtilsDB.GetDataTable(cmd);
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }

    }

    /// <summary>
    /// Both ids are always sent; the two string flags are optional, and errors propagate.
    /// </summary>
    public static System.Data.DataSet GetDocumentosPorTipoRequerimento(int id_tiporeq, long idEntidade, string rb2Via, string rbRenovacao)
    {
        try
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Open();

            //get the command
            DbCommand cmd = VELRIVEXUtils.UtilsDB.GetCommand(((DbConnection)System.Web.HttpContext.Current.Session["conn"]), "GCC_GetTiposDocumentoPorMotivoRequerimento");

            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoRequerimento", id_tiporeq));
            cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDEntidade", idEntidade));

            // Only an empty string omits @rb2Via; null does not equal string.Empty, so a null
            // value is still added.
            if (rb2Via != string.Empty)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@rb2Via", rb2Via));
            }
            // Same rule as above: only an empty string leaves @rbRenovacao out.
            if (rbRenovacao != string.Empty)
            {
                cmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@rbRenovacao", rbRenovacao));
            }

            return VELRIVEXUtils.UtilsDB.GetDataSet(cmd);
        }
        finally
        {
            ((DbConnection)System.Web.HttpContext.Current.Session["conn"]).Close();
        }
    }
}

/// <summary>
/// Holds the same ten payment fields, with the same names and types, as ModelRequerimento's run
/// from ValorTaxa to DataPedido.
/// </summary>
public class ModelPagamento
{
    public decimal ValorTaxa;
    public decimal ValorCartao;
    public decimal ValorLiquidar;
    public decimal ValorTaxaCamara;
    public decimal ValorCartaoCamara;
    public int IdMetodoPagamento;
    public bool Liquidado;
    public bool PagamentoJaContabilizado;
    public string IdFilialCamara;
    public string DataPedido;
}
