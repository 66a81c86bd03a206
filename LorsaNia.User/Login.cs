/*
 * Authenticates an account against the Admin tables and, on success, builds a User for one
 * application, company and branch. Both public database methods first check that the calling
 * assembly carries an embedded licence resource matching an encrypted token, and they throw if it
 * does not. The second Validate overload reads the account's stored default company and branch
 * with GetDefaults and then hands them to the first. Each database method opens the connection
 * only when it was closed on entry, and closes it in a finally block. Callers that already hold an
 * open connection therefore keep it open.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace LorsaNia.User
{
	[Serializable]
	public class Login
	{
		public Login()
		{
		}
		
		/// <summary>
		/// Returns a User only when all of these hold: the account is active and is not a group,
		/// and the encrypted password matches. The account, directly or through one of its groups,
		/// must also be linked to the company/branch pair. It must also hold a permission for the
		/// application in that company. Otherwise it returns null.
		/// </summary>
		public static User Validate(ref LorsaNia.Data.Data database, string account, string password, int idApplication, int idEmpresa, int idFilial)
		{
			// Throws InvalidOperationException before any database work when the caller's licence
			// resource is missing or does not match.
			VerifyLicense(System.Reflection.Assembly.GetCallingAssembly());
			
			// Remembers whether the connection was already open, so the finally block closes only
			// a connection this method opened.
			bool connectedLocal = database.Connected;

			try
			{
				if(!connectedLocal)
					database.LogOn();

				// Account and password go in as parameters, while the integer ids are appended as
				// text. Group membership is followed one level through AdminAccountGroup, so a
				// company link or permission granted to a group counts for its members. DISTINCT
				// collapses the duplicate rows those ORs produce.
				string sql =
					" SELECT DISTINCT a.IDAccount " +
					" FROM AdminAccount a " +
					" JOIN AdminAccountEmpresaFilial e ON (e.IDAccount = a.IDAccount " +
					"  OR e.IDAccount IN(SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount=a.IDAccount)) " +
					" JOIN AdminPermissionGranted p ON (p.IDAccount = a.IDAccount " +
					"  OR p.IDAccount IN(SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount=a.IDAccount)) " +
					" WHERE a.Desactivado = 0 " +
					" AND a.IsGroup = 0 " +
					" AND a.account = @account " +
					" AND a.[password] = @password " +
					" AND e.IDFilial =" + idFilial + 
					" AND e.IDEmpresa = " + idEmpresa + 
					" AND p.IDEmpresa = " + idEmpresa +
					" AND p.IDApplication = " + idApplication;

				object idAccount = null;
				// The same SQL is wrapped in the command type of each provider. For any other
				// database type, idAccount stays null and the method returns null.
				switch(database.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						System.Data.SqlClient.SqlCommand crtValidateSql = new System.Data.SqlClient.SqlCommand(sql);
						crtValidateSql.Parameters.Add("@account",      System.Data.SqlDbType.VarChar   ).Value = account;
						// Stored passwords are compared in their TripleDES-encrypted form. An
						// empty password is passed as an empty string, without encryption.
						crtValidateSql.Parameters.Add("@password",     System.Data.SqlDbType.VarChar   ).Value = (password == "") ? "" : LorsaNia.Security.Crypt.EncryptTripleDES(password);
						
						// GetValue yields the IDAccount of the match, or null when no row
						// qualifies.
						idAccount = database.GetValue(crtValidateSql);
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						System.Data.OracleClient.OracleCommand crtValidateSqlOra = new System.Data.OracleClient.OracleCommand(sql);
						crtValidateSqlOra.Parameters.Add("@account",      System.Data.OracleClient.OracleType.VarChar   ).Value = account;
						crtValidateSqlOra.Parameters.Add("@password",     System.Data.OracleClient.OracleType.VarChar   ).Value = (password == "") ? "" : LorsaNia.Security.Crypt.EncryptTripleDES(password);
						
						idAccount = database.GetValue(crtValidateSqlOra);
						break;	
					case LorsaNia.Data.DataBaseType.OleDb:
						OleDbCommand crtValidate = new OleDbCommand(sql);
						
						crtValidate.Parameters.Add("@account",      OleDbType.VarChar   ).Value = account;
						crtValidate.Parameters.Add("@password",     OleDbType.VarChar   ).Value = (password == "") ? "" : LorsaNia.Security.Crypt.EncryptTripleDES(password);
						
						idAccount = database.GetValue(crtValidate);
						break;
				} 
				
				if (idAccount != null)
				{
					// The unboxing cast requires IDAccount to come back as an int. The User
					// receives the encrypted password, which its Password property later returns.
					return new LorsaNia.User.User(ref database, (int) idAccount, idApplication, idEmpresa, idFilial, LorsaNia.Security.Crypt.EncryptTripleDES(password));
				}
				else
					return null;
			}
			finally
			{
				if(!connectedLocal)
					database.LogOff();
			}			
		}
		/// <summary>
		/// When the account has no stored default company and branch, sets defaultsIndefinidos to
		/// true and returns null. Otherwise it sets the flag to false and returns whatever the
		/// five-argument Validate returns, including null for a wrong password.
		/// </summary>
		public static User Validate(ref LorsaNia.Data.Data database, string account, string password, int idApplication, ref bool defaultsIndefinidos)
		{
			int iEmpresa = 0; int iFilial = 0;
			
			if (GetDefaults(ref database, account, ref iEmpresa, ref iFilial))
			{
				defaultsIndefinidos = false;
				return Login.Validate(ref database, account, password, idApplication, iEmpresa, iFilial);
			}
			else
			{
				defaultsIndefinidos = true;
				return null;
			}
		}
		
		/// <summary>
		/// Fills IDEmpresa and IDFilial from the account's stored defaults and returns true. It
		/// leaves them unchanged and returns false when the account is unknown, when either default
		/// is null, or when the database type is not handled.
		/// </summary>
		public static bool GetDefaults(ref LorsaNia.Data.Data database, string account, ref int IDEmpresa, ref int IDFilial)
		{
			VerifyLicense(System.Reflection.Assembly.GetCallingAssembly());

			bool connectedLocal = database.Connected;
			try
			{
				if(!connectedLocal)
					database.LogOn();

				// The IS NOT NULL filters ensure GetInt32 does not meet a DBNull in the row read.
				// Only the first row is used.
				string sql = " SELECT IDEmpresaDefault, IDFilialDefault FROM AdminAccount " +
				             " WHERE account = @account " +
				             " AND IDEmpresaDefault IS NOT NULL AND IDFilialDefault IS NOT NULL";

				switch(database.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						System.Data.SqlClient.SqlDataReader sqlDataReader = null;

						using(System.Data.SqlClient.SqlCommand crtValidateSql = new System.Data.SqlClient.SqlCommand(sql))
						{
							try
							{
								crtValidateSql.Parameters.Add("@account",      System.Data.SqlDbType.VarChar   ).Value = account;
								
								sqlDataReader = database.GetSqlDataReader(crtValidateSql);

								if (sqlDataReader.Read())
								{
									IDEmpresa = sqlDataReader.GetInt32(0);
									IDFilial  = sqlDataReader.GetInt32(1);
									
									return true;
								}
								else
								{
									return false;
								}
							}
							finally
							{
								// The reader is released through database.CloseDataReader only if
								// it was obtained and is still open. Because this is a finally
								// block, it also runs on the return paths inside the try.
								if (sqlDataReader != null && !sqlDataReader.IsClosed)
									database.CloseDataReader();
							}
						}
					case LorsaNia.Data.DataBaseType.Oracle:
						System.Data.OracleClient.OracleDataReader oraDataReader = null;

						using(System.Data.OracleClient.OracleCommand crtValidateOra = new System.Data.OracleClient.OracleCommand(sql))
						{
							try
							{
								crtValidateOra.Parameters.Add("@account",      System.Data.OracleClient.OracleType.VarChar   ).Value = account;
								
								oraDataReader = database.GetOracleDataReader(crtValidateOra);

								if (oraDataReader.Read())
								{
									IDEmpresa = oraDataReader.GetInt32(0);
									IDFilial  = oraDataReader.GetInt32(1);
									
									return true;
								}
								else
								{
									return false;
								}
							}
							finally
							{
								if (oraDataReader != null && !oraDataReader.IsClosed)
									database.CloseDataReader();
							}
						}
					case LorsaNia.Data.DataBaseType.OleDb:
						OleDbDataReader oleDataReader = null;

						using(OleDbCommand crtValidate = new OleDbCommand(sql))
						{
							try
							{
								crtValidate.Parameters.Add("@account",      OleDbType.VarChar   ).Value = account;
								
								oleDataReader = database.GetOleDbDataReader(crtValidate);

								if (oleDataReader.Read())
								{
									IDEmpresa = oleDataReader.GetInt32(0);
									IDFilial  = oleDataReader.GetInt32(1);
									
									return true;
								}
								else
								{
									return false;
								}
							}
							finally
							{
								if (oleDataReader != null && !oleDataReader.IsClosed)
									database.CloseDataReader();
							}
						}
					default:
						return false;
				}
			}
			finally
			{
				if(!connectedLocal)
					database.LogOff();
			}
		}

		/// <summary>
		/// Reads the text resource named after the assembly with the .lorsania.lic suffix. It
		/// compares that text with the encryption of a string built around the assembly name. A
		/// missing resource is compared as an empty string.
		/// </summary>
		private static void VerifyLicense(System.Reflection.Assembly assembly)
		{
			System.IO.Stream resource = assembly.GetManifestResourceStream(assembly.GetName().Name + ".lorsania.lic");
			
			string classCrypt = "";
			
			if(resource != null)
			{
				System.IO.StreamReader sr = new System.IO.StreamReader(resource);
				classCrypt = sr.ReadToEnd();
				sr.Close(); resource.Close();
			}

			if(classCrypt != LorsaNia.Security.Crypt.EncryptTripleDES("lorsania security" + assembly.GetName().Name + "licence app"))
			{
				throw new System.InvalidOperationException("Uso não autorizado dos componentes");
			}
		}
	}

}
