using System;
using System.Data;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Xml;

namespace LorsaNia.Data
{
	/// <summary> Clase que realiza operaciones contra una base de datos Oracle.</summary>
	internal sealed class DataOracle : DataBase
	{
		#region Propiedades/Atributos de objetos utilizados

		/// <summary> Conexion que se utiliza.</summary>
		private OracleConnection objConnection;
		/// <summary> Lector que se utiliza.</summary>
		private OracleDataReader objDataReader;
		/// <summary> Transaction que se esta ejecutando.</summary>
		private OracleTransaction objTransaction;

		#endregion

		#region Constructor/Destructor

		///<summary>Constructor de la clase.</summary>
		///<param name="ConnectionString">La conexion de la base de datos</param>
		///<param name="AppSettings">Coleccion de settings de la aplicacion.</param>
		public DataOracle(string ConnectionString, NameValueCollection AppSettings) : base(ConnectionString, AppSettings) {}

		#endregion

		#region Eventos

		///<summary>Cambio el estado de la conexion.</summary>
		///<param name="sender">La conexion que cambio de estado.</param>
		///<param name="e">Los argumentos del evento.</param>
		private void objConnection_StateChange(object sender, StateChangeEventArgs e)
		{
			// Any state other than Open, including Closed after LogOff or a broken connection,
			// clears blnConnected, so the transaction checks below stop attaching objTransaction.
			if (e.CurrentState == ConnectionState.Open)
			{
				blnConnected = true;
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

			// The handler is attached only when a new connection object is built, so repeated
			// LogOn calls on the same object never subscribe it twice.
			if (objConnection == null)
			{
				objConnection = new OracleConnection();
				objConnection.StateChange += new StateChangeEventHandler(objConnection_StateChange);
			}

			//Si no esa abierta la conexion, abrirla
			if (objConnection.State != ConnectionState.Open)
			{
				// The connection string is assigned only while the connection is not open, because
				// ADO.NET refuses to change it on an open connection.
				objConnection.ConnectionString = ConnectionString;
				objConnection.Open();
				// Set here as well as in the StateChange handler, so blnConnected is true as soon
				// as Open returns.
				blnConnected = true;
			}
		}

		///<summary>Cierra la conexion con la base de datos.</summary>
		public override void LogOff()
		{
			// When not connected this does nothing, so LogOff can be called more than once.
			if (blnConnected)
			{
				// Close raises StateChange, and Dispose then nulls objConnection, so the next
				// LogOn builds a fresh connection and subscribes the handler again.
				objConnection.Close();
				Dispose();
				blnConnected = false;
				// Any transaction left open went away with the connection, so the flag is cleared
				// to stop later commands from referring to it.
				blnInTransaction = false;
			}
		}

		///<summary>Inicia una transaccion en la bd.</summary>
		///<param name="transactionName">El nombre de la transaccion.</param>
		public override void BeginTransaction(string transactionName)
		{
			// Oracle transactions are never named here; callers must use the parameterless
			// overload.
			throw new Exception("Can't name a Oracle transaction");
		}

		///<summary>Inicia un transaccion en la bd.</summary>
		public override void BeginTransaction()
		{
			// A transaction needs an open connection; blnConnected reflects the last LogOn or
			// state change.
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
			// Requires a prior BeginTransaction, since objTransaction is not checked for null. The
			// transaction object stays in the field until Dispose or the next BeginTransaction
			// replaces it.
			objTransaction.Commit();
			// Once this is cleared, later commands run without objTransaction attached.
			blnInTransaction = false;
		}

		///<summary>Rechaza los cambios ejecutados en la bd dentro de la transaccion.</summary>
		public override void AbortTransaction()
		{
			objTransaction.Rollback();
			blnInTransaction = false;
		}

		///<summary>Cierra el Data Reader que se haya abierto.</summary>
		public override void CloseDataReader()
		{
			// Requires a reader opened by GetOracleDataReader; the field still holds the closed
			// reader afterwards.
			objDataReader.Close();
		}

		///<summary>Obtiene el valor de la columna de la consulta</summary>
		///<param name="SqlString">La cadena SQL a ejecutar.</param>
		///<returns>El valor obtenido del primer registro encontrado.</returns>
		public override object GetValue(string SqlString)
		{
			using (OracleCommand objCommand = new OracleCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				// The transaction is attached only while both flags hold, so commands after a
				// commit, a rollback or LogOff run on their own.
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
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
			using (OracleCommand objCommand = new OracleCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				return objCommand.ExecuteNonQuery();
			}
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="SqlString">La cadena de texto a ejecutar.</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(string SqlString)
		{
			using (OracleDataAdapter objOracleDataAdapter = new OracleDataAdapter(SqlString, objConnection))
			{
				DataTable dtbDataTable = new DataTable();
				if (blnInTransaction && blnConnected) objOracleDataAdapter.SelectCommand.Transaction = objTransaction;
				// If the connection is closed, Fill opens it and closes it again afterwards, which
				// raises StateChange both ways.
				objOracleDataAdapter.Fill(dtbDataTable);
				return dtbDataTable;
			}
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="SqlString">La cadena de texto a ejecutar.</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(string SqlString)
		{
			using (OracleDataAdapter objOracleDataAdapter = new OracleDataAdapter(SqlString, objConnection))
			{
				if (blnInTransaction && blnConnected) objOracleDataAdapter.SelectCommand.Transaction = objTransaction;
				DataSet dstDataSet = new DataSet();
				objOracleDataAdapter.Fill(dstDataSet);
				return dstDataSet;
			}
		}

		///<summary>Ejecuta un instruccion SQL en la base de datos.</summary>
		///<param name="SQLString">La instruccion SQL.</param>
		///<returns>Retorna un XmlReader con la informacion de la instruccion.</returns>
		public override XmlReader ExecuteXMLReader(string SQLString)
		{
			// XML readers come only from the SQL Server implementation.
			throw new Exception("This method is not supported by a Oracle Database.");
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de System.Data.OleDb.</summary>
		///<returns>La conexion.</returns>
		public override OleDbConnection GetOleDbConnection()
		{
			// The SQL Server and OleDb overloads from here on always throw; only the OracleClient
			// overloads further down do work.
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleConnection instead");
		}

		//--------------------------------------
		//Configuracion de los parametros de OleDb
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		//-------------------------------------------
		//Obtencion del data reader de OleDb
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto OleDbDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OleDbDataReader GetOleDbDataReader(string SqlString)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleDataReader instead");
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo OleDbCommand.</param>
		///<returns>Un objeto OleDbDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OleDbDataReader GetOleDbDataReader(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleDataReader instead");
		}

		//----------------------------------------------
		//Ejecucion de Ole DB Commandos
		//----------------------------------------------

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OleDbCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OleDbCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.OleDb</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.OleDb</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene un XmlReader desde un Commando Ole DB.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(OleDbCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database.");
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de la clase System.Data.SqlClient</summary>
		///<returns>La conexion.</returns>
		public override SqlConnection GetSqlConnection()
		{
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleConnection instead");
		}

		//--------------------------------------
		//Configuracion de los parametros de Sql
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		//-------------------------------------------
		//Obtencion del data reader de Sql
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto SqlDataReader que se puede utilizar para obtener mas datos.</returns>
		public override SqlDataReader GetSqlDataReader(string SqlString)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleDataReader instead");
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo SqlCommand.</param>
		///<returns>Un objeto SqlDataReader que se puede utilizar para obtener mas datos.</returns>
		public override SqlDataReader GetSqlDataReader(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use GetOracleDataReader instead");
		}

		//----------------------------------------------
		//Ejecucion de Sql Commandos
		//----------------------------------------------

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una SqlCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una SqlCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.SqlClient</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.SqlClient</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database. Use OracleCommand instead");
		}

		///<summary>Obtiene un XmlReader del commando System.Data.SqlClient.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(SqlCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database.");
		}

		//-------------------------------------
		//Obtencion del connection
		//-------------------------------------

		///<summary>Obtiene el objeto connection de la clase System.Data.OracleClient</summary>
		///<returns>La conexion.</returns>
		public override OracleConnection GetOracleConnection()
		{
			// Null before LogOn and again after LogOff or Dispose.
			return objConnection;
		}

		//--------------------------------------
		//Configuracion de los parametros de Oracle
		//--------------------------------------

		///<summary>Obtiene el tiemout desde el appsettings y le cambia el valor al commando recibido.</summary>
		///<param name="Command">El commando a cambiarle el timeout.</param>
		public override void SetCommandTimeout(ref OracleCommand Command)
		{
			// Oracle commands keep their own CommandTimeout; the timeouts from application
			// settings apply only to SQL Server commands.
			throw new Exception("This method is not supported by a Oracle Database.");
		}

		//-------------------------------------------
		//Obtencion del data reader de Oracle
		//-------------------------------------------

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="SqlString">La cedena SQL a la base de datos.</param>
		///<returns>Un objeto OracleDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OracleDataReader GetOracleDataReader(string SqlString)
		{
			using (OracleCommand objCommand = new OracleCommand())
			{
				objCommand.CommandText = SqlString;
				objCommand.Connection = objConnection;
				objCommand.CommandType = CommandType.Text;
				if (blnInTransaction && blnConnected) objCommand.Transaction = objTransaction;
				// The reader is kept in objDataReader so CloseDataReader can close it later.
				objDataReader = objCommand.ExecuteReader();
				return objDataReader;
			}
		}

		///<summary>Regresa un lector de la cedena SQL a la base de datos.</summary>
		///<param name="Command">El commando completo OracleCommand.</param>
		///<returns>Un objeto OracleDataReader que se puede utilizar para obtener mas datos.</returns>
		public override OracleDataReader GetOracleDataReader(OracleCommand Command)
		{
			// The caller's command is rebound to this object's connection, replacing any
			// connection it carried.
			Command.Connection = objConnection;
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			objDataReader = Command.ExecuteReader();
			return objDataReader;
		}

		///<summary>Obtiene un XmlReader del commando System.Data.OracleClient.</summary>
		///<param name="Command">El comando completo.</param>
		///<returns>El XmlReader que se obtiene desde el comando.</returns>
		public override XmlReader ExecuteXMLReader(OracleCommand Command)
		{
			throw new Exception("This method is not supported by a Oracle Database.");
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OracleCommand con los parametros cargados.</param>
		///<returns>Columna devuelta por la BD o vacio.</returns>
		public override object GetValue(OracleCommand Command)
		{
			Command.Connection = objConnection;
			// The caller's command is changed in place: its Connection and, inside a transaction,
			// its Transaction are overwritten.
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			return Command.ExecuteScalar();
		}

		///<summary>Ejecuta un commando ya con sus parametros.</summary>
		///<param name="Command">Una OracleCommand con los parametros cargados.</param>
		///<returns>El numero de registros afectados.</returns>
		public override int ExecuteCommand(OracleCommand Command)
		{
			Command.Connection = objConnection;
			if(blnInTransaction && blnConnected) Command.Transaction = objTransaction;
			return Command.ExecuteNonQuery();
		}

		///<summary>Obtiene la informacion de la bd en un DataTable.</summary>
		///<param name="Command">Un comando de System.Data.OracleClient</param>
		///<returns>El datatable con la informacion.</returns>
		public override DataTable GetDataTable(OracleCommand Command)
		{
			Command.Connection = objConnection;
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;

			// The adapter uses the command as its SelectCommand, so the connection and transaction
			// set above carry into Fill.
			OracleDataAdapter objOracleDataAdapter = new OracleDataAdapter(Command);
			DataTable dtbDataTable = new DataTable();
			objOracleDataAdapter.Fill(dtbDataTable);
			return dtbDataTable;
		}

		///<summary>Obtiene la informacion de la bd en un DataSet.</summary>
		///<param name="Command">Un comando de System.Data.OracleClient</param>
		///<returns>El dataset con la informacion.</returns>
		public override DataSet GetDataSet(OracleCommand Command)
		{
			Command.Connection = objConnection;
			if (blnInTransaction && blnConnected) Command.Transaction = objTransaction;

			OracleDataAdapter objOracleDataAdapter = new OracleDataAdapter(Command);
			DataSet dstDataSet = new DataSet();
			objOracleDataAdapter.Fill(dstDataSet);
			return dstDataSet;
		}

		#endregion
	}
}
