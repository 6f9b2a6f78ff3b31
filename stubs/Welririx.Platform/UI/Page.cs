// Stand-in of the Welririx platform: the base pages; a page hands itself to its applet when it loads.
using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	public class Page : System.Web.UI.Page
	{
		public string HeaderTitle { get; set; }

		/// <summary>The file name of the page ("LocationStockInformation.aspx").</summary>
		public string ViewPage { get; private set; }

		public Result AddCommand(Command command)
		{
			command.Apply(this);
			AppletRuntime.Log.Add(command.Describe());
			return Result.Success;
		}

		protected override void OnLoad(EventArgs e)
		{
			ViewPage = System.IO.Path.GetFileName(Request.FilePath);
			base.OnLoad(e);
			AppletRuntime.PageLoaded(this);
		}
	}

	public class InfoViewerPage : Page { }
}
