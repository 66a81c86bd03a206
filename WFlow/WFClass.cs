/*
 * Static helpers that run workflow stored procedures for entity types, transition conditions,
 * request attachments, step transitions and request status. Most methods open the DbConnection
 * kept in the session under "conn", build a procedure command through UtilsDB.GetCommand, add
 * typed parameters, run it, and close that same connection in finally. All of these methods share
 * one session connection, so each opens and closes it around its own call rather than holding it.
 * Automatic actions are the exception: their method names come from the database and run by
 * reflection against a class loaded from WFAccoes.dll. WFAnexo and SituacaoPedido carry the rows
 * these helpers read back.
 */
namespace WFlow
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using VELRIVEXUtils;

    public class WF
    {
        public WF()
        {
        }

        #region .:: Tipos Entidade ::.

        /// <summary>
        /// Attaches an entity to a process by entity-type description and returns the first column
        /// of the first row as a long. The connection is opened before the command is built and
        /// closed in finally, so it is released even when the procedure fails or returns no row.
        /// When there is no row, Rows[0] throws and the exception reaches the caller.
        /// </summary>
        public static long AttatchToProcess(String tipoEntidade, long entityID)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_AttachToProcess");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@EntityID", entityID));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@DescTipoEntidade", tipoEntidade));
                // The account sent is the current one from Utils.GetIDAccount(), not a parameter
                // of this method.
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));
                return Convert.ToInt64(VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0][0]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static long AttatchToProcess(long idTipoEntidade, long entityID)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_AttachToProcess");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@EntityID", entityID));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@idTipoEntidade", idTipoEntidade));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));
                return Convert.ToInt64(VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0][0]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Creates an entity type whose process is given by id, and returns the new id read from
        /// the first cell of the result. A DBNull in that cell makes Convert.ToInt32 throw.
        /// </summary>
        public static int CriaTipoEntidade(String Descricao, String SPSelect, int IDProcesso, long IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Save");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@SPSelect", SPSelect));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                return Convert.ToInt32(VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0][0]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
        
        public static int CriaTipoEntidade(String Descricao, String SPSelect, string DescricaoProcesso, long IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Save");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@SPSelect", SPSelect));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@DescricaoProcesso", DescricaoProcesso));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                
                return Convert.ToInt32(VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0][0]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool ActualizaTipoEntidade(int IDTipoEntidade, string Descricao, string SPSelect, int IDProcesso, long IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Save");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@SPSelect", SPSelect));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDProcesso", IDProcesso));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                myCmd.ExecuteNonQuery();

                // The method returns true whenever ExecuteNonQuery completes. Failures come back
                // as exceptions, never as false.
                return true;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Same update as the overload above, but the process is named by description instead of by
        /// id.
        /// </summary>
        public static bool ActualizaTipoEntidade(int IDTipoEntidade, string Descricao, string SPSelect, string DescricaoProcesso, long IDAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Save");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Descricao", Descricao));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@SPSelect", SPSelect));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@DescricaoProcesso", DescricaoProcesso));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", IDAccount));
                myCmd.ExecuteNonQuery();
                
                return true;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Returns true once the delete procedure runs without throwing, whether or not a row was
        /// actually removed.
        /// </summary>
        public static bool EliminaTipoEntidade(int IDTipoEntidade)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Delete");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                myCmd.ExecuteNonQuery();

                return true;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// The table is filled before finally closes the connection, so the caller gets it in
        /// memory after the method returns.
        /// </summary>
        public static DataTable GetTipoEntidade(int IDTipoEntidade)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Select");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDTipoEntidade", IDTipoEntidade));
                return VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static DataTable GetTiposEntidade()
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_TipoEntidade_Select");

                return VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region .:: Condições Transição ::.

        /// <summary>
        /// Gets the conditions for leaving step idpassode with the given answer, as a table filled
        /// before the connection closes.
        /// </summary>
        public static DataTable GetCondicoesTransicao(int idpassode, string resposta)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_GetCondicoesTransicao");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", idpassode));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Resposta", resposta));
                return VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Removes one condition, identified by its source step, target step and condition id.
        /// </summary>
        public static void EliminaCondicaoTransicao(int idpassode, int idpassopara, int idcondicao)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_EliminaCondicaoTransicao");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", idpassode));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", idpassopara));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDCondicao", idcondicao));
                myCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region .:: Anexos ::.

        /// <summary>
        /// Returns the stored bytes of a single attachment, read from the "Ficheiro" column of the
        /// first row. The int id is sent as an Int64 parameter. No row makes Rows[0] throw, and a
        /// DBNull value makes the byte[] cast throw.
        /// </summary>
        public static byte[] DevolveAnexo(int idFicheiro)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_DevolveFicheiroAnexo");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAnexo", idFicheiro));
                return (byte[])VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0]["Ficheiro"];
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Maps each attachment row of a request into a WFAnexo and never returns null: a null or
        /// empty table gives an empty list. Only the metadata columns are read, so Ficheiro and
        /// FullPath stay unset on each item.
        /// </summary>
        public static List<WFAnexo> DevolveAnexos(long idpedido)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_DevolveAnexos");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);
                List<WFAnexo> anexos = new List<WFAnexo>();

                if (dt != null && dt.Rows.Count > 0)
                {
                    WFAnexo item;

                    foreach (DataRow dr in dt.Rows)
                    {
                        item = new WFAnexo();
                        // The size is kept as a double because WFAnexo.Bytes is declared Double.
                        item.Bytes = Convert.ToDouble(dr["Bytes"]);
                        item.Data = Convert.ToDateTime(dr["Data"]);
                        item.FicheiroDescricao = dr["Descricao"].ToString();
                        item.FicheiroNome = dr["NomeFicheiro"].ToString();
                        item.IDFicheiro = Convert.ToInt64(dr["IDFicheiro"]);
                        anexos.Add(item);
                    }
                } 
                return anexos;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Sends each document in ficheiros.lista through its own AnexaFicheiroPedido call, using
        /// Nome as both the file name and the description, and the array length as the size. Each
        /// file opens and closes the connection on its own, so an exception partway through stops
        /// the loop with the earlier files already sent.
        /// </summary>
        public static void AnexaFicheirosPedido(long idPedido, ListDocumentosRequerimento ficheiros)
        {
            foreach (var itemFicheiro in ficheiros.lista)
            {
                AnexaFicheiroPedido(itemFicheiro.Nome, itemFicheiro.Nome, itemFicheiro.Ficheiro.Length, itemFicheiro.Ficheiro, idPedido, Utils.GetIDAccount());
            }
        }

        /// <summary>
        /// Reads each named file from the site's Upload folder and attaches its bytes to the
        /// request with the current account. It checks each path only when the loop reaches that
        /// file, so files before a rejected one are already attached.
        /// </summary>
        public static void AnexaFicheirosPedido(long idPedido, List<WFAnexo> ficheiros)
        {
            byte[] array;
            // The folder is normalized to a full path that ends in a separator. Without that
            // separator, a sibling folder such as Upload2 would also pass the StartsWith test
            // below.
            string pastaUpload = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/Upload/"));

            if (!pastaUpload.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                pastaUpload += Path.DirectorySeparatorChar;
            }

            foreach (var itemFicheiro in ficheiros)
            {
                // GetFullPath resolves any ".." in the name. For example, a site at C:\site with
                // the name "..\web.config" gives C:\site\web.config, which falls outside
                // C:\site\Upload\.
                string caminho = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/Upload/" + itemFicheiro.FicheiroNome));

                // The comparison ignores case, so a path that differs from the upload folder only
                // in letter case is still accepted.
                if (!caminho.StartsWith(pastaUpload, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException("O ficheiro indicado não está na pasta de upload.");
                }

                // The whole file is read into memory, and array.Length becomes the size that is
                // stored.
                array = File.ReadAllBytes(caminho);
                AnexaFicheiroPedido(itemFicheiro.FicheiroNome, itemFicheiro.FicheiroDescricao, array.Length, array, idPedido, Utils.GetIDAccount());
            }
        }

        /// <summary>
        /// Deletes one attachment by id through the remove procedure.
        /// </summary>
        public static void AnexoRemove(long idficheiro)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_RemoveAnexo");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAnexo", idficheiro));
                myCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Stores a single file and its metadata for a request. Unlike most methods here, the
        /// account is passed in by the caller rather than read from Utils.GetIDAccount().
        /// </summary>
        public static void AnexaFicheiroPedido(string nomeFicheiro, string descFicheiro, double sizeFicheiro, byte[] ficheiro, long idPedido, long idAccount)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_PedidoAnexaFicheiro");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idPedido));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@NomeFicheiro", nomeFicheiro));
                // The size goes to the database as DbType.Double, which matches the double
                // parameter and WFAnexo.Bytes.
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Double, "@Bytes", sizeFicheiro));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Binary, "@Ficheiro", ficheiro));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.String, "@Descricao", descFicheiro));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", idAccount));
                myCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region .:: Transição Passos ::.

        /// <summary>
        /// Moves a request to step idpassopara for the current account. This method does not run
        /// automatic actions; those are triggered separately through
        /// ExecutaAccoesAutomaticasCodigo.
        /// </summary>
        public static void ExecutaTransicao(long idpedido, int idpassopara)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "Transicao_Perform");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", idpassopara));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));
                myCmd.ExecuteNonQuery();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        #endregion

        #region .:: Ações automáticas ::.

        /// <summary>
        /// Looks up the actions tied to the transition from idpassode to idpassopara and runs each
        /// one by reflection. Each row's SPName column is treated as the name of a method on
        /// WFAccoes.Accoes.
        /// </summary>
        public static void ExecutaAccoesAutomaticasCodigo(long idpedido, int idpassode, int idpassopara)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_AccoesUtilizador_Get");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoDe", idpassode));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int32, "@IDPassoPara", idpassopara));
                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);

                // When there are no actions, no DLL is loaded and nothing else runs.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Every action receives the same two values, the request id and the current
                    // account id, packed into one object array.
                    object[] args = { idpedido, Utils.GetIDAccount() };
                    String dllName = HttpContext.Current.Server.MapPath("~/Bin/WFAccoes.dll");

                    foreach (DataRow dr in dt.Rows)
                    {
                        // These calls happen while the session connection is still open; it is
                        // closed only in the outer finally. An exception thrown by an action stops
                        // the remaining rows.
                        RunClass(dllName, "WFAccoes.Accoes", dr["SPName"].ToString(), args);
                    }
                }
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Loads the assembly and runs the public method methodName on a new instance of className.
        /// The method is invoked with the whole parameters array as its single argument.
        /// </summary>
        public static void RunClass(string dllName, string className, string methodName, params object[] parameters)
        {
            // LoadFrom sits outside the try blocks, so a missing or unloadable DLL throws to the
            // caller instead of being logged.
            Assembly assembly = Assembly.LoadFrom(dllName);
            Type type = null;

            try
            {
                // GetType returns null when the class is missing, instead of throwing. That null
                // then fails in the next block, where it is caught and logged.
                type = assembly.GetType(className);
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, true);
                return;
            }

            MethodInfo method = null;

            try
            {
                // Only an overload that takes a single object[] matches. A missing method, or a
                // null type from the step above, is logged, and the method returns without running
                // anything.
                method = type.GetMethod(methodName, new[] { typeof(object[]) });
                if (method == null)
                    throw new MissingMethodException(className, methodName);
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, true);
                return;
            }

            // This needs a public parameterless constructor. Exceptions from here and from Invoke
            // are not caught.
            Object a = Activator.CreateInstance(type);

            // The array is wrapped once more so that it arrives as one argument. For example,
            // parameters {42L, 7L} reaches the method as object[] {42L, 7L}, not as two separate
            // arguments.
            method.Invoke(a, new Object[] { parameters });
        }

        /// <summary>
        /// Lists the methods that could be offered as automatic actions, read from the same DLL and
        /// class that RunClass uses.
        /// </summary>
        public static MethodInfo[] GetMetodosAccoesWF()
        {
            String dllName = HttpContext.Current.Server.MapPath("~/Bin/WFAccoes.dll");
            Assembly assembly = Assembly.LoadFrom(dllName);
            Type type = assembly.GetType("WFAccoes.Accoes");

            // GetMethods() with no flags returns every public method, including the ones inherited
            // from object such as ToString and Equals. If the class is missing, type is null and
            // this line throws.
            return type.GetMethods();
        }

        #endregion

        /// <summary>
        /// Returns the request's current step id from the first cell of the result. No row, or a
        /// DBNull value, throws to the caller.
        /// </summary>
        public static int PedidoGetIDPassoActual(long idpedido)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_GetIDPassoActual");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                return Convert.ToInt32(VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0][0]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Builds a SituacaoPedido from the first result row and swallows any failure, whether from
        /// opening the connection, a missing row or a bad conversion.
        /// </summary>
        public static SituacaoPedido GetSituacaoPedido(long idpedido)
        {
            SituacaoPedido situ = null;

            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_GetSituacaoPedido");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                DataRow dr = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0];
                situ = new SituacaoPedido();
                situ.IDPedido = idpedido;
                situ.IDPassoActual = Convert.ToInt32(dr["IDPassoActual"]);
                situ.PassoActual = dr["Passo"].ToString();
                // The raw database value is kept, so it may be DBNull.Value rather than a
                // DateTime.
                situ.DataPassoActual = dr["DataPasso"];
            }
            catch 
            {
                // On failure the result keeps its constructor defaults, IDPedido 0 and
                // IDPassoActual 0. A caller can spot the failure because IDPedido does not match
                // the id it passed in.
                situ = new SituacaoPedido();
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }

            return situ;
        }

        /// <summary>
        /// Returns the URL of the request's current step and also sets it in url, together with
        /// urlParams. The string id is passed as an Int64 parameter.
        /// </summary>
        public static string GetUrlPassoPorPedido(string idPedido, out string url, out string urlParams)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_GetUrlPasso");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idPedido));

                DataRow dr = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd).Rows[0];

                // A DBNull column gives null, while any exception gives String.Empty in the catch
                // below. A caller can therefore tell "no URL configured" (null) apart from "lookup
                // failed" ("").
                if (dr["Url"] != DBNull.Value)
                {
                    url = dr["Url"].ToString();
                }
                else
                {
                    url = null;
                }
                if (dr["UrlParams"] != DBNull.Value)
                {
                    urlParams = dr["UrlParams"].ToString();
                }
                else
                {
                    urlParams = null;
                }
            }
            catch
            {
                url = String.Empty;
                urlParams = String.Empty;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
            
            // Always the same value as the url out parameter.
            return url;
        }

        /// <summary>
        /// Returns the request's history as a table filled before the connection closes.
        /// </summary>
        public static DataTable GetHistoricoPedido(long idpedido)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_Pedido_GetHistorico");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                return VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Reads the current account's read and write flags for the request's current step. There
        /// is no catch, so a missing row or a DBNull flag throws and the out values are never seen
        /// by the caller.
        /// </summary>
        public static void GetPermissoesUserActualPasso(long idpedido, out bool ler, out bool escrever)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_GetPermissoesUserPorPasso");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));
                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDAccount", Utils.GetIDAccount()));

                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);

                ler = Convert.ToBoolean(dt.Rows[0]["Ler"]);
                escrever = Convert.ToBoolean(dt.Rows[0]["Escrever"]);
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Collects the first column of each history row, in the order the procedure returns them.
        /// An empty result gives an empty list, and a DBNull cell becomes "".
        /// </summary>
        public static List<string> GetControlosHistoricoPassosPedido(long idpedido)
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_PedidoGetHistoricoControlos");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));

                List<String> lstcontrolos = new List<string>();

                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);

                foreach (DataRow dr in dt.Rows)
                {
                    lstcontrolos.Add(dr[0].ToString());
                }

                return lstcontrolos;
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        /// <summary>
        /// Gets the account and user name the request is assigned to. When there is no row, or the
        /// first column is DBNull, the method reports 0 and "" instead of throwing.
        /// </summary>
        public static void GetUserAtribuicao(long idpedido, out long idAccountAtribuicao, out string UserAtribuicao) 
        {
            try
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Open();

                System.Data.Common.DbCommand myCmd = VELRIVEXUtils.UtilsDB.GetCommand((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"], "WF_GetUserAtribuicao");

                myCmd.Parameters.Add(VELRIVEXUtils.UtilsDB.GetParameter(DbType.Int64, "@IDPedido", idpedido));

                DataTable dt = VELRIVEXUtils.UtilsDB.GetDataTable(myCmd);

                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                {
                    idAccountAtribuicao = Convert.ToInt64(dt.Rows[0][0]);
                    // The name is read from the second column, and a DBNull there becomes "".
                    UserAtribuicao = dt.Rows[0][1].ToString();
                }
                else
                {
                    idAccountAtribuicao = 0L;
                    UserAtribuicao = "";
                }
            }
            finally
            {
                ((System.Data.Common.DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }

    /// <summary>
    /// Holds one attachment. DevolveAnexos fills the id, name, description, size and date, while
    /// AnexaFicheirosPedido(List) reads only FicheiroNome and FicheiroDescricao.
    /// </summary>
    public class WFAnexo
    {
        private long _IDFicheiro;
        private String _FicheiroNome;
        private String _FicheiroDescricao;
        private Double _Bytes;
        private Byte[] _Ficheiro;
        private DateTime _Data;
        private String _FullPath;

        public WFAnexo()
        {

        }

        public Int64 IDFicheiro
        {
            get { return _IDFicheiro; }
            set { _IDFicheiro = value; }
        }

        public String FicheiroNome
        {
            get { return _FicheiroNome; }
            set { _FicheiroNome = value; }
        }

        public String FicheiroDescricao
        {
            get { return _FicheiroDescricao; }
            set { _FicheiroDescricao = value; }
        }

        public String FullPath
        {
            get { return _FullPath; }
            set { _FullPath = value; }
        }

        public Double Bytes
        {
            get { return _Bytes; }
            set { _Bytes = value; }
        }

        public Byte[] Ficheiro
        {
            get { return _Ficheiro; }
            set { _Ficheiro = value; }
        }

        public DateTime Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }

    /// <summary>
    /// Holds a request's current step as read by GetSituacaoPedido. A freshly constructed instance
    /// marks a failed lookup.
    /// </summary>
    public class SituacaoPedido
    {
        private long idPedido;
        private int idPassoActual;
        private string passoActual;
        /// <summary>
        /// Typed as object because it holds the raw database value, which may be DBNull.Value.
        /// </summary>
        private object dataPassoActual;

        /// <summary>
        /// These defaults are what GetSituacaoPedido returns when its lookup fails: ids 0, an empty
        /// step name and a null date.
        /// </summary>
        public SituacaoPedido()
        {
            this.idPedido = 0L;
            this.IDPassoActual = 0;
            this.passoActual = string.Empty;
            this.dataPassoActual = null;
        }

        public long IDPedido
        {
            get { return this.idPedido; }
            set { this.idPedido = value; }
        }
        public int IDPassoActual
        {
            get { return this.idPassoActual; }
            set { this.idPassoActual = value; }
        }
        public string PassoActual
        {
            get { return this.passoActual; }
            set { this.passoActual = value; }
        }
        public object DataPassoActual
        {
            get { return this.dataPassoActual; }
            set { this.dataPassoActual = value; }
        }
    }
}
