namespace Welririx.Inventory.StockAreaSetupApplet 
{
	using System;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// User control placed inside a page; its Load handler is attached in OnInit, so it runs during
	/// the hosting page's Load phase.
	/// </summary>
	public class StockAreaViewer_Information : System.Web.UI.UserControl
	{
		/// <summary>
		/// These field names have to match the control IDs in the control's markup, or the fields
		/// stay null.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox CBLocationsRequired;
		protected Welririx.UI.Web.Controls.CheckBox CBAreMultiplesPerLocationAllowed;
		protected Welririx.UI.Web.Controls.AssetControl AssetControl1;
		protected Welririx.UI.Web.Controls.DropDownBox DDBCostingMethod;
		protected Welririx.UI.Web.Controls.UserControlContainer uccBudgetNumber;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;

		#region Web Form Designer generated code

		private void Page_Load(object sender, System.EventArgs e)
		{

		}
		protected override void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        private void EBBudgetNumber_TextChanged(object sender, System.EventArgs e)
        {

        }
	}
}
