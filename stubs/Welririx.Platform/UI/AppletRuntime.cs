// Stand-in of the Welririx platform: the user's open applets and windows, and what happens after each gesture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>An open window: a page of an applet, or a window of another module that waits for an answer.</summary>
	public class Window
	{
		public VisualApplet Applet;
		public string Url;
		public string Title;
		public Controls.Page Page;
		/// <summary>The applet's control values and controls before this window opened over its page.</summary>
		public Hashtable ParentValues;
		public Dictionary<string, Control> ParentControls;
		public Controls.Page ParentPage;
		/// <summary>Another module's window (part search...): its name; `return`/`cancel` answer it.</summary>
		public string Foreign;
		public EventDelegate Answer;
		/// <summary>The rows of a generic search window.</summary>
		public GridState SearchRows;
	}

	public static class AppletRuntime
	{
		public static readonly List<Window> Windows = new List<Window>();
		public static readonly List<string> Log = new List<string>();
		public static readonly Hashtable Session = new Hashtable();
		public static readonly User User = new User();
		static readonly Queue<Action> pending = new Queue<Action>();
		static Window loading;

		/// <summary>Processes a page request (path below the web folder, query); set by the host.</summary>
		public static Func<string, string, string> ProcessPage;

		/// <summary>Closes every window without action and signs the user out (a test's fresh start).</summary>
		public static void Reset()
		{
			Windows.Clear();
			Log.Clear();
			Session.Clear();
			pending.Clear();
			User.SignOut();
		}

		public static Window Top { get { return Windows.Count > 0 ? Windows[Windows.Count - 1] : null; } }

		/// <summary>Runs after the current gesture: page loads, methods named by CloseModalView, answers.</summary>
		public static void Post(Action action)
		{
			pending.Enqueue(action);
		}

		public static void RunPending()
		{
			while (pending.Count > 0)
			{
				try
				{
					pending.Dequeue()();
				}
				catch (Exception exc)
				{
					Log.Add("error: " + (exc.InnerException ?? exc).Message);
				}
			}
		}

		public static VisualApplet Create(string className)
		{
			foreach (string file in System.IO.Directory.GetFiles(System.Web.HttpRuntime.BinDirectory, "*.dll"))
				System.Reflection.Assembly.Load(System.IO.Path.GetFileNameWithoutExtension(file));
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null && typeof(VisualApplet).IsAssignableFrom(type))
				{
					VisualApplet applet = (VisualApplet)Activator.CreateInstance(type);
					applet.Attach(new ViewContext(type.FullName), User);
					return applet;
				}
			}
			return null;
		}

		public static Window WindowOf(VisualApplet applet)
		{
			return Windows.FindLast(w => w.Applet == applet && w.Foreign == null);
		}

		public static void Open(VisualApplet applet, string url, string title, bool replace)
		{
			Window window = replace ? WindowOf(applet) : null;
			if (window == null)
			{
				window = new Window { Applet = applet, Title = title };
				window.ParentValues = (Hashtable)applet.VContext.ControlValues.Clone();
				window.ParentControls = new Dictionary<string, Control>(applet.VContext.Controls);
				window.ParentPage = applet.VContext.Page;
				Windows.Add(window);
				Log.Add("window opened: " + url + (title != null ? " (" + title + ")" : ""));
			}
			else
			{
				applet.VContext.ControlValues.Clear();
				applet.VContext.Controls.Clear();
				Log.Add("page: " + url);
			}
			window.Url = url;
			window.Page = null;
			Post(() => Load(window));
		}

		public static void OpenForeign(VisualApplet caller, string name, EventDelegate answer, GridState rows)
		{
			Windows.Add(new Window { Applet = caller, Foreign = name, Answer = answer, SearchRows = rows });
			Log.Add("window opened: " + name + " (answer with return <value> or cancel)");
		}

		static void Load(Window window)
		{
			if (!Windows.Contains(window)) return;
			string url = window.Url;
			int query = url.IndexOf('?');
			loading = window;
			string output = ProcessPage(query < 0 ? url.TrimStart('/') : url.Substring(0, query).TrimStart('/'), query < 0 ? "" : url.Substring(query + 1));
			loading = null;
			if (window.Page == null)
				Log.Add("error: page " + url + " did not load: " + output);
		}

		/// <summary>Called by a page when it loads: the applet's VContext takes it, then InitialLoad runs.</summary>
		public static void PageLoaded(Controls.Page page)
		{
			if (loading == null) return;
			Window window = loading;
			window.Page = page;
			VisualApplet applet = window.Applet;
			applet.VContext.Page = page;
			applet.Register(page);
			Result result = applet.LoadPage();
			if (result.HasFailed)
				Log.Add("error: " + result.Description);
			applet.Register(page);
		}

		/// <summary>Closes the window; its applet closes with its last window.</summary>
		public static void Close(Window window)
		{
			Windows.Remove(window);
			VisualApplet applet = window.Applet;
			Log.Add("window closed: " + (window.Foreign ?? window.Url));
			if (window.Foreign != null) return;
			applet.VContext.ControlValues.Clear();
			foreach (DictionaryEntry entry in window.ParentValues) applet.VContext.ControlValues[entry.Key] = entry.Value;
			applet.VContext.Controls.Clear();
			foreach (KeyValuePair<string, Control> entry in window.ParentControls) applet.VContext.Controls[entry.Key] = entry.Value;
			applet.VContext.Page = window.ParentPage;
			if (WindowOf(applet) == null)
				CloseApplet(applet);
		}

		public static void CloseApplet(VisualApplet applet)
		{
			foreach (Window window in Windows.FindAll(w => w.Applet == applet))
				Windows.Remove(window);
			applet.Closed();
			Log.Add("applet closed: " + applet.GetType().Name);
		}

		/// <summary>Brings the bound controls of the top window's applet up to date with their components.</summary>
		public static void RefreshBindings()
		{
			Window top = Top;
			if (top != null && top.Foreign == null)
				top.Applet.RefreshBindings();
		}
	}

	public class ViewContext
	{
		public ViewContext(string moniker)
		{
			Moniker = new Moniker(moniker);
			InstanceId = moniker + "#" + Guid.NewGuid().ToString("N").Substring(0, 8);
			ControlValues = new Hashtable();
			Controls = new Dictionary<string, Control>();
		}

		public string InstanceId { get; private set; }
		public Moniker Moniker { get; private set; }
		public Controls.Page Page { get; set; }
		public Hashtable Session { get { return AppletRuntime.Session; } }
		/// <summary>Each control's value under its decorated name.</summary>
		public Hashtable ControlValues { get; private set; }
		/// <summary>Each control under its decorated name.</summary>
		public Dictionary<string, Control> Controls { get; private set; }
		/// <summary>The decorated name of the control that started the gesture.</summary>
		public string SourceID { get; set; }
	}
}
