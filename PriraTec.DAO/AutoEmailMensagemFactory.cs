/*
 * Reads and saves automatic e-mail messages and e-mail templates through the session connection
 * "conn". Each method opens it, builds one named command, adds its parameters and closes the
 * connection in finally, on success or exception. Both EmailTemplates overloads call the same
 * APP_EmailTemplate command with an @Accao value. The reading overload returns its rows, and the
 * saving overload sends the template fields.
 */
using System;
using System.Data;
using System.Data.Common;

using VELRIVEXUtils;
using System.Web;

namespace PriraTec.DAO
{
    public class AutoEmailMensagemFactory
    {
        public static DataTable GetAutoEmailMessages(int? id,string keyIdent)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"],
                                                      "COM_SELECT_AutoEmailMensagem");
                // A null id or keyIdent leaves that parameter off entirely rather than sending it
                // with a null value.
                if (id != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@ID", id));
                }
                if (keyIdent != null)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@KeyIdent", keyIdent));
                }

                return UtilsDB.GetDataTable(dbcom);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }


        public static DataTable EmailTemplates(int TipoAccao, long UserID)
        {
            try
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"],
                                                      "APP_EmailTemplate");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@Accao", TipoAccao) );
                // This overload sends only @Accao and @UserID and returns the rows; the saving
                // overload below uses the same command and the same @Accao parameter plus the
                // template fields.
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));

                return UtilsDB.GetDataTable(dbcom);
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }

        public static bool EmailTemplates(int TipoAccao, int IDTemplate, string Codigo, string Assunto, string MensagemTexto, string MensagemHTML, bool IsHTML, long UserID)
        {
            try
            {
                bool SaveOk = false;

                ((DbConnection)HttpContext.Current.Session["conn"]).Open();
                DbCommand dbcom = UtilsDB.GetCommand((DbConnection)HttpContext.Current.Session["conn"],
                                                      "APP_EmailTemplate");
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32,  "@Accao", TipoAccao));
                // -1 marks "no template id": @IDTemplate is then omitted, while every other field
                // is always sent.
                if (IDTemplate != -1)
                {
                    dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int32, "@IDTemplate", IDTemplate));
                }
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Codigo", Codigo));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Assunto", Assunto));
                // The plain-text body is sent as @Mensagem, next to the HTML body in
                // @MensagemHTML.
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@Mensagem", MensagemTexto));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.String, "@MensagemHTML", MensagemHTML));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Boolean, "@IsHtml", IsHTML));
                dbcom.Parameters.Add(UtilsDB.GetParameter(DbType.Int64, "@UserID", UserID));
                dbcom.ExecuteNonQuery();

                // SaveOk is set only after ExecuteNonQuery returns; a failing command throws out
                // of the method instead of returning false, so callers see either true or an
                // exception.
                SaveOk = true;

                return SaveOk;
            }
            finally
            {
                ((DbConnection)HttpContext.Current.Session["conn"]).Close();
            }
        }
    }
}
