// Stand-in of the Welririx platform: the web controls that the views are built from (ASP.NET controls).
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>Base of the controls: children are parsed as controls; Method names the applet method the control runs.</summary>
	[ParseChildren(false), PersistChildren(true)]
	public class WelririxControl : WebControl
	{
		public string Text { get; set; }
		public string Method { get; set; }

		public bool IsVisible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			RenderChildren(writer);
		}
	}

	/// <summary>A control that holds a value; Bind names the component property it shows and writes.</summary>
	public abstract class ValueControl : WelririxControl
	{
		public string Bind { get; set; }
		public bool Required { get; set; }
		public string Label { get; set; }
		public object Value { get; set; }

		/// <summary>Converts what a user types into the control's value.</summary>
		public abstract object Convert(object value);
	}

	public class EditBox : ValueControl
	{
		/// <summary>String (default), Double, Integer.</summary>
		public string DataType { get; set; }
		/// <summary>The applet methods that search for the box's value and follow it as a link; Method runs when the value changes.</summary>
		public string SearchMethod { get; set; }
		public string LinkMethod { get; set; }
		public event EventHandler TextChanged;

		public override object Convert(object value)
		{
			switch (DataType)
			{
				case "Double": return Welririx.Core.Business.PropertyPath.ConvertTo(value, typeof(double));
				case "Integer": return Welririx.Core.Business.PropertyPath.ConvertTo(value, typeof(int));
				default: return value == null ? "" : value.ToString();
			}
		}

		internal void OnTextChanged()
		{
			if (TextChanged != null) TextChanged(this, EventArgs.Empty);
		}
	}

	public class CheckBox : ValueControl
	{
		public override object Convert(object value)
		{
			return Welririx.Core.Business.PropertyPath.ConvertTo(value, typeof(bool));
		}
	}

	public class DropDownItem
	{
		public string Display { get; private set; }
		public string Value { get; private set; }
		public DropDownItem(string display, string value)
		{
			Display = display;
			Value = value;
		}

		/// <summary>The tag is not kept: nothing reads it.</summary>
		public DropDownItem(string display, string value, object tag) : this(display, value) { }
	}

	public class DropDownBox : ValueControl
	{
		readonly List<DropDownItem> items = new List<DropDownItem>();

		public List<DropDownItem> Items { get { return items; } }
		public string DefaultValue { get; set; }

		/// <summary>A value is an item's value; an item's display text picks that item.</summary>
		public override object Convert(object value)
		{
			string text = value == null ? "" : value.ToString();
			DropDownItem item = items.Find(i => i.Display == text);
			return item != null ? item.Value : text;
		}
	}

	public class Label : WelririxControl { }
	public class Button : WelririxControl { }
	public class TextButton : WelririxControl { }
	public class MenuCommand : WelririxControl { }
	public class GroupBox : WelririxControl { public string GroupBoxTitle { get; set; } }
	public class NavigationBar : WelririxControl { }
	public class TextTemplate : WelririxControl { }
	public class SearchGridLayout : WelririxControl { }
	public class TabPane : WelririxControl { }

	/// <summary>Holds a control of another module (budget number, contacts): shown empty here.</summary>
	public class UserControlContainer : WelririxControl, INamingContainer { }

	/// <summary>The asset control of the Asset Management module: here only its asset type drop-down "ddl".</summary>
	public class AssetControl : WelririxControl, INamingContainer
	{
		public string Bind { get; set; }

		protected override void CreateChildControls()
		{
			Controls.Add(new DropDownBox { ID = "ddl", Bind = Bind });
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			EnsureChildControls();
		}
	}

	/// <summary>A tab of the info viewer; LoadContent puts a user control into it.</summary>
	public class TabPage : WelririxControl
	{
		public string Moniker { get; set; }
		public string AppletId { get; set; }

		public Result LoadContent(string url)
		{
			try
			{
				Control content = Page.LoadControl(url);
				content.ID = System.IO.Path.GetFileNameWithoutExtension(url);
				Controls.Add(content);
				return Result.Success;
			}
			catch (Exception exc)
			{
				return Result.Failure(9030, "Cannot load " + url + ": " + exc.Message, exc);
			}
		}
	}

	public class GridColumn : WelririxControl
	{
		/// <summary>The member's property path, or the data table's column.</summary>
		public string Bind { get; set; }
		public string Header { get; set; }
	}

	/// <summary>A grid; its state (rows, selections, edits) is the control's value. AddMethod, EditMethod and DeleteMethod name its handlers.</summary>
	public class Grid : WelririxControl
	{
		GridState state;

		public string Bind { get; set; }
		public string KeyColumn { get; set; }
		public string AddMethod { get; set; }
		public string EditMethod { get; set; }
		public string DeleteMethod { get; set; }
		public int AddAccessID { get; set; }
		public int EditAccessID { get; set; }
		public int DeleteAccessID { get; set; }

		public GridState State
		{
			get
			{
				if (state == null)
				{
					List<GridColumn> columns = new List<GridColumn>();
					foreach (Control child in Controls)
					{
						if (child is GridColumn) columns.Add((GridColumn)child);
					}
					state = new GridState(this, columns);
				}
				return state;
			}
		}

		public void AddData(DataTable table)
		{
			State.AddData(table);
		}
	}
}
