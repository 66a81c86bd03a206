/*
 * Reads and changes rows of the AdminAccount table through the shared Utils.objData connection,
 * picking for each call the statement text that matches the connection's database type. Write
 * methods fill a statement template by replacing its @-named placeholders with literal values,
 * then run it and report whether the returned count is positive. Each method notes whether the
 * connection was already open, logs on only if it was not, and in that case logs off in a finally
 * block, so a caller that holds an open connection keeps it.
 */
using System;
using System.Data;
using System.Timers;

namespace LorsaNia.Administration.Library 
{
	public class Accounts
	{
		// SQL Server Statements
		private const string SqlServer_GetAccounts = @"SELECT	AA.IDAccount, AA.Account, AA.Description, AA.Password, CAST(AA.IsGroup AS BIT) AS IsGroup, 
		AA.Email, AA.Desactivado, AA.IDParent, P.Description AS Parent, 
		CAST(AA.IDEmpresaDefault AS VARCHAR(3)) + '|' + CAST(AA.IDFilialDefault AS VARCHAR(3)) AS IDEmpresaFilial, 
		E.Empresa + ' - ' + AF.Filial AS EmpresaFilial, AA.IDEmpregado FROM	AdminAccount AA WITH(NOLOCK) 
		LEFT JOIN AdminAccount P WITH(NOLOCK) ON AA.IDParent = P.IDAccount 
		LEFT JOIN AdminFilial AF WITH(NOLOCK) ON AF.IDFilial = AA.IDFilialDefault AND AF.IDEmpresa = AA.IDEmpresaDefault 
		LEFT JOIN AdminEmpresa E WITH(NOLOCK) ON AA.IDEmpresaDefault = E.IDEmpresa 
ORDER BY AA.Description";
		private const string Access_GetAccounts = @"";
		private const string Oracle_GetAccounts = @"";

		/// <summary>
		/// Text placeholders are already wrapped in quotes in the template, so the value put in
		/// must have its quotes doubled, while numeric placeholders receive a number or NULL.
		/// </summary>
		private const string SqlServer_AddAccount = @"INSERT INTO AdminAccount (
Account, Description, Password, IsGroup, Email, Desactivado, IDParent, IDEmpresaDefault, IDFilialDefault, IDEmpregado) 
VALUES ('@Account', '@Description', '@Password', CAST(@IsGroup AS BIT), '@Email', CAST(@Desactivado AS BIT), @IDParent, @IDEmpresaDefault, @IDFilialDefault, @IDEmpregado)";
		private const string Access_AddAccount = @"";
		private const string Oracle_AddAccount = @"";

		/// <summary>
		/// Password is not set here; it changes only through AddAccount and ResetPassword.
		/// </summary>
		private const string SqlServer_UpdateAccount = @"UPDATE	AdminAccount
SET	Account = '@Account',
		Description = '@Description',
		IsGroup = CAST(@IsGroup AS BIT),
		Email = '@Email',
		Desactivado = CAST(@Desactivado AS BIT),
		IDParent = @IDParent,
		IDEmpresaDefault = @IDEmpresaDefault,
		IDFilialDefault = @IDFilialDefault,
		IDEmpregado = @IDEmpregado
WHERE	IDAccount = @IDAccount";
		private const string Access_UpdateAccount = @"";
		private const string Oracle_UpdateAccount = @"";

		private const string SqlServer_ResetPwd = @"UPDATE AdminAccount SET Password = '' WHERE IDAccount = @IDAccount";
		private const string Access_ResetPwd = @"";
		private const string Oracle_ResetPwd = @"";

		private const string SqlServer_DeleteAccount = @"DELETE FROM AdminAccount WHERE IDAccount = @IDAccount";
		private const string Access_DeleteAccount = @"";
		private const string Oracle_DeleteAccount = @"";

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted literal, e.g. it's
		/// becomes it''s; null is returned as null.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public static DataTable GetAccounts()
		{
			// Read before anything else so the finally block knows whether this call opened the
			// connection and must close it.
			bool bolConnected = Utils.objData.Connected;

			try
			{
				string strSql = "";

				// Chooses the template for the active database type; the rest of the method is the
				// same for every type.
				switch (Utils.objData.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						strSql = SqlServer_GetAccounts;
						break;
					case LorsaNia.Data.DataBaseType.Access:
						strSql = Access_GetAccounts;
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						strSql = Oracle_GetAccounts;
						break;
				}

				// Logs on only after the statement is chosen, and only when the caller had no open
				// connection.
				if (!bolConnected)
					Utils.objData.LogOn();

				return Utils.objData.GetDataTable(strSql);
			}
			finally
			{
				if (!bolConnected)
					Utils.objData.LogOff();
			}
		}

		public static bool AddAccount(string Account, string Description, string Password, bool IsGroup, string Email, bool Desactivo, int ParentID, int IDEmpresaDefault, int IDFilialDefault, int IDEmpregado)
		{
			bool bolConnected = Utils.objData.Connected;

			try
			{
				string strSql = "";

				switch (Utils.objData.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						strSql = SqlServer_AddAccount;
						break;
					case LorsaNia.Data.DataBaseType.Access:
						strSql = Access_AddAccount;
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						strSql = Oracle_AddAccount;
						break;
				}

				strSql = strSql.Replace("@Account", EscapeSql(Account));
				strSql = strSql.Replace("@Description", EscapeSql(Description));
				// The password is encrypted first and the encrypted text is then escaped, so the
				// stored value is the TripleDES output.
				strSql = strSql.Replace("@Password", EscapeSql(LorsaNia.Security.Crypt.EncryptTripleDES(Password)));
				strSql = strSql.Replace("@IsGroup", IsGroup ? "1" : "0");
				strSql = strSql.Replace("@Email", EscapeSql(Email));
				strSql = strSql.Replace("@Desactivado", Desactivo ? "1" : "0");
				// IDs of zero or less are written as the literal NULL, so ParentID 0 gives
				// IDParent = NULL while ParentID 12 gives 12; company, branch and employee follow
				// the same rule.
				if (ParentID > 0)
					strSql = strSql.Replace("@IDParent", ParentID.ToString());
				else
					strSql = strSql.Replace("@IDParent", "NULL");
				if (IDEmpresaDefault > 0)
					strSql = strSql.Replace("@IDEmpresaDefault", IDEmpresaDefault.ToString());
				else
					strSql = strSql.Replace("@IDEmpresaDefault", "NULL");
				if (IDFilialDefault > 0)
					strSql = strSql.Replace("@IDFilialDefault", IDFilialDefault.ToString());
				else
					strSql = strSql.Replace("@IDFilialDefault", "NULL");
				if (IDEmpregado > 0)
					strSql = strSql.Replace("@IDEmpregado", IDEmpregado.ToString());
				else
					strSql = strSql.Replace("@IDEmpregado", "NULL");

				if (!bolConnected)
					Utils.objData.LogOn();

				// Returns true when ExecuteCommand reports a positive count, and false when the
				// count is zero.
				return (Utils.objData.ExecuteCommand(strSql) > 0);
			}
			finally
			{
				// Closes only a connection this call opened; a connection the caller already held
				// stays open.
				if (!bolConnected)
					Utils.objData.LogOff();
			}
		}

		public static bool UpdateAccount(int IDAccount, string Account, string Description, bool IsGroup, string Email, bool Desactivo, int ParentID, int IDEmpresaDefault, int IDFilialDefault, int IDEmpregado)
		{
			bool bolConnected = Utils.objData.Connected;

			try
			{
				string strSql = "";

				switch (Utils.objData.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						strSql = SqlServer_UpdateAccount;
						break;
					case LorsaNia.Data.DataBaseType.Access:
						strSql = Access_UpdateAccount;
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						strSql = Oracle_UpdateAccount;
						break;
				}

				// Each Replace swaps every occurrence of its placeholder; a null text value comes
				// back null from EscapeSql, and the Replace then removes the placeholder from
				// between its quotes.
				strSql = strSql.Replace("@IDAccount", IDAccount.ToString());
				strSql = strSql.Replace("@Account", EscapeSql(Account));
				strSql = strSql.Replace("@Description", EscapeSql(Description));
				strSql = strSql.Replace("@IsGroup", IsGroup ? "1" : "0");
				strSql = strSql.Replace("@Email", EscapeSql(Email));
				strSql = strSql.Replace("@Desactivado", Desactivo ? "1" : "0");
				if (ParentID > 0)
					strSql = strSql.Replace("@IDParent", ParentID.ToString());
				else
					strSql = strSql.Replace("@IDParent", "NULL");
				if (IDEmpresaDefault > 0)
					strSql = strSql.Replace("@IDEmpresaDefault", IDEmpresaDefault.ToString());
				else
					strSql = strSql.Replace("@IDEmpresaDefault", "NULL");
				if (IDFilialDefault > 0)
					strSql = strSql.Replace("@IDFilialDefault", IDFilialDefault.ToString());
				else
					strSql = strSql.Replace("@IDFilialDefault", "NULL");
				if (IDEmpregado > 0)
					strSql = strSql.Replace("@IDEmpregado", IDEmpregado.ToString());
				else
					strSql = strSql.Replace("@IDEmpregado", "NULL");

				if (!bolConnected)
					Utils.objData.LogOn();

				return (Utils.objData.ExecuteCommand(strSql) > 0);
			}
			finally
			{
				if (!bolConnected)
					Utils.objData.LogOff();
			}
		}

		/// <summary>
		/// Overwrites the stored password with a fixed literal instead of an encrypted value; only
		/// the account ID is substituted.
		/// </summary>
		public static bool ResetPassword(int IDAccount)
		{
			bool bolConnected = Utils.objData.Connected;

			try
			{
				string strSql = "";

				switch (Utils.objData.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						strSql = SqlServer_ResetPwd;
						break;
					case LorsaNia.Data.DataBaseType.Access:
						strSql = Access_ResetPwd;
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						strSql = Oracle_ResetPwd;
						break;
				}

				strSql = strSql.Replace("@IDAccount", IDAccount.ToString());

				if (!bolConnected)
					Utils.objData.LogOn();

				return (Utils.objData.ExecuteCommand(strSql) > 0);
			}
			finally
			{
				if (!bolConnected)
					Utils.objData.LogOff();
			}
		}

		/// <summary>
		/// The statement removes only the row whose IDAccount matches.
		/// </summary>
		public static bool DeleteAccount(int IDAccount)
		{
			bool bolConnected = Utils.objData.Connected;

			try
			{
				string strSql = "";

				switch (Utils.objData.Type)
				{
					case LorsaNia.Data.DataBaseType.SqlServer:
						strSql = SqlServer_DeleteAccount ;
						break;
					case LorsaNia.Data.DataBaseType.Access:
						strSql = Access_DeleteAccount;
						break;
					case LorsaNia.Data.DataBaseType.Oracle:
						strSql = Oracle_DeleteAccount;
						break;
				}

				// IDAccount is an int, so its ToString text is inserted without passing through
				// EscapeSql.
				strSql = strSql.Replace("@IDAccount", IDAccount.ToString());

				if (!bolConnected)
					Utils.objData.LogOn();

				return (Utils.objData.ExecuteCommand(strSql) > 0);
			}
			finally
			{
				if (!bolConnected)
					Utils.objData.LogOff();
			}
		}
    }
}
