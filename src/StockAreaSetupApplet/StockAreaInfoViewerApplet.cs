/*
 * Drives the stock area viewer and its pop-up pages. It loads one stock area by key and fills the
 * information, locations and audit-code tabs. It opens modal windows to add or edit location stock
 * data and part stock data, then saves those edits back into the stock area. Work is shared
 * through CompList components, registered under the m_ ids, and through named state values that
 * carry flags between page loads and windows. A typical edit runs in order: an Open method seeds
 * CompList and the state flags; the modal page's Save method validates and closes the view under a
 * follow-up name; the follow-up method merges the data and calls UpdateStockArea;
 * LoadStockLocations then rebuilds the locations grid from SQL. Most user actions first check
 * HaveStockAreaAccRight against the key held in the "StockAreaKey" state value.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Resources.Employee;
using Welririx.Inventory.PartCatalog;
using Welririx.Inventory.StockArea;
using Welririx.Inventory.StockLocation;
using Welririx.Inventory.StockInformation;
using Welririx.Inventory.AuditDefinition;

namespace Welririx.Inventory.StockAreaSetupApplet
{
    /// <summary>
    /// This InfoViewerApplet allows for the selection of StockArea.
    /// </summary>
    public class StockAreaInfoViewerApplet : InfoViewerApplet
    {
        #region Public Constants
        /// <summary>
        /// Result code that LoadStockLocations attaches when building the locations grid throws.
        /// The exception goes into the result instead of an error box.
        /// </summary>
        public const long LocationLoadError = -4500001;
        #endregion Public Constants

        #region Private Constants
        /// <summary>
        /// CompList id of the stock area being viewed. The m_ constants that follow are either
        /// CompList ids or state-value keys, and the open, save and load methods below must use the
        /// same strings to find each other's data.
        /// </summary>
        private const string m_STOCKAREA = "StockArea";
        private const string m_STOCKINFORMATION = "StockInformation";
        private const string m_STOCKLOCATION = "StockLocation";
        private const string m_CostingMethod_Load = "CostingMethodLoad";
        private const string m_LocationInformation_Add = "LocationInformationAdd";
        private const string m_PartStockInformation_Add = "PartStockInformationAdd";
        /// <summary>
        /// CompList id of the location collection created in SetDefaultValues. It is different from
        /// m_STOCKLOCATION, which holds the single location being edited in a modal window.
        /// </summary>
        private const string m_STOCKLOCATIONS = "StockLocations";
        /// <summary>
        /// State key set by OpenStockInformationWin. It is true when the parts grid is bound to the
        /// area's parts without a location, and SavePartInformation reads it to choose where a new
        /// part is attached.
        /// </summary>
        private const string m_AddPartWithoutLoc = "_AddPartWithoutLoc";
		#endregion Private Constants

		#region Private Fields
		/// <summary>
		/// Static, so one instance is shared by every applet instance in the process. It is created
		/// on first use from CostingMethod.config under the server path and then reused, both by
		/// InitialLoad and by LoadCostingMethodDropDown.
		/// </summary>
		private static DropdownSource m_DROPDOWNSOURCE;
		#endregion Private Fields

		#region Constructors
		/// <summary>
        /// Default constructor.
        /// </summary>
        public StockAreaInfoViewerApplet()
        {
        }
        #endregion Constructors

        #region Protected Properties
        /// <summary>
        /// Overriden accessor to specify the view page for this applet.
        /// </summary>
        protected override string PageUrl
		{
			// InitView() opens this page.
			get{ return this.PagePath + "/StockAreaViewer.aspx";}
		}

		protected string SessionPopupSource
		{
			// Session key scoped by the applet instance id, so two open viewers do not overwrite
			// each other's pop-up source. OnAuditCriteriaFormulaPopup writes it, and
			// AuditCriteriaPopupClosed reads it and removes it.
			get {return this.VContext.InstanceId + "_SOURCE";}
		}
        #endregion Protected Properties
		
		#region UIF methods

		/// <summary>
		/// Overrides SetDefaultValues. Inits the CompList with a new StockArea and StockLocation collection component.
		/// </summary>
		/// <returns>Result</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			try
			{
				result = base.SetDefaultValues();
				
				if (result.IsSuccess)
				{
					// CompList is emptied before fresh components are registered. Nothing is added
					// if the base call or Clear fails.
					result = CompList.Clear();
					
					if (result.IsSuccess)
					{
						// If the factory returns null, nothing is registered under m_STOCKAREA.
						// Most methods below then find no stock area and quietly skip their work.
						IStockArea stockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", 
							null, CurrentUser);
						if (stockArea != null)
						{
							CompList.Add(stockArea, m_STOCKAREA);
						}
												
						// An empty location collection is registered under m_STOCKLOCATIONS. The
						// grids work from stockArea.StockLocations and SQL rather than from this
						// entry.
						IStockLocationCollection slCollection = 
							(IStockLocationCollection)NewComponent("Welririx.Inventory.StockLocationCollection");
						
						if (slCollection != null)
						{
							CompList.Add(slCollection, m_STOCKLOCATIONS);
						}
					}
				}
			}
			catch(Exception exc)
			{
				// Exceptions are reported in an error box, and the method returns whatever result
				// had been reached before the throw.
				OpenErrorBox(exc);
			}

			return result;
		}
		
		/// <summary>
		/// Overridden CleanUpStateSettings that removes all the State values.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// The base cleanup runs first. The keys cleared next are every state value this applet
			// writes, so a reopened viewer starts with no stale flags.
			base.CleanUpStateSettings ();

            ClearStateValue("StockAreaKey");
			ClearStateValue(m_LocationInformation_Add);
            ClearStateValue("StockInfoAvailable");
			ClearStateValue("LocationsRequired");
			ClearStateValue(m_CostingMethod_Load);

			ClearStateValue("ComponentIndex");
			ClearStateValue(m_PartStockInformation_Add);
			ClearStateValue("DeletedKey");
			ClearStateValue("CurrentPage");
			ClearStateValue("MultipleParts");
            ClearStateValue(m_AddPartWithoutLoc);
		}

		/// <summary>
		/// Method to open the Information Viewer.
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			Result result = Result.Success;

			// Opens the viewer page at a fixed 915 by 636 size. InitView(object) calls this only
			// after the stock area has loaded.
			result = this.OpenWindow(PageUrl, 915, 636);
		
			return result;
		}

        /// <summary>
        /// Initializes the viewer. It takes the StockAreaKey as a background parameter.
        /// </summary>
        /// <param name="objKey">StockAreaKey</param>
        /// <returns>Result</returns>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			
			try
			{
				// The key is passed to InitInfoViewer and is also saved as "StockAreaKey" before
				// the result is checked. LoadStockArea and every access-right check read it back
				// from state.
				result = this.InitInfoViewer(objKey, m_STOCKAREA);
					
				// The unboxing cast needs an int. Any other key type throws here, and the
				// exception is reported by the catch block below.
				int key = (int)objKey;
				SaveStateValue("StockAreaKey", key);

				if (result.IsSuccess)
				{
					// LoadStockArea takes its key from state, so the SaveStateValue call above
					// must come first.
					result = result + LoadStockArea();

					if (result.IsSuccess)
					{
						result = result + InitView();
					}
					else
					{
						// On a failed load the window is not opened. A localized "LoadError"
						// message is shown instead.
						string loadError = "LoadError";
						result = result + LoadLocalString(ref loadError, loadError);
						result = result + OpenMessageBox(loadError);
					}						
				}
			}
			catch(Exception exc)
			{
				OpenErrorBox(exc);
			}
				
			return result;
		}

		/// <summary>
		/// Determines whether the current user has access rights to the stock area.
		/// </summary>
		/// <param name="intSA">int</param>
		/// <returns>bool</returns>
		public bool HaveStockAreaAccRight(int intSA)
		{
			// Loads a separate stock area component by key, so the check never depends on the copy
			// held in CompList.
			Result result = Result.Success;
			bool haveAccRight = false;
			IStockArea stockArea =(IStockArea) NewComponent("Welririx.Inventory.StockArea");
			stockArea.StockAreaKey = intSA;
			result = stockArea.LoadByKey();
			// The access path has three entries: the "Inventory Control" module, the "Stock Area"
			// function and the area's own name. Rights are therefore granted per named area.
			List<string> appList = new List<string>();

            appList.Add("Inventory Control");
            appList.Add("Stock Area");
			appList.Add(stockArea.StockArea);

			// Returns true only when the load succeeded, found a row, and the user has access to
			// the path. For example, a key with no matching area gives IsNoDataFound, so the
			// method returns false even for a user with full rights.
			if (result.IsSuccess && (!result.IsNoDataFound) && (CurrentUser.HasAccess(appList)))
			{
				haveAccRight = true;
			}
			return haveAccRight;
		}

		#endregion UIF methods

		#region UI Methods

		/// <summary>
		/// Loads the tab contents of the viewer.
		/// Controls the visibility of the Edit button based on user rights.
		/// Prepares the stock information pages and loads the costing method drop down.
		/// </summary>
		/// <returns>Result</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			
			try
			{
				// The page name chooses the work. The main viewer goes through base.InitialLoad
				// and the tabs; the stock-information pop-ups only set up their controls further
				// down.
				if (VContext.Page.ViewPage == "StockAreaViewer.aspx")
				{
					result = base.InitialLoad();
					
					if (result.IsSuccess)
					{
						// The Edit button is shown only when the user holds rights on the current
						// area.
						result += SetEditButtonVisibility();
					}

					StockAreaViewer viewer = (StockAreaViewer) VContext.Page;
					TabPane tabPane = (TabPane)viewer.FindControl("tpSAInfoViewer");

					foreach (Control tabPage in tabPane.Controls)
					{
						TabPage tp = (TabPage)tabPage;


						// Only the tab whose Moniker matches the current request is loaded. The
						// other tabs get their content on later requests.
						if(tp.Moniker == VContext.Moniker.MonikerName)
						{

							tp.AppletId = VContext.InstanceId;
                    
							// Each tab method maps to its own user control. The information tab
							// also fills the costing-method list, which needs the control to be
							// loaded first so that DDBCostingMethod exists.
							switch(tp.Method)
							{
								case "SwapTab_Information":															
									result += tp.LoadContent(this.PagePath + "/StockAreaViewer_Information.ascx");
									if(result.IsSuccess)
									{
										result += LoadCostingMethodDropDown();
									}

                                    // The contact container is retitled at PreRender by
                                    // PreRenderContacts, after its own controls have been built.
                                    UserControlContainer uccContact = (UserControlContainer)this.FindControl("uccContact");
                                    if(uccContact != null)
                                    {
                                        uccContact.PreRender += new EventHandler(PreRenderContacts);
                                    }
    
									break;
						
								case "SwapTab_Locations":
									result += tp.LoadContent(this.PagePath + "/StockAreaViewer_StockLocations.ascx");
									if(result.IsSuccess)
									{
										result += LoadStockLocations();
									}
									break;

								case "SwapTab_AuditCodes":
									result += tp.LoadContent(this.PagePath + "/StockAreaViewer_AuditCodes.ascx");
									break;
							}

							// Stops walking the tabs at the first failed load.
							if (result.HasFailed) break;
						}
					}
				}
			
				else if (VContext.Page.ViewPage == "LocationStockInformation.aspx")
				{
					// "StockInfoAvailable" is true only when UpdateLocationGridRows found exactly
					// one stock record at the location. Only then is the part number required and
					// the action button enabled.
					if((bool)GetStateValue("StockInfoAvailable"))
					{
						EditBox partNumber = (EditBox)GetByID("ebPartNumber");
						if(partNumber != null)
						{
							partNumber.Required = true;
						}
						this.EnableControl("nbBtnAction", true);
					}
					else
					{
						this.EnableControl("nbBtnAction", false);
					}

				}
				// Both stock-information pages show the quantities from the StockInformation
				// component in CompList, which an Open or Update method registered before the
				// window was opened.
				if(VContext.Page.ViewPage == "StockInformation.aspx" 
					|| VContext.Page.ViewPage == "LocationStockInformation.aspx")
				{
					IStockInformation stockInformation =(IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
					if(stockInformation != null)
					{
						bool isPrimaryLocation = stockInformation.PrimaryLocation;
						// A primary location stays checked. The box is disabled with a tooltip so
						// the user cannot clear it here.
						if(isPrimaryLocation)
						{
							CheckBox cbPrimaryLocation = (CheckBox)GetByID("cbPrimaryLocation");
							cbPrimaryLocation.ToolTip = "Primary Location cannot be unchecked. You may choose some other location as primary location.";
							cbPrimaryLocation.Enabled = false;
						}
						EditBox ebOnHand = (EditBox)GetByID("ebOnHand");
						ebOnHand.Value = stockInformation.QuantityOnHand;
						EditBox ebAvailable = (EditBox)GetByID("ebAvailable");
						ebAvailable.Value = stockInformation.QuantityAvailable;
						EditBox ebReserved = (EditBox)GetByID("ebReserved");
						ebReserved.Value = stockInformation.QuantityReserved;

						// For stock information keys above 1, the part number and description are
						// locked. For lot-tracked or serialized parts the serial label is also
						// shown.
						if (stockInformation.StockInformationKey > 1)
						{
							EditBox ebPartNumber = (EditBox)GetByID("ebPartNumber");
							if (ebPartNumber != null)
							{
								ebPartNumber.Enabled = false;
							    EditBox ebPartDescription = (EditBox)GetByID("ebPartDescription");									
								if (ebPartDescription != null)
								{
									ebPartDescription.Enabled = false;
								}
							}

							if (stockInformation.Part.IsTrackedByLotNumber || stockInformation.Part.IsSerialized)
							{
								this.SetControlAttributeContaining("lblSerialPart", "IsVisible", true) ;
							}
						}
					}
				}
				
				//load costing method drop down
				if (VContext.Page.ViewPage != "StockAreaViewer.aspx" 
					&& VContext.Page.ViewPage != "StockInformationDeleteConfirm.aspx")
				{
					bool loadCostingMethod = (bool)GetStateValue(m_CostingMethod_Load);
					if (loadCostingMethod)
					{
						if (m_DROPDOWNSOURCE == null)
						{
							m_DROPDOWNSOURCE = new DropdownSource { FileName = ServerApplication.Path + "\\CostingMethod.config" };
						}
						if (m_DROPDOWNSOURCE != null)
						{
							DropDownBox costingMethodDropDown = (DropDownBox)this.GetByID("DDBCostingMethod");
							XmlTextReader costingMethodReader = null;
							result += m_DROPDOWNSOURCE.GetData(out costingMethodReader);
						
							if (result.IsSuccess)
							{
								// Adds one drop-down item per element, taking its "display" and
								// "val" attributes, until end of file or the first end element. If
								// two elements are marked default="True", the later one becomes
								// the default value.
								while (!costingMethodReader.EOF)
								{
									if (costingMethodReader.NodeType == XmlNodeType.EndElement) break;
									costingMethodDropDown.Items.Add(new DropDownItem(costingMethodReader.GetAttribute("display"), costingMethodReader.GetAttribute("val"), null));
									if (costingMethodReader.GetAttribute("default") == "True")
									{
										costingMethodDropDown.DefaultValue = costingMethodReader.GetAttribute("val");
									}
									costingMethodReader.Read();
								}
							}
						}
					}
				}
			}
			catch(Exception exc)
			{
				this.OpenErrorBox(exc);
			}
			
			return result;
		}


        /// <summary>
        /// Runs at PreRender of the contact container wired up in InitialLoad. It replaces the
        /// group box title with the localized "DeliveryContact" string.
        /// </summary>
        private void PreRenderContacts(object sender, EventArgs ea)
        {
            if(sender is Control)
            {
                string ctrlID = ((Control)sender).ID;

                switch(ctrlID)
                {
                    case("uccContact"):
                        // The group box is looked up inside the container's first child control.
                        // If it is not found, the title is left as it is.
                        GroupBox gb = (GroupBox)((Control)sender).Controls[0].FindControl("GroupBox123" );

                        if(gb != null)
                        {
                            string title = "DeliveryContact";
                            this.LoadLocalString(ref title, "DeliveryContact");                            
                            gb.GroupBoxTitle = title;
                        }
                        break;
                }
            }
        }

		/// <summary>
		/// Saves the details of the updated StockArea. Updates the Administrator and Department. Administrator should be valid.
		/// </summary>
		/// <returns>Result</returns>
		public Result UpdateStockArea()
		{
			Result result = Result.Success;
			// The access check uses the key saved in state, not the component in CompList. A user
			// without rights on the area gets a message, and nothing is saved.
			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				if (ValidatePageControls())
                {
					// The save goes ahead only when child-applet validation succeeds with
					// Information severity. Any other severity stops it here, without a message
					// from this method.
					result += ValidateChildApplets();
					if(result.IsSuccess && result.Severity == ResultSeverity.Information)
					{
						if (CheckStockAreaAdmin())
						{
							IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
							if(stockArea != null)
							{
								try
								{
									// Every location and the area itself are flagged
									// ProcessCollectionsRecursively before Update. The update then
									// reaches the locations' child collections, all inside the one
									// named transaction.
									stockArea.BeginTransaction("UpdateStockArea");

									foreach (IStockLocation stockLocation in stockArea.StockLocations)
									{
										stockLocation.ProcessCollectionsRecursively = true;
									}

									stockArea.ProcessCollectionsRecursively = true;
									result += stockArea.Update();

									// Commits on success and rolls back otherwise. The success
									// command is sent to the page only after the commit path.
									if(result.IsSuccess)
									{
										stockArea.CommitTransaction("UpdateStockArea");
									}
									else
									{
										stockArea.RollBackTransaction("UpdateStockArea");
									}
   
									if (result.IsSuccess)
									{
										result += this.Page.AddCommand(new CmdUpdateRecordSuccess());
									}

								}
								catch (Exception exc)
								{
									// On an exception the error is shown first, and then the same
									// named transaction is rolled back.
									this.OpenErrorBox(exc);
									stockArea.RollBackTransaction("UpdateStockArea");
								}
							}
						}
					}
				}
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}
			return result;
		}

		/// <summary>
		/// Checks if the StockAreaAdministrator is entered prior to saving the record.
		/// </summary>
		/// <returns>Bool</returns>
		private bool CheckStockAreaAdmin()
		{
			// The administrator is valid when an employee id is entered. With no administrator,
			// validity depends on the area having no auto-requisitioned stock rows.
			bool isAdminValid = false;

			Result result = Result.Success;
			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
			DataSet recordSet = null;
			if (stockArea != null)
			{
				if (stockArea.StockAreaAdministrator.EmployeeID.Trim().Length > 0)
				{
					isAdminValid = true;
				}
				else
				{
					// Counts the non-deleted stock rows in this area whose auto-requisition flag
					// is 'Y' or 'y'. The area key is passed as a parameter.
					string sql = "SELECT COUNT(*) AS RECORDCOUNT FROM INVENTORY.PRTSTK WHERE STKAREAKEY = @STKAREAKEY";
					sql += " AND (AUTOREQ = 'Y' OR AUTOREQ = 'y') AND DELETED = 0";
					DBParameterCollection parameters = new DBParameterCollection();
					parameters.Add(new DBParameter("@STKAREAKEY", stockArea.StockAreaKey));
					result = result + DataServices.ExecSQL(CurrentUser.GetProvider(), sql, parameters, ref recordSet);
					if (result.IsSuccess)
					{
						if (recordSet.Tables[0].Rows.Count > 0)
						{
							foreach (DataRow dr in recordSet.Tables[0].Rows)
							{
								int recordCount = int.Parse(dr["RECORDCOUNT"].ToString());
								// Example: a count of 3 marks the administrator field with
								// "AdminRequired" and returns false, while a count of 0 returns
								// true. If the query fails, the method returns false and shows no
								// message.
								if (recordCount > 0)
								{
									isAdminValid = false;
									string administrator = "AdminRequired";
									SetValidationMessage(GetDecoratedName("ebAdministrator"), LoadLocalString(administrator, administrator));
								}
								else
								{
									isAdminValid = true;
								}
							}
						}
					}				
				}
			}
			return isAdminValid;
		}

		/// <summary>
		/// Opens the LocationStockInformation modal window. Adds locations to CompList. Checks the RBAC properties.
		/// </summary>
		/// <returns>Result</returns>
		public Result OpenLocationStockInformationWin()
		{
			Result result = Result.Success;
			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				try
				{
					// Registers a fresh location and stock information pair, then sets add mode
					// and marks that no existing stock record is loaded. SaveLocationInformation
					// reads these flags later.
					AddLocationInformationToCompList();
					this.SaveStateValue(m_LocationInformation_Add, true);
                    this.SaveStateValue("StockInfoAvailable", false);
                			
					// Areas that allow several parts per location use the multiple-part page,
					// which has no costing-method list. The single-part page needs the list and is
					// taller.
					if((bool)GetStateValue("MultipleParts"))
					{                                   
						this.SaveStateValue(m_CostingMethod_Load, false);
						result = result + OpenModalWindow(this.PagePath  + "/LocationMultipleStockInformation.aspx", 800, 536, "Location Stock Information");
					}
					else
					{
						this.SaveStateValue(m_CostingMethod_Load, true);
						result = result + OpenModalWindow(this.PagePath  + "/LocationStockInformation.aspx", 800, 686, "Location Stock Information");
					}
				}
				catch(Exception exc)
				{
					OpenErrorBox(exc);
				}
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}
			return result;
		}

        /// <summary>
        /// Saves StockLocation and StockArea information.
        /// </summary>
        /// <returns>Result</returns>
        public Result SaveLocationStockInformation()
        {
            Result result = Result.Success;
            bool bOk = true;

            IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
            IStockInformation stockInformation =(IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
            if (stockArea != null &&  stockInformation != null)
            {
                // An entered audit code ties the audit definition to this area by copying the area
                // key.
                if (stockInformation.AuditDefinition.AuditCode.Length > 0)
                {
                    stockInformation.AuditDefinition.StockArea.StockAreaKey = stockArea.StockAreaKey;
                }

                // An auto-requisitioned part needs an area administrator, the same rule
                // CheckStockAreaAdmin enforces at save time.
                if (stockInformation.AutoRequisitioned && (stockArea.StockAreaAdministrator.EmployeeID.Trim().Length <= 0))
                {
                    string alertMessage = "AdminReqdForAutoReq";
                    this.LoadLocalString(ref alertMessage, alertMessage);
                    result += OpenMessageBox(alertMessage);
                    bOk = false;
                }
                // A part entered with a quantity per unit of issue of 0 or below is rejected. For
                // example, 0 puts "QtyperUnitofIssueRequired" on that field.
                if (bOk && ((stockInformation.Part.PartNumber.Trim() != "") && (stockInformation.QuantityPerUOI <= 0d)))
                {
                    bOk = false;
                    string quantity = "QtyperUnitofIssueRequired";
                    this.LoadLocalString(ref quantity, "QtyperUnitofIssueRequired");
                    SetValidationMessage("ebQtyperUnitofIssue", quantity);
                }
    
                if (bOk && ValidatePageControls())
                {
                    // Closes the window only when every check passes, naming
                    // "SaveLocationInformation" as the follow-up. That matches the method below,
                    // which does the save.
                    CloseModalView("SaveLocationInformation"); 
                }
            }

            return result;
        }
   

		/// <summary>
		/// Saves the StockLocation and StockArea information to CompList. Updates the StockArea. 
		/// </summary>
		/// <returns>Result</returns>
		public Result SaveLocationInformation()
		{
			// Merges the modal's location and stock record into the area and saves it.
			// m_LocationInformation_Add, set by the Open or Update method that showed the window,
			// chooses between adding a new location and editing an existing one.
			Result result = Result.Success;
			try
			{
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				if(stockArea != null)
				{
					IStockLocation stockLocation =(IStockLocation) CompList.GetByID(m_STOCKLOCATION);
					if (stockLocation != null)
					{
						if ((bool)GetStateValue(m_LocationInformation_Add))
						{
							IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
							if(stockInformation != null)
							{
								// In add mode the stock record is pointed at the new location's
								// name and at this area. The area is resolved by name through
								// LoadByID.
								stockInformation.StockLocation.LocationName = stockLocation.LocationName;
								stockInformation.StockLocation.IsDeleted = 0;
								stockInformation.StockLocation.StockArea.StockArea = stockArea.StockArea;
								stockInformation.StockLocation.StockArea.IsDeleted = 0;
								result = result + stockInformation.StockLocation.StockArea.LoadByID();
								stockInformation.StockArea.StockAreaKey = stockArea.StockAreaKey;

								// A stock record is attached only when a part number was entered.
								// A blank part that still carries other data triggers a
								// notification that nothing was stored for it.
								if (stockInformation.Part.PartNumber.Trim() != "")
								{
									result = result + stockLocation.LocationStockInformation.Add(stockInformation);
								}
								if (result.IsSuccess)
								{
									if (stockInformation.Part.PartNumber.Trim() == "" && stockInformation.HasInformation())
									{
										string message = "NoPartStockInfoStored";
										this.LoadLocalString(ref message, message);
										result +=  this.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Notification);
									}
									stockLocation.StockArea.StockArea = stockArea.StockArea;
									stockLocation.StockArea.IsDeleted = 0;
									stockLocation.StockArea.LoadByID();

									// The area's location collection is reloaded with paging
									// switched off before the new location is validated and added.
									// UpdateStockArea then writes the whole area in one
									// transaction.
									stockArea.StockLocations.MaxRecords = 0;
									stockArea.StockLocations.DisableAutoPage();

									result = result + stockArea.StockLocations.Load();
									result = result + stockArea.StockLocations.ValidateAndAdd(stockLocation);
									if (result.IsSuccess)
									{
										result = result + UpdateStockArea();
										if(result.IsSuccess)
										{
											if (result.Code == 87890)
											{
												result = result + OpenMessageBox(result.Description);
											}

											// The temporary location and stock components are
											// dropped so the next Open starts fresh. The grid is
											// then rebuilt from the database.
											RemoveLocationInformationFromCompList();
											result = result + LoadStockLocations(); 
										}
									}	
								}
							}
						}
						else
						{
							IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);

							stockInformation.StockLocation.StockArea.StockArea = stockArea.StockArea;
							stockInformation.StockLocation.StockArea.IsDeleted = 0;
							result = result + stockInformation.StockLocation.StockArea.LoadByID();
							stockInformation.StockArea.StockAreaKey = stockArea.StockAreaKey;

							if(stockInformation != null)
							{
								// In edit mode a location with no stock yet gets the record added.
								// Otherwise the old record with the same key is removed and the
								// edited one is added back, so the location keeps one entry for
								// it.
								if (stockLocation.LocationStockInformation.Count == 0)
								{
									if (stockInformation.Part.PartNumber.Trim() != "")
									{
										stockLocation.LocationStockInformation.DisableAutoPage();
										result = result + stockLocation.LocationStockInformation.ValidateAndAdd(stockInformation, true);
									}
									stockArea.StockLocations.MaxRecords = 0;
									stockArea.StockLocations.DisableAutoPage();
									result = result + stockArea.StockLocations.Load();
									result = result + stockArea.StockLocations.ValidateAndUpdate(stockLocation);
								}
								else
								{
									result = result + stockLocation.LocationStockInformation.RemoveByKey(stockInformation.StockInformationKey);

									stockLocation.LocationStockInformation.DisableAutoPage();
									result = result + stockLocation.LocationStockInformation.ValidateAndAdd(stockInformation, true);

									stockArea.StockLocations.MaxRecords = 0;
									stockArea.StockLocations.DisableAutoPage();
									result = result + stockArea.StockLocations.Load();
									result = result + stockArea.StockLocations.ValidateAndUpdate(stockLocation);
								}

								if(result.IsSuccess)
								{
									result = result + UpdateStockArea();
									if (result.Code == 87890)
									{
										result = result + OpenMessageBox(result.Description);
									}
								}

								if(result.IsSuccess)
								{
									RemoveLocationInformationFromCompList();
                                    result = result + LoadStockLocations();

								}
							}   
						}
					}
				}   
			}
			catch(Exception exc)
			{
				OpenErrorBox(exc);
			}
			return result;
		}

		/// <summary>
		/// Save handler of the multiple-part location page. Unlike the single-part handler, it only
		/// links the audit definition and validates before closing with
		/// "SaveLocationMultiPartInformation".
		/// </summary>
		public Result SaveLocationMultiPartStockInformation()
		{
			Result result = Result.Success;

			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
			IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);

			if (stockArea != null &&  stockInformation != null && stockInformation.AuditDefinition.AuditCode.Length > 0)
			{
				stockInformation.AuditDefinition.StockArea.StockAreaKey = stockArea.StockAreaKey;
			}
			if (ValidatePageControls())
			{
				CloseModalView("SaveLocationMultiPartInformation"); 
			}
			
			return result;
		}

		/// <summary>
		/// Saves the StockLocation and StockArea information to CompList. Updates the StockArea. 
		/// This also adds a null StockInformation.
		/// </summary>
		/// <returns>Result</returns>
		public Result SaveLocationMultiPartInformation()
		{
			Result result = Result.Success;

			if(result.IsSuccess)
			{
				try
				{
					IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
					if(stockArea != null)
					{
						IStockLocation stockLocation =(IStockLocation) CompList.GetByID(m_STOCKLOCATION);
						if (stockLocation != null)
						{
							// The location is linked to the area before the area's locations are
							// reloaded. It is then added in add mode or updated in edit mode, and
							// in either case UpdateStockArea saves it.
							stockLocation.StockArea = stockArea;
							stockArea.StockLocations.MaxRecords = 0;
							stockArea.StockLocations.DisableAutoPage();
							result = result + stockArea.StockLocations.Load();
							if ((bool)GetStateValue(m_LocationInformation_Add))
							{
								result = result + stockArea.StockLocations.ValidateAndAdd(stockLocation);
								if (result.IsSuccess)
								{
									result = result + UpdateStockArea();
									if(result.IsSuccess)
									{
										if (result.Code == 87890)
										{
											result = result + OpenMessageBox(result.Description);
										}

										RemoveLocationInformationFromCompList();
										result = result + LoadStockLocations(); 
									}
								}	
							}
							else
							{
								result = result + stockArea.StockLocations.Load();
								result = result + stockArea.StockLocations.ValidateAndUpdate(stockLocation);

								if(result.IsSuccess)
								{
									result = result + UpdateStockArea();
								}

								if(result.IsSuccess)
								{
									if (result.Code == 87890)
									{
										result = result + OpenMessageBox(result.Description);
									}

									RemoveLocationInformationFromCompList();
									result = result + LoadStockLocations();
								}
							}
						}
					}   
				}
				catch(Exception exc)
				{
					OpenErrorBox(exc);
				}
			}
			return result;
		}

		/// <summary>
		/// Saves StockLocation and StockArea information.
		/// </summary>
		/// <returns>Result</returns>
		public Result SavePartStockInformation()
		{
			Result result = Result.Success;
			// Cleared so that later page loads do not fill the costing-method list again.
			SaveStateValue(m_CostingMethod_Load, false);
            IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
            IStockInformation stockInformation =(IStockInformation) CompList.GetByID(m_STOCKINFORMATION);

			

            if (stockArea != null &&  stockInformation != null)
            {
				
				if (stockInformation.AuditDefinition.AuditCode.Length > 0)
				{
					stockInformation.AuditDefinition.StockArea.StockAreaKey = stockArea.StockAreaKey;
				}

                // Auto-requisitioned parts need an area administrator. Otherwise the part number
                // must match a non-deleted catalog part before the window closes with
                // "SavePartInformation".
                if (stockInformation.AutoRequisitioned && (stockArea.StockAreaAdministrator.EmployeeID.Trim().Length <= 0))
                {
                    string alertMessage = "AdminReqdForAutoReq";
                    this.LoadLocalString(ref alertMessage, alertMessage);
                    result += OpenMessageBox(alertMessage);
                }
                else
                {
                    stockInformation.Part.IsDeleted = 0;
                    result = stockInformation.Part.LoadByID();
                    if (result.IsSuccess && (!result.IsNoDataFound))
                    {
                        if (ValidatePageControls())
                        {
                            CloseModalView("SavePartInformation"); 
                        }
                    }
                    else
                    {						
                        // An unknown part leaves the window open with "InvalidPart" shown on the
                        // part number field.
                        string message = "InvalidPart";
                        LoadLocalString(ref message, message);
                        SetValidationMessage("ebPartNumber", message);
                    }
                }

            }
			return result;
		}

		/// <summary>
		/// Saves PartStockInformation.
		/// </summary>
		/// <returns>Result</returns>
        public Result SavePartInformation()
        {
            Result result = Result.Success;

		        try
		        {
		            // m_PartStockInformation_Add is true when OpenStockInformationWin opened the
		            // window and false when UpdateStockInformationGridRows did. It picks the add
		            // path or the edit path.
		            if ((bool)GetStateValue(m_PartStockInformation_Add))
		            {
		                IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
		                if(stockArea != null)
		                {
		                    IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
		                    if(stockInformation != null)
		                    {
		                        stockInformation.Part.IsDeleted = 0;
		                        result = result + stockInformation.Part.LoadByID();
		                        if (result.IsSuccess && (!result.IsNoDataFound))
		                        {
		                            // With several parts per location allowed, and the part not
		                            // being added without a location, the record joins the
		                            // location held in CompList. Otherwise it goes to the area's
		                            // list of parts without a location.
		                            if ((bool)GetStateValue("MultipleParts") && (!(bool)GetStateValue(m_AddPartWithoutLoc)))
		                            {
		                                IStockLocation stockLocation =(IStockLocation) CompList.GetByID(m_STOCKLOCATION);
		                                if (stockLocation != null)
		                                {
		                                    stockInformation.StockArea.StockAreaKey = stockArea.StockAreaKey;
		                                    stockLocation.LocationStockInformation.DisableAutoPage();
		                                    result = result + stockLocation.LocationStockInformation.ValidateAndAdd(stockInformation, true);
		                                }
		                            }
		                            else
		                            {
		                                // A part already in the area's stock information is
		                                // refused with "PartAlreadyAdded". A unique one is
		                                // attached to the area's blank-named location, the same
		                                // single-space name LoadPartsWithoutLocation looks up.
		                                bool unique = stockArea.IsStockInformationUnique(stockInformation);

		                                if (unique)
		                                {
		                                    stockInformation.StockLocation.LocationName = " ";
		                                    stockInformation.StockLocation.StockArea.StockAreaKey = stockArea.StockAreaKey;
		                                    stockInformation.StockLocation.IsDeleted = 0;
		                                    result = result + stockInformation.StockLocation.LoadByID();
		                                    stockInformation.StockArea.StockAreaKey = stockArea.StockAreaKey;
		                                    stockInformation.StockArea.IsDeleted = 0;
		                                    result = result + stockInformation.StockArea.Load();

		                                    result = result + stockArea.StockAreaStockInformation.ValidateAndAdd(stockInformation, false);
		                                }
		                                else
		                                {
                                            string alertMessage = "PartAlreadyAdded";
                                            result += LoadLocalString(ref alertMessage, "PartAlreadyAdded");
                                            result += OpenMessageBox(alertMessage);
		                                }
		                            }

		                            if (result.IsSuccess)
		                            {
		                                // The area is saved here unless both flags hold. Example:
		                                // with MultipleParts true and LocationsRequired true,
		                                // UpdateStockArea is skipped, and the record lives only in
		                                // the location component until that location is saved.
		                                if ((!(bool)GetStateValue("MultipleParts")) || (!(bool)GetStateValue("LocationsRequired")))
		                                {
		                                    result = result + UpdateStockArea();										
		                                }

		                                if (result.IsSuccess)
		                                {
		                                    if (result.Code == 87890)
		                                    {
		                                        result = result + OpenMessageBox(result.Description);
		                                    }

		                                    // On success the stock component is taken out of
		                                    // CompList so a later Open creates a new one, and the
		                                    // locations grid is reloaded.
		                                    if (CompList.GetByID(m_STOCKINFORMATION) != null)
		                                    {
		                                        CompList.RemoveByID(m_STOCKINFORMATION);
		                                    }
		                                    result = result + LoadStockLocations();
		                                }
		                            }
		                        }
		                        else
		                        {
		                            string message = "InvalidPart";
		                            LoadLocalString(ref message, message);
		                            SetValidationMessage("ebPartNumber", message);
		                        }
		                    }
		                }
		            }
		            else
		            {
		                // In edit mode a single-part area saves the record directly. With multiple
		                // parts nothing is written here, and the edit stays in the shared
		                // component.
		                if (!(bool)GetStateValue("MultipleParts"))
		                {
		                    IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
		                    result = result + stockInformation.ValidateAndUpdate();
		                }

		                if(result.IsSuccess)
		                {
		                    if (result.Code == 87890)
		                    {
		                        result = result + OpenMessageBox(result.Description);
		                    }							

		                    if (CompList.GetByID(m_STOCKINFORMATION) != null)
		                    {
		                        IStockInformation stockInformation  = (IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
		                        stockInformation.Part.IsDeleted = 0;
		                        result = result + stockInformation.Part.LoadByID();

		                        CompList.RemoveByID(m_STOCKINFORMATION);
		                    }
		                    result = result + LoadStockLocations();
		                }
		            }
		        }
		        catch(Exception exc)
		        {
		            OpenErrorBox(exc);
		        }
		        return result;
		}
		
		/// <summary>
		/// Calculates the StockTotal for StockInformation Quantity fields. Checks if StockInformation can be deleted.
		/// </summary>
		/// <param name="component">IComponent</param>
		/// <returns></returns>
		public double GetStockTotal(IComponent component)
		{
			// Adds up lot quantities. For a location it adds the lots of every stock record there;
			// for a stock record only its own lots; any other component gives 0. Example: lots of
			// 3 and 2.5 in one record plus an empty record give 5.5. The delete methods refuse to
			// delete when the total is above 0.
			double amount = 0;
			if (component is IStockLocation)
			{
				foreach(IStockInformation stock in ((IStockLocation)component).LocationStockInformation)
				{
					foreach(ILotTransaction lot in stock.LotStockInformation)
					{
						amount = amount + lot.Quantity;
					}
				}
			}
				
			else if (component is IStockInformation)
			{
				foreach(ILotTransaction lot in ((IStockInformation)component).LotStockInformation)
				{
					amount = amount + lot.Quantity;
				}
			}
			return amount;
		}

		/// <summary>
		/// Loads StockLocation object.
		/// </summary>
		/// <param name="objKey">object</param>
		/// <returns>Result</returns>
		public Result UpdateLocationGridRows(object objKey)
		{
			Result result = Result.Success;
			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				int locationIndex = 0;
                // Only integer keys are handled. Any other key does nothing and returns Success.
                if (objKey is int) // Only integers allowed
                {
                    IStockLocation stockLocation = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", 
                        null, CurrentUser);
                    if (stockLocation != null)
                    {
                        stockLocation.StockLocationKey = Converter.CastToInt(objKey);
                        result = result + stockLocation.LoadByKey();
                        if (result.IsSuccess)
                        {
                            CompList.Add(stockLocation, m_STOCKLOCATION);
                        }
					
                        IStockInformation stockInformation =  
                            (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", 
                            null, CurrentUser);
                        if (stockInformation != null)
                        {
                            this.SaveStateValue("StockInfoAvailable", false);
                            // An existing stock record is loaded into the form only when the
                            // location holds exactly one. "StockInfoAvailable" records this for
                            // InitialLoad; with none or several records, an empty component is
                            // registered.
                            if (stockLocation.LocationStockInformation.Count == 1)
                            {
                                stockInformation.StockInformationKey =
                                    ((IStockInformation)(stockLocation.LocationStockInformation[0])).StockInformationKey;

                                result = result + stockInformation.LoadByKey();
                                this.SaveStateValue("StockInfoAvailable", true);
                            }

                            CompList.Add(stockInformation, m_STOCKINFORMATION);
                        }
                    }
				
                    // The component index is always saved as "0". Edit mode is then set so
                    // SaveLocationInformation updates rather than adds.
                    SaveStateValue("ComponentIndex", locationIndex.ToString());	
                    SaveStateValue(m_LocationInformation_Add, false);
                    if (!(bool)GetStateValue("MultipleParts"))
                    {
                        this.SaveStateValue(m_CostingMethod_Load, true);
                        result = result + OpenModalWindow(this.PagePath  + "/LocationStockInformation.aspx", 800, 686, "Location Stock Information");
                    }
                    else
                    {
                        this.SaveStateValue(m_CostingMethod_Load, false);
                        result = result + OpenModalWindow(this.PagePath  + "/LocationMultipleStockInformation.aspx", 800, 536, "Location Stock Information");
                    }
                }
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}
			return result;
		}


		/// <summary>
		/// Deletes a complete row from StockLocation and StockInformation tables.
		/// </summary>
		/// <returns>Result</returns>
		public Result DeleteLocationGridRows()
		{
			Result result = Result.Success;
			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				string gridName = GetDecoratedName("gdStockLocation");
				GridState gridLocations= (GridState)GetControlValue(gridName);
				// Only the first entry of the grid's deleted keys is used.
				int nkey = Converter.CastToInt(gridLocations.DeletedKeys[0]);

				IStockLocation stockLocation =(IStockLocation) NewComponent("Welririx.Inventory.StockLocation");

				//Gather the entire record for the selected location
				if (stockLocation != null)
				{
					stockLocation.StockLocationKey = nkey;
					result = result + stockLocation.LoadByKey();

					double quantity = GetStockTotal(stockLocation);

					// A location that still holds stock shows "StockedLocation" and is not
					// deleted. Otherwise it is deleted in its own named transaction.
					if (quantity > 0)
					{
						string stockedLocation= "StockedLocation";
						result = result + LoadLocalString(ref stockedLocation, "StockedLocation");
						result = result + OpenMessageBox(stockedLocation);
					}
					else
					{
						result = stockLocation.BeginTransaction("DeleteLocation");
						if (result.IsSuccess)
						{
							result = result + stockLocation.Delete();

							if(result.IsSuccess)
							{
								result = result + stockLocation.CommitTransaction("DeleteLocation");
							}
							else
							{
								result = result + stockLocation.RollBackTransaction("DeleteLocation");
							}
						}
					}
				}
				if (result.IsSuccess)
				{
					if (result.Code == 87890)
					{
						result = result + OpenMessageBox(result.Description);
					}									
					// Both grids are refreshed after a delete, because removing a location changes
					// the lists of located and unlocated parts.
					result = result + LoadPartsWithoutLocation();
					result = result + LoadStockLocations();
				}
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}
			return result;

		}

		/// <summary>
		/// Loads StockInformation object.
		/// </summary>
		/// <param name="objKey">Object</param>
		/// <returns>Result</returns>
		public Result UpdateStockInformationGridRows(object objKey)
		{
			Result result = Result.Success;
			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				string gridName = GetDecoratedName("gdPartStockInformation");
				GridState gridStockInformation= (GridState)GetControlValue(gridName);

				ComponentCollection stockInformationCollection = (ComponentCollection)
					GetComponentProperty(gridStockInformation.Bind);

				// The grid's bound collection is searched for the row whose part number matches
				// the key. That same object is registered as the StockInformation component, so
				// edits in the window change the collection entry. If no part matches, CompList is
				// left unchanged.
				foreach (IStockInformation tempStockInformation in stockInformationCollection)
				{
					if (tempStockInformation.Part.PartNumber == objKey.ToString())
					{
						IStockInformation stockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
						if (stockInformation == null)
							break;
						stockInformation = tempStockInformation;
						
						CompList.Add(stockInformation, m_STOCKINFORMATION);
						break;
					}
				}
				// Opens the part window in edit mode with the costing-method list filled, so
				// SavePartInformation takes its edit path.
				this.SaveStateValue(m_CostingMethod_Load, true);
				this.SaveStateValue(m_PartStockInformation_Add, false);
                result = result + OpenModalWindow(this.PagePath  + "/StockInformation.aspx", 800, 636, "Stock Information");
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}
			return result;
		}
		
		/// <summary>
		/// Deletes a complete row from StockLocation and StockInformation tables.
		/// </summary>
		/// <returns>Result</returns>
		public Result DeleteStockInformationGridRows()
		{
			Result result = Result.Success;

			// The location is identified by the name in the location name box, not by key.
			string locationName  = GetControlValue("ebLocationName").ToString();

			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
			if (stockArea != null)
			{
				IStockInformation stockInformation = null;
				result = result + DeleteSelectedStockInfo(out stockInformation);
			
				if(result.IsSuccess)
				{
					// Code 87892 is the warning DeleteSelectedStockInfo adds when a part still has
					// stock. In that case only the message is shown and the location is not
					// touched.
					if (result.Code == 87892)
					{
						result = result + OpenMessageBox(result.Description);
					}
					else
					{
						ComponentCollection stockLocations = (ComponentCollection)stockArea.StockLocations;
						foreach (IStockLocation stockLocation in stockLocations)
						{
							if (stockLocation.LocationName == locationName)
							{
								if (result.IsSuccess)
								{
									// Removes the deleted record from the matching location
									// through the location collection, with both flags set to
									// true.
									result = result + ((IStockLocationCollection)stockLocations).DeleteAStockInformation(stockLocation, stockInformation, true, true);
								}
								if (result.IsSuccess && result.Code == 87890)
								{
									result = result + OpenMessageBox(result.Description);
								}
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes selected Stock Info.
		/// </summary>
		/// <param name="oStkInfo">The deleted stock information</param>
		/// <returns></returns>
		public Result DeleteSelectedStockInfo(out IStockInformation oStkInfo)
		{
			Result result = Result.Success;

			IStockInformation deletedStkInfo = null;

			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				string gridName = GetDecoratedName("gdPartStockInformation");
				GridState gridPartStockInfo= (GridState)GetControlValue(gridName);

				ComponentCollection stockInformationCollection = (ComponentCollection)
					GetComponentProperty(gridPartStockInfo.Bind);


				string strSelectedKey = "";
				System.Collections.IEnumerator enu = gridPartStockInfo.DeletedKeys.GetEnumerator();

				// The bound collection is handled in a transaction only for the area's part list,
				// or when not in location add mode. In location add mode on a location-bound grid,
				// rows are only removed from memory and are never deleted or committed here.
				if((gridPartStockInfo.Bind == "StockArea.StockAreaStockInformation")
					|| (!(bool)GetStateValue(m_LocationInformation_Add)) )
				{
					stockInformationCollection.BeginTransaction();
				}
				try
				{
					// Each deleted key is a part number. The first record matching it is removed,
					// and the out parameter ends up holding the last record removed.
					while (enu.MoveNext())
					{
						strSelectedKey  =enu.Current.ToString();
						foreach (IStockInformation tempStockInformation in stockInformationCollection)
						{
							if (tempStockInformation.Part.PartNumber == strSelectedKey)
							{

								double quantity = GetStockTotal(tempStockInformation);
								// A stocked part adds warning 87892 with "StockedStockInfo" and is
								// skipped. The loop goes on with the remaining keys, and the
								// warning decides between commit and rollback below.
								if (quantity > 0)
								{
									string stockedStockInfo= "StockedStockInfo";
									result = result + LoadLocalString(ref stockedStockInfo, "StockedStockInfo");
									result = result + new Result(87892, ResultSeverity.Warning, stockedStockInfo);
									break;
								}									
						
								result = result + stockInformationCollection.Remove(tempStockInformation);

								if( (gridPartStockInfo.Bind == "StockArea.StockAreaStockInformation")
									|| (!(bool)GetStateValue(m_LocationInformation_Add)) )
								{
									result = result + tempStockInformation.Delete();
								}
							
								deletedStkInfo = tempStockInformation;
								break;
							}
						}
					}

                    if ((gridPartStockInfo.Bind == "StockArea.StockAreaStockInformation")
                            || (!(bool)GetStateValue(m_LocationInformation_Add)))
                    {
                        if (result.IsSuccess)
                        {
                            result = result + this.Commit(stockInformationCollection);
                            if (result.Code == 87890)
                            {
                                result = result + OpenMessageBox(result.Description);
                            }
                        }
                        else
                        {
                            result = result + this.Rollback(stockInformationCollection);
                            // After a rollback that returns code 2018, the result is reset to
                            // success.
                            if (result.Code == 2018)
                            {
                                result = Result.Success;
                                //Display message that the data has changed since entering screen.
                                string sRecordChanged = "RecordChanged";
                                this.LoadLocalString(ref sRecordChanged, sRecordChanged);
                                result += this.OpenMessageBox(sRecordChanged);
                            }
                        }
                    }

                    result = result + LoadPartsWithoutLocation();
					result = result + LoadStockLocations();
				}
				catch(Exception exc)
				{			
					// Any exception rolls back the collection and becomes an error result carrying
					// the exception, instead of being rethrown.
					result = result + this.Rollback(stockInformationCollection);
					result += new Result(0, ResultSeverity.Error, exc.Message, exc);
				}
				
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result += OpenMessageBox(alertMessage);
			}

			// Set on every path; it stays null when access was denied or nothing was removed.
			oStkInfo = deletedStkInfo;
			return result;
		}

		/// <summary>
		/// Overload for callers that do not need the removed record.
		/// </summary>
		public Result DeleteSelectedStockInfo()
		{
			Result result = Result.Success;
			IStockInformation deletedStockInfo = null;
			result += DeleteSelectedStockInfo(out deletedStockInfo);
			return result;
		}


		/// <summary>
		/// Begins the Delete Row Flow for StockInformation.
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteStockInformation()
		{
			Result result = Result.Success;

            // The location name is saved as "DeletedKey" before the confirmation opens.
            // DeleteStockInformation reads it after OK closes the dialog under the name
            // "DeleteStockInformation".
            this.SaveStateValue("DeletedKey", GetControlValue("ebLocationName"));
            this.SaveStateValue("CurrentPage", "StockInformationDeleteConfirm.aspx");
			result = result + OpenModalWindow(this.PagePath + "/StockInformationDeleteConfirm.aspx", 400, 236, "Stock Information Delete Confirm");
			return result;
		}

		public Result OnDeleteConfirmCancel()
		{
			return this.CloseView(false);
		}

		public Result OnDeleteConfirmOK()
		{
			return CloseModalView("DeleteStockInformation");
		}

		/// <summary>
		/// Deletes a StockInformation(one) and StockLocation(atleast one) if there are several for a partnumber.
		/// </summary>
		/// <returns>Result</returns>
		public Result DeleteStockInformation()
		{
			Result result = Result.Success;
            try
            {
                string selectedKey = GetStateValue("DeletedKey").ToString();

                // An empty key does nothing. On success the view closes under "UpdateLocGrid",
                // which matches the method below that reloads the locations grid.
                if (selectedKey != "")
                {
                    result = result + DoStockInformationDelete(selectedKey);		

                    if (result.IsSuccess)
                    {
                        if (result.Code == 87890)
                        {
                            result = OpenMessageBox(result.Description);
                        }
                        return CloseModalView("UpdateLocGrid");
                    }
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }
			return result;
		}

		public Result UpdateLocGrid()
		{
			Result result = Result.Success;

			result = result + LoadStockLocations();
			return result;
		}

		private Result DoStockInformationDelete(string selectedKey)
		{
			Result result = Result.Success;

			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
			if (stockArea != null)
			{
				ComponentCollection stockLocations = (ComponentCollection)stockArea.StockLocations;
				// All changes to the area's locations share one transaction. An exception rolls it
				// back and is rethrown to the caller's catch block; otherwise the result decides
				// between commit and rollback.
				stockLocations.BeginTransaction();
				try
				{
					foreach (IStockLocation stockLocation in stockLocations)
					{
						if (stockLocation.LocationName == selectedKey)
						{
							// Only the first stock record at the matching location is examined. If
							// it still holds stock, a message is shown and nothing is deleted.
							IStockInformation stockInformation = (IStockInformation)(stockLocation.LocationStockInformation[0]);

							double quantity = GetStockTotal(stockInformation);
							if (quantity > 0)
							{
								string stockedStockInfo= "StockedStockInfo";
						
								result = result + LoadLocalString(ref stockedStockInfo, "StockedStockInfo");
								result = result + OpenMessageBox(stockedStockInfo);
								break;
							}

							result = result + ((IStockLocationCollection)stockLocations).DeleteAStockInformation(stockLocation, stockInformation, true, false);
							break;
						}
					}
				}
				catch (Exception)
				{
					Rollback(stockLocations);
					throw;
				}
				if (result.IsSuccess)
				{
					result = result + Commit(stockLocations);
				}
				else
				{
					result = result + Rollback(stockLocations);
				}
			}
			return result;
		}

	


		/// <summary>
		/// Adds the StockLocation and StockInformation components to CompList.
		/// </summary>
		public void AddLocationInformationToCompList()
		{
			// Each component is registered only if the factory returns it. The ids then point at
			// fresh objects for the next modal window.
			IStockLocation stockLocation = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", 
				null, CurrentUser);
			if (stockLocation != null)
			{
				CompList.Add(stockLocation, m_STOCKLOCATION);
			}

			IStockInformation stockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", 
				null, CurrentUser);
			if (stockInformation != null)
			{
				CompList.Add(stockInformation, m_STOCKINFORMATION);
			}
		}
	
		/// <summary>
		/// Removes the StockLocation and StockInformation components from CompList.
		/// </summary>
		public void RemoveLocationInformationFromCompList()
		{
			// The lookups guard each removal, so calling this when either component is missing
			// does no harm.
			if (CompList.GetByID(m_STOCKLOCATION) != null)
			{
				CompList.RemoveByID(m_STOCKLOCATION);
			}
			
			if (CompList.GetByID(m_STOCKINFORMATION) != null)
			{
				CompList.RemoveByID(m_STOCKINFORMATION);
			}

		}

        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;

            // After the base class moves to another record, the location flags are refreshed from
            // that area so the later save paths use its settings.
            result = base.InfoNextButtonClicked(val, windowClosed);
            IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
            
            if (stockArea != null)
            {
                SaveStateValue("LocationsRequired", stockArea.LocationsRequired);
                this.SaveStateValue("MultipleParts", stockArea.AreMultiplesPerLocationAllowed);
                // With an asset key of 1 or lower, the area is loaded again into a separate
                // component to copy its asset type into the asset drop-down. Assert reports a
                // failed load with the given message.
                if (stockArea.Asset.AssetKey <= 1)
                {
                    // reload asset type and set in control
                    IStockArea tempStockArea = base.NewComponent<IStockArea>();
                    tempStockArea.StockAreaKey = stockArea.StockAreaKey;
                    tempStockArea.LoadByKey().Assert("Unable to load the stock area");
                    stockArea.AssetType = tempStockArea.AssetType;
                    base.SetControlValueContaining("AssetControl1_ddl", stockArea.AssetType.AssetType);
                }
                result += LoadStockLocations();
            }
            // Only an integer key is stored as the new current area. The Edit button is then set
            // for that area.
            if(result.IsSuccess && val is int)
            {
                SaveStateValue("StockAreaKey", val);
                result += SetEditButtonVisibility();
            }
                    
            return result;
        }

        /// <summary>
        /// Mirror of InfoNextButtonClicked for moving backward.
        /// </summary>
        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;

            result = base.InfoPreviousButtonClicked(val, windowClosed);
            IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
            if (stockArea != null)
            {
                SaveStateValue("LocationsRequired", stockArea.LocationsRequired);
                this.SaveStateValue("MultipleParts", stockArea.AreMultiplesPerLocationAllowed);

                if (stockArea.Asset.AssetKey <= 1)
                {
                    // reload asset type and set in control
                    IStockArea tempStockArea = base.NewComponent<IStockArea>();
                    tempStockArea.StockAreaKey = stockArea.StockAreaKey;
                    tempStockArea.LoadByKey().Assert("Unable to load the stock area");
                    stockArea.AssetType = tempStockArea.AssetType;
                    base.SetControlValueContaining("AssetControl1_ddl", stockArea.AssetType.AssetType);

                }

                result += LoadStockLocations();
            }
            if(result.IsSuccess && val is int)
            {
                SaveStateValue("StockAreaKey", val);
                result += SetEditButtonVisibility();
            }
            
            return result;
        }

		#endregion UI Methods

		#region Child Applets

		/// <summary>
		/// Resets the multiple parts setting when a location already holds more than one part.
		/// </summary>
		/// <returns></returns>
		public Result OnChangeMultipleParts()
		{
			Result result = Result.Success;
			string checkBoxName = GetDecoratedName("CBAreMultiplesPerLocationAllowed");
			// The new checkbox value is saved at once. Only switching multiple parts off is
			// checked any further.
			bool multiplesAllowed  = (bool)(GetControlValue(checkBoxName));
			SaveStateValue("MultipleParts", multiplesAllowed);

			string locGroupName = GetDecoratedName("gdStockLocation");
			GridState locGrid = (GridState)GetControlValue(locGroupName);
			if (!multiplesAllowed)
			{
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				IStockLocationCollection stockLocations = 
					(IStockLocationCollection)NewComponent("Welririx.Inventory.StockLocationCollection");

				if (stockLocations != null && stockArea != null)
				{
					stockLocations.StockArea = stockArea.StockAreaKey;
					result = stockLocations.Load();

					foreach (IStockLocation stockLocation in stockLocations)
					{
						// If any saved location holds more than one stock record, the user is
						// warned, and the checkbox and state are set back to true. Example: one
						// location with two parts keeps multiple parts allowed.
						if (stockLocation.LocationStockInformation.Count > 1)
						{
							string message = "MultiPartValidation";
							result = result + LoadLocalString(ref message, "MultiPartValidation");

                            result = result + OpenMessageBox(message);

							result = SetControlValue(checkBoxName, true);
							SaveStateValue("MultipleParts", true);
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Gives a warning to the user if locations are set as required while parts without location exist.
		/// </summary>
		/// <returns>Result</returns>
		public Result OnChangeLocReqd()
		{
			Result result = Result.Success;
			string checkBoxName = GetDecoratedName("CBLocationsRequired");
			bool locationsRequired  = (bool)(GetControlValue(checkBoxName));
			SaveStateValue("LocationsRequired", locationsRequired);


			string partsGridName = GetDecoratedName("gdPartStockInformation");
			GridState partsGrid = (GridState)GetControlValue(partsGridName);
			
			// Turning the requirement on while the parts grid's bound collection has any entry is
			// refused. The checkbox and state go back to false after the "LocReqdValidation"
			// message.
			if (locationsRequired)
			{
				ComponentCollection stockInformationCollection = (ComponentCollection)
					GetComponentProperty(partsGrid.Bind);
				if (stockInformationCollection.Count > 0)
				{
					string message = "LocReqdValidation";
					result = result + LoadLocalString(ref message, "LocReqdValidation");
					result =  result + OpenMessageBox(message);
					result = result + SetControlValue(checkBoxName, false);
					SaveStateValue("LocationsRequired", false);
				}
			}
			return result;

		}

		/// <summary>
		/// Opens the Stock Information window to add a part.
		/// </summary>
		/// <returns></returns>
		public Result OpenStockInformationWin()
		{
			Result result = Result.Success;

			int keyStockArea = (int)GetStateValue("StockAreaKey");
			if (HaveStockAreaAccRight(keyStockArea))
			{
				string partsGridName = GetDecoratedName("gdPartStockInformation");
				GridState partsGrid = (GridState)GetControlValue(partsGridName);

				// Adding a part without a location is blocked while locations are required.
				if((bool)GetStateValue("LocationsRequired")
					&& (partsGrid.Bind == "StockArea.StockAreaStockInformation"))
				{
					string message = "CheckLocNotReqd";
					result = result + LoadLocalString(ref message, "CheckLocNotReqd");
					result =  result + OpenMessageBox(message);
				}
				else
				{
					try
					{
						// Any earlier stock component is replaced by a new one. The add and
						// costing-method flags are then set, and m_AddPartWithoutLoc is set from
						// the parts grid's binding.
						if(CompList.GetByID(m_STOCKINFORMATION) != null)
						{
							CompList.RemoveByID(m_STOCKINFORMATION);
						}
						IStockInformation stockInformation = (IStockInformation)ServerApplication.NewComponent(
							"Welririx.Inventory.StockInformation", null, CurrentUser);
						if (stockInformation != null)
						{
							CompList.Add(stockInformation, m_STOCKINFORMATION);
						}

						this.SaveStateValue(m_PartStockInformation_Add, true);
						this.SaveStateValue(m_CostingMethod_Load, true);
						if(partsGrid.Bind == "StockArea.StockAreaStockInformation")
						{
							this.SaveStateValue(m_AddPartWithoutLoc, true);
						}
						else
						{
							this.SaveStateValue(m_AddPartWithoutLoc, false);
						}

                        result = result + OpenModalWindow(this.PagePath + "/StockInformation.aspx", 800, 636, "Stock Information");
					}
					catch(Exception exc)
					{
						OpenErrorBox(exc);
					}
				}
			}
			else
			{
				string alertMessage = "StockAreaAccRight";
				this.LoadLocalString(ref alertMessage, alertMessage);
				result = OpenMessageBox(alertMessage);
			}
			return result;

		}

		/// <summary>
		/// Opens the PartPopupApplet.
		/// </summary>
		/// <returns>Result</returns>
		public Result OpenPartPopup()
		{
			// The current value of the control that raised the event seeds the part search.
			string selectedPart = GetControlValueContaining(VContext.SourceID).ToString();
            return this.CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", 
                new EventDelegate(PartPopupClosed), selectedPart);
		}

		/// <summary>
		/// Saves the PartNumber string to the TextBox.
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result PartPopupClosed(params object [] info)
		{
			Result result = Result.Success;
			// A bool in the first slot means nothing was picked. Otherwise the part number is
			// written into the form, and OnPartChanged copies settings for it.
			if (info != null && info.Length > 0 && !(info[0] is bool))
			{
				string selectedPart = info[0].ToString();
				result += SetControlValue("ebPartNumber", selectedPart);
				result += OnPartChanged();
			}
			return result;
		}

		/// <summary>
		/// Opens the AuditCode Search Popup. 
		/// </summary>
		/// <returns></returns>
		public Result OpenAuditCodePopup()
		{
			return OpenGenericSearchWindow (new EventDelegate(AuditCodePopupClosed), true, true);
			
		}

			/// <summary>
		/// Passes the code to the parent.
		/// </summary>
        /// <param name="info"></param>
		/// <returns></returns>
		public Result AuditCodePopupClosed(params object [] info)
		{
			Result searchResult = Result.Success;
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState gridState = info[ 0 ] as GridState;
			
				if ((gridState != null) && (gridState.SelectedRows.Count > 0))
				{
					try
					{

						// Each selected row writes its audit code and key. With several rows
						// selected, the last row's values remain.
						foreach (GridState.GridRow row in gridState.SelectedRows)
						{
							string auditCode = row.Cells["AuditDefinition.AuditCode"].Value.ToString();
							searchResult += SetControlValue("ebCode", auditCode);

							int key = int.Parse(row.Cells["AuditDefinition.AuditDefinitionKey"].Value.ToString());
							IStockInformation stockInformation =(IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
							if(stockInformation != null)
							{
								stockInformation.AuditDefinition.AuditDefinitionKey = key;
							}

							
						}
					}
					catch (Exception exc)
					{
						this.OpenErrorBox(exc);
					}
				}
			}
			return searchResult;
		}

		/// <summary>
		/// Passes the value to the AuditCriteriaSelection child applet.
		/// </summary>
		/// <returns></returns>
		public Result OnAuditCriteriaFormulaPopup()
		{
			Result result = Result.Success;

			// The triggering control id is stored in session, so the close handler knows which
			// field to fill.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			result = this.CallChildApplet("Welririx.Inventory.StockAreaSetupApplet.AuditCriteriaSelectionApplet", new EventDelegate(AuditCriteriaPopupClosed), 
				true, "Welririx.Inventory.StockInformation", "AuditAddCriteria", -1, "Formula Popup", 0, 0, 0);

			return result;
		}


		public Result AuditCriteriaPopupClosed(params object[] val)
		{
			Result result = Result.Success;
			string sourceName = "";
			if(VContext.Session[SessionPopupSource]  != null)
			{
				sourceName = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
			}

			
			if(val != null && val.Length > 0 && val[0] is GridState)
			{
				GridState grid = val[0] as GridState;
				if(grid != null && grid.SelectedKey != null)
				{
					// Only handler keys above 1 are applied. The field gets the first selected
					// row's formula name, and the key is written into column 4 of the gdAudits
					// editor record.
					int handlerKey = int.Parse(grid.SelectedKey.ToString());
					if(sourceName != null && handlerKey > 1)
						{
							SetControlValue(sourceName, grid.SelectedRows[0].Cells.GetByInternalColumnID("FormulaName").Value);


							GridState gridAudit  = FindGridState("gdAudits");
							if(gridAudit != null)
							{
								gridAudit.SetCellValue("_EDITOR_RECORD_", gridAudit.Columns[4], handlerKey);
							}
						}
				}
			}
			return result;
		}


		/// <summary>
		/// Finds the GridState object by grid ID.
		/// </summary>
		/// <param name="sGridID">string</param>
		/// <returns>GridState</returns>
		private GridState FindGridState(string sGridID)
		{
			// Matches a control value whose key equals the grid id or contains "_" plus the id
			// anywhere. Example: "ctl0_gdAudits" matches "gdAudits". The first GridState match is
			// returned, or null when there is none.
			string endsWith = "_" + sGridID;
			IDictionaryEnumerator enumer = VContext.ControlValues.GetEnumerator();
			while (enumer.MoveNext())
			{

				if (enumer.Key.ToString() == sGridID || enumer.Key.ToString().IndexOf(endsWith) != -1)
				{
					if (enumer.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
					{
						return (GridState)enumer.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the Supplying StockArea Viewer
		/// </summary>
		/// <returns></returns>
		public Result OnOpenSupplyStockArea()
		{
			Result result = Result.Success;

			string supplyArea  = GetControlValueContaining(VContext.SourceID).ToString();

			// A blank field does nothing. Otherwise the area's supplying area is resolved by ID
			// and opened in a new instance of this applet.
			if (supplyArea != null && supplyArea.Trim().Length > 0)
			{
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				if (stockArea != null)
				{
					result += stockArea.SupplyingStockArea.LoadByID();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
                        result = this.OpenApplet("Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet", 
                            stockArea.SupplyingStockArea.StockAreaKey);
					}
				}
			}

			return result;
		}

		public Result OnPartChanged()
		{
			Result result = Result.Success;

			IStockInformation stockInformation =(IStockInformation) CompList.GetByID(m_STOCKINFORMATION);
			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
		
			if(stockInformation != null && stockArea != null )
			{
				int nPartKey = 1;
				string strPartNumber  = GetControlValue("ebPartNumber").ToString();

				// A blank part number, or one that is not found, resets the part to key 1.
				if (strPartNumber.Trim().Length > 0)
				{
					stockInformation.Part.PartNumber = strPartNumber;
					stockInformation.Part.IsDeleted = 0;
					result = result + stockInformation.Part.LoadByID();
					if (result.IsSuccess && (!result.IsNoDataFound))
					{
						nPartKey = stockInformation.Part.PartKey;
					}
					else
					{
						stockInformation.Part.Clear();
						stockInformation.Part.PartKey = 1;
						stockInformation.Part.LoadByKey();
					}

					// For a found part, the first non-deleted stock record for the same part in
					// this area supplies the ordering, reorder and seasonal demand settings, so a
					// new location starts with them.
					if (nPartKey  > 1)
					{
						IStockInformationCollection stockInformationCollection =
							(IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");

						if (stockInformationCollection != null)
						{
							DBOperativeCollection operativesCollection = new 
								DBOperativeCollection();

							operativesCollection.Add(new IDOperativeByCommonID("Inventory", 
								"StockInformation.IsDeleted", ComparisonOperator.Equal, 0));

							operativesCollection.Add(new IDOperativeByCommonID("Inventory",
								"StockInformation.Part", ComparisonOperator.Equal, nPartKey));
						
							operativesCollection.Add(new IDOperativeByCommonID("Inventory",
								"StockInformation.StockArea", ComparisonOperator.Equal, stockArea.StockAreaKey));

							result += stockInformationCollection.Load(operativesCollection);
							if (result.IsSuccess  && stockInformationCollection.Count > 0)
							{
								IStockInformation existingStockInformation = (IStockInformation)(stockInformationCollection[0]);
								if (existingStockInformation != null)
								{
									stockInformation.CanBeOrdered = existingStockInformation.CanBeOrdered;
									stockInformation.AutoRequisitioned = existingStockInformation.AutoRequisitioned;
									stockInformation.BidPeriod = existingStockInformation.BidPeriod;
									stockInformation.PurchaseOrderLeadTime = existingStockInformation.PurchaseOrderLeadTime;
									stockInformation.ReorderLevelConfidenceFactor = existingStockInformation.ReorderLevelConfidenceFactor;
									stockInformation.ReorderLevel = existingStockInformation.ReorderLevel;
									stockInformation.ReorderQuantity = existingStockInformation.ReorderQuantity;
									stockInformation.MaximumQuantityOnHand = existingStockInformation.MaximumQuantityOnHand;
									stockInformation.CarryCost = existingStockInformation.CarryCost;
									stockInformation.EstimatedYearlyUsage = existingStockInformation.EstimatedYearlyUsage;
									stockInformation.SeasonalDemandExtraLevel = existingStockInformation.SeasonalDemandExtraLevel;
									stockInformation.SeasonalDemandExtraQty = existingStockInformation.SeasonalDemandExtraQty;
									stockInformation.SeasonalDemandFrom = existingStockInformation.SeasonalDemandFrom;
									stockInformation.SeasonalDemandTo = existingStockInformation.SeasonalDemandTo;
								}
							}
						}
						if	(!string.IsNullOrEmpty(stockInformation.Part.CostingMethod))
						{
							// The part's costing method is mapped. LIFO and FIFO are copied, AVG
							// becomes "AVERAGE", and any other value leaves the stock record's
							// method unchanged.
							switch (stockInformation.Part.CostingMethod)
							{
								case ("LIFO"):
								case ("FIFO"):
									stockInformation.CostingMethod = stockInformation.Part.CostingMethod;
									break;

								case ("AVG"):
									stockInformation.CostingMethod = "AVERAGE";
									break;
							}
						}
					}
				}
				else
				{
					stockInformation.Part.Clear();
					stockInformation.Part.PartKey = 1;
					stockInformation.Part.LoadByKey();
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the Stock Area Popup.
		/// </summary>
		/// <returns></returns>
		public Result OnStockAreaPopup()
		{
			Result result = Result.Success;
			string selectedSearchStockArea  = GetControlValueContaining(VContext.SourceID).ToString();
			result = result + this.CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", 
                new EventDelegate(OnStockAreaPopupClosed), true, selectedSearchStockArea);
			return result;
		}

		/// <summary>
		/// Passes the Stock Area to the text box.
		/// </summary>
		/// <returns></returns>
		public Result OnStockAreaPopupClosed(params object [] parameters)
		{
			Result result = Result.Success;

			if (parameters != null && parameters.Length > 0 && parameters[0] is string)
			{
				string selectedStockArea = parameters[0].ToString();
				// Only a string result is written back, into the control that opened the pop-up.
				result += SetControlValue(VContext.SourceID, selectedStockArea);
			}
			return result;
		}

		/// <summary>
		/// Controls the visibility of the Edit button based on user rights.
		/// </summary>
		/// <returns></returns>
		private Result SetEditButtonVisibility()
		{
			Result result = Result.Success;

			// Reads the current key from state, so it must run after that key is saved.
			int keyStockArea = (int)this.GetStateValue("StockAreaKey");
			bool hasAccessRight = this.HaveStockAreaAccRight(keyStockArea);
			result += this.Page.AddCommand(new CmdSetInternalButtonVisible("btnEdit", hasAccessRight));

			return result;
		}


		/// <summary>
		/// Loads the StockArea object with data
		/// </summary>
		/// <returns>Result</returns>
		private Result LoadStockArea()
		{
			Result result = Result.Success;

			try
			{
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				if(stockArea != null)
				{
					// The component is cleared before loading so that no fields from a previously
					// viewed area remain. The flags read later by the add and save paths are then
					// set from the loaded area.
					result = stockArea.Clear();
					if (result.IsSuccess)
					{
						stockArea.StockAreaKey = (int)GetStateValue("StockAreaKey");
						result = result + stockArea.LoadByKey();
						result = result + LoadPartsWithoutLocation();

						this.SaveStateValue("StockInfoAvailable", false);
						SaveStateValue("LocationsRequired", stockArea.LocationsRequired);

						this.SaveStateValue("MultipleParts", stockArea.AreMultiplesPerLocationAllowed);
					}
				}   
			}
			catch(Exception exc)
			{
				OpenErrorBox(exc);
			}
			
			return result;
		}

		/// <summary>
		/// Loads the StockInformation with data of EMPTY LocationName in StockLocation. 
		/// This means Parts without Location.
		/// </summary>
		/// <returns>Result</returns>  
		private Result LoadPartsWithoutLocation()
		{
			Result result = Result.Success;
			// The area's unlocated parts hang off a location named with a single space. Its key
			// filters the area's stock information, and 1 is used if no location component could
			// be created.
			int noLocCode = 1;
			IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
			if(stockArea != null)
			{
				DBOperativeCollection operativesCollection = new DBOperativeCollection();

				IStockLocation stockLocation = (IStockLocation)NewComponent("Welririx.Inventory.StockLocation");
				if (stockLocation != null)
				{
					stockLocation.LocationName = " ";
					stockLocation.IsDeleted = 0;
					stockLocation.StockArea.StockAreaKey = stockArea.StockAreaKey;
					// The load result is not checked. The key read next is whatever the component
					// holds afterwards.
					stockLocation.LoadByID();
					noLocCode = stockLocation.StockLocationKey;
				}
				operativesCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockAreaKey", 
					ComparisonOperator.Equal, stockArea.StockAreaKey));
				operativesCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", 
					ComparisonOperator.Equal, 0));
				operativesCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockLocation.StockLocationKey", 
					ComparisonOperator.Equal, noLocCode));

				result = result + stockArea.StockAreaStockInformation.Load(operativesCollection);
	

			}
			return result;
		}

		/// <summary>
		/// Loads the CostingMethod Drop Down.
		/// </summary>
		/// <returns>Result</returns>  
		private Result LoadCostingMethodDropDown()
		{
			Result result = Result.Success;

			// Same reader loop as in InitialLoad, used while the information tab loads. Each
			// element adds one item, and default="True" sets the default value.
			if (m_DROPDOWNSOURCE == null)
			{
				m_DROPDOWNSOURCE = new DropdownSource { FileName = ServerApplication.Path + "\\CostingMethod.config" };
			}
			if (m_DROPDOWNSOURCE != null)
			{
				DropDownBox costingMethodDropDown = (DropDownBox)this.GetByID("DDBCostingMethod");
				XmlTextReader costingMethodReader = null;
				result = m_DROPDOWNSOURCE.GetData( out costingMethodReader);
                        
				if (result.IsSuccess)
				{
					while (!costingMethodReader.EOF)
					{
						if (costingMethodReader.NodeType == XmlNodeType.EndElement) break;
						costingMethodDropDown.Items.Add(new DropDownItem(costingMethodReader.GetAttribute("display"), costingMethodReader.GetAttribute("val"), null));
						if (costingMethodReader.GetAttribute("default") == "True")
						{
							costingMethodDropDown.DefaultValue = costingMethodReader.GetAttribute("val");
						}
						costingMethodReader.Read();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loads the StockLocation object with data
		/// </summary>
		/// <returns>Result</returns>
		private Result LoadStockLocations()
		{
			Result result = Result.Success;

			try
			{
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				if(stockArea != null)
				{
					int stockAreaKey = stockArea.StockAreaKey;

					string None = "None";
					this.LoadLocalString(ref None, None);

					string Multiple = "Multiple";
					this.LoadLocalString(ref Multiple, Multiple);

			
					DataSet dataSet = new DataSet();

					StringBuilder sb = new StringBuilder();

					// Three unions give one row per location with a key above 1 that is not
					// deleted and not blank-named. A location with exactly one stock row shows its
					// part number, one with more shows 'Multiple Parts', and one with none shows
					// 'None' and a count of 0. PRIMARYLOC is 'Yes' unless MAX(PRIMLOC) is 'N'.
					sb.Append("SELECT PRTLOC.STKLOCKEY AS LOCATIONKEY, MAX(PRTLOC.STKLOC) AS LOCATION, MAX(PRTLOC.LOCDESC) AS DESCRIPTION, "); 
					sb.Append(" MAX(PRTLOC.LOCSIZE) AS LOCSIZE, MAX(PRTLOC.UOM) AS UNITOFMEASURE, COUNT(PRTSTK.PRTKEY) AS COUNT, MAX(PRTCAT.PRTNO) AS PARTS, CASE  WHEN Max(PRIMLOC ) = 'N' THEN  'No'  ELSE 'Yes' END AS PRIMARYLOC ");
					sb.Append(" FROM INVENTORY.PRTLOC PRTLOC, INVENTORY.PRTSTK PRTSTK, INVENTORY.PRTCAT PRTCAT");
					sb.Append(" WHERE PRTLOC.STKLOCKEY = PRTSTK.STKLOCKEY AND PRTLOC.STKLOCKEY > 1 AND PRTSTK.DELETED = 0 AND PRTLOC.DELETED = 0 ");
					sb.Append(" AND  PRTLOC.STKLOC != N' ' AND PRTCAT.PRTKEY = PRTSTK.PRTKEY AND PRTLOC.STKAREAKEY = ");
					sb.Append("@STKAREAKEY");
					sb.Append(" GROUP BY  PRTLOC.STKLOCKEY HAVING COUNT(PRTSTK.PRTKEY) = 1 ");
					sb.Append(" UNION SELECT PRTLOC.STKLOCKEY AS LOCATIONKEY, MAX(PRTLOC.STKLOC) AS LOCATION, MAX(PRTLOC.LOCDESC) AS DESCRIPTION,");
					sb.Append(" MAX(PRTLOC.LOCSIZE) AS LOCSIZE, MAX(PRTLOC.UOM) AS UNITOFMEASURE, COUNT(PRTSTK.PRTKEY) AS COUNT, N'Multiple Parts' AS PARTS, CASE  WHEN Max(PRIMLOC ) = 'N' THEN  'No'  ELSE 'Yes' END AS PRIMARYLOC ");
					sb.Append(" FROM INVENTORY.PRTLOC PRTLOC, INVENTORY.PRTSTK PRTSTK, INVENTORY.PRTCAT PRTCAT");
					sb.Append(" WHERE PRTLOC.STKLOCKEY = PRTSTK.STKLOCKEY AND PRTLOC.STKLOCKEY > 1 AND PRTSTK.DELETED = 0 AND PRTLOC.DELETED = 0");
					sb.Append(" AND PRTLOC.STKLOC != N' ' AND PRTCAT.PRTKEY = PRTSTK.PRTKEY AND PRTLOC.STKAREAKEY = ");
					sb.Append("@STKAREAKEY");
					sb.Append(" GROUP BY PRTLOC.STKLOCKEY HAVING COUNT(PRTSTK.PRTKEY) > 1 ");
					sb.Append(" UNION SELECT PRTLOC.STKLOCKEY AS LOCATIONKEY, PRTLOC.STKLOC AS LOCATION, PRTLOC.LOCDESC AS DESCRIPTION,");
					sb.Append(" PRTLOC.LOCSIZE AS LOCSIZE, PRTLOC.UOM AS UNITOFMEASURE, 0 AS COUNT, N'None' AS PARTS, 'No' AS PRIMARYLOC  ");
					sb.Append(" FROM INVENTORY.PRTLOC PRTLOC");
					sb.Append(" WHERE PRTLOC.STKLOCKEY > 1 AND PRTLOC.DELETED = 0 AND PRTLOC.STKLOC != N' ' AND PRTLOC.STKAREAKEY = ");
					sb.Append("@STKAREAKEY");
					sb.Append(" AND NOT EXISTS ( SELECT 1 FROM INVENTORY.PRTSTK PRTSTK WHERE PRTLOC.STKLOCKEY = PRTSTK.STKLOCKEY AND DELETED = 0 )");


					string sql = sb.ToString();

					DBParameterCollection parameters = new DBParameterCollection();
					// The area key is passed as a parameter, which all three @STKAREAKEY
					// placeholders share.
					parameters.Add(new DBParameter("@STKAREAKEY", stockAreaKey));

					result = result + DataServices.ExecSQL(CurrentUser.GetProvider(), sql, parameters, ref dataSet);
					if(result.IsSuccess)
					{
						// When the grid control is on the current page, its data is set directly.
						// Otherwise the stored grid state gets the table, and both grids are
						// refreshed for the next render.
						Grid gridLocation = (Grid)FindControl("gdStockLocation");
						if (gridLocation != null)
						{
							gridLocation.AddData(dataSet.Tables[0]);
						}
						else
						{
							GridState grid = (GridState)GetControlValueContaining("gdStockLocation");
							if (grid != null)
							{
								grid.AddData(dataSet.Tables[0]);
								grid.Refresh(true);
							}
							string partsGridName = GetDecoratedName("gdPartStockInformation");
							GridState partsGrid = (GridState)GetControlValue(partsGridName);
							partsGrid.Refresh(true);
						}
					}
				}

			}
			catch(Exception exc)
			{
				result += new Result(StockAreaInfoViewerApplet.LocationLoadError, ResultSeverity.Error, "Error loading the Locations grid", exc);
			}
			
			return result;

		}

		#endregion Child Applets

		#region Overridden private methods

		/// <summary>
		/// Adds the new audit definition from the audits grid to the stock area.
		/// Other grids are handled by the base implementation.
        /// </summary>
		/// <param name="grid">Grid</param>
		/// <returns>Result</returns>
		protected override Result AddGridRows(GridState grid)
		{
			Result result = Result.Success;
			bool okToAdd = true;

			// Only the audits grid is handled here. Its first added row is copied onto a new audit
			// definition through each column's binding.
			if (grid.ID.Contains("gdAudits"))
			{
				IAuditDefinition auditDefinition = (IAuditDefinition)NewComponent("Welririx.Inventory.AuditDefinition");
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				if(stockArea != null && auditDefinition != null)
				{
					foreach (GridState.GridCell cell in grid.AddedRows[0].Cells)
					{
						auditDefinition.SetProperty(cell.Column.Bind, cell.Value);
					}

					// A named criteria formula must exist; if not, the criteria cell is flagged
					// and the row is not added.
					if(auditDefinition.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
					{
						result = result + auditDefinition.AuditCriteriaFormula.LoadByID();
						if(result.IsNoDataFound)
						{
							string criteriaMsg = "InvalidAuditCriteria";
							LoadLocalString(ref criteriaMsg, criteriaMsg);
							SetValidationMessage(grid.ID + "!gcAuditCriteria", criteriaMsg);
							okToAdd = false;
						}
					}
						
					foreach (IAuditDefinition ad in stockArea.Audits)
					{
						// An audit code that is already on the area is flagged as a duplicate.
						// Every match is reported, and the row is not added.
						if (ad.AuditCode == auditDefinition.AuditCode)
						{
							okToAdd = false;
							string duplicated = "DuplicateAuditCode";
							result = result + LoadLocalString(ref duplicated, duplicated);
							result = result + SetValidationMessage(grid.ID + "!gcAuditCode", duplicated);
						}
					}

					if (okToAdd)
					{
						auditDefinition.StockArea.StockAreaKey = stockArea.StockAreaKey;
						// The definition is saved, then added to the area's audits, and the grid
						// is refreshed.
						result = result + auditDefinition.Add();
						if (result.IsSuccess)
						{
							stockArea.Audits.Add(auditDefinition);
							grid.Refresh(true);
						}
					}
				}
			}
			else
			{
				result = result + base.AddGridRows(grid);
			}
			return result;
		}

		/// <summary>
		/// Updates requested rows in the grid.
		/// </summary>
		/// <param name="grid"></param>
		protected override Result UpdateGridRows(GridState grid)
		{
			Result result = Result.Success;
			bool okToUpdate = true;

			if (grid.ID.Contains("gdAudits"))
			{
				IAuditDefinition auditDefinition = (IAuditDefinition)NewComponent("Welririx.Inventory.AuditDefinition");
				IStockArea stockArea =(IStockArea) CompList.GetByID(m_STOCKAREA);
				
				if(stockArea != null && auditDefinition != null)
				{
					int auditDefinitionKey = 1;
					foreach (GridState.GridCell cell in grid.UpdatedRows[0].Cells)
					{
						// The key is taken from the row's AuditDefinitionKey cell, or 1 if there
						// is none. The stored definition is then loaded before the other cells are
						// applied.
						if (cell.Column.Bind == "AuditDefinitionKey")
						{
							auditDefinitionKey = (int)cell.Value;
							break;
						}
					}
					auditDefinition.AuditDefinitionKey = auditDefinitionKey;
					auditDefinition.LoadByKey();

					foreach (GridState.GridCell cell in grid.UpdatedRows[0].Cells)
					{
						if (cell.Column.Bind != "AuditDefinitionKey")
						{
							// The formula handler key is applied only while a formula display name
							// is set. Without one the formula is cleared.
							if(cell.Column.Bind == "AuditCriteriaFormula.HandlerKey")
							{
								if(auditDefinition.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
								{
									auditDefinition.SetProperty(cell.Column.Bind,cell.Value);
								}
								else
								{
									auditDefinition.AuditCriteriaFormula.Clear();
								}
							}
							else
							{
								auditDefinition.SetProperty(cell.Column.Bind, cell.Value);
							}
						}
					}
					if (auditDefinition.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
					{
						result = result + auditDefinition.AuditCriteriaFormula.LoadByID();
						if(result.IsNoDataFound)
						{
							string criteriaMsg = "InvalidAuditCriteria";
							LoadLocalString(ref criteriaMsg, criteriaMsg);
							SetValidationMessage(grid.ID + "!gcAuditCriteria", criteriaMsg);
							okToUpdate = false;
						}
					}
					if (okToUpdate)
					{
						auditDefinition.StockArea.StockAreaKey = stockArea.StockAreaKey;
						result = result + auditDefinition.Update();
						if (result.IsSuccess)
						{
							// After a successful update the area's audit list is reloaded from
							// storage and the grid is refreshed.
							stockArea.Audits.Load();
							grid.Refresh(true);
						}
					}
				}
			}
			else
			{
				result = result + base.UpdateGridRows(grid);
			}
			return result;
		}
		#endregion Overridden private methods

        #region Serial and Lot

        public Result OnOpenSerialAndLot()
        {
            Result result = Result.Success;

            // The serial and lot window opens only when a stock record is registered, and it gets
            // that record's key. No callback is passed.
            IStockInformation stockInformation = this.CompList.GetById<IStockInformation>(StockAreaInfoViewerApplet.m_STOCKINFORMATION);
            if (stockInformation != null)
            {
                result += this.CallChildApplet("Welririx.Inventory.PartCatalogApplet.PartLotSerialApplet", 
                    null, stockInformation.StockInformationKey);
            }

            return result;
        }
        #endregion Serial and Lot
    }
}
