using System;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Events;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>
	/// Page shown after a stock area is added, displaying the message passed in the query string.
	/// </summary>
	public class PostAddStockArea : Page
	{
		protected TextTemplate TextTemplate1;
		protected NavigationBar NavigationBar1;
		protected TextTemplate TextTemplate3;
		protected TextTemplate TextTemplate2;
		protected Label lbMessage;
		protected GroupBox gbStockAreaSummary;
		protected Button Button1;
		protected GroupBox gbPostAddMessage;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Msg comes from the request, so it is HTML-encoded before it is shown.
			lbMessage.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["Msg"]);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Page_Load is attached before the base init runs, so it is in place when Load fires.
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
