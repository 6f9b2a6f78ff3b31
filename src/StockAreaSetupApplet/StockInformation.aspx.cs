/*
 * Declares the server-side page class for a stock information form, with protected fields for its
 * edit boxes, check boxes, drop-down, group boxes, buttons and navigation bar, plus two event
 * handlers. OnInit calls InitializeComponent first, which subscribes Page_Load to the page's Load
 * event and ebMaxOnHandQty_TextChanged to that edit box's TextChanged event, and only then runs
 * base initialization. Both handlers have empty bodies, so neither a page load nor an edit of the
 * maximum on-hand quantity runs any logic here.
 */
using System;

using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{	
	public class MultiStockInformation : Page
	{
		/// <summary>
		/// Each protected field is assigned by the page framework to the markup control with the
		/// same ID, so a renamed or missing control leaves its field null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox ebExtraQty;
		protected Welririx.UI.Web.Controls.EditBox ebExtraLevel;
		protected Welririx.UI.Web.Controls.EditBox ebTo;
		protected Welririx.UI.Web.Controls.EditBox ebFrom;
		protected Welririx.UI.Web.Controls.GroupBox gbSeasonalDemand;
		protected Welririx.UI.Web.Controls.EditBox ebEstYearlyUsage;
		protected Welririx.UI.Web.Controls.EditBox ebCarryingCost;
		protected Welririx.UI.Web.Controls.EditBox ebMaxOnHandQty;
		protected Welririx.UI.Web.Controls.EditBox ebReorderQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebReorderLevel;
		protected Welririx.UI.Web.Controls.EditBox ebReorderLevelConfidenceFactor;
		protected Welririx.UI.Web.Controls.EditBox ebNormalPOLeadTime;
		protected Welririx.UI.Web.Controls.EditBox ebNormalBidPeriod;
		protected Welririx.UI.Web.Controls.CheckBox cbAutomaticRequisition;
		protected Welririx.UI.Web.Controls.CheckBox cbAllowOrdering;
		protected Welririx.UI.Web.Controls.GroupBox gbAssociated;
		protected Welririx.UI.Web.Controls.EditBox ebLastCount;
		protected Welririx.UI.Web.Controls.EditBox ebCode;
		protected Welririx.UI.Web.Controls.GroupBox gbAudits;
		protected Welririx.UI.Web.Controls.EditBox ebQtyperHeight;
		protected Welririx.UI.Web.Controls.EditBox ebHeightMeasurement;
		protected Welririx.UI.Web.Controls.EditBox ebQtyperUnitofIssue;
		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		protected Welririx.UI.Web.Controls.EditBox ebLedgerCode;
		protected Welririx.UI.Web.Controls.DropDownBox DDBCostingMethod;
		protected Welririx.UI.Web.Controls.EditBox ebAreaAverageCost;
		protected Welririx.UI.Web.Controls.EditBox ebAveragePartCost;
		protected Welririx.UI.Web.Controls.CheckBox cbPrimaryLocation;
		protected Welririx.UI.Web.Controls.GroupBox gbOrderInformation;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected Welririx.UI.Web.Controls.NavigationBar nbPartStockInformation;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
	
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent dereferences ebMaxOnHandQty, so that control must already be
		/// assigned when OnInit runs, or the subscription throws before base.OnInit is reached.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ebMaxOnHandQty.TextChanged += new System.EventHandler(this.ebMaxOnHandQty_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Subscribed by InitializeComponent, but with an empty body, so a page load does nothing
		/// beyond the base class's processing.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void ebMaxOnHandQty_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
