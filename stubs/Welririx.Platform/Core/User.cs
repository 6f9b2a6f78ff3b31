// Stand-in of the Welririx platform: the signed-in user, whose employee and access rights are settings.
using System;
using System.Collections.Generic;
using Welririx.Core.Data;
using Welririx.Resources.Employee;

namespace Welririx.Core.Security
{
	public class User
	{
		Provider provider;
		IEmployee employee;

		/// <summary>The employee named by the setting Employee, loaded from the employees table.</summary>
		public IEmployee Employee
		{
			get
			{
				string id = ServerApplication.Setting("Employee");
				if (employee == null || employee.EmployeeID != id)
				{
					employee = (IEmployee)ServerApplication.NewComponent("Welririx.Resources.Employee", null, this);
					employee.EmployeeID = id;
					employee.LoadByID();
				}
				return employee;
			}
		}

		public Provider GetProvider()
		{
			if (provider == null)
				provider = new Provider(ServerApplication.Setting("ConnectionString"));
			return provider;
		}

		/// <summary>True when the setting AccessRights (rights separated by ';', a trailing * matches any rest) grants the right.</summary>
		public bool HaveAccRight(string right)
		{
			foreach (string granted in ServerApplication.Setting("AccessRights").Split(';'))
			{
				string pattern = granted.Trim();
				if (pattern.Length == 0) continue;
				if (pattern.EndsWith("*") ? right.StartsWith(pattern.TrimEnd('*'), StringComparison.OrdinalIgnoreCase)
					: string.Equals(pattern, right, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public bool HasAccess(List<string> path)
		{
			return HaveAccRight(string.Join("/", path.ToArray()));
		}
	}
}
