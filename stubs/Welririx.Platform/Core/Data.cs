// Stand-in of the Welririx platform: SQL on MariaDB through MySqlConnector, the user's connection and transaction.
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace Welririx.Core.Data
{
	public class DBParameter
	{
		public string Name { get; private set; }
		public object Value { get; private set; }

		public DBParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}

	public class DBParameterCollection : List<DBParameter> { }

	public enum ComparisonOperator { Equal, NotEqual, Like }

	/// <summary>A condition on a component property path ("StockInformation.StockArea.StockAreaKey").</summary>
	public class IDOperativeByCommonID
	{
		public string Path { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }

		public IDOperativeByCommonID(string family, string path, ComparisonOperator op, object value)
		{
			Path = path;
			Operator = op;
			Value = value;
		}
	}

	public class DBOperativeCollection : List<IDOperativeByCommonID> { }

	/// <summary>The user's connection, with the one transaction that every component of the user joins.</summary>
	public class Provider
	{
		readonly string connectionString;
		readonly List<Action> undoOnRollBack = new List<Action>();
		MySqlConnection connection;

		public MySqlTransaction Transaction { get; private set; }

		public Provider(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public MySqlConnection Connection
		{
			get
			{
				if (connection == null)
				{
					connection = new MySqlConnection(connectionString);
					connection.Open();
				}
				return connection;
			}
		}

		public void Close()
		{
			if (connection != null) connection.Dispose();
			connection = null;
			Transaction = null;
			undoOnRollBack.Clear();
		}

		/// <summary>Undoes a component's change (a key the transaction gave it) when the transaction rolls back.</summary>
		public void OnRollBack(Action undo)
		{
			if (Transaction != null) undoOnRollBack.Add(undo);
		}

		public Result BeginTransaction()
		{
			return Try(() => { if (Transaction == null) Transaction = Connection.BeginTransaction(); });
		}

		public Result CommitTransaction()
		{
			undoOnRollBack.Clear();
			return Try(() => { if (Transaction != null) Transaction.Commit(); Transaction = null; });
		}

		public Result RollBackTransaction()
		{
			for (int i = undoOnRollBack.Count - 1; i >= 0; i--) undoOnRollBack[i]();
			undoOnRollBack.Clear();
			return Try(() => { if (Transaction != null) Transaction.Rollback(); Transaction = null; });
		}

		static Result Try(Action action)
		{
			try
			{
				action();
				return Result.Success;
			}
			catch (Exception exc)
			{
				return Result.Failure(9010, exc.Message, exc);
			}
		}
	}

	public static class DataServices
	{
		/// <summary>Runs the SQL with its @parameters and fills the DataSet; a failure is a failed Result.</summary>
		public static Result ExecSQL(Provider provider, string sql, DBParameterCollection parameters, ref DataSet dataSet)
		{
			try
			{
				using (MySqlCommand command = Command(provider, sql, parameters))
				{
					if (dataSet == null) dataSet = new DataSet();
					new MySqlDataAdapter(command).Fill(dataSet);
				}
				return Result.Success;
			}
			catch (Exception exc)
			{
				return Result.Failure(9011, exc.Message, exc);
			}
		}

		/// <summary>Runs an INSERT, UPDATE or DELETE; lastInsertId is the new row's key after an INSERT.</summary>
		public static Result ExecNonQuery(Provider provider, string sql, DBParameterCollection parameters, out long lastInsertId)
		{
			lastInsertId = 0;
			try
			{
				using (MySqlCommand command = Command(provider, sql, parameters))
				{
					command.ExecuteNonQuery();
					lastInsertId = command.LastInsertedId;
				}
				return Result.Success;
			}
			catch (Exception exc)
			{
				return Result.Failure(9012, exc.Message, exc);
			}
		}

		static MySqlCommand Command(Provider provider, string sql, DBParameterCollection parameters)
		{
			MySqlCommand command = new MySqlCommand(sql, provider.Connection, provider.Transaction);
			if (parameters != null)
			{
				foreach (DBParameter parameter in parameters)
					command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
			}
			return command;
		}
	}
}
