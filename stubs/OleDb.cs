// Stand-in for the Jet OLE DB provider (System.Data.OleDb), which Mono does not implement and
// Linux does not have. It holds only the members MainWebForm uses and hands the work on to
// SQLite through Mono.Data.Sqlite: the connection string's Data Source names the SQLite file.
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection sqliteConnection;

		public string ConnectionString { get; set; }

		public void Open()
		{
			DbConnectionStringBuilder csbJet = new DbConnectionStringBuilder();
			csbJet.ConnectionString = ConnectionString;
			SqliteConnectionStringBuilder csbSqlite = new SqliteConnectionStringBuilder();
			csbSqlite.DataSource = (string)csbJet["Data Source"];
			// Like Jet, a missing database file is an error; no new file is created.
			csbSqlite.FailIfMissing = true;
			sqliteConnection = new SqliteConnection(csbSqlite.ConnectionString);
			OleDbException.Run(delegate { sqliteConnection.Open(); });
		}

		public void Close()
		{
			if (sqliteConnection != null)
				sqliteConnection.Close();
		}

		public OleDbTransaction BeginTransaction()
		{
			OleDbTransaction tr = new OleDbTransaction();
			tr.oleDbConnection = this;
			OleDbException.Run(delegate { tr.sqliteTransaction = sqliteConnection.BeginTransaction(); });
			return tr;
		}
	}

	public class OleDbTransaction
	{
		internal OleDbConnection oleDbConnection;
		internal SqliteTransaction sqliteTransaction;

		// Null once the transaction is committed or rolled back, as with the real provider.
		public OleDbConnection Connection
		{
			get { return sqliteTransaction.Connection == null ? null : oleDbConnection; }
		}

		public void Commit()
		{
			OleDbException.Run(sqliteTransaction.Commit);
		}

		public void Rollback()
		{
			OleDbException.Run(sqliteTransaction.Rollback);
		}
	}

	// OLE DB binds ? parameters by their position, so only the values are kept, in order.
	public class OleDbParameterCollection : List<object>
	{
		public void AddWithValue(string strName, object value)
		{
			Add(value);
		}
	}

	public class OleDbCommand
	{
		public OleDbConnection Connection { get; set; }
		public OleDbTransaction Transaction { get; set; }
		public string CommandText { get; set; }
		public CommandType CommandType { get; set; }
		public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

		public int ExecuteNonQuery()
		{
			SqliteCommand cmd = new SqliteCommand(CommandText, Connection.sqliteConnection);
			cmd.CommandType = CommandType;
			if (Transaction != null)
				cmd.Transaction = Transaction.sqliteTransaction;
			// Unnamed SQLite parameters bind to the ? marks in order.
			foreach (object value in Parameters)
				cmd.Parameters.Add(new SqliteParameter { Value = value });
			int iRows = 0;
			OleDbException.Run(delegate { iRows = cmd.ExecuteNonQuery(); });
			return iRows;
		}
	}

	public sealed class OleDbException : DbException
	{
		OleDbException(string strMessage, Exception exInner) : base(strMessage, exInner)
		{
		}

		// Runs one SQLite call and hands its failure on as the provider's own exception.
		internal static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (SqliteException ex)
			{
				throw new OleDbException(ex.Message, ex);
			}
		}
	}
}
