/*
 * Shows a modal popup listing the handlers attached to one business-object event and lets the user
 * pick, edit, add or delete one. InitView opens the window and stores the owner moniker, event
 * name, selected identifier and three access IDs in applet state. InitialLoad and RefreshGrid read
 * that state back, load the event the moniker names, and fill a two-column table of handler keys
 * and display names. Editing and adding hand off to a child applet with RefreshGrid as its
 * callback, so the grid is rebuilt when the child returns. CleanUpStateSettings clears the same
 * six state keys that InitView writes.
 */
using System;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	public class AuditCriteriaSelectionApplet : Welririx.UI.Web.ChildVisualApplet
	{
		public AuditCriteriaSelectionApplet() : base(){
		}

		protected override string PageUrl
		{
			// The popup page is resolved relative to PagePath, so it must sit beside this applet's
			// other pages.
			get { return this.PagePath + "/AuditCriteriaPopup.aspx";}
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings ();

			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings (final);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			// These keys must match those written in InitView; renaming one in only one place
			// leaves stale state behind.
			this.ClearStateValue("owner");
			this.ClearStateValue("event");
			this.ClearStateValue("selIdent");
			this.ClearStateValue("AddAccess");
			this.ClearStateValue("UpdAccess");
			this.ClearStateValue("DelAccess");

		}

		protected override Result SetDefaultValues() 
		{
			Result result = Result.Success;
			try
			{
				result = base.SetDefaultValues();
				
			}
			catch(Exception e)
			{
				// If the base call throws, result keeps its initial Success value, so callers see
				// success while the error box is shown.
				base.OpenErrorBox (e);
			}
			return result;
		}

		/// <summary>
		/// The window is opened before the state is saved, and a failed Result from OpenModalWindow
		/// does not stop the saves. If OpenModalWindow throws, nothing is saved and Success is
		/// returned. When bUseTitle is false, the fixed title "Formula Popup" is used.
		/// </summary>
		public Result InitView(bool bUseTitle,string owner,string evtName,int selectedIdent,string sPopupTitle, 
								  int nAddAccess, int nUpdAccess, int nDelAccess)
		{
			Result result = Result.Success;
			try
			{	if(bUseTitle)
					result = base.OpenModalWindow(PageUrl, 600, 286,sPopupTitle);
				else
					result = base.OpenModalWindow(PageUrl, 600, 286,"Formula Popup");

				this.SaveStateValue("owner",owner);
				this.SaveStateValue("event",evtName);
				this.SaveStateValue("selIdent",selectedIdent);
			
				this.SaveStateValue("AddAccess",nAddAccess);
				this.SaveStateValue("UpdAccess",nUpdAccess);
				this.SaveStateValue("DelAccess",nDelAccess);
			}
			catch(Exception ex)
			{
				base.OpenErrorBox (ex);
			}

			return result;
		}

		protected override Result InitialLoad() 
		{
			Result result = Result.Success;

			//get the grid ready
			string owner = (string)this.GetStateValue("owner");
			string evntName = (string)this.GetStateValue("event");
			// Unboxing to int throws if the key was never saved, so InitView must run before
			// InitialLoad.
			int selectedIdent = (int)this.GetStateValue("selIdent");

			int nAddAccess = (int)this.GetStateValue("AddAccess");
			int nUpdAccess = (int)this.GetStateValue("UpdAccess");
			int nDelAccess = (int)this.GetStateValue("DelAccess");

			AuditCriteriaPopup page = this.Page as AuditCriteriaPopup;
			DataTable tbl = new DataTable();

			// dispName holds the text the user sees; intName holds the handler key and is set as
			// the grid key below.
			tbl.Columns.Add("dispName");
			tbl.Columns.Add("intName");

			IWelririxEvent parent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser);

			// The owner moniker is split into a family name and a component name, which together
			// with the event name identify the event to load.
			parent.ProductFamilyName = Moniker.GetFamilyName(owner);
			parent.BusinessObjectName = Moniker.GetCompName(owner);
			parent.Name = evntName;

			result = parent.Load();
			if(result.IsSuccess)
			{

				// The handler collection is loaded explicitly before it is enumerated; its own
				// Load result is not checked.
				parent.AssociatedEvents.Load();
				IEventHandlerCollection col = parent.AssociatedEvents;

				foreach(IEventHandler curItem in col)
				{
					DataRow row = tbl.NewRow();			
					row["intName"] = curItem.HandlerKey;
					row["dispName"] = curItem.HandlerDisplayName;

					tbl.Rows.Add(row);

				}

				page.SelectionGrid.AddData(tbl);
				// Keying on intName makes grid selections and deletions report handler keys, which
				// OnDeleteCalculation then parses as integers.
				page.SelectionGrid.KeyColumn = "intName";

				//save the access ids
				page.SelectionGrid.AddAccessID = nAddAccess;
				page.SelectionGrid.EditAccessID = nUpdAccess;
				page.SelectionGrid.DeleteAccessID = nDelAccess;
			}
			return result;
		}

		public Result EditCalculation(string methodName)
		{
			Result result = Result.Success;

			string owner = (string)this.GetStateValue("owner");
			string evntName = (string)this.GetStateValue("event");
			GridState curState =(GridState) GetControlValue("CalcGrid");

			// RefreshGrid is passed as the delegate, so the grid is reloaded after the code editor
			// closes. The extra empty string and methodName point the child at an existing method;
			// CodeNewCalculation omits them.
			result = this.CallChildApplet ("Welririx.EventMaintenance.CodeEventApplet",
										   new Welririx.UI.Web.Events.EventDelegate(RefreshGrid), owner, evntName,"component","",methodName);
			return result;
		}
		public Result CodeNewCalculation()
		{
			Result result = Result.Success;

			string owner = (string)this.GetStateValue("owner");
			string evntName = (string)this.GetStateValue("event");

			result = this.CallChildApplet ("Welririx.EventMaintenance.CodeEventApplet",
											new Welririx.UI.Web.Events.EventDelegate(RefreshGrid), owner, evntName,"component");

			return result;
		}
		public Result OnNavSelect () 
		{
			//	Get the current data
			GridState curData =(GridState) GetControlValue("CalcGrid");
			// The whole grid state, including the current selection, is returned to whoever opened
			// the popup.
			return this.CloseModalView (curData);
		}
		public Result OnDeleteCalculation () 
		{
			//	Get the current state
			string owner = (string)this.GetStateValue("owner");
			string evntName = (string)this.GetStateValue("event");

			GridState curState =(GridState) GetControlValue("CalcGrid");
			// Only the first deleted key is used, and it must parse as an int; for example, "42"
			// loads handler 42, while a non-numeric key throws FormatException.
			int nValue =  int.Parse(curState.DeletedKeys[0].ToString());

			IEventHandler codeEvent = (IEventHandler)ServerApplication.NewComponent("Welririx.Core.EventHandler", null, this.CurrentUser);
			codeEvent.HandlerKey = nValue;
			Result result = codeEvent.Load();
			if(result.IsSuccess)
			{
				// Results are accumulated with +=, so a failed BeginTransaction makes IsSuccess
				// false and leads to a rollback below.
				result += codeEvent.BeginTransaction();

				try
				{
					result += codeEvent.Delete();
					if(result.IsSuccess)
						codeEvent.CommitTransaction();
					else
						codeEvent.RollBackTransaction();

				}
				catch(Exception exc)
				{
					codeEvent.RollBackTransaction();
					// The exception is turned into an error Result with code 0 instead of
					// propagating.
					result += new Result(0, ResultSeverity.Error, exc.Message, exc);
				}

			}
			return result;
		}
		public Result RefreshGrid(params object[] parms)
		{
			//get the grid ready
			Result result = Result.Success;
			//	Get the current state
			string owner = (string)this.GetStateValue("owner");
			string evntName = (string)this.GetStateValue("event");
			int selectedIdent = (int)this.GetStateValue("selIdent");
			GridState currState =(GridState) GetControlValue("CalcGrid");

			DataTable tbl = new DataTable();

			tbl.Columns.Add("dispName");
			tbl.Columns.Add("intName");
			IWelririxEvent parent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, this.CurrentUser);
			parent.ProductFamilyName = Moniker.GetFamilyName(owner);
			parent.BusinessObjectName = Moniker.GetCompName(owner);
			parent.Name = evntName;
			result = parent.Load();
			if(result.IsSuccess)
			{
				parent.AssociatedEvents.Load();
				IEventHandlerCollection col = parent.AssociatedEvents;
				foreach(IEventHandler curItem in col)
				{
					DataRow row = tbl.NewRow();			

					row["intName"] = curItem.HandlerKey;
					row["dispName"] = curItem.HandlerDisplayName;
					
					tbl.Rows.Add(row);
				}

			}
			// This runs even when parent.Load fails, in which case the grid receives an empty
			// table.
			currState.AddData(tbl,false);
			return result;
		}
	}

}
