using System;
using System.Data;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Collections.Specialized;

using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using LorsaNia.Security;

/*
 * LorsaNiaData
 * sistema de acesso a dados para o ambiente 
 * .net framework
*/

namespace LorsaNia.Data
{
	/// <summary>
	/// Classe  Data - Classe de acesso a dados, todas as aplicaes devem
	/// utilizar esta classe para manipulao de bancos de dados.
	/// 
	/// A classe  o ponto de acesso as bibliotecas desenvolvidas, voc
	/// nunca dever usar DataSql, DataOle, DataOracle de forma separada,
	/// use sempre esta classe.
	/// </summary>
	public class Data
	{
		# region Inicializao / Trmino
		/// <summary>
		/// Provider chosen from the "DatabaseType" setting or given directly. It picks which
		/// DataBase subclass CreateDataBaseObject builds.
		/// </summary>
		private DataBaseType objDBType;
		/// <summary>
		/// Holds the plain connection string after any "SECURED." part has been decrypted. Each
		/// LogOn passes it to the inner object again.
		/// </summary>
		private string strConnectionString;
		/// <summary>
		/// Created lazily on the first LogOn and set back to null by Dispose. Every call below
		/// except LogOn, AbortTransaction and LogOff needs LogOn to have run first.
		/// </summary>
		private DataBase objDB = null;
		/// <summary>
		/// Optional settings, such as "TIMEOUT.&lt;procedure&gt;" entries. They are handed over
		/// once to the inner object and then cleared here.
		/// </summary>
		private NameValueCollection objAppSettings = null;

        /// <summary>
        /// Construtor: entrar com AppSetting que contenha uma chave "DatabaseType" com
        /// o banco de dados que est sendo acessado e outra chave com o nome "ConnectionString".
        /// Deve ser passada essa informao como mtodo construtor, a biblioteca no 
        /// acessa nem interpreta appsettings automaticamente.
        /// </summary>
        /// <param name="AppSettings"></param>
		public Data(NameValueCollection AppSettings)
		{
            //verifica licença
            Data.VerifyLicense(Assembly.GetCallingAssembly());

			// Kept so CreateDataBaseObject can pass it on to the provider object.
			this.objAppSettings = AppSettings;
			this.strConnectionString = objAppSettings["ConnectionString"];

			string strAppSetting = objAppSettings["DatabaseType"];

			// Only empty values are rejected here. Both keys must be present and non-empty.
			if (strConnectionString=="" || strAppSetting=="")
			{
                // Thrown after VerifyLicense has passed, so an unlicensed caller sees the license
                // error first.
                throw new Exception("Error initializing application: missing database information");
			}

			//decriptografa se precisar de segurana na string
			if (this.strConnectionString.IndexOf("SECURED.") >=0)
				this.strConnectionString = 
	      			Crypt.DecryptTripleDES(
						this.strConnectionString.Substring(
						    this.strConnectionString.IndexOf("SECURED.") + 8
						)
					);
			
			// Only these three exact upper-case values select a provider.
			switch(strAppSetting)
			{
				case("SQLSERVER"):
					objDBType = DataBaseType.SQLServer;
					break;
				case("MSACCESS"):
					objDBType = DataBaseType.MSAccess;
					break;
				case("ORACLE"):
					objDBType = DataBaseType.Oracle;
					break;
			}
		}

		/// <summary>
		/// Contrutor: Permite criar o objeto de acesso a dados informando o acesso e
		/// o tipo de banco de dados para ser usado.
        /// 
        /// Nesta situao o arquivo app.config ainda no foi lido, logo voc
        /// devera passar o nome do banco de dados e o tipo de banco de dados
        /// utilizado por cada aplicao cliente.
		/// </summary>
		/// <param name="dataBaseType">Tipo do Banco de Dados ContidoE Enumerate</param>
		/// <param name="connectionString">DataBase Connection String</param>
		public Data(DataBaseType dataBaseType,string connectionString)
		{
            //verifica licença
            Data.VerifyLicense(Assembly.GetCallingAssembly());

			// No validation happens on this path. The caller's enum value is taken as is.
			this.objDBType = dataBaseType;
			//decriptografa se precisar de segurana na string
            this.strConnectionString = connectionString;
            // "SECURED." is 8 characters long, so +8 skips the marker. Anything before the marker
            // is dropped too: "xSECURED.abc" decrypts "abc".
            if (this.strConnectionString.IndexOf("SECURED.") >= 0)
                this.strConnectionString =
                    Crypt.DecryptTripleDES(
                        this.strConnectionString.Substring(
                            this.strConnectionString.IndexOf("SECURED.") + 8
                        )
                    );
		}

        /// <summary>
        /// Contrutor: Permite criar o objeto de acesso a dados informando o acesso e
        /// o tipo de banco de dados para ser usado e algumas configuraes de timeout.
        /// </summary>
        /// <param name="dataBaseType">Tipo do Banco de Dados ContidoE Enumerate</param>
        /// <param name="connectionString">DataBase Connection String</param>
        public Data(DataBaseType dataBaseType, string connectionString, NameValueCollection AppSettings)
            : this(dataBaseType, connectionString)
        {
            //verifica licença
            Data.VerifyLicense(Assembly.GetCallingAssembly());

            // Replaces the null settings that the chained constructor left behind. The object then
            // gets per-procedure timeouts once it is created.
            this.objAppSettings = AppSettings;
		}

		/// <summary>
		/// Propriedade ConnectionString
		/// </summary>
		public string ConnectionString
		{
			// Setting this only takes effect on the next LogOn, which pushes the value into the
			// inner object.
			get{return this.strConnectionString;}
            set { this.strConnectionString = value; }
		}

		/// <summary>
		/// Propriedade Connected
		/// </summary>
		public bool Connected
		{
			// False before the first LogOn and after Dispose, because no inner object exists then.
			get {return (objDB == null ? false : objDB.Connected);}
		}

		/// <summary>
		/// Propriedade Type
		/// </summary>
		public DataBaseType Type
		{
			get {return this.objDBType;}
		}

		/// <summary>
		/// Propriedade InTransaction
		/// </summary>
		public bool InTransaction
		{
			// False before LogOn and after Dispose, for the same reason as Connected.
			get {return (objDB == null ? false : objDB.InTransaction);}
		}

		/// <summary>
		/// Mtodo Dispose - desaloca o espao usado pelo objeto.
		/// </summary>
		public void Dispose() 
		{
			// Errors from the provider's Dispose are swallowed, so this can be called from cleanup
			// code without throwing.
			try
			{
				if(objDB != null)
				{
					objDB.Dispose();
					// Clearing the reference lets a later LogOn build a fresh provider object.
					objDB = null;
				}
			}
			catch{;}
		}
		#endregion

		#region CreateDataBaseObject
		/// <summary>
		/// Builds the provider-specific object for objDBType. The constructor switch sets that
		/// type, and only these three values produce an object.
		/// </summary>
		private void CreateDataBaseObject()
		{
			//cria objeto de ligao com o banco de dados correto
			switch (objDBType)
			{
				case (DataBaseType.SQLServer):
					objDB = new DataSql(this.strConnectionString,this.objAppSettings);
					// Settings now belong to the inner object. If Dispose runs and LogOn rebuilds
					// it, the new object receives null and its AppSetting lookups return "".
					this.objAppSettings = null;	//transfere esse cara todo para o objeto interno
					break;
				case (DataBaseType.MSAccess):
					objDB = new LorsaNia.Data.DataOleDb(this.strConnectionString,this.objAppSettings);
					// Same hand-off as the SQL Server case.
					this.objAppSettings = null;	//transfere esse cara todo para o objeto interno
					break;
				case (DataBaseType.Oracle):
					objDB = new LorsaNia.Data.DataOracle(this.strConnectionString,this.objAppSettings);
					// Same hand-off as the SQL Server case.
					this.objAppSettings = null;	//transfere esse cara todo para o objeto interno
					break;
			}
		}
		#endregion

		#region Conexo (1)
		/// <summary>
		/// Mtodo LogOn - abre conexo com o banco de dados, utilizando o tipo
		/// de banco de dados e a string de conexo contida no objeto.
		/// 
		/// LogOn no pode ser chamado de dentro de uma transao ativa.
		/// Cada tipo de banco de dados abre uma conexo diferente.
		/// 
		/// Lembre que as conexes so basedas no Modelo de Provedor de Dados
		/// do Framework do Microsoft .NET
		/// 
		/// </summary>
		public void LogOn()
		{
			// The provider object is created on first use, not in the constructor. Constructing
			// this class never opens a connection.
			if (this.objDB == null)
				this.CreateDataBaseObject();

			// Passes the current connection string each time, so a value changed through
			// ConnectionString is used here.
			objDB.LogOn(this.strConnectionString);
		}
		#endregion

		#region Transaes (4)
		/// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		public void BeginTransaction(string transactionName)
		{
			// Requires LogOn first; objDB is null until then. The OleDb provider always throws for
			// a named transaction.
			objDB.BeginTransaction(transactionName);
		}

		/// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		public void BeginTransaction()
		{
			// Requires LogOn first. The provider also requires an open connection.
			objDB.BeginTransaction();
		}

		/// <summary>
		/// Mtodo CommitTransaction
		/// </summary>
		public void CommitTransaction()
		{
			// Requires an active BeginTransaction on the same object.
			objDB.CommitTransaction();
		}

		/// <summary>
		/// Mtodo AbortTransaction
		/// </summary>
		public void AbortTransaction()
		{
			// Every error is swallowed, including the one raised when no transaction was started.
			// This keeps the call usable in catch blocks.
			try
			{
				objDB.AbortTransaction();
			}
			catch {;}
		}
		#endregion

		#region Desconexo (3)
		/// <summary>
		/// mtodo LogOff
		/// </summary>
		public void LogOff()
		{
			// Every error is swallowed, including the one raised when LogOn was never called.
			try
			{
				objDB.LogOff();
			}
			catch{;}
		}
		#endregion

		#region Funes Especficas (4)

		/// <summary>
		/// mtodo CloseDataReader
		/// </summary>
		public void CloseDataReader()
		{
			// Closes only the last reader opened through this object.
			objDB.CloseDataReader();
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public object GetValue(string SqlString)
		{
			// Text commands run inside the current transaction when one is active.
			return objDB.GetValue(SqlString);
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="SqlString">Sql Command</param>
		public int ExecuteCommand(string SqlString)
		{
			// Returns the affected-row count reported by the provider.
			return objDB.ExecuteCommand(SqlString);
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public DataTable GetDataTable(string SqlString)
		{
			return objDB.GetDataTable(SqlString);
		}
		
		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public DataSet GetDataSet(string SqlString)
		{
			return objDB.GetDataSet(SqlString);
		}
		
		/// <summary>
		/// Mtodo CloseXMLReader
		/// </summary>
		public void CloseXMLReader()
		{
			// Does nothing if no XML reader was opened.
			objDB.CloseXMLReader();
		}
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public XmlReader ExecuteXMLReader(string SqlString)
		{
			return objDB.ExecuteXMLReader(SqlString);
		}
		#endregion
		#region Funcoes para SQLServer
		/// <summary>
		/// Mtodo GetSqlConnection
		/// </summary>
		public SqlConnection GetSqlConnection()
		{
			// The SQL Server-specific methods below throw unless Type is SQLServer.
			return objDB.GetSqlConnection();
		}

		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public SqlDataReader GetSqlDataReader(string SqlString)
		{
			return objDB.GetSqlDataReader(SqlString);
		}
		
		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public SqlDataReader GetSqlDataReader(SqlCommand Command)
		{
			return objDB.GetSqlDataReader(Command);
		}
		
		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public object GetValue(SqlCommand Command)
		{
			return objDB.GetValue(Command);
		}
		
		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public int ExecuteCommand(SqlCommand Command)
		{
			return objDB.ExecuteCommand(Command);
		}
		
		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataTable GetDataTable(SqlCommand Command)
		{
			return objDB.GetDataTable(Command);
		}
		
		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataSet GetDataSet(SqlCommand Command)
		{
			return objDB.GetDataSet(Command);
		}
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public XmlReader ExecuteXMLReader(SqlCommand Command)
		{
			return objDB.ExecuteXMLReader(Command);
		}
		#endregion
		#region Funcoes para MSAccess
		/// <summary>
		/// Mtodo GetOleDbConnection
		/// </summary>
		public OleDbConnection GetOleDbConnection()
		{
			// The OleDb-specific methods below throw unless Type is MSAccess.
			return objDB.GetOleDbConnection();
		}

		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public OleDbDataReader GetOleDbDataReader(string SqlString)
		{
			return objDB.GetOleDbDataReader(SqlString);
		}

		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public OleDbDataReader GetOleDbDataReader(OleDbCommand Command)
		{
			return objDB.GetOleDbDataReader(Command);
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public object GetValue(OleDbCommand Command)
		{
			return objDB.GetValue(Command);
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public int ExecuteCommand(OleDbCommand Command)
		{
			return objDB.ExecuteCommand(Command);
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataTable GetDataTable(OleDbCommand Command)
		{
			return objDB.GetDataTable(Command);
		}

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataSet GetDataSet(OleDbCommand Command)
		{
			return objDB.GetDataSet(Command);
		}
		#endregion
		#region Funcoes para Oracle
		/// <summary>
		/// Mtodo GetOracleConnection
		/// </summary>
		public OracleConnection GetOracleConnection()
		{
			// The Oracle-specific methods below throw unless Type is Oracle.
			return objDB.GetOracleConnection();
		}

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public OracleDataReader GetOracleDataReader(string SqlString)
		{
			return objDB.GetOracleDataReader(SqlString);
		}

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public OracleDataReader GetOracleDataReader(OracleCommand Command)
		{
			return objDB.GetOracleDataReader(Command);
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public object GetValue(OracleCommand Command)
		{
			return objDB.GetValue(Command);
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public int ExecuteCommand(OracleCommand Command)
		{
			return objDB.ExecuteCommand(Command);
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataTable GetDataTable(OracleCommand Command)
		{
			return objDB.GetDataTable(Command);
		}
		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public DataSet GetDataSet(OracleCommand Command)
		{
			return objDB.GetDataSet(Command);
		}
		#endregion

        /// <summary>
        /// Runs in every constructor. It requires the calling assembly to embed a resource whose
        /// text equals an encrypted value derived from that assembly's own name.
        /// </summary>
        private static void VerifyLicense(Assembly assembly)
        {
            // The expected value depends only on the assembly's simple name, so a renamed assembly
            // needs a new license resource.
            string licensedKey = LorsaNia.Security.Crypt.EncryptTripleDES("lorsania security" + assembly.GetName().Name + "licence app");
            // The resource name is built from the assembly name. For an assembly named "Sales" it
            // is "Sales.lorsania.lic".
            Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".lorsania.lic");

            string license = "";
            // When no resource exists, license stays "" and is compared as is.
            if (stream != null)
            {
                StreamReader reader = new StreamReader(stream);
                // The comparison below is exact and case-sensitive, so a trailing newline in the
                // resource file makes the check fail.
                license = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }
            if (license != licensedKey)
                throw new System.InvalidOperationException("Uso não autorizado dos componentes");
        }
	}
}
