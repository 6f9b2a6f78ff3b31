// Stand-in of the Welririx platform: the info viewer applet (one component by key, next and previous).
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public class InfoViewerApplet : VisualApplet
	{
		string infoComponentId;

		public virtual Result InitView(object key)
		{
			return InitView();
		}

		/// <summary>Loads the CompList's component of that id by its key.</summary>
		protected Result InitInfoViewer(object key, string componentId)
		{
			infoComponentId = componentId;
			return LoadInfo(key);
		}

		Result LoadInfo(object key)
		{
			IComponent component = CompList.GetByID(infoComponentId);
			if (component == null) return Result.Failure(9060, "No component " + infoComponentId);
			Result result = component.Clear();
			result += component.SetProperty(infoComponentId + "Key", key);
			return result.IsSuccess ? result + component.LoadByKey() : result;
		}

		public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			return LoadInfo(val);
		}

		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			return LoadInfo(val);
		}

		/// <summary>The key after (or before) the shown one among the non-deleted components, or null.</summary>
		internal object NeighbourKey(bool next)
		{
			IComponent component = CompList.GetByID(infoComponentId);
			string moniker = ServerApplication.MonikerOf(component);
			ComponentCollection all = (ComponentCollection)NewComponent(moniker + "Collection");
			DBOperativeCollection wheres = new DBOperativeCollection();
			wheres.Add(new IDOperativeByCommonID(Moniker.GetFamilyName(moniker), infoComponentId + ".IsDeleted", ComparisonOperator.Equal, 0));
			all.Load(wheres);
			int current = Convert.ToInt32(component.GetProperty(infoComponentId + "Key"));
			List<int> keys = new List<int>();
			foreach (IComponent member in all) keys.Add(Convert.ToInt32(member.GetProperty(infoComponentId + "Key")));
			keys.Sort();
			if (!next) keys.Reverse();
			int found = keys.FindIndex(k => next ? k > current : k < current);
			return found < 0 ? (object)null : keys[found];
		}

		protected virtual Result AddGridRows(GridState grid)
		{
			return base.AddRows(grid);
		}

		protected virtual Result UpdateGridRows(GridState grid)
		{
			return base.UpdateRows(grid);
		}

		internal override Result AddRows(GridState grid) { return AddGridRows(grid); }
		internal override Result UpdateRows(GridState grid) { return UpdateGridRows(grid); }

		protected Result Commit(ComponentCollection collection)
		{
			return collection.CommitTransaction();
		}

		protected Result Rollback(ComponentCollection collection)
		{
			return collection.RollBackTransaction();
		}
	}
}
