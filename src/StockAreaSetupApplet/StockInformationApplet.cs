/*
 * Initializes the applet's view by opening StockInformation.aspx under PagePath with dimensions
 * 600 and 536, returning that call's Result.
 */
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	public class StockInformationApplet : Welririx.UI.Web.VisualApplet
	{
		protected override string PageUrl
		{
			get
			{
				return PagePath+"/StockInformation.aspx";
			}
		}

		public override Result InitView()
        {
			Result r = Result.Success;
			r = base.OpenWindow(PageUrl,600, 536);

			return r;
        }
	}
}
