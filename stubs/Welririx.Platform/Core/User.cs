// Stand-in of the Welririx platform: the signed-in user, whose employee and access rights are settings.
using System;
using System.Collections.Generic;
using Welririx.Core.AccessControl;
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

		/// <summary>Ends the user's connection (an open transaction rolls back).</summary>
		public void SignOut()
		{
			if (provider != null) provider.Close();
			provider = null;
			employee = null;
		}

		public Provider GetProvider()
		{
			if (provider == null)
				provider = new Provider(ServerApplication.Setting("ConnectionString"));
			return provider;
		}

		public bool HaveAccRight(string right)
		{
			return AccessRights.Granted(right);
		}

		public bool HasAccess(List<string> path)
		{
			return HaveAccRight(string.Join("/", path.ToArray()));
		}
	}
}

namespace Welririx.Core.AccessControl
{
	public static class AccessRights
	{
		/// <summary>True when the setting AccessRights (rights separated by ';', a trailing * matches any rest) grants the right.</summary>
		public static bool Granted(string right)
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
	}
}
