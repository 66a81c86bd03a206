/*
 * Keeps one shared Data instance, built from a provider name and a connection string, and offers
 * helpers that pick SQL text for the active provider and quote text values for building SQL.
 */
using System;
using LorsaNia.Data;


namespace LorsaNia.Administration.Library
{
	using Data = LorsaNia.Data.Data;

	public class Utils
	{
		public static Data objData = null;

		/// <summary>
		/// The provider name is matched case-insensitively; an unrecognized name leaves objData as
		/// it was.
		/// </summary>
		public static void InicializaData(string dbType, string ConnectionString)
		{
			if (dbType.ToLower() == "sqlserver") 
				objData = new Data( DataBaseType.SqlServer , ConnectionString);
			else if (dbType.ToLower() == "oledb")
				objData = new Data( DataBaseType.OleDB , ConnectionString);
			else if (dbType.ToLower() == "oracle")
				objData = new Data( DataBaseType.Oracle , ConnectionString);
		}

		public static string GetSql(string SqlSqlServer, string SqlAccess, string SqlOracle)
		{
			if (objData.Type == DataBaseType.SqlServer)
				return SqlSqlServer;
			else if (objData.Type == DataBaseType.OleDB)
				return SqlAccess;
			else if (objData.Type == DataBaseType.Oracle)
				return SqlOracle;
			else
				return "Invalid SqlType";
		}

		/// <summary>
		/// An empty string becomes the bare keyword NULL. Any other value, including null, is
		/// wrapped in single quotes with each inner quote doubled, so d'agua becomes 'd''agua' and
		/// null becomes ''.
		/// </summary>
		public static string AddPlicas(string Parametro)
		{
			if (Parametro == "")
				return "NULL";
			else
				return "'" + (Parametro ?? "").Replace("'", "''") + "'";
		}
   }
}
