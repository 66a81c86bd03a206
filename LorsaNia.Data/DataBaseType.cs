namespace LorsaNia.Data
{
	/// <summary>Indica el tipo de base de datos que se utilizara.</summary>
	public enum DataBaseType : int
	{
		/// <summary>Microsoft SQL Server.</summary>
		SQLServer = 0,
		/// <summary>Microsoft Access por medio de OleDb.</summary>
		MSAccess = 1,
		/// <summary>Oracle.</summary>
		Oracle = 2,
		/// <summary>Outros nomes usados pelos chamadores para os mesmos tipos.</summary>
		SqlServer = SQLServer,
		SqlClient = SQLServer,
		Access = MSAccess,
		OleDb = MSAccess,
		OleDB = MSAccess
	}
}
