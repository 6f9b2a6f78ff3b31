// Stand-in of the Welririx platform: the commands a page sends to the browser, printed by the host.
namespace Welririx.UI.Web.Controls
{
	public abstract class Command
	{
		public abstract string Describe();

		/// <summary>What the command does to the page's controls.</summary>
		public virtual void Apply(Page page) { }
	}

	public class CmdSetValidationMsg : Command
	{
		readonly string control, message;

		public CmdSetValidationMsg(string control, string message)
		{
			this.control = control;
			this.message = message;
		}

		public override string Describe() { return "validation " + control + ": " + message; }
	}

	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType { Notification, MBT_Warning }

		readonly string message;
		readonly MessageBoxType type;

		public CmdShowMessageBox(string message, MessageBoxType type)
		{
			this.message = message;
			this.type = type;
		}

		public override string Describe() { return (type == MessageBoxType.MBT_Warning ? "warning box: " : "message box: ") + message; }
	}

	public class CmdUpdateRecordSuccess : Command
	{
		public override string Describe() { return "record updated"; }
	}

	public class CmdSetInternalButtonVisible : Command
	{
		readonly string button;
		readonly bool visible;

		public CmdSetInternalButtonVisible(string button, bool visible)
		{
			this.button = button;
			this.visible = visible;
		}

		public override string Describe() { return "button " + button + (visible ? " visible" : " hidden"); }

		public override void Apply(Page page)
		{
			System.Web.UI.Control control = page.FindControl(button);
			if (control != null) control.Visible = visible;
		}
	}
}
