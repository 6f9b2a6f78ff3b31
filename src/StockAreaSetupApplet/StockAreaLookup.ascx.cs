using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>
	///		Search layout for the stock area lookup.
	/// </summary>
	public class StockAreaLookup : System.Web.UI.UserControl
	{
#region Protected Fields
		/// <summary>
		/// ASP.NET binds each markup control to the field whose name matches its ID, so renaming
		/// only one side leaves the field null.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar			nbSearchPartCatalog;
		protected Welririx.UI.Web.Controls.EditBox				EBStockArea;
		protected Welririx.UI.Web.Controls.EditBox				EBDescription;
		protected Welririx.UI.Web.Controls.AssetControl			AssetControl1;
		protected Welririx.UI.Web.Controls.Grid					gdStockAreaLookup;
		protected Welririx.UI.Web.Controls.GridColumn				gcAssetType;
		protected Welririx.UI.Web.Controls.GridColumn				gcUnitID;
		protected Welririx.UI.Web.Controls.GridColumn				gcStockAreaKey;
		protected Welririx.UI.Web.Controls.SearchGridLayout		SearchGridLayout1;
#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler is attached before base.OnInit
			// raises Init.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load +=new System.EventHandler(this.Page_Load);
		}
#endregion
	}
}
