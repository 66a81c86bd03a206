using System;
using System.Data;
using System.Xml;
using System.Collections.Specialized;

using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;

namespace LorsaNia.Data
{
	/// <summary>
	/// Descrio da classe 
	/// </summary>
	sealed class DataOleDb : DataBase
	{
		#region Vaiveis internas
		/// <summary>
		/// Descrio da propriedade objConnection
		/// </summary>
		private OleDbConnection objConnection;

		/// <summary>
		/// Descrio da propriedade objDataReader
		/// </summary>
		private OleDbDataReader objDataReader;

		/// <summary>
		/// Descrio da propriedade objTrasaction
		/// </summary>
		private OleDbTransaction objTransaction;

		#endregion

		#region Inicializao / Finalizao
		/// <summary>
		/// All state is set up in LogOn. Constructing this object does not open anything.
		/// </summary>
		public DataOleDb(string ConnectionString, System.Collections.Specialized.NameValueCollection AppSettings) : base (ConnectionString, AppSettings)
		{
		}
		#endregion

		#region Eventos
		/// <summary>
		/// Keeps blnConnected in line with the real connection. If the connection closes on its
		/// own, Connected reports false.
		/// </summary>
		private void objConnection_StateChange(object sender, StateChangeEventArgs e)
		{
			// Only Open counts as connected. Every other state clears the flag.
			if (e.CurrentState == ConnectionState.Open)
				blnConnected = true;
			else
				blnConnected = false;
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Mtodo Dispose
		/// </summary>
		public override void Dispose()
		{
			// Errors from the provider are swallowed so that cleanup never throws.
			try
			{
				// Disposing also closes the connection. A pending transaction is not committed
				// here.
				if(objConnection != null)
					objConnection.Dispose();
				
				// Dropping the transaction means Commit or Abort after Dispose fails on a null
				// reference.
				objTransaction = null;
				// The next LogOn builds a new connection and attaches the handler again.
				objConnection = null;
			}
			catch{;}
		}
		#endregion

		#region Conexo (2)
		/// <summary>
		/// mtodo LogOn
		/// </summary>
		public override void LogOn()
		{
			// Only "" is tested here. The message names the ConnectionString property.
			if (this.ConnectionString == "")
				throw new ArgumentException("You have to provide a connection string", "ConnectionString");

			// The connection and its StateChange handler are created once per connection object,
			// so the handler is never attached twice.
			if(objConnection == null)
			{
				objConnection = new OleDbConnection();
				objConnection.StateChange+=new StateChangeEventHandler(objConnection_StateChange);
			}
			// ConnectionString can only be changed while the connection is closed, so it is set
			// only right before Open.
			if(objConnection.State != ConnectionState.Open) 
			{
				objConnection.ConnectionString = this.ConnectionString;
				objConnection.Open();
				// Set directly as well as by the StateChange handler, so the flag is true even if
				// the event is not observed.
				blnConnected = true;
			}
		}

		/// <summary>
		/// Mtodo LogOff
		/// </summary>
		public override void LogOff()
		{
			//se tiver aberta fecha a conexo
			if(blnConnected)
			{
				// Runs only when blnConnected is true. A connection that was never opened, or that
				// closed on its own, is left alone.
				this.objConnection.Close();
				// Dispose sets objConnection to null, so the next LogOn starts over with a new
				// connection.
				this.Dispose();
				blnConnected = false;
				// Any open transaction ends with the connection, so the flag must not stay set.
				blnInTransaction = false;				
			}
		}
		#endregion

		#region Transaes (4)
		/// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		/// <param name="transactionName">Nome da Transao</param>
		public override void BeginTransaction(string transactionName)
		{
			// OleDbConnection transactions take no name, so this overload always throws.
			throw new Exception("Can't name a OleDb transaction");
		}

		/// <summary>
		/// Mtodo BeginTransaction
		/// </summary>
		public override void BeginTransaction()
		{
			// Requires LogOn first. Without an open connection this throws instead of starting a
			// transaction.
			if(blnConnected)
			{
				objTransaction = objConnection.BeginTransaction();
				blnInTransaction = true;
			}
			else
				throw new Exception("Can't start a transaction because there's not an open connection");
		}

		/// <summary>
		/// Mtodo CommitTransaction
		/// </summary>
		public override void CommitTransaction()
		{
			// Requires BeginTransaction first; objTransaction is null otherwise.
			objTransaction.Commit();
			// Cleared only after a successful Commit. If Commit throws, InTransaction stays true.
			blnInTransaction = false;
		}

		/// <summary>
		/// Mtodo AbortTransaction
		/// </summary>
		public override void AbortTransaction()
		{
			// Requires BeginTransaction first. Data.AbortTransaction swallows the error raised
			// when none exists.
			objTransaction.Rollback();
			blnInTransaction = false;
		}
		#endregion

		#region Funes Especficas (8)
		
		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override object GetValue(string SQLString)
		{
			using (OleDbCommand comando = new OleDbCommand())
			{
                comando.CommandText = SQLString;
                comando.Connection = objConnection;

                comando.CommandType = CommandType.Text;

                // A command on a connection with a pending OleDb transaction must carry that
                // transaction, or execution fails. Both flags are checked so a stale transaction
                // is never attached after the connection drops.
                if (blnInTransaction && blnConnected)
                    comando.Transaction = objTransaction;
                
                // Returns the first column of the first row. Null means no rows; DBNull means the
                // value was null.
                return comando.ExecuteScalar();
			}	
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override int ExecuteCommand(string SQLString)
		{
			using (OleDbCommand comando = new OleDbCommand())
			{
                comando.CommandText = SQLString;
                comando.Connection = objConnection;

                comando.CommandType = CommandType.Text;

                // Same transaction rule as GetValue.
                if (blnInTransaction && blnConnected)
                    comando.Transaction = objTransaction;

                // Returns the affected-row count. Statements that change no rows return -1.
                return comando.ExecuteNonQuery();
			}
		}

        /// <summary>
		/// mtodo CloseDataReader
		/// </summary>
		public override void CloseDataReader()
		{
			// Requires a reader to have been opened through GetOleDbDataReader. Only the most
			// recent reader is tracked.
			objDataReader.Close();
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override DataTable GetDataTable(string SQLString)
		{
			// The adapter opens a closed connection for Fill and closes it afterwards. An open
			// connection stays open.
			using (OleDbDataAdapter adapter = new OleDbDataAdapter(SQLString, objConnection))
			{
				DataTable dataTable = new DataTable();
				
				// The adapter's select command needs the pending transaction, for the same reason
				// as GetValue.
				if (blnInTransaction && blnConnected)
					adapter.SelectCommand.Transaction = objTransaction;

				adapter.Fill(dataTable);

				return dataTable;
			}
		}
		
		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override DataSet GetDataSet(string SQLString) 
		{
			// Each result set returned by the query becomes its own table in the DataSet.
			using (OleDbDataAdapter adapter = new OleDbDataAdapter(SQLString, this.objConnection))
			{
				if (blnInTransaction && blnConnected)
					adapter.SelectCommand.Transaction = objTransaction;

				DataSet result = new DataSet();
				adapter.Fill(result);
				return result;
			}
		}
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override XmlReader ExecuteXMLReader(string SQLString) 
		{
			// Streaming XML results is not offered for OleDb, so both overloads always throw.
			throw new Exception("This method is not supported by a Oledb Database.");
		}

		/// <summary>
		/// Mtodo GetOleDbConnection
		/// </summary>
		public override OleDbConnection GetOleDbConnection()
		{
			// Returns the live connection, which is null before LogOn and after Dispose or LogOff.
			// Closing it here changes Connected through StateChange.
			return this.objConnection;
		}

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override void SetCommandTimeout(ref OleDbCommand Command)
		{
			//verifica se tem arquivo de timeout
			if(Command.CommandType==CommandType.StoredProcedure)
			{
				//pega o valor do timeout de configurao procurando por:
				// TIMEOUT.PROCEDURENAME=timeout
				string strAppSetting = this.AppSetting("TIMEOUT."+Command.CommandText);
				// Only stored procedures with a configured entry get a timeout. Procedure
				// "GetOrders" with "TIMEOUT.GetOrders" = "60" runs with a 60-second timeout. A
				// non-numeric value throws FormatException.
				if (strAppSetting != "")
					Command.CommandTimeout = int.Parse(strAppSetting);
				
			}
		}
		
		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override OleDbDataReader GetOleDbDataReader(string SQLString)
		{
			using (OleDbCommand comando = new OleDbCommand())
			{
                comando.CommandText = SQLString;
                comando.Connection = objConnection;

                comando.CommandType = CommandType.Text;
				if (blnInTransaction && blnConnected)
					comando.Transaction = objTransaction;
				// Kept in objDataReader so CloseDataReader can close it. Opening another reader
				// replaces the reference without closing the previous one.
				objDataReader = comando.ExecuteReader();
                
				return objDataReader;
			}
		}

		/// <summary>
		/// Mtodo GetOleDbDataReader
		/// </summary>
		/// <param name="Command">SQL Command</param>
		public override OleDbDataReader GetOleDbDataReader(OleDbCommand Command)
		{
			//set the right connection
			Command.Connection = objConnection;
			//Define o Timeout se for preciso
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected)
				Command.Transaction = objTransaction;
			// The caller's command is changed in place: its connection is replaced and its timeout
			// may be changed. Only the last reader is tracked.
			objDataReader = Command.ExecuteReader();
			return objDataReader;
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override object GetValue(OleDbCommand Command)
		{
			//set the right connection
			Command.Connection = objConnection;
			//Define o Timeout se for preciso
			SetCommandTimeout(ref Command);
			// Same transaction rule as the text overloads. The caller's command keeps this
			// transaction afterwards.
			if (blnInTransaction && blnConnected)
				Command.Transaction = objTransaction;
			return Command.ExecuteScalar();
		}
		
		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override int ExecuteCommand(OleDbCommand Command)
		{
			//set the right connection
			Command.Connection = objConnection;
			//Define o Timeout se for preciso
			SetCommandTimeout(ref Command);
			// Same transaction rule as GetValue. The caller's command keeps the connection and
			// transaction set here.
			if (blnInTransaction && blnConnected)
				Command.Transaction = objTransaction;
			return Command.ExecuteNonQuery();
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataTable GetDataTable(OleDbCommand Command)
		{
			//set the right connection
			Command.Connection = objConnection;
			//Define o Timeout se for preciso
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected)
				Command.Transaction = objTransaction;
			// The adapter uses the caller's command, with the connection, timeout and transaction
			// set above.
			OleDbDataAdapter adapter = new OleDbDataAdapter(Command);

			DataTable dataTable = new DataTable();
			adapter.Fill(dataTable);
			return dataTable;
		}
		
		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataSet GetDataSet(OleDbCommand Command)
		{
			//set the right connection
			Command.Connection = objConnection;
			//Define o Timeout se for preciso
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected)
				Command.Transaction = objTransaction;
			// Each result set becomes its own table in the DataSet.
			OleDbDataAdapter adapter = new OleDbDataAdapter(Command);

			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);
			return dataSet;
		}

		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command</param>
		public override XmlReader ExecuteXMLReader(OleDbCommand Command) 
		{
			// XML results are not supported for OleDb commands either.
			throw new Exception("This method is not supported by a Oledb Database.");
		}
		#endregion

		#region No suportadas (12)
		#region Suporte a SQLServer
		/// <summary>
		/// Mtodo GetSqlConnection
		/// </summary>
		public override SqlConnection GetSqlConnection()
		{
			// Every method in this region throws. An Access object only supports the OleDb
			// overloads.
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbConnection instead");
		}

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override void SetCommandTimeout(ref SqlCommand Command)
		{
			// Even setting a timeout throws for a SQL Server command type.
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}
		
		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="SQLString">SQL Command</param>
		public override SqlDataReader GetSqlDataReader(string SQLString)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbDataReader instead");
		}
		
		/// <summary>
		/// Mtodo GetSqlDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override SqlDataReader GetSqlDataReader(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbDataReader instead");
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override object GetValue(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override int ExecuteCommand(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataTable GetDataTable(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataSet GetDataSet(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command</param>
		public override XmlReader ExecuteXMLReader(SqlCommand Command) 
		{
			throw new Exception("This method is not supported by a Oledb Database.");
		}

		#endregion
		#region Suporte a Oracle
		/// <summary>
		/// Mtodo GetOracleConnection
		/// </summary>
		public override OracleConnection GetOracleConnection()
		{
			// The Oracle overloads throw for the same reason as the SQL Server ones.
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbConnection instead");
		}

		/// <summary>
		/// Mtodo SetCommandTimeout
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override void SetCommandTimeout(ref OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="SqlString">SQL Command</param>
		public override OracleDataReader GetOracleDataReader(string SqlString)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbDataReader instead");
		}

		/// <summary>
		/// Mtodo GetOracleDataReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override OracleDataReader GetOracleDataReader(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use GetOledbDataReader instead");
		}

		/// <summary>
		/// Mtodo GetValue
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override object GetValue(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo ExecuteCommand
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override int ExecuteCommand(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo GetDataTable
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataTable GetDataTable(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}

		/// <summary>
		/// Mtodo GetDataSet
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override DataSet GetDataSet(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oledb Database. Use OledbCommand instead");
		}
		
		/// <summary>
		/// Mtodo ExecuteXMLReader
		/// </summary>
		/// <param name="Command">SQL Command Object</param>
		public override XmlReader ExecuteXMLReader(OracleCommand Command) 
		{
			throw new Exception("This method is not supported by a Oledb Database.");
		}

		#endregion
		#endregion
	}
}
