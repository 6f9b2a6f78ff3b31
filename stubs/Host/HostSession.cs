// Stand-in of the Welririx host: ASP.NET in-process over the web folder; each user gesture is one command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Host
{
	/// <summary>A page request for a path below the web folder.</summary>
	class PageRequest : SimpleWorkerRequest
	{
		readonly string path;

		public PageRequest(string path, string query, TextWriter output) : base(path, query, output)
		{
			this.path = path;
		}

		public override string GetFilePath() { return "/" + path; }
		public override string GetUriPath() { return "/" + path; }
		public override string GetPathInfo() { return ""; }
		public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, path); }
	}

	public class HostSession : MarshalByRefObject
	{
		public static HostSession Start(string webRoot)
		{
			return (HostSession)ApplicationHost.CreateApplicationHost(typeof(HostSession), "/", webRoot);
		}

		public HostSession()
		{
			AppletRuntime.ProcessPage = ProcessPage;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		static string ProcessPage(string path, string query)
		{
			StringWriter output = new StringWriter();
			HttpRuntime.ProcessRequest(new PageRequest(path, query, output));
			string html = output.ToString();
			StringBuilder errors = new StringBuilder();
			foreach (Match match in Regex.Matches(html, @"\[([\w.]+Exception)\]: ([^\r\n]*)|(\S+\(\d+,\d+\): error CS\d+: [^\r\n<]*)"))
				errors.Append(match.Value.Replace("&#39;", "'").Replace("&quot;", "\"")).Append(' ');
			return errors.ToString();
		}

		/// <summary>Closes every window and the user's connection.</summary>
		public void Reset()
		{
			AppletRuntime.Reset();
		}

		/// <summary>Runs one command and returns what happened.</summary>
		public string Execute(string line)
		{
			AppletRuntime.Log.Clear();
			try
			{
				List<string> words = Split(line);
				if (words.Count > 0) Run(words);
			}
			catch (Exception exc)
			{
				while (exc is TargetInvocationException && exc.InnerException != null) exc = exc.InnerException;
				AppletRuntime.Log.Add("error: " + exc.Message);
			}
			AppletRuntime.RunPending();
			AppletRuntime.RefreshBindings();
			return string.Join(Environment.NewLine, AppletRuntime.Log.ToArray());
		}

		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			foreach (Match match in Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+"))
				words.Add(match.Value.Replace("\"", ""));
			return words;
		}

		static VisualApplet Current
		{
			get
			{
				Window top = AppletRuntime.Top;
				if (top == null) throw new InvalidOperationException("no window is open");
				return top.Applet;
			}
		}

		static object Typed(string value)
		{
			int number;
			return int.TryParse(value, out number) ? (object)number : value;
		}

		void Run(List<string> words)
		{
			string rest = words.Count > 2 ? string.Join(" ", words.GetRange(2, words.Count - 2).ToArray()) : "";
			switch (words[0])
			{
				case "open": Open(words[1], words.Count > 2 ? Typed(words[2]) : null); break;
				case "set": Set(words[1], rest); break;
				case "grid": Grid(words); break;
				case "call": Call(words); break;
				case "return": Answer(words.Count > 1 ? string.Join(" ", words.GetRange(1, words.Count - 1).ToArray()) : ""); break;
				case "cancel": Answer(null); break;
				case "show": Show(); break;
				case "close": Close(); break;
				default: throw new ArgumentException("unknown command " + words[0]);
			}
		}

		static void Open(string className, object key)
		{
			if (!className.Contains(".")) className = "Welririx.Inventory.StockAreaSetupApplet." + className;
			VisualApplet applet = AppletRuntime.Create(className);
			if (applet == null) throw new ArgumentException("no applet " + className);
			Result result = applet.Start();
			result += applet.InvokeInitView(key == null ? new object[0] : new object[] { key });
			VisualApplet.Report(result);
		}

		static void Set(string control, string value)
		{
			VisualApplet applet = Current;
			string name = applet.GetDecoratedName(control);
			if (applet.FindByName(name) == null && !name.Contains("!")) throw new ArgumentException("no control " + control);
			Result result = applet.SetControlValue(name, value);
			ValueControl box = applet.FindByName(name) as ValueControl;
			if (box is EditBox) ((EditBox)box).OnTextChanged();
			if (box != null && box.Method != null && applet.GetType().GetMethod(box.Method, Type.EmptyTypes) != null)
			{
				applet.VContext.SourceID = name;
				result += Invoke(applet, box.Method, null);
			}
			VisualApplet.Report(result);
		}

		static void Grid(List<string> words)
		{
			VisualApplet applet = Current;
			string name = applet.GetDecoratedName(words[1]);
			GridState grid = applet.GetControlValue(name) as GridState;
			if (grid == null) throw new ArgumentException("no grid " + words[1]);
			applet.VContext.SourceID = name;
			Grid control = grid.Grid;
			List<string> keys = new List<string>();
			GridState.GridRow row = null;
			string action = words.Count > 2 ? words[2] : "";
			if (action == "add" && !grid.CanAdd) throw new InvalidOperationException("grid " + words[1] + " takes no new rows");
			if (action == "add") row = grid.EditorRow.Copy();
			for (int i = 3; i < words.Count; i++)
			{
				int eq = words[i].IndexOf('=');
				if (eq < 0) { keys.Add(words[i]); continue; }
				if (row == null)
				{
					GridState.GridRow existing = keys.Count > 0 ? grid.FindRow(keys[0]) : null;
					if (existing == null) throw new ArgumentException("no row " + (keys.Count > 0 ? keys[0] : ""));
					row = existing.Copy();
				}
				GridColumn column = grid.FindColumn(words[i].Substring(0, eq));
				if (column == null) throw new ArgumentException("no column " + words[i].Substring(0, eq));
				row.Cells.Set(column, words[i].Substring(eq + 1));
			}
			Result result = Result.Success;
			switch (action)
			{
				case "add":
					foreach (GridColumn column in grid.Columns)
					{
						if (row.Cells.Find(column) == null) row.Cells.Set(column, "");
					}
					grid.AddedRows.Add(row);
					result = control.AddMethod != null ? Invoke(applet, control.AddMethod, null) : applet.AddRows(grid);
					grid.AddedRows.Clear();
					grid.EditorRow.Cells.Clear();
					break;
				case "update":
					GridState.GridRow old = grid.FindRow(keys[0]);
					if (old == null) throw new ArgumentException("no row " + keys[0]);
					grid.UpdatedRows.Add(row ?? old.Copy());
					result = control.EditMethod != null ? Invoke(applet, control.EditMethod, old.Key) : applet.UpdateRows(grid);
					grid.UpdatedRows.Clear();
					break;
				case "select":
					grid.SelectedRows.Clear();
					foreach (string key in keys)
					{
						GridState.GridRow selected = grid.FindRow(key);
						if (selected == null) throw new ArgumentException("no row " + key);
						grid.SelectedRows.Add(selected);
					}
					break;
				case "delete":
					grid.DeletedKeys.Clear();
					foreach (string key in keys)
					{
						GridState.GridRow deleted = grid.FindRow(key);
						grid.DeletedKeys.Add(deleted != null ? deleted.Key : key);
						if (deleted != null) grid.Rows.Remove(deleted);
					}
					result = control.DeleteMethod != null ? Invoke(applet, control.DeleteMethod, null) : applet.BindDeletedGridRows(grid);
					grid.DeletedKeys.Clear();
					break;
				default: throw new ArgumentException("grid actions: add, update, select, delete");
			}
			VisualApplet.Report(result);
		}

		static void Call(List<string> words)
		{
			VisualApplet applet = Current;
			int from = words.IndexOf("from");
			if (from > 0)
			{
				applet.VContext.SourceID = applet.GetDecoratedName(words[from + 1]);
				words = words.GetRange(0, from);
			}
			else
			{
				foreach (KeyValuePair<string, Control> entry in applet.VContext.Controls)
				{
					EditBox box = entry.Value as EditBox;
					if (box != null && (box.SearchMethod == words[1] || box.LinkMethod == words[1])) applet.VContext.SourceID = entry.Key;
				}
			}
			object value = words.Count > 2 ? Typed(string.Join(" ", words.GetRange(2, words.Count - 2).ToArray())) : null;
			VisualApplet.Report(Invoke(applet, words[1], value));
		}

		/// <summary>Runs a public applet method; the info viewer's next and previous take the neighbouring key.</summary>
		static Result Invoke(VisualApplet applet, string method, object value)
		{
			foreach (MethodInfo candidate in applet.GetType().GetMethods())
			{
				ParameterInfo[] parameters = candidate.GetParameters();
				if (candidate.Name != method || parameters.Length > 2 || (parameters.Length > 0 && parameters[0].IsOut)) continue;
				if (parameters.Length == 2 && applet is InfoViewerApplet)
				{
					object key = value ?? ((InfoViewerApplet)applet).NeighbourKey(method.Contains("Next"));
					if (key == null) { AppletRuntime.Log.Add("no further record"); return Result.Success; }
					return (Result)candidate.Invoke(applet, new object[] { key, false });
				}
				if (parameters.Length == (value == null ? 0 : 1))
				{
					object result = candidate.Invoke(applet, value == null ? null : new object[] { value });
					return result as Result ?? Result.Success;
				}
			}
			throw new ArgumentException("no method " + method + (value == null ? "()" : "(value)") + " in " + applet.GetType().Name);
		}

		static void Answer(string value)
		{
			Window top = AppletRuntime.Top;
			if (top == null || top.Foreign == null) throw new InvalidOperationException("no window waits for an answer");
			AppletRuntime.Close(top);
			if (top.Answer == null) return;
			object answer = value;
			if (value == null)
				answer = false;
			else if (top.SearchRows != null)
			{
				GridState.GridRow row = top.SearchRows.FindRow(value);
				if (row == null) throw new ArgumentException("no row " + value);
				top.SearchRows.SelectedRows.Add(row);
				answer = top.SearchRows;
			}
			AppletRuntime.Post(() => VisualApplet.Report(top.Answer(answer)));
		}

		static void Close()
		{
			Window top = AppletRuntime.Top;
			if (top == null) throw new InvalidOperationException("no window is open");
			AppletRuntime.Close(top);
		}

		static void Show()
		{
			Window top = AppletRuntime.Top;
			if (top == null) { AppletRuntime.Log.Add("no window is open"); return; }
			if (top.Foreign != null)
			{
				AppletRuntime.Log.Add("window: " + top.Foreign + " (waits for return <value> or cancel)");
				if (top.SearchRows != null) ShowGrid("rows", top.SearchRows);
				return;
			}
			AppletRuntime.Log.Add("page: " + (top.Page == null ? top.Url : top.Page.ViewPage) + (top.Title != null ? " (" + top.Title + ")" : ""));
			if (top.Page != null) ShowControls(top.Applet, top.Page, false);
		}

		static void ShowControls(VisualApplet applet, Control root, bool disabled)
		{
			foreach (Control control in root.Controls)
			{
				if (!control.Visible) continue;
				string name = control.ID == null ? null : applet.GetDecoratedName(control.ID);
				WelririxControl shown = control as WelririxControl;
				bool off = disabled || (shown != null && !shown.Enabled);
				string flags = off ? " (disabled)" : "";
				if (control is Welririx.UI.Web.Controls.Grid)
					ShowGrid(name, ((Welririx.UI.Web.Controls.Grid)control).State);
				else if (control is ValueControl)
				{
					ValueControl box = (ValueControl)control;
					string items = "";
					if (box is DropDownBox)
					{
						foreach (DropDownItem item in ((DropDownBox)box).Items) items += (items.Length > 0 ? ", " : " [") + item.Display + "=" + item.Value;
						if (items.Length > 0) items += "]";
					}
					EditBox edit = box as EditBox;
					string methods = edit == null ? "" : (edit.SearchMethod != null ? " [search] -> " + edit.SearchMethod : "") + (edit.LinkMethod != null ? " [link] -> " + edit.LinkMethod : "");
					AppletRuntime.Log.Add("  " + name + " = " + box.Value + (box.Required ? " (required)" : "") + flags + items + methods);
				}
				else if (shown != null && shown.Method != null)
					AppletRuntime.Log.Add("  [" + (shown.Text ?? shown.ID) + "] -> " + shown.Method + flags);
				else if (shown != null && !string.IsNullOrEmpty(shown.Text))
					AppletRuntime.Log.Add("  " + control.ID + ": " + shown.Text);
				if (!(control is Welririx.UI.Web.Controls.Grid)) ShowControls(applet, control, off);
			}
		}

		static void ShowGrid(string name, GridState grid)
		{
			List<string> headers = grid.Columns.ConvertAll(c => c.ID);
			AppletRuntime.Log.Add("  grid " + name + ": " + string.Join(" | ", headers.ToArray()) + (grid.CanAdd ? "" : " (no add)"));
			foreach (GridState.GridRow row in grid.Rows)
			{
				List<string> cells = grid.Columns.ConvertAll(c => { GridState.GridCell cell = row.Cells.Find(c); return cell == null ? "" : Convert.ToString(cell.Value); });
				AppletRuntime.Log.Add("    " + (grid.SelectedRows.Contains(row) ? "* " : "- ") + string.Join(" | ", cells.ToArray()));
			}
		}
	}
}
