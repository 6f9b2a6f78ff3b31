using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>
	/// Popup listing the criteria formulas of an event; AuditCriteriaSelectionApplet fills its grid.
	/// </summary>
	public class AuditCriteriaPopup : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbAuditCriteria;
		protected Welririx.UI.Web.Controls.Grid CalcGrid;

		/// <summary>
		/// The grid of criteria formulas (key column intName, display column FormulaName).
		/// </summary>
		public Grid SelectionGrid
		{
			get { return CalcGrid; }
		}
	}
}
