// Stand-in of the Welririx platform: the applet framework (applet life, windows, control values, grids, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Collections;
using Welririx.Core.Data;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	public class VisualApplet
	{
		static Dictionary<string, string> localStrings;

		readonly Hashtable state = new Hashtable();
		readonly List<VisualDelegate> children = new List<VisualDelegate>();
		readonly ComponentList compList = new ComponentList();
		ViewContext vcontext;
		User user;
		internal EventDelegate ParentCallback;

		internal void Attach(ViewContext context, User currentUser)
		{
			vcontext = context;
			user = currentUser;
		}

		public ViewContext VContext { get { return vcontext; } }
		public ComponentList CompList { get { return compList; } }
		public User CurrentUser { get { return user; } }
		public Controls.Page Page { get { return vcontext.Page; } }

		/// <summary>The web folder of the module's views (a setting).</summary>
		public string PagePath { get { return ServerApplication.Setting("PagePath"); } }

		protected virtual string PageUrl { get { return ""; } }

		#region Applet life
		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		/// <summary>Starts the applet afresh: no components, no control values.</summary>
		protected virtual Result SetDefaultValues()
		{
			compList.Clear();
			vcontext.ControlValues.Clear();
			vcontext.Controls.Clear();
			return Result.Success;
		}

		protected virtual Result InitialLoad() { return Result.Success; }
		protected virtual Result RetrieveStateSettings() { return Result.Success; }
		protected virtual void SaveStateSettings(bool final) { }
		protected virtual void CleanUpStateSettings() { }

		internal Result Start() { return SetDefaultValues(); }

		internal Result LoadPage()
		{
			Result result = RetrieveStateSettings();
			result += InitialLoad();
			SaveStateSettings(false);
			return result;
		}

		internal void Closed()
		{
			SaveStateSettings(true);
			CleanUpStateSettings();
		}

		/// <summary>Calls the public InitView whose parameters take the arguments.</summary>
		internal Result InvokeInitView(object[] args)
		{
			foreach (MethodInfo method in GetType().GetMethods())
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != "InitView" || parameters.Length != args.Length) continue;
				object[] converted = new object[args.Length];
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
				{
					fits = args[i] == null || parameters[i].ParameterType.IsInstanceOfType(args[i]);
					converted[i] = args[i];
				}
				if (fits)
					return (Result)method.Invoke(this, converted);
			}
			return Result.Failure(9040, GetType().Name + " has no InitView for " + args.Length + " arguments");
		}

		public void SaveStateValue(string key, object value) { state[key] = value; }
		public object GetStateValue(string key) { return state[key]; }
		public void ClearStateValue(string key) { state.Remove(key); }
		#endregion

		#region Windows
		protected Result SetViewPage(string url)
		{
			AppletRuntime.Open(this, url, null, true);
			return Result.Success;
		}

		protected Result OpenWindow(string url, int width, int height)
		{
			AppletRuntime.Open(this, url, null, false);
			return Result.Success;
		}

		protected Result OpenModalWindow(string url, int width, int height, string title)
		{
			AppletRuntime.Open(this, url, title, false);
			return Result.Success;
		}

		protected Result SetViewTabTitle(string title)
		{
			AppletRuntime.Log.Add("tab title: " + title);
			return Result.Success;
		}

		/// <summary>Closes the window; a value naming a method of the applet runs it next, a child applet's last window hands the value to its parent.</summary>
		protected Result CloseModalView(object value)
		{
			Window window = AppletRuntime.WindowOf(this);
			if (window == null) return Result.Success;
			AppletRuntime.Close(window);
			if (AppletRuntime.WindowOf(this) == null)
			{
				if (ParentCallback != null)
					AppletRuntime.Post(() => Report(ParentCallback(value)));
			}
			else if (value is string && GetType().GetMethod((string)value, Type.EmptyTypes) != null)
			{
				MethodInfo method = GetType().GetMethod((string)value, Type.EmptyTypes);
				AppletRuntime.Post(() => Report((Result)method.Invoke(this, null)));
			}
			return Result.Success;
		}

		protected Result CloseView(bool action)
		{
			Window window = AppletRuntime.WindowOf(this);
			if (window != null) AppletRuntime.Close(window);
			return Result.Success;
		}

		internal static void Report(Result result)
		{
			if (result != null && result.HasFailed)
				AppletRuntime.Log.Add("error: " + result.Description);
		}

		/// <summary>Opens a child applet: one of this project's is created and its InitView called; another module's window waits for an answer.</summary>
		protected Result CallChildApplet(string className, EventDelegate callback, params object[] args)
		{
			VisualApplet child = AppletRuntime.Create(className);
			children.Add(new VisualDelegate { AppletID = child != null ? child.VContext.InstanceId : className, Applet = child });
			if (child == null)
			{
				AppletRuntime.OpenForeign(this, className + (args.Length > 0 ? " " + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a))) : ""), callback, null);
				return Result.Success;
			}
			child.ParentCallback = callback;
			Result result = child.Start();
			return result.IsSuccess ? child.InvokeInitView(args) : result;
		}

		protected Result CancelChildApplets(Predicate<VisualDelegate> cancel)
		{
			foreach (VisualDelegate child in children.ToArray())
			{
				if (!cancel(child)) continue;
				children.Remove(child);
				Window foreign = AppletRuntime.Windows.Find(w => w.Foreign != null && w.Foreign.StartsWith(child.AppletID));
				if (foreign != null) AppletRuntime.Close(foreign);
				if (child.Applet is VisualApplet && AppletRuntime.WindowOf((VisualApplet)child.Applet) != null)
					AppletRuntime.CloseApplet((VisualApplet)child.Applet);
			}
			return Result.Success;
		}

		protected Result ValidateChildApplets()
		{
			return Result.Success;
		}

		protected Result OpenApplet(string className, object key)
		{
			VisualApplet applet = AppletRuntime.Create(className);
			if (applet == null) return Result.Failure(9041, "No applet " + className);
			Result result = applet.Start();
			return result.IsSuccess ? applet.InvokeInitView(new object[] { key }) : result;
		}

		/// <summary>Lists what the source control's component type holds; the chosen row goes to the callback.</summary>
		protected Result OpenGenericSearchWindow(EventDelegate callback, bool single, bool useTitle)
		{
			ValueControl source = FindByName(VContext.SourceID) as ValueControl;
			if (source == null || source.Bind == null)
				return Result.Failure(9042, "No bound source control for the search");
			object owner = GetComponentProperty(source.Bind.Substring(0, source.Bind.LastIndexOf('.')));
			string moniker = owner == null ? null : ServerApplication.MonikerOf(owner);
			if (moniker == null)
				return Result.Failure(9043, "Cannot search for " + source.Bind);
			string name = Moniker.GetCompName(moniker);
			ComponentCollection members = (ComponentCollection)ServerApplication.NewComponent(moniker + "Collection", null, CurrentUser);
			DBOperativeCollection wheres = new DBOperativeCollection();
			wheres.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(moniker), name + ".IsDeleted", ComparisonOperator.Equal, 0));
			Result result = members.Load(wheres);
			if (result.HasFailed) return result;
			Grid grid = new Grid { ID = "gdSearch", KeyColumn = name + "." + name + "Key" };
			foreach (PropertyInfo property in owner.GetType().GetProperties())
			{
				if (Component.IsScalar(property.PropertyType) && property.GetIndexParameters().Length == 0)
					grid.Controls.Add(new GridColumn { ID = name + "." + property.Name, Bind = property.Name, Header = property.Name });
			}
			grid.State.SetRows(members);
			AppletRuntime.OpenForeign(this, "search " + name, callback, grid.State);
			return Result.Success;
		}
		#endregion

		#region Controls and values
		internal static string Decorate(Control control)
		{
			string name = control.ID;
			for (Control parent = control.Parent; parent != null && !(parent is System.Web.UI.Page); parent = parent.Parent)
			{
				if (parent is INamingContainer && parent.ID != null)
					name = parent.ID + "_" + name;
			}
			return name;
		}

		/// <summary>Puts the page's controls and their values into VContext.</summary>
		internal void Register(Control root)
		{
			foreach (Control control in root.Controls)
			{
				if (control.ID != null && (control is ValueControl || control is Grid))
				{
					string name = Decorate(control);
					bool known = vcontext.Controls.ContainsKey(name) && vcontext.Controls[name] == control;
					vcontext.Controls[name] = control;
					if (control is Grid)
					{
						GridState grid = ((Grid)control).State;
						grid.ID = name;
						grid.Resolve = TryGetComponentProperty;
						if (!known) grid.Refresh(true);
						vcontext.ControlValues[name] = grid;
					}
					else
					{
						ValueControl box = (ValueControl)control;
						object value = box.Value;
						if (box.Bind != null && RootOf(box.Bind) != null)
						{
							value = TryGetComponentProperty(box.Bind);
							DropDownBox dropDown = box as DropDownBox;
							if (dropDown != null && string.IsNullOrEmpty(Convert.ToString(value)) && !string.IsNullOrEmpty(dropDown.DefaultValue))
							{
								value = dropDown.DefaultValue;
								WriteBinding(box.Bind, value);
							}
						}
						else if (!known && box is DropDownBox && box.Value == null)
						{
							value = ((DropDownBox)box).DefaultValue;
						}
						box.Value = box.Convert(value);
						vcontext.ControlValues[name] = box.Value;
					}
				}
				Register(control);
			}
		}

		/// <summary>Whether bound controls show their component property anew after each gesture.</summary>
		protected virtual bool ShowsComponents { get { return true; } }

		/// <summary>Shows each bound control's component property anew.</summary>
		internal void RefreshBindings()
		{
			foreach (KeyValuePair<string, Control> entry in vcontext.Controls)
			{
				ValueControl box = entry.Value as ValueControl;
				if (box != null && box.Bind != null && RootOf(box.Bind) != null && ShowsComponents)
				{
					box.Value = box.Convert(TryGetComponentProperty(box.Bind));
					vcontext.ControlValues[entry.Key] = box.Value;
				}
				else if (entry.Value is Grid)
				{
					((Grid)entry.Value).State.Refresh(true);
				}
			}
		}

		IComponent RootOf(string path)
		{
			int dot = path.IndexOf('.');
			return compList.GetByID(dot < 0 ? path : path.Substring(0, dot));
		}

		public object GetComponentProperty(string path)
		{
			int dot = path.IndexOf('.');
			IComponent root = RootOf(path);
			return root == null || dot < 0 ? root : PropertyPath.Get(root, path.Substring(dot + 1));
		}

		object TryGetComponentProperty(string path)
		{
			try
			{
				return GetComponentProperty(path);
			}
			catch (Exception)
			{
				return null;
			}
		}

		void WriteBinding(string path, object value)
		{
			IComponent root = RootOf(path);
			if (root == null || path.IndexOf('.') < 0) return;
			Result result = root.SetProperty(path.Substring(path.IndexOf('.') + 1), value);
			if (result.HasFailed)
				AppletRuntime.Log.Add("error: " + result.Description + (result.Exception != null ? ": " + result.Exception.Message : ""));
		}

		internal Control FindByName(string name)
		{
			Control control;
			return name != null && vcontext.Controls.TryGetValue(name, out control) ? control : null;
		}

		/// <summary>"grid!column" names the cell of the grid's row being edited.</summary>
		GridState.GridCell EditorCell(string name)
		{
			string[] parts = name.Split('!');
			GridState grid = vcontext.ControlValues[GetDecoratedName(parts[0])] as GridState;
			GridColumn column = grid == null ? null : grid.FindColumn(parts[1]);
			if (column == null) return null;
			if (grid.EditorRow.Cells.Find(column) == null) grid.EditorRow.Cells.Set(column, null);
			return grid.EditorRow.Cells.Find(column);
		}

		public object GetControlValue(string name)
		{
			return name == null ? null : vcontext.ControlValues[name];
		}

		public Result SetControlValue(string name, object value)
		{
			if (name.Contains("!"))
			{
				GridState.GridCell cell = EditorCell(name);
				if (cell != null) cell.Value = value;
				return Result.Success;
			}
			ValueControl box = FindByName(name) as ValueControl;
			if (box != null)
			{
				value = box.Convert(value);
				box.Value = value;
				if (box.Bind != null) WriteBinding(box.Bind, value);
			}
			vcontext.ControlValues[name] = value;
			return Result.Success;
		}

		string NameContaining(string part)
		{
			foreach (string name in vcontext.ControlValues.Keys)
			{
				if (name.Contains(part)) return name;
			}
			return null;
		}

		public object GetControlValueContaining(string part)
		{
			string name = NameContaining(part);
			return name == null ? null : GetControlValue(name);
		}

		public Result SetControlValueContaining(string part, object value)
		{
			string name = NameContaining(part);
			return name == null ? Result.Failure(9044, "No control like " + part) : SetControlValue(name, value);
		}

		/// <summary>Sets the property (e.g. IsVisible) of each control of the page whose decorated name contains the part.</summary>
		public Result SetControlAttributeContaining(string part, string attribute, object value)
		{
			if (vcontext.Page != null) SetAttribute(vcontext.Page, part, attribute, value);
			return Result.Success;
		}

		static void SetAttribute(Control root, string part, string attribute, object value)
		{
			foreach (Control control in root.Controls)
			{
				PropertyInfo property = control.GetType().GetProperty(attribute);
				if (control.ID != null && property != null && Decorate(control).Contains(part))
					property.SetValue(control, PropertyPath.ConvertTo(value, property.PropertyType), null);
				SetAttribute(control, part, attribute, value);
			}
		}

		public string GetDecoratedName(string id)
		{
			if (vcontext.ControlValues.ContainsKey(id)) return id;
			foreach (string name in vcontext.ControlValues.Keys)
			{
				if (name.EndsWith("_" + id)) return name;
			}
			return id;
		}

		public Control FindControl(string id)
		{
			return vcontext.Page == null ? null : Find(vcontext.Page, id);
		}

		public Control GetByID(string id)
		{
			return FindControl(id);
		}

		static Control Find(Control root, string id)
		{
			foreach (Control control in root.Controls)
			{
				if (control.ID == id) return control;
				Control found = Find(control, id);
				if (found != null) return found;
			}
			return null;
		}

		public Result EnableControl(string id, bool enable)
		{
			System.Web.UI.WebControls.WebControl control = FindControl(id) as System.Web.UI.WebControls.WebControl;
			if (control != null) control.Enabled = enable;
			return Result.Success;
		}

		/// <summary>False, with a validation message, while a required control of the page is empty.</summary>
		public bool ValidatePageControls()
		{
			bool valid = true;
			foreach (KeyValuePair<string, Control> entry in vcontext.Controls)
			{
				ValueControl box = entry.Value as ValueControl;
				if (box != null && box.Required && box.Page == vcontext.Page && string.IsNullOrEmpty(Convert.ToString(box.Value).Trim()))
				{
					valid = false;
					SetValidationMessage(entry.Key, (box.Label ?? box.ID) + " is required.");
				}
			}
			return valid;
		}
		#endregion

		#region Messages and strings
		public Result SetValidationMessage(string control, string message)
		{
			AppletRuntime.Log.Add("validation " + control + ": " + message);
			return Result.Success;
		}

		public Result OpenMessageBox(string message)
		{
			return OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Notification);
		}

		public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type)
		{
			AppletRuntime.Log.Add(new CmdShowMessageBox(message, type).Describe());
			return Result.Success;
		}

		public Result OpenErrorBox(Exception exception)
		{
			AppletRuntime.Log.Add("error box: " + exception.Message);
			return Result.Success;
		}

		/// <summary>Reads the module's local strings (LocalStrings.xml beside the views); a missing key leaves the key and fails.</summary>
		public Result LoadLocalString(ref string value, string key)
		{
			string text;
			if (!Strings().TryGetValue(key, out text))
				return Result.Failure(9050, "No local string " + key);
			value = text;
			return Result.Success;
		}

		public string LoadLocalString(string key)
		{
			return LoadLocalString(key, key);
		}

		public string LoadLocalString(string value, string key)
		{
			LoadLocalString(ref value, key);
			return value;
		}

		Dictionary<string, string> Strings()
		{
			if (localStrings == null)
			{
				Dictionary<string, string> strings = new Dictionary<string, string>();
				XmlDocument document = new XmlDocument();
				document.Load(Path.Combine(ServerApplication.Path, PagePath.Trim('/'), "LocalStrings.xml"));
				foreach (XmlElement element in document.GetElementsByTagName("string"))
					strings[element.GetAttribute("key")] = element.InnerText;
				localStrings = strings;
			}
			return localStrings;
		}
		#endregion

		#region Components and grids
		public IComponent NewComponent(string moniker)
		{
			return ServerApplication.NewComponent(moniker, null, CurrentUser);
		}

		public T NewComponent<T>() where T : class
		{
			return ServerApplication.NewComponent<T>(CurrentUser);
		}

		/// <summary>Adds each added row as a new member of the grid's bound collection.</summary>
		protected virtual Result BindAddedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			Result result = Result.Success;
			ComponentCollection members = TryGetComponentProperty(grid.Bind ?? "") as ComponentCollection;
			if (members == null) return result;
			foreach (GridState.GridRow row in grid.AddedRows)
				result += SetCells(members.NewChild(), row);
			grid.Refresh(true);
			return result;
		}

		/// <summary>Writes each updated row into the member of the bound collection that has its key.</summary>
		protected virtual Result BindUpdatedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			Result result = Result.Success;
			foreach (GridState.GridRow row in grid.UpdatedRows)
			{
				IComponent member = MemberOf(grid, row.Key);
				if (member != null) result += SetCells(member, row);
			}
			grid.Refresh(true);
			return result;
		}

		/// <summary>Removes the members of the bound collection whose keys are deleted.</summary>
		internal Result BindDeletedGridRows(GridState grid)
		{
			Result result = Result.Success;
			ComponentCollection members = TryGetComponentProperty(grid.Bind ?? "") as ComponentCollection;
			foreach (object key in grid.DeletedKeys)
			{
				IComponent member = MemberOf(grid, key);
				if (member == null) continue;
				result += members.Remove(member);
				members.Removed.Add(member);
			}
			grid.Refresh(true);
			return result;
		}

		IComponent MemberOf(GridState grid, object key)
		{
			ComponentCollection members = TryGetComponentProperty(grid.Bind ?? "") as ComponentCollection;
			GridColumn keyColumn = grid.FindColumn(grid.KeyColumn ?? "");
			if (members == null || keyColumn == null) return null;
			foreach (IComponent member in members)
			{
				if (Convert.ToString(member.GetProperty(keyColumn.Bind)) == Convert.ToString(key)) return member;
			}
			return null;
		}

		static Result SetCells(IComponent member, GridState.GridRow row)
		{
			Result result = Result.Success;
			foreach (GridState.GridCell cell in row.Cells)
			{
				if (cell.Column.Bind != null && cell.Value != null)
					result += member.SetProperty(cell.Column.Bind, cell.Value);
			}
			return result;
		}

		internal virtual Result AddRows(GridState grid)
		{
			bool more;
			return BindAddedGridRows(grid, out more);
		}

		internal virtual Result UpdateRows(GridState grid)
		{
			bool more;
			return BindUpdatedGridRows(grid, out more);
		}
		#endregion
	}

	public class ChildVisualApplet : VisualApplet { }
}
