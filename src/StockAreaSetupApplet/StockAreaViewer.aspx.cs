namespace Welririx.Inventory.StockAreaSetupApplet 
{
	using System;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// Displays the Stock Area setup
	/// </summary>
	public class StockAreaViewer : Welririx.UI.Web.Controls.InfoViewerPage
	{
		/// <summary>
		/// Field names must match the control IDs in the page markup, because ASP.NET binds each
		/// protected field to the control with that ID.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox EBStockArea;
		protected Welririx.UI.Web.Controls.EditBox EBDescription;
		protected Welririx.UI.Web.Controls.TabPane tpSAInfoViewer;
		protected Welririx.UI.Web.Controls.NavigationBar nbStockAreaViewer;
		protected Welririx.UI.Web.Controls.TabPage tabPage2;
		protected Welririx.UI.Web.Controls.TabPage tpAudit;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		
		#region Web Form Designer generated code

		private void Page_Load(object sender, System.EventArgs e)
		{

		}
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is attached before the
		/// Init event is raised.
		/// </summary>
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

        private void EBDescription_TextChanged(object sender, System.EventArgs e)
        {
        }
	}
}
