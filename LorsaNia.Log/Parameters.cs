/*
 * Reads and writes named settings in the AdminParameter table through a caller-supplied Data.Data,
 * opening the connection only when it was closed and, in that case only, closing it again in a
 * finally block. Values are spliced into the SQL text: strings pass through Quote, and application
 * ids are ints or are parsed to ints first. Each public method runs the same license check on its
 * caller's assembly that Logger runs.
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
using System.Collections;

namespace LorsaNia.Log
{
	public class Parameters
	{
		/// <summary>
		/// Matches on CodParameter alone, across every IDApplication. Convert.ToString turns a null
		/// or DBNull result into an empty string.
		/// </summary>
		public static string GetParameterValue( ref Data.Data objData, string CodParameter )
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool connected = objData.Connected;

			try
			{
				string strSQL = "SELECT ParameterValue FROM   AdminParameter " +
					"WHERE  CodParameter = '" + Quote(CodParameter) + "'";

				if (!connected)
				{
					objData.LogOn();
				}

				return Convert.ToString(objData.GetValue(strSQL));
			}
			finally
			{
				if (!connected) 
				{
					objData.LogOff();
				}
			}
		}

		public static void SetParameterValue( ref Data.Data objData, string CodParameter,
			string ParameterValue )
		{
			VerifyLicense(Assembly.GetCallingAssembly());
			// The overload called next runs the license check again, and there GetCallingAssembly
			// returns this library's own assembly, because Parameters itself is the caller.
			SetParameterValue(ref objData, CodParameter, ParameterValue, "NA");
		}

		/// <summary>
		/// IDApplication is a string in which "NA" means no application; any other value goes
		/// through int.Parse, which throws FormatException on non-numeric text before the
		/// connection is opened. Example: ("Limite", "a'b", "7") checks for WHERE CodParameter =
		/// 'Limite' AND IDApplication = 7, then updates or inserts ParameterValue 'a''b' for
		/// application 7.
		/// </summary>
		public static void SetParameterValue( ref Data.Data objData, string CodParameter,
			string ParameterValue, string IDApplication )
		{

			VerifyLicense(Assembly.GetCallingAssembly());

			bool connected = objData.Connected;
			
			try
			{
				string strSQL = "SELECT ParameterValue FROM AdminParameter " +
					"WHERE CodParameter = '" + Quote(CodParameter) + "'";

				if (IDApplication != "NA")
					strSQL = strSQL + " AND IDApplication = " + int.Parse(IDApplication);

				if (!connected)
				{
					objData.LogOn();
				}

				// With "NA" this check sees rows of any application, so if the code already exists
				// under some application, those rows are updated and no row with a NULL
				// IDApplication is inserted.
				if (objData.GetValue(strSQL) != null) { 
					// The update matches on CodParameter and, unless IDApplication is "NA", on
					// IDApplication too.
					strSQL = "UPDATE AdminParameter SET " + 
						"ParameterValue = '" + Quote(ParameterValue) + "'" + 
						"WHERE CodParameter = '" + Quote(CodParameter) +"'";
					if (IDApplication != "NA")
						strSQL = strSQL + " AND IDApplication = " + int.Parse(IDApplication);
					objData.ExecuteCommand(strSQL);					
				}
				else
				{
					strSQL = "INSERT INTO AdminParameter ( " +
						"CodParameter, ParameterValue, IDApplication) " +
						"VALUES( '" + Quote(CodParameter) + "', '" + Quote(ParameterValue) + "', ";

					// A row inserted with "NA" gets a NULL IDApplication, which the "IDApplication
					// = n" filter in GetParameters never matches.
					if (IDApplication != "NA")
						strSQL = strSQL + int.Parse(IDApplication) + ")";
					else
						strSQL = strSQL + "NULL)";
					
					objData.ExecuteCommand(strSQL);
				}

			}
			finally
			{
				if (!connected)
				{
					objData.LogOff();
				}
			}
		}


		public static Hashtable GetParameters( ref Data.Data objData, int IDApplication )
		{
			VerifyLicense(Assembly.GetCallingAssembly());

			bool connected = objData.Connected;
			try
			{

				string strSQL = "SELECT CodParameter, ParameterValue FROM	" + 
					"AdminParameter WHERE  IDApplication = " + IDApplication;

				Hashtable ht = new Hashtable();

				if (!connected)
				{
					objData.LogOn();
				}

				System.Data.DataTable dt = objData.GetDataTable(strSQL);

				foreach (System.Data.DataRow row in dt.Rows)
				{
					// Hashtable.Add throws ArgumentException if two rows share a CodParameter.
					// Keys and values are the raw column objects, so a NULL value is stored as
					// DBNull.Value.
					ht.Add(row["CodParameter"], row["ParameterValue"]);
				}

				return ht;
			}
			finally
			{
				if (!connected) 
				{
					objData.LogOff();
				}
			}
		}

		private static string Quote(string value)
		{
			// Doubles each single quote so the value stays one SQL string literal, e.g. a'b
			// becomes a''b. Null stays null and then concatenates as an empty literal ''.
			return value == null ? null : value.Replace("'", "''");
		}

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
