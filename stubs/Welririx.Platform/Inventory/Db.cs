// Stand-in of the Welririx platform: SQL helpers of the stand-in components (all SQL runs on the user's provider).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Inventory
{
	internal static class Db
	{
		public static DBParameterCollection Parameters(object[] namesAndValues)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				parameters.Add(new DBParameter((string)namesAndValues[i], namesAndValues[i + 1]));
			return parameters;
		}

		public static Result Query(IComponent component, string sql, out DataTable table, params object[] namesAndValues)
		{
			DataSet dataSet = null;
			Result result = DataServices.ExecSQL(component.CurrentUser.GetProvider(), sql, Parameters(namesAndValues), ref dataSet);
			table = result.IsSuccess && dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
			return result;
		}

		public static Result Exec(IComponent component, string sql, out long id, params object[] namesAndValues)
		{
			return DataServices.ExecNonQuery(component.CurrentUser.GetProvider(), sql, Parameters(namesAndValues), out id);
		}

		public static Result Exec(IComponent component, string sql, params object[] namesAndValues)
		{
			long id;
			return Exec(component, sql, out id, namesAndValues);
		}

		/// <summary>Loads the first row of the query into the component; no row gives NoDataFound.</summary>
		public static Result LoadRow(IComponent component, string sql, Action<DataRow> fill, params object[] namesAndValues)
		{
			DataTable table;
			Result result = Query(component, sql, out table, namesAndValues);
			if (result.HasFailed) return result;
			if (table.Rows.Count == 0) return Result.NoDataFound;
			fill(table.Rows[0]);
			return Result.Success;
		}

		public static int Int(DataRow row, string column) { return row[column] is DBNull ? 0 : Convert.ToInt32(row[column], CultureInfo.InvariantCulture); }
		public static double Dbl(DataRow row, string column) { return row[column] is DBNull ? 0 : Convert.ToDouble(row[column], CultureInfo.InvariantCulture); }
		public static string Str(DataRow row, string column) { return row[column] is DBNull ? "" : row[column].ToString(); }
		public static bool Flag(DataRow row, string column)
		{
			string value = Str(row, column).Trim();
			return value == "1" || value.Equals("Y", StringComparison.OrdinalIgnoreCase);
		}
		public static DateTime Date(DataRow row, string column) { return row[column] is DBNull ? DateTime.MinValue : Convert.ToDateTime(row[column]); }

		public static string YN(bool value) { return value ? "Y" : "N"; }

		/// <summary>A key, or 1 ("none") when it names no row.</summary>
		public static int Key(int key) { return key > 1 ? key : 1; }

		public static object When(DateTime value) { return value == DateTime.MinValue ? (object)DBNull.Value : value; }

		/// <summary>Turns operatives on component paths into " AND column op @pN" conditions.</summary>
		public static Result Where(DBOperativeCollection operatives, Dictionary<string, string> columns, List<object> parameters, out string where)
		{
			where = "";
			if (operatives == null) return Result.Success;
			foreach (IDOperativeByCommonID operative in operatives)
			{
				string column;
				if (!columns.TryGetValue(operative.Path, out column))
					return Result.Failure(9030, "No column for " + operative.Path);
				string op;
				switch (operative.Operator)
				{
					case ComparisonOperator.NotEqual: op = " != "; break;
					case ComparisonOperator.Like: op = " LIKE "; break;
					default: op = " = "; break;
				}
				string name = "@p" + parameters.Count / 2;
				object value = operative.Value is bool ? ((bool)operative.Value ? 1 : 0) : operative.Value;
				where += " AND " + column + op + name;
				parameters.Add(name);
				parameters.Add(value);
			}
			return Result.Success;
		}

		public static bool SamePart(IPartCatalog a, IPartCatalog b)
		{
			if (a.PartKey > 1 && b.PartKey > 1) return a.PartKey == b.PartKey;
			return a.PartNumber.Trim().Length > 0 && string.Equals(a.PartNumber.Trim(), b.PartNumber.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		public static bool HasPart(IStockInformation info)
		{
			return info.Part.PartKey > 1 || info.Part.PartNumber.Trim().Length > 0;
		}

		public static Result PrimaryChanged(string location, string part)
		{
			return new Result(87890, ResultSeverity.Information, "Location '" + location.Trim() + "' is now the primary location of part '" + part.Trim() + "'.");
		}

		/// <summary>When no live stock information of the part in the stock area is primary, makes the first one at a real location primary (87890).</summary>
		public static Result EnsurePrimary(IComponent component, int stockAreaKey, int partKey, string partNumber)
		{
			if (partKey <= 1) return Result.Success;
			const string live = " FROM INVENTORY.PRTSTK S JOIN INVENTORY.PRTLOC L ON L.STKLOCKEY = S.STKLOCKEY"
				+ " WHERE S.STKAREAKEY = @AREA AND S.PRTKEY = @PART AND S.DELETED = 0 AND L.DELETED = 0 AND S.STKLOCKEY > 1 AND L.STKLOC != ' '";
			DataTable table;
			Result result = Query(component, "SELECT S.STKKEY, S.PRIMLOC, L.STKLOC" + live + " ORDER BY S.STKKEY", out table, "@AREA", stockAreaKey, "@PART", partKey);
			if (result.HasFailed || table.Rows.Count == 0) return result;
			foreach (DataRow row in table.Rows)
			{
				if (Flag(row, "PRIMLOC")) return Result.Success;
			}
			DataRow first = table.Rows[0];
			result = Exec(component, "UPDATE INVENTORY.PRTSTK SET PRIMLOC = 'Y' WHERE STKKEY = @KEY", "@KEY", Int(first, "STKKEY"));
			return result.HasFailed ? result : PrimaryChanged(Str(first, "STKLOC"), partNumber);
		}
	}
}
