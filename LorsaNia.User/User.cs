/*
 * Holds an authenticated account's profile, group names, permitted applications and accessible
 * company/branch tree, all loaded once by the constructor from the Admin tables. After
 * construction, only ChangePassword alters state; it updates the database and the cached password.
 * Group, company and permission links are resolved through AdminAccountGroup one level deep, so
 * access granted to a group is treated as the member's own. Login.Validate creates instances and
 * passes the password already encrypted.
 */
using System;
using System.Data;

namespace LorsaNia.User
{
	[Serializable]
	public class User
	{
		/// <summary>
		/// Maps each group's IDAccount to that group's account name.
		/// </summary>
		private System.Collections.Hashtable myGroups;
		/// <summary>
		/// Keys are permitted IDApplication values. The values are always null, because only key
		/// presence is used.
		/// </summary>
		private System.Collections.Hashtable myPermissions;
		private System.Collections.Hashtable myEmpresas = new System.Collections.Hashtable();
		/// <summary>
		/// Maps IDEmpresa to a Hashtable of IDFilial to branch name. myEmpresas holds the matching
		/// IDEmpresa-to-company-name entries.
		/// </summary>
		private System.Collections.Hashtable myEmpresasFiliais = new System.Collections.Hashtable();
		
		private int idAccount;
		private int idFilial;
		private int idEmpresa;
		private int idParent;
		private int idEmpregado;
		
		private string account;
		private string description;
		private string email;
		private string empresa;
		private string filial;
		private string password;

		/// <summary>
		/// Runs several queries with the ids appended as text. It opens the connection only if it
		/// was closed and closes it again at the end.
		/// </summary>
		protected internal User(ref LorsaNia.Data.Data database, int idAccount, int idApplication, int idEmpresa, int idFilial, string password)
		{
			bool connectedLocal = database.Connected;

			this.idAccount 		= idAccount;
			this.idEmpresa 		= idEmpresa;
			this.idFilial 		= idFilial;
			this.password 		= password;

			if (!connectedLocal)
				database.LogOn();

			// Nome
			this.description = (string) database.GetValue(" SELECT ISNULL([Description], '') FROM AdminAccount WHERE IDAccount =" + idAccount);
			// ISNULL turns a null Email (and Description above) into an empty string, and IDParent
			// and IDEmpregado below into 0, so those casts do not meet DBNull.
			this.email		 = (string) database.GetValue(" SELECT ISNULL(Email, '') FROM AdminAccount WHERE IDAccount =" + idAccount);
			this.idParent    = (int)    database.GetValue(" SELECT ISNULL(IDParent, 0) FROM AdminAccount WHERE IDAccount =" + idAccount);
			this.account     = (string) database.GetValue(" SELECT Account FROM AdminAccount WHERE IDAccount =" + idAccount);
			this.idEmpregado = (int)    database.GetValue(" SELECT ISNULL(IDEmpregado, 0) FROM AdminAccount WHERE IDAccount =" + idAccount);
			
			// Grupos
			string sql = " SELECT a.IDAccount, a.Account " +
						 " FROM AdminAccount a " +
						 " JOIN AdminAccountGroup g ON (g.IDGroup = a.IDAccount) " +
						 " WHERE g.IDAccount =" + idAccount;

			DataTable dataTable = database.GetDataTable(sql);

			// Groups are the accounts this account belongs to through AdminAccountGroup, keyed by
			// group id. Hashtable.Add throws on a repeated key.
			this.myGroups = new System.Collections.Hashtable(dataTable.Rows.Count);
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				this.myGroups.Add((int) dataTable.Rows[i]["IDAccount"], (string) dataTable.Rows[i]["Account"]);
			}

			// Empresas/Filiais
			sql = 
				" SELECT DISTINCT e.IDEmpresa, e.Empresa, f.IDFilial, f.Filial " +
				" FROM AdminEmpresa e " +
				" JOIN AdminFilial f ON e.IDEmpresa = f.IDEmpresa " +
				" JOIN AdminAccountEmpresaFilial a ON (f.IDEmpresa = a.IDEmpresa AND f.IDFilial = a.IDFilial) " +
				" WHERE a.IDAccount = " + idAccount +
					" OR a.IDAccount IN (SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount =" + idAccount + ")" +
				" ORDER BY e.IDEmpresa, f.IDFilial";

			dataTable = database.GetDataTable(sql);

			System.Collections.Hashtable filiais = null;
			// Rows arrive ordered by company, then branch. The first row of a company adds it to
			// myEmpresas and starts its branch table, and later rows add branches to that table.
			// Example: rows (1,A,10,X), (1,A,11,Y) and (2,B,10,Z) give myEmpresas {1:A, 2:B} and
			// myEmpresasFiliais {1:{10:X, 11:Y}, 2:{10:Z}}.
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				if (!myEmpresasFiliais.ContainsKey((int)dataTable.Rows[i]["IDEmpresa"]))
				{
					myEmpresas.Add((int)dataTable.Rows[i]["IDEmpresa"], (string)dataTable.Rows[i]["Empresa"]);
					filiais = new System.Collections.Hashtable();
					filiais.Add((int)dataTable.Rows[i]["IDFilial"], (string)dataTable.Rows[i]["Filial"]);
					myEmpresasFiliais.Add((int) dataTable.Rows[i]["IDEmpresa"], filiais);
				}
				else
				{
					((System.Collections.Hashtable)myEmpresasFiliais[(int)dataTable.Rows[i]["IDEmpresa"]]).Add((int)dataTable.Rows[i]["IDFilial"], (string)dataTable.Rows[i]["Filial"]);
				}
				
				// The company and branch names come from the row matching the login's company and
				// branch. If no such row exists, both stay null.
				if ((int)dataTable.Rows[i]["IDFilial"] == idFilial && (int)dataTable.Rows[i]["IDEmpresa"] == idEmpresa)
				{
					this.empresa = (string)dataTable.Rows[i]["Empresa"];
					this.filial  = (string)dataTable.Rows[i]["Filial"];
				}
			}

			// Permições
			sql =   " SELECT DISTINCT g.IDApplication " +
					" FROM AdminPermissionGranted g " +
					" JOIN AdminApplication ap ON (g.IDApplication = ap.IDApplication AND ap.IDMainParent =" + idApplication + ") " + 
					" WHERE g.IDEmpresa =" + idEmpresa +
					" AND (g.IDAccount = " + idAccount +
					" OR g.IDAccount IN (SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount = " + idAccount + "))";
				
			// Permissions are limited to applications whose IDMainParent is the requested
			// application, and to grants in the login company, for the account or its groups.
			dataTable = database.GetDataTable(sql);

			this.myPermissions = new System.Collections.Hashtable(dataTable.Rows.Count);
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				this.myPermissions.Add((int) dataTable.Rows[i]["IDApplication"], null);
			}

			if (!connectedLocal)
				database.LogOff();
		}

		/// <summary>
		/// Matches on group name, not id, with a linear search over the values using case-sensitive
		/// string equality.
		/// </summary>
		public bool IsInGroup(string group)
		{
			if (this.myGroups.ContainsValue(group))
				return true;
			else 
				return false;
		}
		
		/// <summary>
		/// True when idPermission is an IDApplication granted under the login company and main
		/// application.
		/// </summary>
		public bool HasPermission(int idPermission)
		{
			if (this.myPermissions.Contains(idPermission)) 
				return true;
			else 
				return false;
		}

		/// <summary>
		/// Returns the stored table itself, so changes made by a caller affect this User.
		/// </summary>
		public System.Collections.Hashtable Empresas
		{
			get { return this.myEmpresas; }
		}

		/// <summary>
		/// The Hashtable indexer returns null for a company the account has no branch link to.
		/// </summary>
		public System.Collections.Hashtable Filiais(int idEmpresa)
		{
			return (System.Collections.Hashtable) this.myEmpresasFiliais[idEmpresa];
		}

		public System.Collections.Hashtable Groups
		{
			get { return this.myGroups; }
		}

		public System.Collections.Hashtable Permissions
		{
			get { return this.myPermissions; }
		}

		public int IDUser
		{
			get { return this.idAccount; }
		}
		
		public int IDParentUser
		{
			get { return this.idParent; }
		}

		public int IDEmpresa
		{
			get { return this.idEmpresa; }
		}
		
		public int IDFilial
		{
			get { return this.idFilial; }
		}

		public string Account
		{
			get { return this.account; }
		}

		/// <summary>
		/// Holds the TripleDES-encrypted password, not the plain text.
		/// </summary>
		public string Password
		{
			get { return this.password; }
		}

		public string Description
		{
			get { return this.description; }
		}

		public string Email
		{
			get { return this.email; }
		}

		public string Empresa
		{
			get { return this.empresa; }
		}

		public string Filial
		{
			get { return this.filial; }
		}

		public int IDEmpregado
		{
			get { return this.idEmpregado; }
		}

		/// <summary>
		/// Returns true only when the old password, compared in encrypted form, matches the stored
		/// one and the update changes at least one row. The update also stamps DataPassword with
		/// the server time through GETDATE.
		/// </summary>
		public bool ChangePassword( ref LorsaNia.Data.Data database, string oldPassword, string newPassword )
		{
			bool retorno = false;
			bool connectedLocal = database.Connected;

			if(!connectedLocal)
				database.LogOn();

			object result = database.GetValue("SELECT 1 FROM AdminAccount WHERE IDAccount=" + this.idAccount.ToString()+
											  " AND Password='"+LorsaNia.Security.Crypt.EncryptTripleDES(oldPassword)+"'");

			// The && short-circuits, so no update runs when the old password does not match.
			if (result != null && database.ExecuteCommand("UPDATE AdminAccount SET Password='"+ LorsaNia.Security.Crypt.EncryptTripleDES(newPassword) + "', DataPassword = GETDATE() WHERE IDAccount="+ this.idAccount.ToString()) > 0)
				retorno =  true;

			if(!connectedLocal)
				database.LogOff();

			// The cached encrypted password changes only after a successful update, keeping it
			// equal to the stored value.
			if (retorno)
				this.password = LorsaNia.Security.Crypt.EncryptTripleDES(newPassword);
				
			return retorno;
		}
		
	}

}
