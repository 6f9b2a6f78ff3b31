/*
 * Lists stock areas not marked deleted and deletes the selected ones after the user confirms.
 * OnStockAreaDelete reads the selected grid keys and saves them in state as "DeletedKey", with
 * "CurrentPage" set to the confirm page, then opens that page in a modal window. InitialLoad
 * relabels the confirm button when that page is current. On OK, CloseModalView is given the name
 * "DeleteStockArea". DeleteStockArea reads the keys back, checks each area's stock and the user's
 * access right, deletes what it can, reports the names it skipped, and searches again. One
 * StockArea component, created by SetDefaultValues and kept in CompList, is reused for every key.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Search;

namespace Welririx.Inventory.StockAreaSetupApplet
{
    /// <summary>
    /// StockAreaLookupApplet for StockArea Lookup.
    /// </summary>
	public class StockAreaLookupApplet : Welririx.Search.SearchApplet
	{
		/// <summary>
		/// The ID under which the shared StockArea component is stored in CompList;
		/// IsStockAreaWithoutStock and DoStockAreaDelete both fetch it by this ID.
		/// </summary>
		private const string m_STOCKAREA = "StockArea";

		public StockAreaLookupApplet()
		{
		}
		
		/// Initializes the view.
		/// Called when the view is first getting constructed.
		public override Result InitView()
		{
			Result result = Result.Success;
			result = base.InitView(false, base.PagePath + "/StockAreaLookup.ascx");

			return result;
		
		}	
		/*******************************************************
		 * InitialLoad() is called by InitView() to do the initial 
		 * loading of the applet, such as setting focus, disabling 
		 * and enabling buttons, etc.
		 * **************************************************/
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			
			try
			{
				result	= base.InitialLoad();

				if(result.IsSuccess)
				{
					// "CurrentPage" is set by OnStockAreaDelete and cleared in
					// CleanUpStateSettings, so while it names the confirm page this load is for
					// the modal dialog.
					string strPage = (string)GetStateValue("CurrentPage");
					if (strPage != null)
					{
						if (strPage.CompareTo(@"StockAreaDeleteConfirm.aspx") == 0)
						{
                            // FindControl returns null when the current layout has no such
                            // control, so the text is set only where the button exists.
                            TextButton	tbConfirmStockAreaDelete = (TextButton)FindControl("tbStockAreaDeleteConfirm");
							if (tbConfirmStockAreaDelete != null)
							{
								tbConfirmStockAreaDelete.Text	= "  Delete Stock Area(s) ?";
							}
						}
					}
				}
			}
			catch(Exception excp)
			{
				OpenErrorBox(excp);
			}

			return result;
		}

		/*******************************************************
		 * SetDefaultValues() method is called thru InitView().
		 * It returns a result.
		 * **************************************************/
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			try
			{
				result = base.SetDefaultValues();

				if (result.IsSuccess)
				{
					// The component is created only once; if CompList already holds it, it is
					// reused and keeps its first AddedBy and AddedDateTime values.
					if (this.CompList.GetByID(m_STOCKAREA) == null)
					{
						IStockArea oStockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", null, this.CurrentUser);

						if(oStockArea != null)
						{
							this.CompList.Add(oStockArea, m_STOCKAREA);

							oStockArea.AddedBy		= this.CurrentUser.Employee.ToString();
							oStockArea.AddedDateTime = DateTime.Now;
						}
					}
				}
            }
			catch (Exception excp)
			{
                // Unlike InitialLoad, a failure here is not shown in a dialog; it is returned as
                // an error Result that carries the exception.
                result = new Result(30107L, ResultSeverity.Error, "Error Initializing view in stock area lookup applet", excp);
			}

			return result;
		}

		
		/*******************************************************
		 * CleanUpStateSettings() cleans up state settings.
		 * Called when closing the applet.
		 * Our implementation removes the cached delete keys and current page from state.
		 * **************************************************/
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Removes the keys saved by OnStockAreaDelete and the page marker, so a later open
			// neither relabels the button nor reads old keys.
			this.ClearStateValue("DeletedKey");
            this.ClearStateValue("CurrentPage");
		}

        /*******************************************************
         *  OnStockAreaDelete method activates the StockAreaDeleteConfirm.
         * **************************************************/
		
		public Result OnStockAreaDelete()
		{
			Result					result = Result.Success;
			ArrayList				Keys = new ArrayList();

			// When no row is selected, GetStockAreaKeys shows its own message and returns an empty
			// list, so the Count check below skips the dialog.
			result = GetStockAreaKeys(out Keys);
			
			if(Keys.Count > 0)
			{
				this.SaveStateValue("DeletedKey", Keys);
				this.SaveStateValue("CurrentPage", "StockAreaDeleteConfirm.aspx");
				result = OpenModalWindow(this.PagePath + "/StockAreaDeleteConfirm.aspx", 400, 236, "Stock Area Delete Confirm");
			}

			return result;
		}
		public Result OnDeleteConfirmCancel()
		{
			// Cancel only closes the view; "DeletedKey" stays in state until the next delete
			// overwrites it or cleanup clears it.
			return CloseView(false);

		}
		public Result OnDeleteConfirmOK()
		{
			return CloseModalView("DeleteStockArea");
		}

		public Result DeleteStockArea()
		{
			Result	result = Result.Success;

			try
			{
				ArrayList StockAreaWithStockNames = new ArrayList();
				ArrayList StockAreaWithoutAccessNames = new ArrayList();
				ArrayList Keys = new ArrayList();
	
				// The keys are the ints that GetStockAreaKeys collected and OnStockAreaDelete
				// saved.
				Keys = (ArrayList)this.GetStateValue("DeletedKey");
			
				if(Keys.Count > 0)
				{
					string StockArea;
					foreach (int nKey in Keys)
					{
						// Each key lands in one of three cases. If the area holds stock, its name
						// is listed. If it holds no stock but the user lacks the "Inventory
						// Control/Stock Area/<name>" right, its name goes to a second list.
						// Otherwise the area is deleted. The results are combined with +.
						if(IsStockAreaWithoutStock(nKey, out StockArea))
						{
							if (CurrentUser.HaveAccRight("Inventory Control/Stock Area/" + StockArea))
							{
								result = result + DoStockAreaDelete(nKey);
							}
							else
							{
								StockAreaWithoutAccessNames.Add(StockArea);
							}
						}
						else
						{
							StockAreaWithStockNames.Add(StockArea);
						}
					}

					if (StockAreaWithStockNames.Count > 0)
					{	
						string Message = "";
						bool			bNameAdded = false;
						// Joins the names as quoted, comma-separated text; for names A and B the
						// result is 'A', 'B'.
						for(int x = 0; x < StockAreaWithStockNames.Count; ++x)
						{
							if (bNameAdded)
								Message = Message + ", " + "'" + StockAreaWithStockNames[x] + "'";
							else
							{
								Message = Message + "'" + StockAreaWithStockNames[x] + "'";
								bNameAdded = true;
							}
						}						
                        string strFormat = "StockedArea";
                        // strFormat starts as the resource key and is passed by ref; the text that
                        // LoadLocalString leaves in it is then used as a format pattern, with the
                        // name list as argument 0.
                        result = result + LoadLocalString(ref strFormat, "StockedArea");

						strFormat   = string.Format(strFormat, Message);                        	
						
						this.OpenMessageBox(strFormat);
					}

					if (StockAreaWithoutAccessNames.Count > 0)
					{	
						string sMessage = "";
						bool			bNameAdded = false;
						for(int x = 0; x < StockAreaWithoutAccessNames.Count; ++x)
						{
							if (bNameAdded)
								sMessage = sMessage + ", " + "'" + StockAreaWithoutAccessNames[x] + "'";
							else
							{
								sMessage = sMessage + "'" + StockAreaWithoutAccessNames[x] + "'";
								bNameAdded = true;
							}
						}						
                        string strFormat = "StockAreaDelete";
                        result = result + LoadLocalString(ref strFormat, "StockAreaDelete");
                        
						strFormat   = string.Format(strFormat, sMessage);                        	
						
						this.OpenMessageBox(strFormat);
					}
				
					// The grid is refreshed only when every delete and string load succeeded; the
					// search runs again, and the selections are then cleared so no removed row
					// stays selected.
					if (result.IsSuccess) 
					{
						this.PerformSearch();
					
						string							strGridId       = GetDecoratedName(@"gdStockAreaLookup");
						GridState						gridSearchResults  = (GridState) this.GetControlValue(strGridId);
       
							gridSearchResults.ClearSelections();

					}
				}
			}
			catch (Exception excp)
			{
				OpenErrorBox(excp);
			}

			return result;
		}

		private Result DoStockAreaDelete(int nSelectedKey)
		{
			Result					result = Result.Success;

			// The shared component is re-keyed on every call, so LoadByKey must run before Delete
			// to act on this key's row.
			IStockArea oStockArea = (IStockArea)this.CompList.GetByID(m_STOCKAREA);
			if(oStockArea != null)
			{
				oStockArea.StockAreaKey = nSelectedKey;
				result = oStockArea.LoadByKey();	
				// When the key loads no row, the delete is skipped.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result = result + oStockArea.Delete();
				}
			}	

			return result;
		}

		private Result GetStockAreaKeys(out ArrayList RetKeys)
		{
			Result					result = Result.Success;
			ArrayList				Keys = new ArrayList();

			string					gridID = GetDecoratedName(@"gdStockAreaLookup");
			GridState				grid = (GridState) this.GetControlValue(gridID);

			int nStockAreaKey = 0;
			// With no grid state the result is an empty list and no message, and the caller does
			// nothing.
			if (grid != null)
			{
				if(grid.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow row in grid.SelectedRows)
					{
						// The StockAreaKey cell value is turned into a string and parsed as int.
						nStockAreaKey = int.Parse(row.Cells["StockAreaKey"].Value.ToString());
						Keys.Add(nStockAreaKey);
					}
				}
				else
				{
                    string strFormat = "SelectItem";
                    result = result + LoadLocalString(ref strFormat, "SelectItem");

					this.OpenMessageBox(strFormat);
				}
			}

			RetKeys = Keys;

			return result;

		}
        
		/// <summary>
		/// Performs a search restricted to stock areas that are not deleted and returns a
		/// result code depending on the success of the search.
		/// </summary>
		/// <param name="wheres">Where statement.</param>
		/// <param name="substitute">Details of substituting the where statement.</param>
		/// <returns>Success code if search is successful.</returns>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Result result = Result.Success;
		
			try
			{
				// The wheres argument passed in is replaced, so the base search always gets only
				// the condition StockArea.IsDeleted = 0.
				wheres = new DBOperativeCollection();
				wheres.Add(new IDOperativeByCommonID("Inventory", "StockArea.IsDeleted", ComparisonOperator.Equal, 0));
			
				result = base.PerformSearch(wheres, substitute);
		
			}
			catch (Exception excp)
			{
				OpenErrorBox(excp);
			}

			return result;
		}

		/// <summary>
		/// Sums lot Quantity over the lot information of each location in the area and over the
		/// area-level stock. It returns true when the total is zero or less; lots of 2 and 0 give
		/// 2, so it returns false. It also returns the loaded area's name.
		/// </summary>
		private bool IsStockAreaWithoutStock(int nSelectedKey, out string StockArea)
		{
			double					dStock = 0;
			IStockArea oStockArea = (IStockArea)this.CompList.GetByID(m_STOCKAREA);
			if(oStockArea != null)
			{
				oStockArea.StockAreaKey = nSelectedKey;
				oStockArea.LoadByKey();	
				foreach (IStockLocation oStockLocation in oStockArea.StockLocations)
				{
					foreach (IStockInformation oStockInformation in oStockLocation.LocationStockInformation)
					{
						
						foreach (IStockLotInfo oStockLotInformation in oStockInformation.LocationLotStockInformation)
						{
							dStock = dStock + oStockLotInformation.Quantity;
						}
					}
				}	
				foreach (IStockInformation oStockInformation in oStockArea.StockAreaStockInformation)
				{
						
					foreach (IStockLotInfo oStockLotInformation in oStockInformation.LocationLotStockInformation)
					{
						dStock = dStock + oStockLotInformation.Quantity;
					}
				}


			}	
			
			StockArea = oStockArea.StockArea;

			if (dStock > 0)
			{
				return false;
			}
			else
			{	
				return true;
			}
		}
	}
}
