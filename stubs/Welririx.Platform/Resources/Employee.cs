// Stand-in of the Welririx platform: the employee component (RESOURCES.EMPLOYEE), e.g. a stock area's administrator.
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;

namespace Welririx.Resources.Employee
{
	public interface IEmployee : IComponent
	{
		int EmployeeKey { get; set; }
		string EmployeeID { get; set; }
	}

	public class EmployeeComponent : Component, IEmployee
	{
		public int EmployeeKey { get; set; }
		public string EmployeeID { get; set; }

		public EmployeeComponent()
		{
			EmployeeID = "";
		}

		public override Result Clear()
		{
			EmployeeKey = 0;
			EmployeeID = "";
			IsDeleted = 0;
			return Result.Success;
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM RESOURCES.EMPLOYEE WHERE EMPKEY = @KEY", Fill, "@KEY", EmployeeKey);
		}

		public override Result LoadByID()
		{
			return Db.LoadRow(this, "SELECT * FROM RESOURCES.EMPLOYEE WHERE EMPID = @ID AND DELETED = @DELETED AND EMPKEY > 1",
				Fill, "@ID", (EmployeeID ?? "").Trim(), "@DELETED", IsDeleted);
		}

		void Fill(DataRow row)
		{
			EmployeeKey = Db.Int(row, "EMPKEY");
			EmployeeID = Db.Str(row, "EMPID");
			IsDeleted = Db.Int(row, "DELETED");
		}

		/// <summary>Resolves the employee ID to its key: 1 when empty, a failure when no employee has it.</summary>
		internal Result Resolve(out int key)
		{
			key = 1;
			if ((EmployeeID ?? "").Trim().Length == 0) return Result.Success;
			int deleted = IsDeleted;
			IsDeleted = 0;
			Result result = LoadByID();
			IsDeleted = deleted;
			if (result.HasFailed) return result;
			if (result.IsNoDataFound) return Result.Failure(6012, "'" + EmployeeID.Trim() + "' is not an employee.");
			key = EmployeeKey;
			return Result.Success;
		}

		public override string ToString()
		{
			return EmployeeID ?? "";
		}
	}
}
