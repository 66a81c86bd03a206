/*
 * Exposes one static entry point over the LorsaNia data, security, logging, parameter and login
 * libraries, with each method passing its arguments straight to one library call. A caller
 * typically builds a LorsaNia.Data.Data with NewLorsaNiaData and then threads it by ref through
 * the logging, parameter and validation wrappers. Because it is passed by ref, any instance the
 * library assigns in its place reaches the caller.
 */
#region Namespaces
using LorsaNia.Data;
using LorsaNia.Log;
using LorsaNia.Security;
using LorsaNia.User;
using LorsaNia.Administration;
using LorsaNia.Administration.Library;

#endregion

namespace Utilidades
{
   public class Main
   {
      /// <summary>
      /// Unlike the other members, this is an instance method, and every call builds a separate
      /// Data object.
      /// </summary>
      public LorsaNia.Data.Data NewLorsaNiaData(DataBaseType dataBaseType, string connectionString){

         return new LorsaNia.Data.Data(dataBaseType, connectionString);    

      }

      public static bool UserHasPermission(LorsaNia.User.User user, int idPermission)
      { 

         return user.HasPermission(idPermission);
           
      }

      /// <summary>
      /// The trailing false, false, 0, 1, 1, 0 arguments are fixed here, so every account created
      /// through this wrapper gets the same values for them.
      /// </summary>
      public static bool CriaUtilizador(string username, string nome, string password, string email)
      {
           return LorsaNia.Administration.Library.Accounts.AddAccount(username, nome, password, false, email, false, 0, 1, 1, 0);
      }

      public static bool UpdateUtilizador(int idaccount, string username, string nome, string password, string email)
      {

           // Passes the same fixed trailing values as CriaUtilizador.
           return LorsaNia.Administration.Library.Accounts.UpdateAccount(idaccount, username, nome, false, email, false, 0, 1, 1, 0);

      }

      public static string LorsaNiaSecDecryptTripleDES(string value){
        return LorsaNia.Security.Crypt.DecryptTripleDES(value);
      }

      public static string LorsaNiaSecEncryptTripleDES(string value){
        return LorsaNia.Security.Crypt.EncryptTripleDES(value);
      }

      public static string LorsaNiaSecHashMD5(string value){
        return LorsaNia.Security.Crypt.HashMD5(value);
      }

      /// <summary>
      /// The returned long is the value LorsaNiaLogLogOff takes as idLog, so callers keep it from
      /// login until log-off.
      /// </summary>
      public static long LorsaNiaLogLogin(ref LorsaNia.Data.Data data, LorsaNia.User.User user, int idApplication, string windowsLogin,
         string machineName, string browser, string ip, string osVersion, string observacoes)
      {
         return Logger.Login(ref data, user, idApplication, windowsLogin, machineName, browser, ip, osVersion, observacoes);
      }

      public static void LorsaNiaLogLogOff(ref LorsaNia.Data.Data data, long idLog, string observacoes)
      {
         Logger.LogOff(ref data, idLog, observacoes);
      }

      public static void LorsaNiaLogError(ref LorsaNia.Data.Data data, LorsaNia.User.User user, System.Exception exception, int idApplication, string machineName, string observacoes)
      {
         Logger.LogError(ref data, user, exception, idApplication, machineName, observacoes);
      }

      /// <summary>
      /// This overload is for errors with no User in hand, and it forwards to the Logger overload
      /// without one.
      /// </summary>
      public static void LorsaNiaLogError(ref LorsaNia.Data.Data data, System.Exception exception, int idApplication, string machineName, string observacoes)
      {
         Logger.LogError(ref data, exception, idApplication, machineName, observacoes);
      }

      public static void LorsaNiaLogInformation(ref LorsaNia.Data.Data data, LorsaNia.User.User user, int idApplication, string machineName, string observacoes)
      {
         Logger.LogInformation(ref data, user, idApplication, machineName, observacoes);
      }

      public static string GetParameterValue(ref LorsaNia.Data.Data data, string codParameter)
      {
         return Parameters.GetParameterValue(ref data, codParameter);
      }

      /// <summary>
      /// defaultsIndefinidos is by ref so Login.Validate can report back through it alongside the
      /// returned User.
      /// </summary>
      public static LorsaNia.User.User UserValidate(ref LorsaNia.Data.Data data, string account, string password, int idApplication, ref bool defaultsIndefinidos)
      {
         return Login.Validate(ref data, account, password, idApplication, ref defaultsIndefinidos);
      }

      /// <summary>
      /// This overload takes idEmpresa and idFilial from the caller and has no by-ref flag.
      /// </summary>
      public static LorsaNia.User.User UserValidate(ref LorsaNia.Data.Data data, string account, string password, int idApplication, int idEmpresa, int idFilial)
      {
         return Login.Validate(ref data, account, password, idApplication, idEmpresa, idFilial);
      }
   }
}
