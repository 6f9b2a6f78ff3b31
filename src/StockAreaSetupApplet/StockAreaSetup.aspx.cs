/*
 * Code-behind for the page that creates a stock area. It declares the page's controls as fields.
 * In OnInit, before base.OnInit runs, it wires the Page_Load and EBDescription_TextChanged
 * handlers and sets the header title to "Create Stock Area". Both handlers are empty, so the
 * page's behaviour comes from the base Page and its controls.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>
	/// Page for creating a stock area.
	/// </summary>
	public class StockAreaSetup : Welririx.UI.Web.Controls.Page
	{
#region Protected Fields
		protected Welririx.UI.Web.Controls.NavigationBar			NBStockAreaSetup;
		protected Welririx.UI.Web.Controls.EditBox				EBStockArea;
		protected Welririx.UI.Web.Controls.EditBox				EBDescription;
		protected Welririx.UI.Web.Controls.GroupBox				gbAdditionalInfo;
		protected Welririx.UI.Web.Controls.DropDownBox			DDBCostingMethod;
		protected Welririx.UI.Web.Controls.AssetControl			AssetControl1;
		protected Welririx.UI.Web.Controls.CheckBox				CBAreMultiplesPerLocationAllowed;
		protected Welririx.UI.Web.Controls.CheckBox				CBLocationsRequired;
		protected Welririx.UI.Web.Controls.GridColumn				gcStockLocationKey;
		protected Welririx.UI.Web.Controls.GridColumn				gcStockLocKey;
		protected Welririx.UI.Web.Controls.GridColumn				gcAssociatedPart;
		protected Welririx.UI.Web.Controls.Button					button1;
		protected Welririx.UI.Web.Controls.Button					button2;
		protected Welririx.UI.Web.Controls.Grid					gdPartStockInformation;
		protected Welririx.UI.Web.Controls.Grid					gdAudits;
		protected Welririx.UI.Web.Controls.GridColumn				gcAuditDefinitionKey;
		protected Welririx.UI.Web.Controls.GridColumn				gcAuditCriteriaKey;
		protected Welririx.UI.Web.Controls.UserControlContainer	uccBudgetNumber;
		protected Welririx.UI.Web.Controls.Label					Label1;
		protected Welririx.UI.Web.Controls.Grid					gdStockLocation;
#endregion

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
			// InitializeComponent runs first, so the title and the handlers are already in place
			// during base initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.EBDescription.TextChanged +=new System.EventHandler(this.EBDescription_TextChanged);
			this.HeaderTitle = "Create Stock Area";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// The handler is attached in InitializeComponent, but description changes do nothing here.
		/// </summary>
		private void EBDescription_TextChanged(object sender, System.EventArgs e)
		{	
		}
	}
}
