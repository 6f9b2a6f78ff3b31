// Stand-in of the Welririx platform: components, their collections and the applet's component list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core
{
	public interface IComponent
	{
		User CurrentUser { get; set; }
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
		int IsDeleted { get; set; }
		bool ProcessCollectionsRecursively { get; set; }

		Result Load();
		Result LoadByKey();
		Result LoadByID();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result CopyFrom(IComponent source);
		Result SetProperty(string path, object value);
		object GetProperty(string path);

		Result BeginTransaction();
		Result BeginTransaction(string name);
		Result CommitTransaction();
		Result CommitTransaction(string name);
		Result RollBackTransaction();
		Result RollBackTransaction(string name);
	}
}

namespace Welririx.Core.Business
{
	/// <summary>Base of every component: dotted property paths, copying and the user's transaction.</summary>
	public abstract class Component : IComponent
	{
		public User CurrentUser { get; set; }
		public string AddedBy { get; set; }
		public DateTime AddedDateTime { get; set; }
		public int IsDeleted { get; set; }
		public bool ProcessCollectionsRecursively { get; set; }

		protected Component()
		{
			AddedBy = "";
			AddedDateTime = DateTime.Now;
		}

		protected Provider Provider { get { return CurrentUser.GetProvider(); } }

		public virtual Result Load() { return LoadByKey(); }
		public virtual Result LoadByKey() { return NotSupported("LoadByKey"); }
		public virtual Result LoadByID() { return NotSupported("LoadByID"); }
		public virtual Result Add() { return NotSupported("Add"); }
		public virtual Result Update() { return NotSupported("Update"); }
		public virtual Result Delete() { return NotSupported("Delete"); }
		public abstract Result Clear();

		protected Result NotSupported(string operation)
		{
			return Result.Failure(9001, GetType().Name + " does not support " + operation);
		}

		public virtual Result CopyFrom(IComponent source)
		{
			foreach (PropertyInfo property in GetType().GetProperties())
			{
				if (property.CanRead && property.CanWrite && IsScalar(property.PropertyType)
					&& property.DeclaringType.IsAssignableFrom(source.GetType()) && property.GetIndexParameters().Length == 0)
				{
					property.SetValue(this, property.GetValue(source, null), null);
				}
			}
			return Result.Success;
		}

		public Result SetProperty(string path, object value)
		{
			try
			{
				PropertyPath.Set(this, path, value);
				return Result.Success;
			}
			catch (Exception exc)
			{
				return Result.Failure(9002, "Cannot set " + path, exc);
			}
		}

		public object GetProperty(string path)
		{
			return PropertyPath.Get(this, path);
		}

		public Result BeginTransaction() { return Provider.BeginTransaction(); }
		public Result BeginTransaction(string name) { return Provider.BeginTransaction(); }
		public Result CommitTransaction() { return Provider.CommitTransaction(); }
		public Result CommitTransaction(string name) { return Provider.CommitTransaction(); }
		public Result RollBackTransaction() { return Provider.RollBackTransaction(); }
		public Result RollBackTransaction(string name) { return Provider.RollBackTransaction(); }

		internal static bool IsScalar(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
		}
	}

	/// <summary>Walks dotted property paths ("StockArea.StockLocations") and converts values to the property's type.</summary>
	public static class PropertyPath
	{
		public static object Get(object root, string path)
		{
			object current = root;
			foreach (string name in path.Split('.'))
			{
				if (current == null) return null;
				PropertyInfo property = Find(current, name);
				current = property.GetValue(current, null);
			}
			return current;
		}

		public static void Set(object root, string path, object value)
		{
			int dot = path.LastIndexOf('.');
			object owner = dot < 0 ? root : Get(root, path.Substring(0, dot));
			PropertyInfo property = Find(owner, path.Substring(dot + 1));
			property.SetValue(owner, ConvertTo(value, property.PropertyType), null);
		}

		static PropertyInfo Find(object target, string name)
		{
			PropertyInfo property = target.GetType().GetProperty(name);
			if (property == null)
				throw new ArgumentException(target.GetType().Name + " has no property " + name);
			return property;
		}

		public static object ConvertTo(object value, Type type)
		{
			if (value == null || value is DBNull)
				return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? "" : null);
			if (type.IsInstanceOfType(value))
				return value;
			string text = value.ToString().Trim();
			if (type == typeof(bool))
				return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("Y", StringComparison.OrdinalIgnoreCase);
			if (text.Length == 0 && type.IsValueType)
				return Activator.CreateInstance(type);
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return Convert.ChangeType(value is string ? text : value, type, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A component that holds other components; Load and Load(operatives) fill it from the database.</summary>
	public abstract class ComponentCollection : Component, IEnumerable
	{
		protected readonly List<IComponent> Items = new List<IComponent>();

		/// <summary>Members that a grid took out; the owner's save marks them deleted.</summary>
		public readonly List<IComponent> Removed = new List<IComponent>();

		public int MaxRecords { get; set; }

		public int Count { get { return Items.Count; } }

		public IComponent this[int index] { get { return Items[index]; } }

		public void DisableAutoPage() { }

		/// <summary>Creates an empty member of the collection for the same user.</summary>
		protected abstract IComponent CreateChild();

		/// <summary>The key by which RemoveByKey finds a member.</summary>
		protected abstract int KeyOf(IComponent child);

		public override Result Load() { return Load(new DBOperativeCollection()); }

		public virtual Result Load(DBOperativeCollection operatives) { return NotSupported("Load"); }

		public override Result Clear()
		{
			Items.Clear();
			return Result.Success;
		}

		public virtual Result Add(IComponent child)
		{
			if (child == null) return Result.Failure(9003, "Nothing to add");
			Items.Add(child);
			return Result.Success;
		}

		public virtual Result Remove(IComponent child)
		{
			return Items.Remove(child) ? Result.Success : Result.Failure(9004, "Not a member of the collection");
		}

		public virtual Result RemoveAt(int index)
		{
			if (index < 0 || index >= Items.Count) return Result.Failure(9005, "No member at " + index);
			Items.RemoveAt(index);
			return Result.Success;
		}

		public virtual Result RemoveByKey(int key)
		{
			IComponent child = Items.Find(c => KeyOf(c) == key);
			return child == null ? Result.Failure(9006, "No member with key " + key) : Remove(child);
		}

		public IComponent NewChild()
		{
			IComponent child = CreateChild();
			Items.Add(child);
			return child;
		}

		public IEnumerator GetEnumerator()
		{
			return Items.ToArray().GetEnumerator();
		}
	}
}

namespace Welririx.Core.Collections
{
	/// <summary>The applet's components by id (CompList).</summary>
	public class ComponentList
	{
		readonly Dictionary<string, IComponent> components = new Dictionary<string, IComponent>();

		public Result Add(IComponent component, string id)
		{
			components[id] = component;
			return Result.Success;
		}

		public IComponent GetByID(string id)
		{
			IComponent component;
			return components.TryGetValue(id, out component) ? component : null;
		}

		public T GetById<T>(string id) where T : class
		{
			return GetByID(id) as T;
		}

		public Result RemoveByID(string id)
		{
			components.Remove(id);
			return Result.Success;
		}

		public Result Clear()
		{
			components.Clear();
			return Result.Success;
		}
	}
}
