using System;
using System.Data;
using System.Xml;
using System.Collections.Specialized;

using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;

	/// <summary>
	/// Common base for the provider classes. Each subclass must implement all three provider
	/// families and throws for the ones it does not support.
	/// </summary>
	abstract class DataBase
	{
		#region Vaiveis internas
		/// <summary>
		/// Define se a conexo est aberta.
		/// </summary>
		protected bool blnConnected = false;
		
		/// <summary>
		/// string de conexo
		/// </summary>
		private string strConnection;

		/// <summary>
		/// timeout de conexo - timeout caiu do C/C++
		/// </summary>
		private int intConnectionTimeout = 15;
		
		/// <summary>
		/// Conjunto de chave e valor utilizado pela classe para acessar informaes contidas no config da aplicao.
		/// pode ser nula.
		/// </summary>
		protected System.Collections.Specialized.NameValueCollection objAppSettings = null;

		/// <summary>
		/// XmlReader para guardar os resultados retornados do banco de dados.
		/// utilizado em DataSql
		/// </summary>
		protected XmlReader objXMLReader;

		/// <summary>
		/// Define se eh uma transacao.
		/// </summary>
		protected bool blnInTransaction = false;
		#endregion

		#region Inicializao / Finalizao
		/// <summary>
		/// Mtodo de construo inicial das classes filhas.
		/// </summary>
		/// <param name="ConnectionString">string de conexo</param>
		/// <param name="AppSettings">lista de parmetros para o banco de dados, pode ser nulo</param>
		public DataBase(string ConnectionString, System.Collections.Specialized.NameValueCollection AppSettings)
		{
			// Default of 15. The stored connection string may still be replaced by LogOn(string).
			this.intConnectionTimeout = 15;
			this.strConnection = ConnectionString;
			// May be null. AppSetting handles that case.
			this.objAppSettings = AppSettings;
		}
		#endregion
		#region Propriedades (5)
		/// <summary>
		/// Propriedade ConnectionString
		/// </summary>
		public string ConnectionString
		{
            // Subclasses read this in LogOn(), so the stored value must be set before the
            // connection opens.
            get { return this.strConnection; }
            set { this.strConnection = value; }
		}

		/// <summary>
		/// Propriedade ConnectionTimeout
		/// </summary>
		public int ConnectionTimeout
		{
			// Stored per object and defaults to 15.
			get {return this.intConnectionTimeout;}
			set {this.intConnectionTimeout = value;}
		}
		/// <summary>
		/// Propriedade Connected
		/// </summary>
		public bool Connected
		{
			// Subclasses set this directly and keep it in sync with the connection state.
			get {return this.blnConnected;}
		}

		/// <summary>
		/// Propriedade InTransaction
		/// </summary>
		public bool InTransaction
		{
			// Set by BeginTransaction and cleared by commit, rollback or LogOff.
			get {return this.blnInTransaction;}
		}

        #endregion

        #region LogOn
        /// <summary>
		/// Mtodo LogOn
		/// </summary>
		/// <param name="connectionString">conexo</param>
		public void LogOn(string connectionString)
		{
			// Stored first because the parameterless LogOn reads ConnectionString rather than
			// taking an argument.
			this.strConnection = connectionString;
			//passa efetivamente o contole do banco de dados
			this.LogOn();
		}

		/// <summary>
		/// Mtodo LogOn
		/// </summary>
		public abstract void LogOn();
		#endregion

		#region Dispose (1)
		/// <summary>
		/// Mtodo Dispose
		/// </summary>
		public abstract void Dispose();
		#endregion

		/// <summary>
		/// Descrio do Mtodo 
		/// </summary>
		/// <param name="Key"></param>
		/// <returns></returns>
		public string AppSetting(string Key)
		{
			// This method always returns a string, never null. Callers test for "" to mean "not
			// configured".
			string strAppSetting = "";
			
			// A null collection, a missing key and any lookup error all give the same result, "".
			try
			{
            // The indexer is read twice: once to test for null and once to return the value.
            if (this.objAppSettings != null)
             					if (this.objAppSettings[Key] != null)
              								strAppSetting = this.objAppSettings[Key];					
				             	else
					strAppSetting = "";
			}
			catch(Exception)
			{
				// A failed lookup counts the same as a missing key.
				strAppSetting = "";
			}
			return strAppSetting;
		}

		/// <summary>
		/// Mtodo CloseXMLReader
		/// </summary>
		public void CloseXMLReader()
		{
			// Safe to call when no XML reader was ever opened.
			if (this.objXMLReader != null)
				this.objXMLReader.Close();
		}

		#region LogOff
		/// <summary>
		/// Mtodo LogOff
		/// </summary>
		public abstract void LogOff(); 
		#endregion

		#region Transaes (4)
		/// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		public abstract void BeginTransaction();

        /// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		/// <param name="transactionName">Nome da Transao</param>
		public abstract void BeginTransaction(string transactionName);

		/// <summary>
		/// Mtodo CommitTransaction
		/// </summary>
		public abstract void CommitTransaction();

		/// <summary>
		/// Mtodo AbortTransaction
		/// </summary>
		public abstract void AbortTransaction();
		#endregion

		#region Funes Especficas (6)
		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public abstract int ExecuteCommand(string SQLString);

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public abstract object GetValue(string SQLString);

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="SQLString">Sql Command</param>
		public abstract DataTable GetDataTable(string SQLString);

		/// <summary>
		/// mtodo CloseDataReader
		/// </summary>
		public abstract void CloseDataReader();

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public abstract DataSet GetDataSet(string SQLString);

		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="SQLString">Sql Command</param>
		public abstract XmlReader ExecuteXMLReader(string SQLString);
		#endregion

		#region Funcoes para SQLServer
		/// <summary>
		/// Mtodo GetSqlConnection
		/// </summary>
		public abstract SqlConnection GetSqlConnection();

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract void SetCommandTimeout(ref SqlCommand Command);
		
		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public abstract SqlDataReader GetSqlDataReader(string SqlString);
		
		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract SqlDataReader GetSqlDataReader(SqlCommand Command);
		
		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract int ExecuteCommand(SqlCommand Command);
		
		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract object GetValue(SqlCommand Command);

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataTable GetDataTable(SqlCommand Command);

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataSet GetDataSet(SqlCommand Command);
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract XmlReader ExecuteXMLReader(SqlCommand Command);

		#endregion
		#region Funcoes para MSAccess
		/// <summary>
		/// Mtodo GetOleDbConnection
		/// </summary>
		public abstract OleDbConnection GetOleDbConnection();

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract void SetCommandTimeout(ref OleDbCommand Command);

		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public abstract OleDbDataReader GetOleDbDataReader(string SqlString);
		
		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract OleDbDataReader GetOleDbDataReader(OleDbCommand Command);

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract int ExecuteCommand(OleDbCommand Command);

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract object GetValue(OleDbCommand Command);
		
		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataTable GetDataTable(OleDbCommand Command);

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataSet GetDataSet(OleDbCommand Command);

		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract XmlReader ExecuteXMLReader(OleDbCommand Command);
		#endregion
		#region Funcoes para Oracle
		/// <summary>
		/// Mtodo GetOracleConnection
		/// </summary>
		public abstract OracleConnection GetOracleConnection();

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract void SetCommandTimeout(ref OracleCommand Command);

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public abstract OracleDataReader GetOracleDataReader(string SqlString);

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract OracleDataReader GetOracleDataReader(OracleCommand Command);

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract int ExecuteCommand(OracleCommand Command);

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract object GetValue(OracleCommand Command);
		
		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataTable GetDataTable(OracleCommand Command);

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract DataSet GetDataSet(OracleCommand Command);

		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public abstract XmlReader ExecuteXMLReader(OracleCommand Command);
		#endregion
	}
