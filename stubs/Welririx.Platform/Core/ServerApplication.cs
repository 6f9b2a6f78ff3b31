// Stand-in of the Welririx platform: component factory, monikers, settings and the current user.
using System;
using System.Collections.Generic;
using System.Configuration;
using Welririx.Core.Business;
using Welririx.Core.Security;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		static readonly Dictionary<string, Type> components = new Dictionary<string, Type>();

		/// <summary>The web folder (where CostingMethod.config lies).</summary>
		public static string Path
		{
			get { return System.Web.HttpRuntime.AppDomainAppPath.TrimEnd('/', '\\'); }
		}

		public static void Register(string moniker, Type type)
		{
			components[moniker] = type;
		}

		public static IComponent NewComponent(string moniker, object parent, User user)
		{
			Type type;
			if (!components.TryGetValue(moniker, out type))
			{
				Components.RegisterAll();
				if (!components.TryGetValue(moniker, out type))
					throw new ArgumentException("Unknown component " + moniker);
			}
			IComponent component = (IComponent)Activator.CreateInstance(type);
			component.CurrentUser = user;
			return component;
		}

		/// <summary>The moniker of a component ("Welririx.Inventory.StockArea").</summary>
		public static string MonikerOf(object component)
		{
			Components.RegisterAll();
			foreach (KeyValuePair<string, Type> entry in components)
			{
				if (entry.Value == component.GetType())
					return entry.Key;
			}
			return null;
		}

		public static T NewComponent<T>(User user) where T : class
		{
			Components.RegisterAll();
			foreach (KeyValuePair<string, Type> entry in components)
			{
				if (typeof(T).IsAssignableFrom(entry.Value) && !typeof(ComponentCollection).IsAssignableFrom(entry.Value))
					return (T)NewComponent(entry.Key, null, user);
			}
			throw new ArgumentException("No component implements " + typeof(T).Name);
		}

		/// <summary>A setting: the environment variable WELRIRIX_NAME, else the web.config appSetting.</summary>
		public static string Setting(string name)
		{
			string value = Environment.GetEnvironmentVariable("WELRIRIX_" + name.ToUpperInvariant());
			return value ?? ConfigurationManager.AppSettings[name] ?? "";
		}
	}

	public class Moniker
	{
		public string MonikerName { get; private set; }

		public Moniker(string name)
		{
			MonikerName = name;
		}

		/// <summary>"Welririx.Inventory.StockInformation" gives "Inventory".</summary>
		public static string GetFamilyName(string moniker)
		{
			string[] parts = moniker.Split('.');
			return parts.Length > 2 ? parts[parts.Length - 2] : "";
		}

		/// <summary>"Welririx.Inventory.StockInformation" gives "StockInformation".</summary>
		public static string GetCompName(string moniker)
		{
			string[] parts = moniker.Split('.');
			return parts[parts.Length - 1];
		}
	}

	public static class Converter
	{
		public static int CastToInt(object value)
		{
			return Convert.ToInt32(value);
		}
	}
}
