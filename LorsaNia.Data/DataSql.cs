using System;
using System.Data;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Xml;

namespace LorsaNia.Data
{
	/// <summary>Clase que realiza operaciones contra una base de datos SQL.</summary>
	internal sealed class DataSql : DataBase
	{
		#region Propiedades/Atributos de objetos utilizados

		/// <summary> Conexion que se utiliza.</summary>
		private SqlConnection objConnection;
		/// <summary> Lector que se utiliza.</summary>
		private SqlDataReader objDataReader;
		/// <summary> Transaction que se esta ejecutando.</summary>
		private SqlTransaction objTransaction;

		#endregion

		#region Constructor/Destructor

		///<summary>Constructor de la clase.</summary>
		///<param name="ConnectionString">La conexion de la base de datos</param>
		///<param name="AppSettings">Coleccion de settings de la aplicacion.</param>
		public DataSql(string ConnectionString, NameValueCollection AppSettings) : base(ConnectionString, AppSettings) {}

		#endregion

		#region Eventos

		///<summary>Cambio el estado de la conexion.</summary>
		///<param name="sender">La conexion que cambio de estado.</param>
		///<param name="e">Los argumentos del evento.</param>
		private void objConnection_StateChange(object sender, StateChangeEventArgs e)
		{
			// This handler is the only place in this class that sets blnConnected: LogOn and
			// LogOff rely on the Open and Close state changes to set and clear it.
			if (e.CurrentState == ConnectionState.Open)
			{
				blnConnected=true;
			}
			else
			{
				blnConnected = false;
			}
		}

		#endregion

		#region Metodos

		/// <summary>Libera la memoria ocupada por los objetos de la clase.</summary>
		public override void Dispose()
		{
			// Errors while releasing are swallowed, so Dispose never throws from these calls.
			try
			{
				// The transaction is released before the connection it belongs to, and both fields
				// are nulled so a later LogOn starts from scratch.
				if (objTransaction != null)
				{
					objTransaction.Dispose();
					objTransaction = null;
				}
				if (objConnection != null)
				{
					objConnection.Dispose();
					objConnection = null;
				}
			}
			catch
			{
				//No hacer nada
			}
		}

		///<summary>Establece la conexion con la base de datos.</summary>
		public override void LogOn()
		{
			// Only the empty string is rejected here; a malformed string fails later, when it is
			// assigned or opened.
			if (ConnectionString == "") throw new ArgumentException("You have to provide a connection string", "connectionString");

			// The handler is attached only when the connection object is created, so repeated
			// LogOn calls never subscribe it twice.
			if (objConnection == null)
			{
				objConnection = new SqlConnection();
				objConnection.StateChange += new StateChangeEventHandler(objConnection_StateChange);
			}

			//Si no esa abierta la conexion, abrirla
			if (objConnection.State != ConnectionState.Open)
			{
				// The connection string is assigned only while the connection is not open, because
				// ADO.NET refuses to change it on an open connection.
				objConnection.ConnectionString = ConnectionString;
				// Open raises StateChange, which sets blnConnected; nothing else in this method
				// sets it.
				objConnection.Open();
			}
		}
		
		///<summary>Cierra la conexion con la base de datos.</summary>
		public override void LogOff()
		{
			// When not connected this does nothing, so LogOff can be called more than once.
			if (blnConnected)
			{
				// Close raises StateChange, which clears blnConnected. Dispose then nulls
				// objConnection, so the next LogOn builds a new connection.
				objConnection.Close();
				Dispose();
				// Any open transaction ended with the connection, so the flag is cleared to stop
				// later commands from attaching it.
				blnInTransaction = false;
			}
		}

		///<summary>Inicia una transaccion en la bd.</summary>
		///<param name="transactionName">El nombre de la transaccion.</param>
		public override void BeginTransaction(string transactionName)
		{
			if (blnConnected)
			{
				// Requires an open connection, like the unnamed overload; the name is handed to
				// SqlConnection.BeginTransaction.
				objTransaction = objConnection.BeginTransaction(transactionName);
				blnInTransaction = true;
			}
			else
			{
				throw new Exception("Can't start a transaction because there's not an open connection");
			}
		}

		///<summary>Inicia un transaccion en la bd.</summary>
		public override void BeginTransaction()
		{
			if (blnConnected)
			{
				objTransaction = objConnection.BeginTransaction();
				blnInTransaction = true;
			}
			else
			{
				throw new Exception("Can't start a transaction because there's not an open connection");
			}
		}

		///<summary>Acepta los cambios ejecutados en la bd dentro de la transaccion.</summary>
		public override void CommitTransaction()
		{
			// Requires a prior BeginTransaction. The flag is cleared before the dispose, so the
			// disposed object left in the field is no longer attached to commands.
			objTransaction.Commit();
			blnInTransaction = false;
			objTransaction.Dispose();
		}

		///<summary>Rechaza los cambios ejecutados en la bd dentro de la transaccion.</summary>
		public override void AbortTransaction()
		{
			// Same order as the commit: roll back, clear the flag, then release the transaction.
			objTransaction.Rollback();
			blnInTransaction = false;
			objTransaction.Dispose();
		} 
		
		///<summary>Cierra el Data Reader que se haya abierto.</summary>
		public override void CloseDataReader()
		{
			// Requires a reader from GetSqlDataReader. The field is cleared afterwards, so each
			// reader is closed through here only once.
			objDataReader.Close();
			objDataReader = null;
		}
      
		///<summary>Obtiene el valor de la columna de la consulta</summary>
		///<param name="SqlString">La cadena SQL a ejecutar.</param>
		///<returns>El valor obtenido del primer registro encontrado.</returns>
		public override object GetValue(string SqlString)
		{
			using (SqlCommand objCommand = new SqlCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				// SqlClient rejects a command that lacks the pending transaction on a connection
				// that has one, so this attachment is required while a transaction is open.
				if(blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				// ExecuteScalar returns the first column of the first row, null when there are no
				// rows and DBNull when that value is null.
				return objCommand.ExecuteScalar();
			}
		}

		///<summary>Ejecuta cualquier tipo de commando de la bd.</summary>
		///<param name="SqlString">El comando a ejecutar.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(string SqlString)
		{
			using (SqlCommand objCommand = new SqlCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				// Returns the rows affected by INSERT, UPDATE or DELETE, and -1 for other
				// statements such as SELECT.
				return objCommand.ExecuteNonQuery();
			}
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="SqlString">La cadena de texto a ejecutar.</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(string SqlString)
		{ 
			using (SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(SqlString, objConnection))
			{
				DataTable dtbDataTable = new DataTable();
				if (blnInTransaction && blnConnected) objSqlDataAdapter.SelectCommand.Transaction = objTransaction;
				// If the connection is closed, Fill opens it and closes it again afterwards, which
				// raises StateChange both ways.
				objSqlDataAdapter.Fill(dtbDataTable);
				return dtbDataTable;
			}
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="SqlString">La cadena de texto a ejecutar.</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(string SqlString)
		{
			using (SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(SqlString, objConnection))
			{
				if (blnInTransaction && blnConnected) objSqlDataAdapter.SelectCommand.Transaction = objTransaction;
				DataSet dstDataSet = new DataSet();
				objSqlDataAdapter.Fill(dstDataSet);
				return dstDataSet;
			}
		}

		///<summary>Ejecuta un instruccion SQL en la base de datos.</summary>
		///<param name="SQLString">La instruccion SQL.</param>
		///<returns>Retorna un XmlReader con la informacion de la instruccion.</returns>
		public override XmlReader ExecuteXMLReader(string SQLString)
		{
			using (SqlCommand objCommand = new SqlCommand())
			{
				objCommand.CommandText = SQLString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				// The statement must return XML, such as a FOR XML query, and the XmlReader keeps
				// the connection busy until it is closed.
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				objXMLReader = objCommand.ExecuteXmlReader();
				return objXMLReader;
			}
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de System.Data.OleDb.</summary>
		///<returns>La conexion.</returns>
		public override OleDbConnection GetOleDbConnection()
		{
			// The OleDb and OracleClient overloads in this class always throw; only the SqlClient
			// overloads do work.
			throw new Exception("This method is not supported by a SQL Server Database. Use getSqlConnection instead");
		}

		//--------------------------------------
		//Configuracion de los parametros de OleDb
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		//-------------------------------------------
		//Obtencion del data reader de OleDb
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto OleDbDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OleDbDataReader GetOleDbDataReader(string SqlString)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use GetSQLDataReader instead");
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo OleDbCommand.</param>
		///<returns>Un objeto OleDbDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OleDbDataReader GetOleDbDataReader(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use GetSQLDataReader instead");
		}

		//----------------------------------------------
		//Ejecucion de Ole DB Commandos
		//----------------------------------------------

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OleDbCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OleDbCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.OleDb</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.OleDb</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene un XmlReader desde un Commando Ole DB.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de la clase System.Data.SqlClient</summary>
		///<returns>La conexion.</returns>
		public override SqlConnection GetSqlConnection()
		{
			// Null before LogOn and again after LogOff or Dispose.
			return objConnection;
		}

		//--------------------------------------
		//Configuracion de los parametros de Sql
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref SqlCommand Command)
		{
			// Only stored procedures get a configured timeout; text commands keep whatever timeout
			// they already have.
			if (Command.CommandType == CommandType.StoredProcedure)
			{
				// The key is "TIMEOUT." plus the procedure name. For example, CommandText
				// "usp_GetOrders" reads the key "TIMEOUT.usp_GetOrders", and a value of "120"
				// gives a 120-second timeout.
				string sValue = AppSetting("TIMEOUT." + Command.CommandText);
				// An empty value leaves the command's timeout unchanged. A non-numeric value makes
				// int.Parse throw FormatException, a negative one is rejected by CommandTimeout,
				// and 0 means no limit.
				if (sValue != "") Command.CommandTimeout = int.Parse(sValue);
			}
		}

		//-------------------------------------------
		//Obtencion del data reader de Sql
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto SqlDataReader que se puede utilizar para obtener mas datos.</returns>
		public override SqlDataReader GetSqlDataReader(string SqlString)
		{
			// Text commands skip SetCommandTimeout, which would ignore them anyway.
			using (SqlCommand objCommand = new SqlCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				// The reader is kept so CloseDataReader can close it. Unless the connection string
				// enables MARS, SqlClient allows one open reader per connection, so other commands
				// must wait until it is closed.
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				objDataReader = objCommand.ExecuteReader();
				return objDataReader;
			}
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo SqlCommand.</param>
		///<returns>Un objeto SqlDataReader que se puede utilizar para obtener mas datos.</returns>
		public override SqlDataReader GetSqlDataReader(SqlCommand Command)
		{
			Command.Connection = objConnection;
			// The timeout is applied after binding and before execution. It reads CommandType and
			// CommandText, which the caller must set beforehand.
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			objDataReader = Command.ExecuteReader();
			return objDataReader;
		}

		///<summary>Obtiene un XmlReader del commando System.Data.SqlClient.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(SqlCommand Command)
		{
			Command.Connection = objConnection;
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			objXMLReader = Command.ExecuteXmlReader();
			return objXMLReader;
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una SqlCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(SqlCommand Command)
		{
			Command.Connection = objConnection;
			SetCommandTimeout(ref Command);
			// The caller's command is changed in place: its Connection, its timeout and, inside a
			// transaction, its Transaction are overwritten.
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			return Command.ExecuteScalar();
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una SqlCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(SqlCommand Command)
		{
			Command.Connection = objConnection;
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			return Command.ExecuteNonQuery();
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.SqlClient</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(SqlCommand Command)
		{
			Command.Connection = objConnection;
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			// The adapter uses the command as its SelectCommand, so the connection, timeout and
			// transaction set above carry into Fill.
			SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(Command);
			DataTable dtbDataTable = new DataTable();
			objSqlDataAdapter.Fill(dtbDataTable);
			return dtbDataTable;
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.SqlClient</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(SqlCommand Command)
		{
			Command.Connection = objConnection;
			SetCommandTimeout(ref Command);
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(Command);
			DataSet dstDataSet = new DataSet();
			objSqlDataAdapter.Fill(dstDataSet);
			return dstDataSet;
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de la clase System.Data.OracleClient</summary>
		///<returns>La conexion.</returns>
		public override OracleConnection GetOracleConnection()
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use GetSqlConnection instead");
		}

		//--------------------------------------
		//Configuracion de los parametros de Oracle
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref OracleCommand Command)
		{
			// SQL Server timeouts come from application settings through the SqlCommand overload
			// only.
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		//-------------------------------------------
		//Obtencion del data reader de Oracle
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto OracleDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OracleDataReader GetOracleDataReader(string SqlString)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use GetSqlDataReader instead");
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo OracleCommand.</param>
		///<returns>Un objeto OracleDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OracleDataReader GetOracleDataReader(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use GetSqlDataReader instead");
		}

		//----------------------------------------------
		//Ejecucion de Oracle Commandos
		//----------------------------------------------

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OracleCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OracleCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.OracleClient</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.OracleClient</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Sql Server Database. Use SqlCommand instead");
		}

		///<summary>Obtiene un XmlReader del commando System.Data.OracleClient.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a SQL Server Database. Use SqlCommand instead");
		}
		#endregion
	}
}
