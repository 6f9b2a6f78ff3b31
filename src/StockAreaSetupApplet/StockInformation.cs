/*
 * Declares the controls of a stock information form: part and location identity, units of measure,
 * reorder and lead-time settings, seasonal demand, costing and audit fields, plus buttons, a
 * delete menu command and a navigation bar. Page_Load is empty and OnInit only subscribes it, so
 * the page has no logic of its own; any filling or saving of these controls happens elsewhere.
 */
using System;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	public class StockInformation : Page
	{
		/// <summary>
		/// ASP.NET binds these protected fields to the markup controls that have the same IDs, so
		/// renaming a field without changing its markup ID leaves it null.
		/// </summary>
		protected NavigationBar NavigationBar1;
		protected Button button1;
		protected Button button2;
		protected Button button3;
		protected EditBox ebPartDescription;
		protected EditBox ebPartNumber;
		protected EditBox ebLocationDescription;
		protected EditBox ebUnitOfMeasure;
		protected EditBox ebSize;
		protected EditBox ebLocationName;
		protected EditBox ebExtraQty;
		protected EditBox ebExtraLevel;
		protected EditBox ebTo;
		protected EditBox ebFrom;
		protected GroupBox gbSeasonalDemand;
		protected EditBox ebEstYearlyUsage;
		protected EditBox ebCarryingCost;
		protected EditBox ebMaxOnHandQty;
		protected EditBox ebReorderQuantity;
		protected EditBox ebReorderLevel;
		protected EditBox ebReorderLevelConfidenceFactor;
		protected EditBox ebNormalPOLeadTime;
		protected EditBox ebNormalBidPeriod;
		protected CheckBox cbAutomaticRequisition;
		protected CheckBox cbAllowOrdering;
		protected GroupBox gbAssociated;
		protected EditBox ebLastCount;
		protected EditBox ebCode;
		protected GroupBox gbAudits;
		protected EditBox ebQtyperHeight;
		protected EditBox ebHeightMeasurement;
		protected EditBox ebQtyperUnitofIssue;
		protected EditBox ebUnitOfIssue;
		protected EditBox ebLedgerCode;
		protected DropDownBox DDBCostingMethod;
		protected EditBox ebAreaAverageCost;
		protected EditBox ebAveragePartCost;
		protected CheckBox cbPrimaryLocation;
		protected GroupBox gbOrderInformation;
		protected Button button5;
		protected MenuCommand mcDeleteStockInfo;
		protected Button button4;
		/// <summary>
		/// Page_Load is empty, so no control is filled here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first, so the Load handler is subscribed before the base
			// page starts its own initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);		
		}
		#endregion
	}
}
