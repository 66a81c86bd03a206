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
      public LorsaNia.Data.Data NewLorsaNiaData(DataBaseType dataBaseType, string connectionString){

         return new LorsaNia.Data.Data(dataBaseType, connectionString);    

      }

      public static bool UserHasPermission(LorsaNia.User.User user, int idPermission)
      { 

         return user.HasPermission(idPermission);
           
      }

      public static bool CriaUtilizador(string username, string nome, string password, string email)
      {
           return LorsaNia.Administration.Library.Accounts.AddAccount(username, nome, password, false, email, false, 0, 1, 1, 0);
      }

      public static bool UpdateUtilizador(int idaccount, string username, string nome, string password, string email)
      {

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
   }
}
