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
		Oracle = 2
	}
}
