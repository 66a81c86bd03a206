/*
 * Each static method here runs one stored procedure through the caller's Data object, with the
 * procedure named after the method. It builds a SqlCommand, binds typed parameters from its
 * arguments, then runs it: ExecuteCommand for writes, GetDataTable for most reads and GetDataSet
 * for one. Each method records whether data was already connected. Only when it was not does the
 * method call LogOn before running and LogOff in its finally block, so a caller that opens the
 * connection once can chain several calls without any of them closing it. Exceptions are rethrown
 * after the finally block runs. InsertDocClassificacao is the only method that reads a value back
 * from the procedure.
 */
using System;
using System.Data;
using LorsaNia.Data;

namespace LorsaNia.Administration.Library
{
	using Data = LorsaNia.Data.Data;

	/// <summary>
	/// Has no fields or instance members, so calls share nothing except the Data object the caller
	/// passes in.
	/// </summary>
	public class GestaoDocumental
	{
		/// <summary>
		/// Sends the type name as VarChar(50); SqlClient cuts a longer input string to the declared
		/// size rather than rejecting it.
		/// </summary>
		public static void InsertDocTipo(ref Data data, string tipo)
		{
			// Captured before the try so the finally block knows whether this call owns the
			// connection; a connection the caller opened is still open on return.
			bool connected = data.Connected;

			try
			{ 
				// The command is built with only a procedure name and no connection of its own; it
				// runs solely through data.
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertDocTipo");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@Tipo",  System.Data.SqlDbType.VarChar, 50).Value  = tipo;
				
				// LogOn happens inside the try, after the parameters are bound, so a failure while
				// binding or logging on still passes through the finally block.
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// Runs on success, on return and on exception, and undoes only a LogOn made by
				// this same call.
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Sends the new name together with the key of the type to change.
		/// </summary>
		public static void UpdateDocTipo(ref Data data, string tipo, int idTipo)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateDocTipo");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@Tipo",  System.Data.SqlDbType.VarChar, 50).Value  = tipo;
				cmdInsert.Parameters.Add("@IDTipo", System.Data.SqlDbType.Int).Value = idTipo;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Only the key is sent; what else the procedure removes is decided on the server.
		/// </summary>
		public static void DeleteDocTipo(ref Data data, int idTipo)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteDocTipo");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDTipo", System.Data.SqlDbType.Int).Value = idTipo;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// No parameters are bound, so any filtering is done by the procedure itself.
		/// </summary>
		public static DataTable SelectDocTipo(ref Data data)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectDocTipo");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				if(!connected)
					data.LogOn();

				// The table is fetched before the finally block logs off, so the result is
				// complete while the connection is still open.
				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Works like InsertDocTipo, but for a despacho type with its own VarChar(50) name.
		/// </summary>
		public static void InsertTipoDespacho(ref Data data, string TipoDespacho)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertTipoDespacho");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@TipoDespacho",  System.Data.SqlDbType.VarChar, 50).Value  = TipoDespacho;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Sends the new name and the key of the row, as UpdateDocTipo does for document types.
		/// </summary>
		public static void UpdateTipoDespacho(ref Data data, string TipoDespacho, int idTipoDespacho)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateTipoDespacho");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@TipoDespacho",  System.Data.SqlDbType.VarChar, 50).Value  = TipoDespacho;
				cmdInsert.Parameters.Add("@IDTipoDespacho", System.Data.SqlDbType.Int).Value = idTipoDespacho;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// The integer key is the only value sent.
		/// </summary>
		public static void DeleteTipoDespacho(ref Data data, int idTipoDespacho)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteTipoDespacho");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDTipoDespacho", System.Data.SqlDbType.Int).Value = idTipoDespacho;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Unfiltered read of every row the procedure chooses to return.
		/// </summary>
		public static DataTable SelectTipoDespacho(ref Data data)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectTipoDespacho");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Creates a classification under a company, workflow type and parent, and returns the
		/// procedure's RETURN status as the new id.
		/// </summary>
		public static int InsertDocClassificacao(ref Data data, string classificacao, int idempresa, int tipoworkflow, int idparent)
		{
			// The -1 is never returned: every path that skips the read of Return_Value ends in a
			// rethrown exception, so a caller gets either the procedure's value or an exception.
			int id = -1;

			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertDocClassificacao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				// Classification text is VarChar(200), larger than the 50 used for the other names
				// in this class.
				cmdInsert.Parameters.Add("@Classificacao",  System.Data.SqlDbType.VarChar, 200).Value  = classificacao;
				cmdInsert.Parameters.Add("@IdEmpresa",  System.Data.SqlDbType.Int).Value  = idempresa;
				cmdInsert.Parameters.Add("@TipoWorkFlow",  System.Data.SqlDbType.Int).Value  = tipoworkflow;
				cmdInsert.Parameters.Add("@IdParent",  System.Data.SqlDbType.Int).Value  = idparent;
				

				// A parameter with direction ReturnValue is not sent to the server; it receives
				// the procedure's RETURN status, and its name is only a lookup key within this
				// command.
				cmdInsert.Parameters.Add("Return_Value", System.Data.SqlDbType.Int);
				cmdInsert.Parameters["Return_Value"].Direction = System.Data.ParameterDirection.ReturnValue;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
				// Read only after execution, because return-value parameters are filled in when
				// the command completes.
				id = (int)cmdInsert.Parameters["Return_Value"].Value;
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}

			return id;
		}


		/// <summary>
		/// Changes only the text; the company, workflow type and parent set at insert time cannot
		/// be changed through this method.
		/// </summary>
		public static void UpdateDocClassificacao(ref Data data, string classificacao, int idclassificacao)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateDocClassificacao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@Classificacao",  System.Data.SqlDbType.VarChar, 200).Value  = classificacao;
				cmdInsert.Parameters.Add("@IdClassificacao", System.Data.SqlDbType.Int).Value = idclassificacao;
				

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Removes a classification by its key alone.
		/// </summary>
		public static void DeleteDocClassificacao(ref Data data, int idclassificacao)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteDocClassificacao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IdClassificacao", System.Data.SqlDbType.Int).Value = idclassificacao;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// No company or parent filter is bound, so the procedure decides which classifications
		/// come back.
		/// </summary>
		public static DataTable SelectDocClassificacao(ref Data data)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectDocClassificacao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Links idaccount to idclassificacao within idfilial; all three keys are sent as Int.
		/// </summary>
		public static void InsertClassificacaoAccount(ref Data data, int idclassificacao, int idaccount, int idfilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertClassificacaoAccount");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDClassificacao", System.Data.SqlDbType.Int).Value  = idclassificacao;
				cmdInsert.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value  = idaccount;
				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value  = idfilial;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// No account id is sent, so the procedure gets only the classification and filial to pick
		/// rows by.
		/// </summary>
		public static void DeleteClassificacaoAccount(ref Data data, int idclassificacao,int idfilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteClassificacaoAccount");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDClassificacao", System.Data.SqlDbType.Int).Value = idclassificacao;

				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value  = idfilial;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Reads rows for one classification within one filial.
		/// </summary>
		public static DataTable SelectClassificacaoUtilizador(ref Data data, int idfilial, int idclassificacao)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectClassificacaoUtilizador");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value  = idfilial;
				cmdInsert.Parameters.Add("@IDClassificacao", System.Data.SqlDbType.Int).Value  = idclassificacao;		

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Sigla is declared as VarChar(10), so SqlClient cuts a longer input string to 10
		/// characters.
		/// </summary>
		public static void InsertServico(ref Data data, string servico, int idFilial, string sigla, int idParent)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;


				cmdInsert.Parameters.Add("@Servico", System.Data.SqlDbType.VarChar, 50).Value = servico;
				cmdInsert.Parameters.Add("@IDFilial",  System.Data.SqlDbType.Int).Value  = idFilial;
				cmdInsert.Parameters.Add("@Sigla",  System.Data.SqlDbType.VarChar, 10).Value  = sigla;
				cmdInsert.Parameters.Add("@IDParent",  System.Data.SqlDbType.Int).Value  = idParent;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Every field is sent together with the key, so a caller must pass current values for any
		/// fields it does not mean to change.
		/// </summary>
		public static void UpdateServico(ref Data data, string servico, int idFilial, string sigla, int idParent, int idServico)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;


				cmdInsert.Parameters.Add("@Servico", System.Data.SqlDbType.VarChar, 50).Value = servico;
				
				cmdInsert.Parameters.Add("@IDFilial",  System.Data.SqlDbType.Int).Value  = idFilial;
				cmdInsert.Parameters.Add("@Sigla",  System.Data.SqlDbType.VarChar, 10).Value  = sigla;
				cmdInsert.Parameters.Add("@IDParent",  System.Data.SqlDbType.Int).Value  = idParent;
				
// The key is bound last. Because the procedure is called by name, the position of a parameter does
// not matter.
cmdInsert.Parameters.Add("@IDServico",  System.Data.SqlDbType.Int).Value  = idServico;
				
				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// The service key is the only value sent.
		/// </summary>
		public static void DeleteServico(ref Data data, int idServico)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDServico", System.Data.SqlDbType.Int).Value = idServico;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		public static DataTable SelectServico(ref Data data, object idFilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
				
				if(idFilial is System.Int32)
					cmdInsert.Parameters.Add("@IDFilial",  System.Data.SqlDbType.Int).Value  = idFilial;				

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Reads users for one company and filial; the two Add calls are in the reverse order of
		/// the arguments, which does not matter because binding is by name.
		/// </summary>
		public static DataTable SelectUtilizadoresDisponiveis(ref Data data, int idEmpresa, int idFilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectUtilizadoresDisponiveis");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDFilial",  System.Data.SqlDbType.Int).Value  = idFilial;
				cmdInsert.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Returns the whole DataSet, so every result set the procedure yields reaches the caller,
		/// unlike the other reads in this class, which return a DataTable.
		/// </summary>
		public static DataSet SelectUtilizadoresHierarquiaServico(ref Data data, int idServico)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectUtilizadoresHierarquiaServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDServico", System.Data.SqlDbType.Int).Value = idServico;

				if(!connected)
					data.LogOn();

				return data.GetDataSet(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}
		
		/// <summary>
		/// Places an account at a level of a service hierarchy; primeiroEncaminhamento is sent as
		/// TinyInt, so it is limited to the byte range 0 to 255.
		/// </summary>
		public static void InsertUtilizadorHierarquiaServico(ref Data data, int idServico, int nivel, int idAccount, byte primeiroEncaminhamento)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertUtilizadorHierarquiaServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDServico", System.Data.SqlDbType.Int).Value = idServico;
				cmdInsert.Parameters.Add("@Nivel", System.Data.SqlDbType.Int).Value = nivel;
				cmdInsert.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = idAccount;
				cmdInsert.Parameters.Add("@PrimeiroEncaminhamento", System.Data.SqlDbType.TinyInt).Value = primeiroEncaminhamento;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Keyed by account only, with no service id, so the procedure receives nothing to narrow
		/// the delete to one service.
		/// </summary>
		public static void DeleteUtilizadorHierarquiaServico(ref Data data, int idAccount)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteUtilizadorHierarquiaServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = idAccount;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Also keyed by account alone: the level and flag change without any service id being
		/// passed.
		/// </summary>
		public static void UpdateUtilizadorHierarquiaServico(ref Data data, int nivel, int idAccount, byte primeiroEncaminhamento)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateUtilizadorHierarquiaServico");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
				cmdInsert.Parameters.Add("@Nivel", System.Data.SqlDbType.Int).Value = nivel;
				cmdInsert.Parameters.Add("@IDAccount", System.Data.SqlDbType.Int).Value = idAccount;
				cmdInsert.Parameters.Add("@PrimeiroEncaminhamento", System.Data.SqlDbType.TinyInt).Value = primeiroEncaminhamento;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Reads rules for one company and filial, with parameters bound by name.
		/// </summary>
		public static DataTable SelectUtilizadoresRegrasEnvio(ref Data data, int idEmpresa, int idFilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectUtilizadoresRegrasEnvio");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = idFilial;
				cmdInsert.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Like SelectUtilizadoresRegrasEnvio, but it also passes the sending account idEmissor.
		/// </summary>
		public static DataTable SelectUtilizadoresAtribuirRegrasEnvio(ref Data data, int idEmpresa, int idFilial, int idEmissor)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectUtilizadoresAtribuirRegrasEnvio");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = idFilial;
				cmdInsert.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
				cmdInsert.Parameters.Add("@IDEmissor", System.Data.SqlDbType.Int).Value = idEmissor;

				if(!connected)
					data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// The pair idEmissor and idReceptor identifies the rule. The two byte flags are sent as
		/// TinyInt, and they are added in a different order from the signature, which is harmless
		/// because the procedure binds them by name.
		/// </summary>
		public static void UpdateRegrasEnvio(ref Data data, int idEmissor, int idReceptor, byte primeiro, byte encaminhamento)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("UpdateRegrasEnvio");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
				cmdInsert.Parameters.Add("@IDEmissor", System.Data.SqlDbType.Int).Value = idEmissor;

				cmdInsert.Parameters.Add("@IDReceptor", System.Data.SqlDbType.Int).Value = idReceptor;
				cmdInsert.Parameters.Add("@Encaminhamento", System.Data.SqlDbType.TinyInt).Value = encaminhamento;
				cmdInsert.Parameters.Add("@Primeiro", System.Data.SqlDbType.TinyInt).Value = primeiro;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Reads numbering series for one company and filial.
		/// </summary>
		public static DataTable SelectSeriesNumeracao(ref Data data, int idEmpresa, int idFilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("SelectSeriesNumeracao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = idFilial;
				cmdInsert.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;

				if(!connected) data.LogOn();

				return data.GetDataTable(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		/// <summary>
		/// Removes one numbering series by its key.
		/// </summary>
		public static void DeleteSerieNumeracao(ref Data data, int idSerieNumeracao)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("DeleteSerieNumeracao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
				
				cmdInsert.Parameters.Add("@IDSerieNumeracao", System.Data.SqlDbType.Int).Value = idSerieNumeracao;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}

		public static void InsertSerieNumeracao(ref Data data, string serie, int ano, int valor, string descricao, int tipoSerie, string parametro1, string separador1, string parametro2, string separador2, string parametro3, object idServico, int idEmpresa, int idFilial)
		{
			bool connected = data.Connected;

			try
			{ 
				System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("InsertSerieNumeracao");

				cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;

				cmdInsert.Parameters.Add("@Serie", System.Data.SqlDbType.VarChar, 50).Value = serie;
				cmdInsert.Parameters.Add("@Ano", System.Data.SqlDbType.Int).Value = ano;
				cmdInsert.Parameters.Add("@Valor", System.Data.SqlDbType.Int).Value = valor;
				cmdInsert.Parameters.Add("@Descricao", System.Data.SqlDbType.VarChar, 50).Value = descricao;
				cmdInsert.Parameters.Add("@tipoSerie", System.Data.SqlDbType.Int).Value = tipoSerie;

				cmdInsert.Parameters.Add("@Parametro1", System.Data.SqlDbType.VarChar, 20).Value = parametro1;
				cmdInsert.Parameters.Add("@Separador1", System.Data.SqlDbType.VarChar, 10).Value = separador1;
				cmdInsert.Parameters.Add("@Parametro2", System.Data.SqlDbType.VarChar, 20).Value = parametro2;
				cmdInsert.Parameters.Add("@Separador2", System.Data.SqlDbType.VarChar, 10).Value = separador2;
				cmdInsert.Parameters.Add("@Parametro3", System.Data.SqlDbType.VarChar, 20).Value = parametro3;
				
				if(idServico is int)
					cmdInsert.Parameters.Add("@IDServico", System.Data.SqlDbType.Int).Value = idServico;

				cmdInsert.Parameters.Add("@IDEmpresa", System.Data.SqlDbType.Int).Value = idEmpresa;
				cmdInsert.Parameters.Add("@IDFilial", System.Data.SqlDbType.Int).Value = idFilial;

				if(!connected)
					data.LogOn();

				data.ExecuteCommand(cmdInsert);
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(!connected)
					data.LogOff();
			}
		}
	}
}
