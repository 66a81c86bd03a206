/*
 * Writes audit rows to the AdminLog table through a caller-supplied Data.Data object: session
 * starts and ends, errors, information notes and entries of any type code. Each public method
 * first checks that the calling assembly carries a license resource, then opens the connection
 * only if it was closed and closes it again only in that case, so a caller that already holds an
 * open connection keeps it. Every insert resolves IDLogType by selecting from AdminLogType by its
 * code, so an unknown code inserts nothing and raises no error. Login returns the new row id for
 * LogOff to complete later. When the database write fails, the LogError overloads write to a local
 * text file instead of rethrowing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using LorsaNia.Data;
using LorsaNia.Security;
using LorsaNia.User;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace LorsaNia.Log
{
	public class Logger
	{
		/// <summary>
		/// Opens a "LOG" entry with DataInicio set to server time and returns its IDLog; pass that
		/// id to LogOff to fill DataFim. Null strings are stored as database NULLs, but user must
		/// not be null because its fields are read directly.
		/// </summary>
		public static long Login( ref Data.Data data, User.User user, 
			int idApplication,
			string WindowsLogin, string MachineName,
			string browser, string ip, string osVersion, string observacoes)
		{
			// GetCallingAssembly yields the assembly of the method that called Login, so each
			// application using Logger must embed its own license resource; a failed check throws
			// before the connection or transaction is touched.
			VerifyLicense(Assembly.GetCallingAssembly());
			
			// Connection and transaction states are captured before either is changed, so the
			// method undoes only what it started itself: a caller's open connection and
			// transaction stay open for the caller to commit or roll back.
			bool Connected = data.Connected;
			bool HasTransaction =  data.InTransaction;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				if (!HasTransaction)
				{
					data.BeginTransaction();
				}

				// XACT_ABORT makes a runtime error in the batch roll back the whole transaction,
				// not just the failing statement. IDLogType comes from AdminLogType through INSERT
				// ... SELECT, so if no row has CodLogType 'LOG', nothing is inserted, no error is
				// raised and the id returned is 0.
				string sql = "SET XACT_ABORT ON " + 
					"INSERT INTO AdminLog ( " + 
					"IDLogType, DataInicio, " +
					"IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
					"LoginWindows, MachineName, OSVersion, Browser, IP, " + 
					"Observacoes ) SELECT IDLogType, GETDATE(), " +
					"@IDApplication, @IDEmpresa, @IDFilial, @IDAccount, " + 
					"@LoginWindows, @MachineName, @OSVersion, @Browser, @IP, @Observacoes " + 
					"FROM AdminLogType WHERE CodLogType = @CodLogType " +
					"SELECT ISNULL(SCOPE_IDENTITY(), 0)";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
				cmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = user.IDEmpresa;
				cmd.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = user.IDFilial;
				cmd.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = user.IDUser;
				cmd.Parameters.Add("@LoginWindows", System.Data.SqlDbType.NVarChar).Value = (object)WindowsLogin ?? DBNull.Value;
				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = (object)MachineName ?? DBNull.Value;
				cmd.Parameters.Add("@OSVersion", System.Data.SqlDbType.NVarChar).Value = (object)osVersion ?? DBNull.Value;
				cmd.Parameters.Add("@Browser", System.Data.SqlDbType.NVarChar).Value = (object)browser ?? DBNull.Value;
				cmd.Parameters.Add("@IP", System.Data.SqlDbType.NVarChar).Value = (object)ip ?? DBNull.Value;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = (object)observacoes ?? DBNull.Value;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = "LOG";

				// The id of the row this batch inserted, whatever other sessions insert meanwhile.
				// It is returned as the session id that LogOff takes.
				long id = Convert.ToInt64(data.GetValue(cmd));

				// Only a transaction begun by this call is committed here; inside a caller's
				// transaction the row becomes durable only when the caller commits.
				if (!HasTransaction)
				{
					data.CommitTransaction();
				}

				if (!Connected)
				{
					data.LogOff();
				}
				
				return id;
			}
			catch (Exception ex)
			{
				// The transaction is rolled back before the connection is closed below, so it ends
				// on the connection it ran on. A caller's transaction is left alone here, although
				// XACT_ABORT may already have made SQL Server roll it back after a runtime error.
				if (!HasTransaction)
				{
					data.AbortTransaction();
				}

				if (!Connected) 
				{
					data.LogOff();
				}

				throw ex;
			}
		}

		/// <summary>
		/// Closes a session entry made by Login by setting DataFim to server time and appending a
		/// space and the new note to Observacoes of the row whose IDLog is idLog. An id that
		/// matches no row updates nothing and raises no error. Unlike Login it neither begins nor
		/// commits a transaction, so it runs inside whatever transaction the caller has open.
		/// </summary>
		public static void LogOff(ref Data.Data data, long idLog, string observacoes)
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql = "UPDATE AdminLog " +
							 "SET DataFim = GETDATE(), " +
							 "Observacoes = Observacoes + ' ' + @Observacoes " +
							 "WHERE IDLog = @IDLog ";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NVarChar).Value = (object)observacoes ?? DBNull.Value;
				cmd.Parameters.Add("@IDLog", System.Data.SqlDbType.BigInt).Value = idLog;

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				throw ex;
			}
		}

		/// <summary>
		/// Records an "ERRO" entry with DataInicio and DataFim both set to now, copying the
		/// exception's StackTrace, Message and Source. A failure inside the try is not rethrown; it
		/// is written to the local file instead. A failed license check still throws, since it runs
		/// before the try.
		/// </summary>
		public static void LogError( ref Data.Data data, User.User user, Exception exception, int idApplication,
			string MachineName, string observacoes ) 
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql = "INSERT INTO AdminLog ( " + 
							 "IDLogType, DataInicio, DataFim, " +
							 "IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
							 "MachineName, Observacoes, StackTrace, Message, Source ) " +
							 "SELECT IDLogType, GETDATE(), GETDATE(), " +
							 "@IDApplication, @IDEmpresa, @IDFilial, @IDAccount, " + 
							 "@MachineName, @Observacoes, @StackTrace, @Message, @Source " +
							 "FROM AdminLogType WHERE CodLogType = @CodLogType ";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
				cmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = user.IDEmpresa;
				cmd.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = user.IDFilial;
				cmd.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = user.IDUser;
				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = MachineName;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = observacoes;
				cmd.Parameters.Add("@StackTrace", System.Data.SqlDbType.NText).Value = exception.StackTrace;
				cmd.Parameters.Add("@Message", System.Data.SqlDbType.NVarChar).Value = exception.Message;
				cmd.Parameters.Add("@Source", System.Data.SqlDbType.NVarChar).Value = exception.Source;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = "ERRO";

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				// The database failure is written first and the logged exception second, so the
				// file shows both why the write to AdminLog failed and what was meant to be
				// logged.
				LogErrorLocaly(user, ex, idApplication, observacoes); 
				LogErrorLocaly(user, exception, idApplication, observacoes); 
			}
		}

		/// <summary>
		/// Same as the overload that takes a User, but IDEmpresa, IDFilial and IDAccount are left
		/// out of the insert, and the local fallback writes no user fields.
		/// </summary>
		public static void LogError( ref Data.Data data, Exception exception, int idApplication,
			string MachineName, string observacoes ) 
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql = "INSERT INTO AdminLog ( " + 
					"IDLogType, DataInicio, DataFim, " +
					"IDApplication, " + 
					"MachineName, Observacoes, StackTrace, Message, Source ) " +
					"SELECT IDLogType, GETDATE(), GETDATE(), " +
					"@IDApplication, " + 
					"@MachineName, @Observacoes, @StackTrace, @Message, @Source " +
					"FROM AdminLogType WHERE CodLogType = @CodLogType ";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = MachineName;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = observacoes;
				cmd.Parameters.Add("@StackTrace", System.Data.SqlDbType.NText).Value = exception.StackTrace;
				cmd.Parameters.Add("@Message", System.Data.SqlDbType.NVarChar).Value = exception.Message;
				cmd.Parameters.Add("@Source", System.Data.SqlDbType.NVarChar).Value = exception.Source;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = "ERRO";

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				LogErrorLocaly(null, ex, idApplication, observacoes); 
				LogErrorLocaly(null, exception, idApplication, observacoes); 
			}
		}

		/// <summary>
		/// Takes the company, branch and account ids as plain ints rather than from a User. Its
		/// local fallback still passes null as user, so those ids do not appear in the file.
		/// </summary>
		public static void LogError( ref Data.Data data, int IDEmpresa, int IDFilial, int IDUser, 
			Exception exception, int idApplication,
			string MachineName, string observacoes ) 
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql = "INSERT INTO AdminLog ( " + 
					"IDLogType, DataInicio, DataFim, " +
					"IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
					"MachineName, Observacoes, StackTrace, Message, Source ) " +
					"SELECT IDLogType, GETDATE(), GETDATE(), " +
					"@IDApplication, @IDEmpresa, @IDFilial, @IDAccount, " + 
					"@MachineName, @Observacoes, @StackTrace, @Message, @Source " +
					"FROM AdminLogType WHERE CodLogType = @CodLogType ";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
				cmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = IDEmpresa;
				cmd.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = IDFilial;
				cmd.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = IDUser;
				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = MachineName;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = observacoes;
				cmd.Parameters.Add("@StackTrace", System.Data.SqlDbType.NText).Value = exception.StackTrace;
				cmd.Parameters.Add("@Message", System.Data.SqlDbType.NVarChar).Value = exception.Message;
				cmd.Parameters.Add("@Source", System.Data.SqlDbType.NVarChar).Value = exception.Source;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = "ERRO";

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				LogErrorLocaly(null, ex, idApplication, observacoes); 
				LogErrorLocaly(null, exception, idApplication, observacoes); 
			}
		}
			
		/// <summary>
		/// Appends to LorsaNia.Log.txt, a relative path resolved against the process's current
		/// directory. Any failure while writing is swallowed after an attempt to close the file. A
		/// failure to open the file is not caught here and reaches the caller. Since only Logger
		/// calls this, the license is checked against this library's own assembly.
		/// </summary>
		private static void LogErrorLocaly( object user, Exception ex, int idApplication, string observacoes )
		{
			VerifyLicense(Assembly.GetCallingAssembly());
			StreamWriter file = new System.IO.StreamWriter("LorsaNia.Log.txt", true);

			try
			{
				file.WriteLine("");
				file.WriteLine("[Data: " + DateTime.Now + "]");
				file.WriteLine("IDApplication: " + idApplication);

				// user is typed as object and cast here; a non-null value that is not a User.User
				// throws InvalidCastException, which the catch below swallows, leaving the lines
				// already written in the file.
				if (user != null)
				{
					file.WriteLine("IDEmpresa: " + ((User.User)user).IDEmpresa);
					file.WriteLine("IDFilial: " + ((User.User)user).IDFilial);
					file.WriteLine("IDAccount: " + ((User.User)user).IDUser);
				}

				file.WriteLine("Source: " + ex.Source);
				file.WriteLine("Message: " + ex.Message);
				
				file.WriteLine("StackTrace: " + ex.StackTrace);
				file.WriteLine("Observacoes: " + observacoes);
				
				// Closing inside the try flushes the buffered text to disk; after a write failure
				// the catch closes the file instead, and any failure while closing is ignored too.
				file.Close();
			}
			catch
			{
				try
				{
					file.Close();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes an "INF" entry with both timestamps set to now. Unlike LogError, a failure is
		/// rethrown after the connection is returned to the state it had on entry.
		/// </summary>
		public static void LogInformation( ref Data.Data data, User.User user, int idApplication,
			string MachineName, string observacoes ) 
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql = "INSERT INTO AdminLog ( " + 
					"IDLogType, DataInicio, DataFim, " +
					"IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
					"MachineName, Observacoes " + 
					") SELECT IDLogType, GETDATE(), GETDATE(), " +
					"@IDApplication, @IDEmpresa, @IDFilial, @IDAccount, " + 
					"@MachineName, @Observacoes " +
					"FROM AdminLogType WHERE CodLogType = @CodLogType ";
				
				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;
				cmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = user.IDEmpresa;
				cmd.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = user.IDFilial;
				cmd.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = user.IDUser;
				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = MachineName;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = observacoes;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = "INF";

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				throw ex;
			}
		}

		/// <summary>
		/// Writes an entry of any type code. A null user turns the company, branch and account
		/// columns into SQL NULL literals, and their parameters are then never added. Null
		/// MachineName, observacoes and CodLogType become empty strings, and an empty or unknown
		/// code matches no AdminLogType row, so nothing is inserted and no error is raised.
		/// </summary>
		public static void LogGenerico( ref Data.Data data, User.User user, int idApplication,
			string MachineName, string observacoes, string CodLogType) 
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool Connected = data.Connected;

			try
			{
				if (!Connected)
				{
					data.LogOn();
				}

				string sql;

				if(user == null)
					sql =   "INSERT INTO AdminLog ( " + 
						"IDLogType, DataInicio, DataFim, " +
						"IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
						"MachineName, Observacoes " + 
						") SELECT IDLogType, GETDATE(), GETDATE(), " +
						"@IDApplication, " + 
						"NULL, NULL, NULL, " +
						"@MachineName, @Observacoes ";
				else
					sql =   "INSERT INTO AdminLog ( " + 
						"IDLogType, DataInicio, DataFim, " +
						"IDApplication, IDEmpresa, IDFilial, IDAccount, " + 
						"MachineName, Observacoes " + 
						") SELECT IDLogType, GETDATE(), GETDATE(), " +
						"@IDApplication, " + 
						"@IDEmpresa, @IDFilial, @IDAccount, " +
						"@MachineName, @Observacoes ";
				
				// Both branches end at the select list, so this one FROM clause completes either
				// statement.
				sql += "FROM AdminLogType WHERE CodLogType = @CodLogType";

				SqlCommand cmd = new SqlCommand(sql);

				cmd.Parameters.Add("@IDApplication", System.Data.SqlDbType.Int).Value = idApplication;

				if (user != null)
				{
					cmd.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = user.IDEmpresa;
					cmd.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = user.IDFilial;
					cmd.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = user.IDUser;
				}

				cmd.Parameters.Add("@MachineName", System.Data.SqlDbType.NVarChar).Value = MachineName ?? string.Empty;
				cmd.Parameters.Add("@Observacoes", System.Data.SqlDbType.NText).Value = observacoes ?? string.Empty;
				cmd.Parameters.Add("@CodLogType", System.Data.SqlDbType.NVarChar).Value = CodLogType ?? string.Empty;

				data.ExecuteCommand(cmd);

				if (!Connected)
				{
					data.LogOff();
				}
			}
			catch (Exception ex)
			{
				if (!Connected) 
				{
					data.LogOff();
				}

				throw ex;
			}
		}

		/// <summary>
		/// Logs with no user attached; this is the same as passing null as user to the overload
		/// above.
		/// </summary>
		public static void LogGenerico( ref Data.Data data, int idApplication,
			string MachineName, string observacoes, string CodLogType )
		{
			LogGenerico(ref data, null, idApplication, MachineName, observacoes, CodLogType);
		}

		/// <summary>
		/// The given assembly must embed a manifest resource named "&lt;assembly
		/// name&gt;.lorsania.lic", e.g. "MyApp.lorsania.lic" for an assembly named MyApp. Its full
		/// text must equal what Crypt.EncryptTripleDES returns for a string built from that name,
		/// or InvalidOperationException is thrown. ReadToEnd keeps trailing newlines, so they count
		/// in the comparison.
		/// </summary>
		private static void VerifyLicense(Assembly assembly)
		{
			System.IO.Stream st = assembly.GetManifestResourceStream(assembly.GetName().Name+".lorsania.lic");

			string encrypted = "";

			if (st != null)
			{
				System.IO.StreamReader source = new System.IO.StreamReader(st); 

				encrypted = source.ReadToEnd();

				source.Close();
				st.Close();
			}

			if (encrypted != Crypt.EncryptTripleDES("lorsania security"+assembly.GetName().Name+"licence app"))
			{
				throw new InvalidOperationException("Uso não autorizado dos componentes");
			}
		}
	}
}
