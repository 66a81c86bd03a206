/*
 * Helpers for workflow actions that render a Crystal report to PDF and save it as a file attached
 * to a request through the session's database connection. They also log exceptions through the
 * session's Data object and read the application id from appSettings. AnexaRelatorio drives the
 * chain: export, then StreamToBytes, then AnexaFicheiroPedido. LogError depends on
 * GetIDApplication, which throws when the setting is missing. The attach and log paths rely on
 * HttpContext.Current and its session.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;
using System.Web;
using System.Data.Common;
using LorsaNia.Data;
using LorsaNia.User;
using Utilidades;
using VELRIVEXUtils;
using System.IO;
using VELRIVEXReports;
using System.Configuration;
using CrystalDecisions.Shared;

namespace WFAccoes
{
	public class WFUtils
	{
        public static void AnexaRelatorio(object rpt, string description, long idPedido, long idAccount)
        {
            // rpt must be a ReportClass; any other type throws InvalidCastException before
            // anything is exported.
            ReportClass reportDocument = (ReportClass)rpt;

            // The report's first parameter receives the request id, so reports passed here must
            // take it at index 0.
            reportDocument.SetParameterValue(0, idPedido);

            byte[] documento = StreamToBytes(reportDocument.ExportToStream(ExportFormatType.PortableDocFormat));
            // The file name is the resource name up to its first dot; a resource name such as
            // "rptX.rpt" becomes "rptX.pdf".
            string nome = reportDocument.ResourceName.Split('.')[0] + ".pdf";
            AnexaFicheiroPedido(nome, description, documento.Length, documento, idPedido, idAccount);
        }

        private static byte[] StreamToBytes(Stream myStream)
        {
            BinaryReader br = new BinaryReader(myStream);
            try
            {
                // Reads the whole stream in one call, with its length cast to int; closing the
                // reader in finally also closes the exported stream.
                return br.ReadBytes((int)myStream.Length);
            }
            finally
            {
                br.Close();
            }

        }

        private static void AnexaFicheiroPedido(string nomeFicheiro, string descFicheiro, double sizeFicheiro, byte[] ficheiro, long idPedido, long idAccount)
        {
            try
            {
                // The connection is shared through the session key "conn" and opened only if not
                // already open. The finally closes it in every case, even if it was open on entry,
                // so later users must reopen it.
                if (((DbConnection)HttpContext.Current.Session["conn"]).State != System.Data.ConnectionState.Open)
                    ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                // Runs the command named WF_PedidoAnexaFicheiro, passing the request id, file
                // name, size, bytes, description and account id as parameters.
                DbCommand command = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"], "WF_PedidoAnexaFicheiro");
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDPedido", idPedido));
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@NomeFicheiro", nomeFicheiro));
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Double, "@Bytes", sizeFicheiro));
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Binary, "@Ficheiro", ficheiro));
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.String, "@Descricao", descFicheiro));
                command.Parameters.Add(UtilsDB.GetParameter(System.Data.DbType.Int64, "@IDAccount", idAccount));
                command.ExecuteNonQuery();
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }


        public static void LogError(Exception ex, HttpContext context)
        {
            // Logging is skipped silently when the session holds no Data object.
            Data myData = (Data)HttpContext.Current.Session["myData"];
            if (myData == null)
                return;
            try
            {
                
                myData.LogOn();

                if (context.Session != null)
                {
                    // When a user is in the session, that user is passed to the log; otherwise
                    // only the exception, application id, host name and "IP:"-prefixed address are
                    // logged.
                    if (context.Session["User"] != null)
                        Main.LorsaNiaLogError(ref myData, (LorsaNia.User.User)context.Session["User"], ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);
                    else
                        Main.LorsaNiaLogError(ref myData, ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);
                }
                else
                    Main.LorsaNiaLogError(ref myData, ex, GetIDApplication(), context.Request.UserHostName, "IP:" + context.Request.UserHostAddress);
            }
            finally
            {
                // Logs off only if connected, so a failed LogOn does not cause a second error
                // here; any exception from logging itself still propagates to the caller.
                if (myData.Connected)
                    myData.LogOff();
            }
        }


        private static string GetAppParam(string paramName)
        {
            if (System.Configuration.ConfigurationManager.AppSettings[paramName] == null)
            {
                // A missing key throws ConfigurationErrorsException naming the key instead of
                // returning null.
                throw new System.Configuration.ConfigurationErrorsException("Configuration about " + paramName + " is missing");
            }
            return System.Configuration.ConfigurationManager.AppSettings[paramName];
        }

        public static int GetIDApplication()
        {
            // A non-numeric IDApplication value raises FormatException from Convert.ToInt32.
            return Convert.ToInt32(GetAppParam("IDApplication"));
        }
    }
}
