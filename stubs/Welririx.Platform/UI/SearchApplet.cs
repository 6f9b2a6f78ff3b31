// Stand-in of the Welririx platform: the search applet, which shows a search layout in the search page.
using System;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	public class SearchApplet : VisualApplet
	{
		/// <summary>Shows the layout (a user control) in the search page.</summary>
		public Result InitView(bool useTitle, string layout)
		{
			return SetViewPage("/Search.aspx?layout=" + layout);
		}

		/// <summary>Searches by the layout's criteria.</summary>
		public Result PerformSearch()
		{
			return PerformSearch(new DBOperativeCollection(), false);
		}

		/// <summary>The layout's criteria keep what the user typed, not the values that the applet loads into their components.</summary>
		protected override bool ShowsComponents { get { return false; } }

		/// <summary>Fills the layout's grid with the components (of the grid's Bind) that match; unless substitute, the layout's filled criteria are added to wheres.</summary>
		protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			foreach (KeyValuePair<string, Control> entry in VContext.Controls)
			{
				ValueControl box = entry.Value as ValueControl;
				string value = box == null ? "" : Convert.ToString(box.Value);
				if (!substitute && box != null && box.Bind != null && value.Length > 0 && !(box is CheckBox))
					wheres.Add(new IDOperativeByCommonID("", box.Bind, ComparisonOperator.Like, "%" + value + "%"));
			}
			foreach (KeyValuePair<string, Control> entry in VContext.Controls)
			{
				Grid grid = entry.Value as Grid;
				IComponent component = grid == null || grid.Bind == null ? null : CompList.GetByID(grid.Bind);
				if (component == null) continue;
				string moniker = ServerApplication.MonikerOf(component);
				ComponentCollection found = (ComponentCollection)NewComponent(moniker + "Collection");
				Result result = found.Load(wheres);
				if (result.IsSuccess)
				{
					grid.State.SetRows(found);
					AppletRuntime.Log.Add("search: " + found.Count + " found");
				}
				return result;
			}
			return Result.Failure(9070, "The search layout has no grid bound to a component");
		}
	}

	/// <summary>The search page: loads the layout named by the query into its form.</summary>
	public class SearchPage : Welririx.UI.Web.Controls.Page
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			string layout = Request.QueryString["layout"];
			Control content = LoadControl(layout);
			content.ID = System.IO.Path.GetFileNameWithoutExtension(layout);
			Form.Controls.Add(content);
		}
	}
}
