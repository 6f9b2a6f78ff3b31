// Stand-in of the Welririx platform: the delegates by which applets hand answers back.
using Welririx.Core;

namespace Welririx.UI.Web.Events
{
	/// <summary>Receives a window's or child applet's answer.</summary>
	public delegate Result EventDelegate(params object[] args);

	/// <summary>A child applet opened by an applet (CancelChildApplets asks its predicate of each).</summary>
	public class VisualDelegate
	{
		public string AppletID { get; set; }
		public object Applet { get; set; }
	}
}
