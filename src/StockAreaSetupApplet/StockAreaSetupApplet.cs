namespace Welririx.Inventory.StockAreaSetupApplet
{
    using System;
    using System.Collections;
    using System.Web;
    using System.Xml;
    using Welririx.UI.Web.Controls;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Collections;
    using Welririx.Core.AccessControl;
    using Welririx.Core.Configuration;
    using Welririx.Inventory;
    using Welririx.Resources;
    using Welririx.Core.Security;
    using Welririx.UI.Web.Events;

    /// <summary>
    /// Subclass of the stock area setup base applet. It shares its working components across
    /// requests through CompList IDs and its modes through saved state values, so a handler only
    /// works correctly after the handler that saved that state has run.
    /// </summary>
    public class StockAreaSetupApplet : StockAreaSetupBaseApplet
    {
        //Component List Constants
        private const string m_STOCKAREA = "StockArea";
        /// <summary>
        /// CompList ID of the stock information record being added or edited in a modal. The open
        /// handlers replace it, and the save handlers remove it once the merge has succeeded.
        /// </summary>
        private const string m_STOCKINFORMATION = "StockInformation";
        /// <summary>
        /// CompList ID of the location being added or edited in a modal. It is either a new
        /// component from AddLocationInformationToCompList or a copy made by
        /// UpdateLocationGridRows.
        /// </summary>
        private const string m_STOCKLOCATION = "StockLocation";

        //Control State 
        private const string m_CostingMethod_Load = "CostingMethodLoad";
        /// <summary>
        /// State key that is true when the location modal adds a new location. When it is false,
        /// the modal edits the existing location at the index saved under ComponentIndex.
        /// </summary>
        private const string m_LocationInformation_Add = "LocationInformationAdd";
        /// <summary>
        /// State key that is true when the stock information modal adds a new record.
        /// UpdateStockInformationGridRows sets it false for editing an existing grid row.
        /// </summary>
        private const string m_PartStockInformation_Add = "PartStockInformationAdd";
        /// <summary>
        /// State key that is true when the part grid is bound to the area-level collection
        /// StockArea.StockAreaStockInformation. SavePartInformation then adds the record to the
        /// stock area itself instead of to the working location.
        /// </summary>
        private const string m_AddPartWithoutLoc = "_AddPartWithoutLoc";

        /// <summary>
        /// Static, so one instance is shared by every applet in the process. It is created on the
        /// first costing method load, using the ServerApplication.Path current at that moment.
        /// </summary>
        private static DropdownSource m_DROPDOWNSOURCE;
        #region Constructor(s)
        public StockAreaSetupApplet()
        {
        }
        #endregion Constructor(s)

        /// <summary>
        /// Start page of the wizard, relative to the applet's page path.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return (this.PagePath + "/StockAreaSetup.aspx");
            }
        }

        /// <summary>
        /// Session key scoped to this applet instance. It carries the ID of the control that opened
        /// the audit criteria popup over to AuditCriteriaPopupClosed.
        /// </summary>
        protected string SessionPopupSource  
        {
            get { return VContext.InstanceId + "_SOURCE"; }
        }

        /// <summary>
        /// Registers StockAreaSetup.aspx as the current page and then advances to the next one, so
        /// the order of the two calls matters. RestartProcess calls this again after resetting
        /// defaults.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;

            AddCurrentPage("StockAreaSetup.aspx");	//Load the first page		
            result = GetNextPage();          //Load the next page
            return result;
        }

        /// <summary>
        /// Entry point for editing a location row: Key is compared with LocationName, and the work
        /// is delegated to UpdateLocationGridRows, which opens the location modal.
        /// </summary>
        public Result InitView(object Key)
        {
            Result result = Result.Success;

            result = UpdateLocationGridRows(Key);
            return result;
        }

        /// <summary>
        /// Runs after the base load and adjusts controls according to the page being shown. Any
        /// exception goes to the error box, and the last result is returned.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            try
            {
                result = base.InitialLoad();

                if (result.IsSuccess == true)
                {
                    if (VContext.Page.ViewPage == "LocationStockInformation.aspx")
                    {// Stock info to be added / edited Enable / Disable Action Nbutton
                        // The cast expects StockInfoAvailable to have been saved by
                        // UpdateLocationGridRows or OpenLocationStockInformationWin before this
                        // page loads. A missing value makes the cast throw, which ends in the
                        // error box.
                        if ((bool)GetStateValue("StockInfoAvailable") == true)
                        {   // At least one stock info is available... enable button
                            // The part number becomes required only when the location already
                            // carries a stock record.
                            EditBox oEB = (EditBox)GetByID("ebPartNumber");
                            if (oEB != null)
                                oEB.Required = true;

                            EnableControl("nbBtnAction", true);
                        }
                        else
                        {   // Disable Action on button
                            EnableControl("nbBtnAction", false);
                        }
                    }

                    // Both the add and the edit stock information pages lock a primary location.
                    // The checkbox is looked up by ID and is expected to exist on both pages.
                    if (VContext.Page.ViewPage == "StockInformation.aspx" || VContext.Page.ViewPage == "LocationStockInformation.aspx")
                    {
                        IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                        if (oStockInformation != null)
                        {
                            bool bPrimaryLocation = oStockInformation.PrimaryLocation;
                            if (bPrimaryLocation == true)
                            {
                                CheckBox oCheckBox = (CheckBox)GetByID("cbPrimaryLocation");
                                oCheckBox.ToolTip = "Primary Location cannot be unchecked. You may choose some other location as primary location.";
                                oCheckBox.Enabled = false;
                            }
                        }
                    }
                    //Populate Set default costing method
                    if (VContext.Page.ViewPage != "StockInformationDeleteConfirm.aspx") 
                    {
                        // Set true by SetDefaultValues and by the single-location and stock
                        // information open handlers, and false around the multiple-parts page and
                        // after saves.
                        bool bCostingMethodLoad = (bool)GetStateValue(StockAreaSetupApplet.m_CostingMethod_Load);
                        if (bCostingMethodLoad == true)
                        {
                            // Lazy creation, so the configuration file path is fixed the first
                            // time any instance loads the dropdown.
                            if (m_DROPDOWNSOURCE == null)
                            {
                                m_DROPDOWNSOURCE = new DropdownSource { FileName = ServerApplication.Path + "\\CostingMethod.config" };
                            }

                            if (m_DROPDOWNSOURCE != null)
                            {
                                DropDownBox oDDB = (DropDownBox)GetByID("DDBCostingMethod");

                                XmlTextReader oReader = null;

                                // GetData hands back a reader already positioned by the dropdown
                                // source. On failure the dropdown is left empty, and the failing
                                // result is what InitialLoad returns.
                                result = m_DROPDOWNSOURCE.GetData(out oReader);

                                if (result.IsSuccess == true)
                                {
                                    // Reads consecutive elements until an end element or the end
                                    // of input. Each one adds an item using its display and val
                                    // attributes. For example, elements A and B, with A marked
                                    // default="True", give two items and DefaultValue A.
                                    while (oReader.EOF == false && oReader.NodeType != XmlNodeType.EndElement)
                                    {
                                        oDDB.Items.Add(new DropDownItem(oReader.GetAttribute("display"), oReader.GetAttribute("val")));
                                        // The comparison is exact, so "true" in lower case is not
                                        // treated as the default. If several items are marked, the
                                        // last one wins.
                                        if (oReader.GetAttribute("default") == "True")
                                        {
                                            oDDB.DefaultValue = oReader.GetAttribute("val");
                                        }
                                        oReader.Read();
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }

        /// <summary>
        /// Resets the wizard: all three mode flags are set true whatever the base call returns, and
        /// a stock area component is created only when none is in CompList yet.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();

                SaveStateValue(StockAreaSetupApplet.m_PartStockInformation_Add, true);
                SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, true);
                SaveStateValue(StockAreaSetupApplet.m_LocationInformation_Add, true);

                if (result.IsSuccess)
                {
                    // When RestartProcess calls this, an existing stock area in CompList is kept
                    // rather than replaced.
                    if (CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA) == null)
                    {
                        IStockArea oStockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", null, CurrentUser);
                        if (oStockArea != null)
                        {
                            // The component is added to CompList before its audit fields are
                            // filled. Both refer to the same object, so the values still reach the
                            // listed component.
                            CompList.Add(oStockArea, StockAreaSetupApplet.m_STOCKAREA);
                           oStockArea.AddedBy = CurrentUser.Employee.ToString();
                           oStockArea.AddedDateTime = DateTime.Now;
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }

        /// <summary>
        /// Clears the class's own flags, plus the keys saved by the location, delete and part
        /// handlers, so a new run starts without leftover modes or indexes.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            this.ClearStateValue(StockAreaSetupApplet.m_PartStockInformation_Add);
            this.ClearStateValue(StockAreaSetupApplet.m_CostingMethod_Load);
            this.ClearStateValue(StockAreaSetupApplet.m_LocationInformation_Add);

            ClearStateValue("StockInfoAvailable");
            ClearStateValue("LocationsRequired");
            ClearStateValue("ComponentIndex");
            ClearStateValue("DeletedKey");
            ClearStateValue("CurrentPage");
            ClearStateValue(StockAreaSetupApplet.m_AddPartWithoutLoc);
        }

        /// <summary>
        /// Saves the whole stock area. It checks the name first, then the page controls, then the
        /// child applets, and only then opens the AddStockArea transaction. Every path inside the
        /// try either commits or rolls back that transaction.
        /// </summary>
        public Result SaveStockArea()
        {
            Result result = Result.Success;
            string sMessage;

            if (IsStockAreaNameValid(out sMessage))
            {
                if (ValidatePageControls() == true)
                {
                    result = this.ValidateChildApplets();

                    // Only a successful result whose severity is Information continues; any other
                    // severity stops the save here without a message from this method.
                    if (result.IsSuccess && (result.Severity == ResultSeverity.Information))
                    {
                        IStockArea stockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                        if (stockArea != null)
                        {
                            try
                            {
                                stockArea.BeginTransaction("AddStockArea");

                                // Set on every location as well as on the area so that Add also
                                // writes the nested stock information collections.
                                foreach (IStockLocation stockLocation in stockArea.StockLocations)
                                {
                                    stockLocation.ProcessCollectionsRecursively = true;
                                }

                                stockArea.ProcessCollectionsRecursively = true;

                                result = stockArea.Add();

                                if (result.IsSuccess)
                                {
                                    // After the area is added, an extra location named with a
                                    // single space is created under it. The area's stock
                                    // information records whose location key is 1 are then moved
                                    // onto that new location.
                                    IStockLocation newStockLocation = (IStockLocation)NewComponent("Welririx.Inventory.StockLocation");
                                    if (result.IsSuccess && (newStockLocation != null))
                                    {
                                        newStockLocation.StockArea.StockAreaKey = stockArea.StockAreaKey;
                                        newStockLocation.LocationName = " ";
                                        newStockLocation.IsDeleted = 0;
                                        // += keeps earlier outcomes, so a failure here also fails
                                        // the checks that follow.
                                        result += newStockLocation.Add();
                                        IStockInformationCollection oStockInformationCollection = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
                                        if (oStockInformationCollection != null)
                                        {
                                            oStockInformationCollection.StockArea = stockArea.StockAreaKey;
                                            oStockInformationCollection.Load();
                                            foreach (IStockInformation oStockInformation in oStockInformationCollection)
                                            {
                                                // Only records still pointing at location key 1 are
                                                // moved. Each one is updated on its own, and the
                                                // loop stops at the first failed update.
                                                if (oStockInformation.StockLocation.StockLocationKey == 1)
                                                {
                                                    oStockInformation.StockLocation.StockLocationKey = newStockLocation.StockLocationKey;
                                                    result = result + oStockInformation.Update();

                                                    if (result.IsSuccess == false)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Commit happens only when the add, the extra location and every
                                // repoint succeeded; otherwise the else branch rolls back.
                                if (result.IsSuccess)
                                {
                                    result = stockArea.CommitTransaction("AddStockArea");
                                    if (result.IsSuccess)
                                    {
                                        // Turned off so that the post-add page does not refill the
                                        // costing method dropdown.
                                        this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, false);

                                        // Passed to GetNextPage, which appends it as the Msg query
                                        // value of the PostAddStockArea page.
                                        string message = " was successfully created. To create another Stock Area, press the New Stock Area button.";

                                        // Registered as the current page before GetNextPage, which
                                        // moves one step past it.
                                        AddCurrentPage("PostAddStockArea.aspx");
                                        result = GetNextPage(message);
                                    }
                                }
                                else
                                {
                                    stockArea.RollBackTransaction("AddStockArea");

                                    // Code 6011 from a failed add or update becomes a
                                    // duplicate-name message on the stock area box. The returned
                                    // result is then the AddCommand outcome, not the failure.
                                    if (result.Code == 6011)
                                    {
                                        result = this.Page.AddCommand(
                                            new CmdSetValidationMsg(
                                                "EBStockArea",
                                                LoadLocalString("DuplicateStockAreaName")));
                                    }
                                }
                            }
                            catch (ResultException oResEx)
                            {
                                // A thrown ResultException is handled like a failed result. Code
                                // 6007 gets the same duplicate-name message, and the transaction
                                // is rolled back afterwards.
                                result = oResEx.Result;
                                if (oResEx.Result.Code == 6007)
                                {
                                    result = this.Page.AddCommand(
                                        new CmdSetValidationMsg(
                                        "EBStockArea",
                                        LoadLocalString("DuplicateStockAreaName")));
                                }

                                stockArea.RollBackTransaction("AddStockArea");
                            }
                        }
                    }
                }
            }
            else
            {
                // The message comes from IsStockAreaNameValid and is placed on the decorated stock
                // area box.
                SetValidationMessage(GetDecoratedName("EBStockArea"), sMessage);
            }

            return result;
        }

        /// <summary>
        /// Moves back one step: the previous page name is read before the index is decremented, so
        /// swapping the two calls would return the wrong page.
        /// </summary>
        public Result GetPreviousPage()
        {
            Result result = Result.Success;
            try
            {
                string sPrevPage = RetrievePrevPage();
                DecrementPageIndex();

                result = SetViewPage(PagePath + "/" + sPrevPage);
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }

        /// <summary>
        /// Navigation without a message. The inner overload catches its own exceptions, so this
        /// catch rarely runs.
        /// </summary>
        protected Result GetNextPage()
        {
            Result result = Result.Success;
            try
            {
                return GetNextPage(null);
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }

        /// <summary>
        /// Reads the next page name before incrementing the index. A non-null message is appended
        /// as ?Msg=, for example "PostAddStockArea.aspx?Msg= was successfully created...".
        /// </summary>
        protected Result GetNextPage(string sMsg)
        {
            Result result = Result.Success;
            try
            {
                string sNextPage = RetrieveNextPage();
                IncrementPageIndex();
                
                if (sMsg != null)
                {
                    result = SetViewPage(PagePath + "/" + sNextPage + "?Msg=" + sMsg);
                }
                else
                {
                    result = SetViewPage(PagePath + "/" + sNextPage);
                }

                string tabVal = "CreateStockAreaTabTitle";
                // The local string lookup replaces the key in tabVal with its localized text
                // before the tab title is set.
                LoadLocalString(ref tabVal, tabVal);
                SetViewTabTitle(tabVal);
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }

        /// <summary>
        /// Opens the info viewer child applet for the current stock area's key. It does nothing and
        /// reports success when no stock area is in CompList.
        /// </summary>
        public Result OpenInfoviewer()
        {
            Result result = Result.Success;
            try
            {
                IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                if (oStockArea == null)
                    return result;

                result = base.CallChildApplet("Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet", null, oStockArea.StockAreaKey);
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

           return result; 
        }

        /// <summary>
        /// Starts a new stock area: cancels child applets chosen by the predicate below, resets
        /// defaults and then returns to the first page. InitView runs only if both earlier steps
        /// succeeded.
        /// </summary>
        public Result RestartProcess()
        {
            Result result = Result.Success;
            try
            {
                result += CancelChildApplets(RemoveAssetControlAndBudgetNumberChildDelegates);
                result += SetDefaultValues();

                if (result.IsSuccess)
                {
                    result = InitView();
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

            return result;
        }

        /// <summary>
        /// Predicate for CancelChildApplets. It returns true for delegates whose applet ID contains
        /// either the AssetControl or the BudgetNumber namespace text, so any applet inside those
        /// namespaces also matches.
        /// </summary>
        public bool RemoveAssetControlAndBudgetNumberChildDelegates(VisualDelegate acVisualDelegate)
        {
            if (acVisualDelegate.AppletID.Contains("Welririx.AssetManagement.AssetControl"))
            {
                return true;
            }

            if (acVisualDelegate.AppletID.Contains("Welririx.Resources.BudgetNumber"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets every control whose key contains "eb", in any case, to an empty string. The match
        /// is anywhere in the key, so a name such as "gdWebList" would also be cleared.
        /// </summary>
        public Result ClearForm()
        {
            Result result = Result.Success;
            IDictionaryEnumerator eEnum = VContext.ControlValues.GetEnumerator();
            ArrayList alControlNames = new ArrayList();

            // Names are collected first and changed only after the enumeration is finished, so
            // values are not modified while the dictionary is being walked.
            while (eEnum.MoveNext())
            {
                if (eEnum.Key.ToString().IndexOf("eb", StringComparison.OrdinalIgnoreCase) != -1) //match a parial string in a string
                {
                    alControlNames.Add(eEnum.Key.ToString());
                }
            }

            foreach (object oCtrl in alControlNames)
            {
                // Only the result of the last SetControlValue is returned.
                result = SetControlValue(oCtrl.ToString(), "");
            }

            return result;
        }

        /// <summary>
        /// Reacts to the locations-required checkbox on the part grid. Unchecked, the grid allows
        /// adding. Checked with no rows, adding is blocked. Checked with rows, a message is shown
        /// and the checkbox is turned back off.
        /// </summary>
        public Result HideWithoutLocations()
        {
            Result result = Result.Success;
            GridState oGrid = (GridState)GetControlValue("gdPartStockInformation");

            if ((bool)GetControlValue("CBLocationsRequired") == false)
            {
                oGrid.CanAdd = true;
            }
            else
            {
                // The collection is the one bound to gdPartStockInformation. With two rows
                // present, for example, the LocReqdValidation message appears and
                // CBLocationsRequired is reset to false.
                ComponentCollection oStkLocs = (Welririx.Core.Business.ComponentCollection)GetComponentProperty(oGrid.Bind);
                if (oStkLocs.Count == 0)
                {
                    oGrid.CanAdd = false;
                }
                else
                {
                    String rsMsg = "LocReqdValidation";
                    result = result + LoadLocalString(ref rsMsg, "LocReqdValidation");
                    OpenMessageBox(rsMsg);
                    result = SetControlValue("CBLocationsRequired", false);
                }
            }

            // The grid is refreshed on every path so that the CanAdd change is shown.
            oGrid.Refresh(true);
            return result;
        }

        /// <summary>
        /// When multiple parts per location are turned off, the first location found holding more
        /// than one stock record causes a message and turns the checkbox back on. For example,
        /// locations with 1 and 3 records trip on the second one and the loop stops there.
        /// </summary>
        public Result OnChangeMultipleParts()
        {
            Result result = Result.Success;
            GridState oGrid = (GridState)GetControlValue("gdStockLocation");

            if ((bool)GetControlValue("CBAreMultiplesPerLocationAllowed") == false)
            {
                ComponentCollection oStkLocs = (ComponentCollection)GetComponentProperty(oGrid.Bind);
                if (oStkLocs.Count > 0)
                {                    
                    foreach (IStockLocation oStkLoc in oStkLocs)
                    {
                        if (oStkLoc.LocationStockInformation.Count > 1)
                        {
                            String rsMsg = "MultiPartValidation";
                            result = result + LoadLocalString(ref rsMsg, "MultiPartValidation");
                            OpenMessageBox(rsMsg);
                            result = SetControlValue("CBAreMultiplesPerLocationAllowed", true);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns each row added to the grid that raised the event into a new location on the stock
        /// area. Only the last Add result is returned.
        /// </summary>
        public Result AddStockLocations()
        {
            Result result = Result.Success;
            GridState oGrid = GetControlValue(VContext.SourceID) as GridState;
            if (oGrid != null)
            {
                if (oGrid.AddedRows.Count > 0)
                {
                    IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                    if (oStockArea != null)
                    {
                        try
                        {
                            IStockLocation oStockLocation;
                            foreach (GridState.GridRow gcRow in oGrid.AddedRows)
                            {
                                oStockLocation = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", null, CurrentUser);
                                if (oStockLocation != null)
                                {
                                    oStockLocation.LocationName = gcRow.Cells["gcLocationName"].Value.ToString();
                                    oStockLocation.LocationDescription = gcRow.Cells["gcLocationDescription"].Value.ToString();
                                    // double.Parse throws on an empty or non-numeric size. The
                                    // catch shows the error, and rows added before the bad one
                                    // stay in the collection.
                                    oStockLocation.Size = double.Parse(gcRow.Cells["gcSize"].Value.ToString());
                                    oStockLocation.UnitOfMeasure.Code = gcRow.Cells["gcUnitOfMeasure"].Value.ToString();
                                    oStockLocation.AddedBy = CurrentUser.Employee.ToString();
                                    oStockLocation.AddedDateTime = DateTime.Now;
                                }

                                result = oStockArea.StockLocations.Add(oStockLocation);
                            }
                        }
                        catch (Exception oEx)
                        {
                            OpenErrorBox(oEx);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prepares a new location: fresh working location and stock record, add mode, no stock
        /// info yet (which disables the action button in InitialLoad), and the locations-required
        /// choice copied into state.
        /// </summary>
        public Result OpenLocationStockInformationWin()
        {
            Result result = Result.Success;
            try
            {
                AddLocationInformationToCompList();
                this.SaveStateValue(StockAreaSetupApplet.m_LocationInformation_Add, true);
                this.SaveStateValue("StockInfoAvailable", false);
                if ((bool)GetControlValue("CBLocationsRequired")==true)
                {
                    this.SaveStateValue("LocationsRequired", true);
                }
                else
                {
                    this.SaveStateValue("LocationsRequired", false);
                }
                
                // The multiples checkbox picks the modal page. The multiple-parts page skips the
                // costing method load, while the single-part page loads it.
                if ((bool)GetControlValue("CBAreMultiplesPerLocationAllowed")==true)
                {
                    this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, false);
                    result = OpenModalWindow(PagePath + "/LocationMultipleStockInformation.aspx", 800, 536, "Location Stock Information");
                }
                else
                {
                    this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, true);
                    result = OpenModalWindow(PagePath + "/LocationStockInformation.aspx", 800, 686, "Location Stock Information");
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }
            return result;
        }
        /// <summary>
        /// Opens the stock information modal for a new record. Any previous working record is
        /// dropped first, so the modal always starts from a fresh component.
        /// </summary>
        public Result OpenStockInformationWin()
        {
            Result result = Result.Success;

            try
            {
                if (CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION) != null)
                {
                    CompList.RemoveByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                }

                IStockInformation oStockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
                if (oStockInformation != null)
                {
                    CompList.Add(oStockInformation, StockAreaSetupApplet.m_STOCKINFORMATION);
                    oStockInformation.AddedBy = CurrentUser.Employee.ToString();
                    oStockInformation.AddedDateTime = DateTime.Now;
                }

                GridState oPSIG = (GridState)GetControlValue("gdPartStockInformation");
                // When the part grid is bound to the area-level collection, the locations-required
                // choice is copied into state and AddPartWithoutLoc is set. SavePartInformation
                // later reads AddPartWithoutLoc to decide where to add.
                if (oPSIG.Bind == "StockArea.StockAreaStockInformation")
                {
                    if ((bool)GetControlValue("CBLocationsRequired"))
                    {
                        this.SaveStateValue("LocationsRequired", true);
                    }
                    else
                    {
                        this.SaveStateValue("LocationsRequired", false);
                    }
                }                

                // Set Control State
                this.SaveStateValue(StockAreaSetupApplet.m_PartStockInformation_Add, true);
                this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, true);

                if (oPSIG.Bind == "StockArea.StockAreaStockInformation")
                {
                    this.SaveStateValue(m_AddPartWithoutLoc, true);
                }
                else
                { 
                    this.SaveStateValue(m_AddPartWithoutLoc, false);
                }

                result = OpenModalWindow(PagePath + "/StockInformation.aspx", 800, 636, "Stock Information");
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

            return result;
        }

        /// <summary>
        /// Opens the generic search window, with AuditCodePopupClosed as the callback.
        /// </summary>
        public Result OpenAuditCodePopup()
        {
            Result result = Result.Success;
            result = base.OpenGenericSearchWindow(new EventDelegate(AuditCodePopupClosed), true, true);
            return result;
        }

        /// <summary>
        /// Search callback: for each selected row it copies the audit code into ebCode and the
        /// definition key into the working stock record. With several rows selected, the last row's
        /// values are the ones that remain.
        /// </summary>
        public Result AuditCodePopupClosed(params object[] info)
        {
            Result result = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gdSelAudit = info[0] as GridState;

                if (gdSelAudit != null && gdSelAudit.SelectedRows.Count > 0)
                {
                    try
                    {
                        foreach (GridState.GridRow oRow in gdSelAudit.SelectedRows)
                        {
                            string sAuditCode = oRow.Cells["AuditDefinition.AuditCode"].Value.ToString();

                            result = base.SetControlValue("ebCode", sAuditCode);

                            // A non-numeric key cell makes int.Parse throw, which is caught below
                            // and shown in the error box.
                            int nAuditDefKey = int.Parse(oRow.Cells["AuditDefinition.AuditDefinitionKey"].Value.ToString());

                            IStockInformation oStkInfo = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                            if (oStkInfo != null)
                            {
                                oStkInfo.AuditDefinition.AuditDefinitionKey = nAuditDefKey;
                            }
                        }
                    }
                    catch (Exception oEx)
                    {
                        OpenErrorBox(oEx);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Passes the current value of the control whose name contains the source ID to the part
        /// popup, so the search can start from what the user typed.
        /// </summary>
        public Result OpenPartPopup()
        {
            string sPart = GetControlValueContaining(VContext.SourceID).ToString();
            return CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate(PartPopupClosed), sPart);
        }

        /// <summary>
        /// Part popup callback. A bool in info[0] is skipped. Any other value is used as the part
        /// number, and its description is looked up in the part catalog.
        /// </summary>
        public Result PartPopupClosed(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && !(info[0] is bool)) 
            {
                string sPart = info[0].ToString();
                string sPartDesc = "";

                IPartCatalog oPartCat = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                if (oPartCat != null)
                {
                    oPartCat.PartNumber = sPart;
                    result += oPartCat.Load();
                    // When the part is not found, the description stays empty, but the part number
                    // is still written. The returned result is that of the last SetControlValue.
                    if (result.IsSuccess == true && !result.IsNoDataFound)
                    { 
                        sPartDesc = oPartCat.Description;
                    }
                }

                result = base.SetControlValue("ebPartNumber", sPart);
                result = base.SetControlValue("ebPartDescription", sPartDesc);
            }

            return result;
        }

        /// <summary>
        /// Save button of the single-part location modal. It closes the modal only when the part
        /// has a non-zero quantity per unit of issue, when auto-requisitioning has an
        /// administrator, and when the page controls are valid.
        /// </summary>
        public Result SaveLocationStockInformation()
        {
            Result result = Result.Success;

            string sPartNumber = GetControlValue("ebPartNumber").ToString();
            // The cast expects a boxed double. For example, part "A" with quantity 0 gets a
            // validation message, while an empty part with quantity 0 moves on.
            double dblUnitOfIssue = (double)GetControlValue("ebQtyperUnitofIssue");
            if ((sPartNumber.Length > 0) && (dblUnitOfIssue == 0))
            {
                result = Page.AddCommand (new CmdSetValidationMsg("ebQtyperUnitofIssue","Specify the Units of Issue."));
            }
            else
            {                
                IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                if (oStockInformation != null)
                {
                    // Auto-requisitioned stock needs the stock area administrator's employee ID to
                    // be non-blank after trimming.
                    if (oStockInformation.AutoRequisitioned && oStockInformation.StockArea.StockAreaAdministrator.EmployeeID.Trim().Length <= 0)
                    {
                        String sMessage = "AdminReqdForAutoReq";
                        LoadLocalString(ref sMessage, sMessage);
                        OpenMessageBox(sMessage);
                    }
                    else if (ValidatePageControls())
                    {
                        // Closes the modal with the name of the SaveLocationInformation handler in
                        // this class, which merges the working location.
                        CloseModalView("SaveLocationInformation");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Merges the working location and its single stock record into the stock area. The
        /// LocationInformation_Add flag chooses between adding a new location and replacing the one
        /// at ComponentIndex.
        /// </summary>
        public Result SaveLocationInformation()
        {
            Result result = Result.Success;

            try
            {
                IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                if (oStockArea != null)
                {
                    IStockLocation oStockLocation = (IStockLocation)CompList.GetByID(StockAreaSetupApplet.m_STOCKLOCATION);
                    if (oStockLocation != null)
                    {
                        if ((bool)GetStateValue(StockAreaSetupApplet.m_LocationInformation_Add))
                        {
                            IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                            if (oStockInformation != null)
                            {
                                // A blank part number means no stock record is attached. If the
                                // record holds other data, a warning says that data is not stored.
                                if (oStockInformation.Part.PartNumber.Trim() != "")
                                {
                                    result = oStockLocation.LocationStockInformation.Add(oStockInformation);
                                }

                                if (result.IsSuccess == true)
                                {
                                    if (oStockInformation.Part.PartNumber.Trim() == "")
                                    {
                                        if (oStockInformation.HasInformation())
                                        {
                                            String sMessage = "NoPartStockInfoStored";
                                            LoadLocalString(ref sMessage, sMessage);
                                            OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.MBT_Warning);
                                        }
                                    }
                                    //Validate and Add the Stock Location
                                    result = oStockArea.StockLocations.ValidateAndAdd(oStockLocation);
                                    if (result.IsSuccess == true)
                                    {
                                        RemoveLocationInformationFromCompList();

                                        GridState oGrid = (GridState)GetControlValue("gdStockLocation");
                                        oGrid.Refresh(true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The index was saved as text by UpdateLocationGridRows and is the
                            // position of the edited location in the area's collection.
                            int componentIndex = int.Parse(this.GetStateValue("ComponentIndex").ToString());
                            IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                            if (oStockInformation != null)
                            {
                                if (oStockLocation.LocationStockInformation.Count == 0)  	// If No Stock Information / Add 
                                {
                                    if (oStockInformation.Part.PartNumber.Trim() != "")
                                    {
                                        result = oStockLocation.LocationStockInformation.Add(oStockInformation);
                                    }
                                }
                                else
                                {
                                    if (oStockInformation.Part.PartNumber.Trim() == "")	// if The Part Search was closed with OK / Cancel Flags or if reset to ""     																		
                                    {	// Remove Stock INfo
                                        result = oStockLocation.LocationStockInformation.Remove(oStockInformation);
                                    }
                                    else // Modify Stock Information/For the Edit condition we are removing the old stock information first and then adding the new one
                                    {	 // Reason: In the case new part number is given and at the same time old Stock info is already in the collection	
                                        result = oStockLocation.LocationStockInformation.RemoveAt(0);
                                        result = result + oStockLocation.LocationStockInformation.Add(oStockInformation);
                                    }
                                }

                                // Just to make sure that location was updated; a refused location puts the saved one back
                                IStockLocation oSavedStockLocation = (IStockLocation)((ComponentCollection)oStockArea.StockLocations)[componentIndex];
                                // The old entry is removed by index before the working copy is
                                // validated and added. If that fails, the saved entry is added
                                // back so the location is not lost.
                                Result oLocationResult = oStockArea.StockLocations.RemoveAt(componentIndex);
                                oLocationResult = oLocationResult + oStockArea.StockLocations.ValidateAndAdd(oStockLocation);
                                if (oLocationResult.IsSuccess == false)
                                {
                                    oStockArea.StockLocations.Add(oSavedStockLocation);
                                }
                                // Combined with the stock record result, so either failure keeps
                                // the working objects in CompList and skips the grid refresh.
                                result = result + oLocationResult;

                                if (result.IsSuccess == true)
                                {
                                    RemoveLocationInformationFromCompList();

                                    GridState oGrid = (GridState)GetControlValue("gdStockLocation");
                                    oGrid.Refresh(true);
                                }
                            }
                        } 
                    }
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

            return result;
        }

        /// <summary>
        /// Save button of the multiple-parts location modal. It closes the modal with the name of
        /// SaveLocationMultiPartInformation only when the page controls are valid.
        /// </summary>
        public Result SaveLocationMultiPartStockInformation()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                CloseModalView("SaveLocationMultiPartInformation");
            }

            return result;
        }

        /// <summary>
        /// Merges the working location from the multiple-parts modal. Its stock records were
        /// already added to the location's own collection while the modal was open.
        /// </summary>
        public Result SaveLocationMultiPartInformation()
        {
            Result result = Result.Success;

            if (result.IsSuccess == true)
            {
                try
                {
                    IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                    if (oStockArea != null)
                    {
                        IStockLocation oStockLocation = (IStockLocation)CompList.GetByID(StockAreaSetupApplet.m_STOCKLOCATION);
                        if (oStockLocation != null)
                        {
                            if ((bool)GetStateValue(StockAreaSetupApplet.m_LocationInformation_Add))
                            {
                                // A successful result with code 87890 carries a message in its
                                // description, and that message is shown to the user.
                                result = oStockArea.StockLocations.ValidateAndAdd(oStockLocation);

                                if (result.IsSuccess == true)
                                {
                                    if (result.Code == 87890)
                                    {
                                        OpenMessageBox(result.Description);
                                    }

                                    RemoveLocationInformationFromCompList();
                                    GridState oGrid = (GridState)GetControlValue("gdStockLocation");
                                    oGrid.Refresh(true);
                                }
                            }
                            else
                            {
                                // Edit mode: the saved location at ComponentIndex is kept, so it
                                // can be restored if the working copy fails validation after the
                                // removal.
                                int componentIndex = int.Parse(GetStateValue("ComponentIndex").ToString());
                                IStockLocation oSavedStockLocation = (IStockLocation)((ComponentCollection)oStockArea.StockLocations)[componentIndex];

                                result = oStockArea.StockLocations.RemoveAt(componentIndex);

                                if (result.IsSuccess == true)
                                {
                                    result = oStockArea.StockLocations.ValidateAndAdd(oStockLocation);
                                    if (result.IsSuccess == false)
                                    {
                                        oStockArea.StockLocations.Add(oSavedStockLocation);
                                    }
                                }

                                if (result.IsSuccess == true)
                                {
                                    if (result.Code == 87890)
                                    {
                                        OpenMessageBox(result.Description);
                                    }

                                    RemoveLocationInformationFromCompList();
                                    GridState oGrid = (GridState)GetControlValue("gdStockLocation");
                                    oGrid.Refresh(true);
                                }
                            }
                        }
                    }
                }
                catch (Exception oEx)
                {
                    OpenErrorBox(oEx);
                }
            }
            return result;
        }

        /// <summary>
        /// Save button of the stock information modal. It clears the costing method flag, checks
        /// the auto-requisition administrator, reloads the part and closes the modal with the name
        /// of SavePartInformation only when the part exists and the controls are valid.
        /// </summary>
        public Result SavePartStockInformation()
        {
            Result result = Result.Success;

            this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, false);
            IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
            if (oStockInformation != null)
            {
                if (oStockInformation.AutoRequisitioned && oStockInformation.StockArea.StockAreaAdministrator.EmployeeID.Trim().Length <= 0)
                {
                    String sMessage = "AdminReqdForAutoReq";
                    LoadLocalString(ref sMessage, sMessage);
                    OpenMessageBox(sMessage);
                }         
                else
                {
                    oStockInformation.Part.IsDeleted = 0;
                    // IsDeleted is reset to 0 before loading. A missing part sets InvalidPart on
                    // ebPartNumber, and the modal stays open.
                    result = oStockInformation.Part.LoadByID();
                    if (result.IsSuccess == true && !result.IsNoDataFound)
                    {
                        if (ValidatePageControls())
                        {
                            CloseModalView("SavePartInformation");
                        }
                    }
                    else
                    {
                        string sMsg = "InvalidPart";
                        LoadLocalString(ref sMsg, sMsg);
                        SetValidationMessage("ebPartNumber", sMsg);
                    }
                }
            }
            return result;
        }  

        /// <summary>
        /// Merges the working stock record after the modal closes. In add mode it goes into the
        /// working location or into the area-level collection. In edit mode the record is already
        /// the grid's own object, so it is only reloaded and dropped from CompList.
        /// </summary>
        public Result SavePartInformation()
        {
            Result result = Result.Success;

            try
            {
                if ((bool)GetStateValue(StockAreaSetupApplet.m_PartStockInformation_Add))
                {
                    IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                    if (oStockInformation != null)
                    {
                        oStockInformation.Part.IsDeleted = 0;
                        result = oStockInformation.Part.LoadByID();
                        // When AddPartWithoutLoc is false, the record joins the working location's
                        // collection. Otherwise it must be unique within the stock area before it
                        // is added at area level.
                        if (!(bool)(GetStateValue(m_AddPartWithoutLoc)))
                        {
                            IStockLocation oStockLocation = (IStockLocation)CompList.GetByID(StockAreaSetupApplet.m_STOCKLOCATION);
                            if (oStockLocation != null)
                            {
                                result = oStockLocation.LocationStockInformation.ValidateAndAdd(oStockInformation, true);
                            }
                        }
                        else
                        {
                            IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
                            if (oStockArea != null)
                            {
                                bool bUnique = oStockArea.IsStockInformationUnique(oStockInformation);
                                if (bUnique)
                                {
                                    result = oStockArea.StockAreaStockInformation.ValidateAndAdd(oStockInformation, false);
                                }
                                else
                                {
                                    String sMsg = "DuplicatePart";
                                    result = result + LoadLocalString(ref sMsg, "DuplicatePart");
                                    OpenMessageBox(sMsg);
                                }
                            }
                        }

                        if (result.IsSuccess == true)
                        {
                            if (CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION)!=null)
                            {
                                CompList.RemoveByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                            }

                            GridState oGrid = (GridState)GetControlValue("gdPartStockInformation");
                            oGrid.Refresh(true);
                        }
                    }
                }
                else
                {
                    // result is still Success at this point, so the edit branch runs in full.
                    if (result.IsSuccess == true)
                    {
                        if (CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION) != null)
                        {
                            IStockInformation oStockInformation = (IStockInformation)CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                            oStockInformation.Part.IsDeleted = 0;
                            result = oStockInformation.Part.LoadByID();
                            CompList.RemoveByID(StockAreaSetupApplet.m_STOCKINFORMATION);
                        }

                        GridState oGrid = (GridState)GetControlValue("gdPartStockInformation");
                        oGrid.Refresh(true);
                    }
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

            return result;
        }

        /// <summary>
        /// Opens the location modal for the location named objKey. A copy of that location becomes
        /// the working location, and its index is saved for the later replacement. For locations A,
        /// B and C with key "B", ComponentIndex is saved as "1".
        /// </summary>
        public Result UpdateLocationGridRows(object objKey)
        {
            Result result = Result.Success;
            int index = 0;
            GridState gdStockLocation = (GridState)GetControlValue("gdStockLocation");           
            ComponentCollection oStkLocs = (ComponentCollection)GetComponentProperty(gdStockLocation.Bind);
            foreach (IStockLocation oStkLoc in oStkLocs)
            {
                if (oStkLoc.LocationName == objKey.ToString())
                {
                    IStockLocation oNewStkLoc = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", null, CurrentUser);
                    if (oNewStkLoc != null)
                    {
                        oNewStkLoc.CopyFrom(oStkLoc);

                        // In multiple-parts mode each stock record is copied into a new child of
                        // the copied location. The copy shares the original's Part object, so
                        // LoadByID reloads that shared part.
                        if ((bool)GetControlValue("CBAreMultiplesPerLocationAllowed"))
                        {
                            foreach (IStockInformation oStkInfo in oStkLoc.LocationStockInformation)
                            {
                                IStockInformation oNewStkInfo = (IStockInformation)oNewStkLoc.LocationStockInformation.NewChild();
                                oNewStkInfo.CopyFrom(oStkInfo);
                                oNewStkInfo.Part = oStkInfo.Part;
                                oNewStkInfo.Part.IsDeleted = 0;
                                result = oNewStkInfo.Part.LoadByID();
                            }
                        }
                
                        CompList.Add(oNewStkLoc, StockAreaSetupApplet.m_STOCKLOCATION);
                    }

                    // In single-part mode a new working stock record is created. Only a location
                    // holding exactly one record has that record copied in and StockInfoAvailable
                    // set true, which enables the action button in InitialLoad.
                    if ((bool)GetControlValue("CBAreMultiplesPerLocationAllowed") == false)
                    {
                        IStockInformation oStkInfo = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
                        if (oStkInfo != null)
                        {
                            this.SaveStateValue("StockInfoAvailable", false);
                            if (oStkLoc.LocationStockInformation.Count == 1)
                            {
                                IStockInformation oStkInfoInLoc = (IStockInformation)oStkLoc.LocationStockInformation[0];
                                oStkInfo.CopyFrom(oStkInfoInLoc);
                                oStkInfo.Part = oStkInfoInLoc.Part;
                                this.SaveStateValue("StockInfoAvailable", true);
                            }

                            CompList.Add(oStkInfo, StockAreaSetupApplet.m_STOCKINFORMATION);
                        }
                    }

                    this.SaveStateValue("ComponentIndex",index.ToString());
                    break;
                }
                index++;
            }
            

            // Edit mode is set even when no location matched. In that case the modal still opens,
            // without a working location and with the previous ComponentIndex.
            this.SaveStateValue(StockAreaSetupApplet.m_LocationInformation_Add, false);
            // A bool's ToString gives "False", so this chooses the single-part page when multiples
            // are off.
            if (GetControlValue("CBAreMultiplesPerLocationAllowed").ToString() == "False")
            {
                result = OpenModalWindow(PagePath + "/LocationStockInformation.aspx", 800, 686, "Location Stock Information");
            }
            else
            {
                this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, false);
                result = OpenModalWindow(PagePath + "/LocationMultipleStockInformation.aspx", 800, 536, "Location Stock Infomation");
                    
            }
            
            return result;
        }

        /// <summary>
        /// Deletes every location whose name appears among the grid's deleted keys. Only the first
        /// location matching each key is deleted, and the inner loop stops right after the delete.
        /// </summary>
        public Result DeleteLocationGridRows()
        {
            Result result = Result.Success;

            GridState oGrid = (GridState)this.GetControlValue("gdStockLocation");
            ComponentCollection oStkLoc = (ComponentCollection)GetComponentProperty(oGrid.Bind);  
            
            string sDeletedKey = "";
            foreach (object sKey in oGrid.DeletedKeys)
            {
                sDeletedKey = sKey.ToString();
                foreach (IStockLocation oStkLocInfo in oStkLoc)
                {
                    if (oStkLocInfo.LocationName == sDeletedKey)
                    {
                        result = ((IStockLocationCollection)oStkLoc).DeleteAndValidate(oStkLocInfo, false);
                        break;
                    }
                }
            }

            // Only the last delete's result is checked. Code 87890 on a success carries a message
            // that is shown before the grid is refreshed.
            if (result.IsSuccess == true)
            {
                if (result.Code == 87890)
                {
                    OpenMessageBox(result.Description);
                }

                oGrid.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// Opens the stock information modal to edit the row whose part number is objKey. The new
        /// component is discarded in favour of the grid's own record, so the modal edits that
        /// record directly.
        /// </summary>
        public Result UpdateStockInformationGridRows(object objKey)
        {
            Result result = Result.Success;

            GridState gdStkInfo = (GridState)GetControlValue("gdPartStockInformation");
            ComponentCollection oStkInfos = (ComponentCollection)GetComponentProperty(gdStkInfo.Bind);
            foreach (IStockInformation oStkInfo in oStkInfos)
            {
                if (oStkInfo.Part.PartNumber == objKey.ToString())
                {
                    IStockInformation oNewStkInfo = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
                    if (oNewStkInfo == null)
                        break;

                    oNewStkInfo = oStkInfo;
                    CompList.Add(oNewStkInfo, StockAreaSetupApplet.m_STOCKINFORMATION);
                    break;
                }
            }

            // Edit mode is set and the costing method is loaded. The modal opens even when no row
            // matched.
            this.SaveStateValue(StockAreaSetupApplet.m_CostingMethod_Load, true);
            this.SaveStateValue(StockAreaSetupApplet.m_PartStockInformation_Add, false);
            result = OpenModalWindow(PagePath + "/StockInformation.aspx", 800, 636, "Stock Information");
            return result;
        }

        /// <summary>
        /// Removes the selected stock records from the part grid's collection, then deletes the
        /// last removed record from the location named in ebLocationName. It stops after the first
        /// location with that name.
        /// </summary>
        public Result DeleteStockInformationGridRows()
        {
            Result result = Result.Success;
            String sRowKey = GetControlValue("ebLocationName").ToString();

            IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
            if (oStockArea != null)
            {
                IStockInformation oStkInfo = null;
                result = DeleteSelectedStockInfo(out oStkInfo);

                if (result.IsSuccess)
                {
                    ComponentCollection oStockLocations = (ComponentCollection)oStockArea.StockLocations;
                    foreach (IStockLocation oStockLocation in oStockLocations)
                    {
                        if (oStockLocation.LocationName == sRowKey)
                        {
                            if (result.IsSuccess == true )
                            {
                                result += ((IStockLocationCollection)oStockLocations).DeleteAStockInformation(oStockLocation, oStkInfo, false, true);

                                // Code 87890 on a success is shown as a message. Any other code or
                                // any failure ends the loop without a message.
                                if (result.IsSuccess == false || result.Code != 87890)
                                {
                                    break;
                                }
                                else
                                {
                                    OpenMessageBox(result.Description);
                                }

                            }
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes from the part grid's collection the first record matching each deleted part
        /// number. It returns the last record removed through the out parameter, or null when none
        /// matched.
        /// </summary>
        public Result DeleteSelectedStockInfo(out IStockInformation oStkInfo)
        {
            Result result = Result.Success;
            IStockInformation oStkInformation = null;
          
            GridState oGrid = (GridState)GetControlValue("gdPartStockInformation");
            ComponentCollection oStkInfos = (ComponentCollection)GetComponentProperty(oGrid.Bind);

            string sDeletedKey = "";
            foreach (object sKey in oGrid.DeletedKeys)
            {
                sDeletedKey = sKey.ToString();
                foreach (IStockInformation oStockInfo in oStkInfos)
                {
                    if (oStockInfo.Part.PartNumber == sDeletedKey)
                    {
                        result = oStkInfos.Remove(oStockInfo);
                        oStkInformation = oStockInfo;
                        break;
                    }
                }
            }

            if (result.IsSuccess == true)
            {
                oGrid.Refresh(true);
            }

            oStkInfo = oStkInformation;
            return result;
        }

        /// <summary>
        /// Overload for callers that do not need the removed record.
        /// </summary>
        public Result DeleteSelectedStockInfo()
        {
            Result result = Result.Success;
            IStockInformation oStkInformation = null;
            result = DeleteSelectedStockInfo(out oStkInformation);
            return result;
        }

        /// <summary>
        /// First step of the delete confirmation. It saves the location name from ebLocationName,
        /// which DeleteStockInformation reads after OK closes the confirm window.
        /// </summary>
        public Result OnDeleteStockInformation()
        {
            Result result = Result.Success;

            this.SaveStateValue("DeletedKey", GetControlValue("ebLocationName"));
            this.SaveStateValue("CurrentPage", "StockInformationDeleteConfirm.aspx");
            result = OpenModalWindow(PagePath + "/StockInformationDeleteConfirm.aspx", 400, 236, "Stock Information Delete Confirm");           

            return result;
        }

        /// <summary>
        /// Cancel closes the confirm view with false and deletes nothing.
        /// </summary>
        public Result OnDeleteConfirmCancel()
        {
            return this.CloseView(false);
        }

        /// <summary>
        /// OK closes the confirm modal with the name of the DeleteStockInformation handler in this
        /// class.
        /// </summary>
        public Result OnDeleteConfirmOK()
        {
            return this.CloseModalView("DeleteStockInformation");
        }

        /// <summary>
        /// Deletes the stock record of the location saved under DeletedKey. On success it shows any
        /// 87890 message and closes the modal with the name of UpdateLocGrid so the location grid
        /// is refreshed. An empty key does nothing.
        /// </summary>
        public Result DeleteStockInformation()
        {
            Result result = Result.Success;

            try
            {
                String sDeletedKey = GetStateValue("DeletedKey").ToString();

                if (sDeletedKey != "")
                {
                    result = this.DoStockInformationDelete(sDeletedKey);
                    if (result.IsSuccess == true)
                    {
                        if (result.Code == 87890)
                        {
                            OpenMessageBox(result.Description);
                        }
                        result = result + this.CloseModalView("UpdateLocGrid");
                    }
                }
            }
            catch (Exception oEx)
            {
                OpenErrorBox(oEx);
            }

            return result;
        }

        /// <summary>
        /// Refreshes the location grid, looked up by its decorated name.
        /// </summary>
        public Result UpdateLocGrid()
        {
            Result result = Result.Success;

            string sGridName = GetDecoratedName("gdStockLocation");
            GridState oGrid = (GridState)GetControlValue(sGridName);
            oGrid.Refresh(true);

            return result;
        }

        /// <summary>
        /// Deletes the first stock record of the first location named sSelectedKey. The delete runs
        /// inside a transaction on the location collection, so it commits on success and rolls back
        /// otherwise. When no location matches, the empty transaction is committed.
        /// </summary>
        private Result DoStockInformationDelete(string sSelectedKey)
        {
            Result result = Result.Success;
            IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);
            if (oStockArea != null)
            {
                ComponentCollection oStockLocations = (ComponentCollection)oStockArea.StockLocations;
                oStockLocations.BeginTransaction();
                foreach (IStockLocation oStockLocation in oStockLocations)
                {
                    if (oStockLocation.LocationName == sSelectedKey)
                    {
                        IStockInformation oStkInf = (IStockInformation)oStockLocation.LocationStockInformation[0];
                        result += ((IStockLocationCollection)oStockLocations).DeleteAStockInformation(oStockLocation, oStkInf, false, true);
                        break;
                    }
                }
                if (result.IsSuccess)
                {
                    result = result + oStockLocations.CommitTransaction();
                }
                else
                {
                    result = result + oStockLocations.RollBackTransaction();
                }
            }
            return result;
        }

        /// <summary>
        /// Places a fresh working location and stock record in CompList under their fixed IDs, each
        /// stamped with the current user's employee and the time. OpenLocationStockInformationWin
        /// uses it for the add mode.
        /// </summary>
        public void AddLocationInformationToCompList()
        {
            IStockLocation oStockLocation = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", null, CurrentUser);
            if (oStockLocation != null)
            {
                CompList.Add(oStockLocation, StockAreaSetupApplet.m_STOCKLOCATION);
                oStockLocation.AddedBy = CurrentUser.Employee.ToString();
                oStockLocation.AddedDateTime = DateTime.Now;
            }

            IStockInformation oStockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
            if (oStockInformation != null)
            {
                CompList.Add(oStockInformation, StockAreaSetupApplet.m_STOCKINFORMATION);
                oStockInformation.AddedBy = CurrentUser.Employee.ToString();
                oStockInformation.AddedDateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Drops the working location and stock record. The save handlers call it only after a
        /// successful merge, so a failed save keeps the user's entries for another attempt.
        /// </summary>
        public void RemoveLocationInformationFromCompList()
        {
            if (CompList.GetByID(StockAreaSetupApplet.m_STOCKLOCATION) != null)
            {
                CompList.RemoveByID(StockAreaSetupApplet.m_STOCKLOCATION);
            }

            if (CompList.GetByID(StockAreaSetupApplet.m_STOCKINFORMATION) != null)
            {
                CompList.RemoveByID(StockAreaSetupApplet.m_STOCKINFORMATION);
            }
        }

        /// <summary>
        /// Remembers in the session which control opened the popup, then opens the audit criteria
        /// selection child applet with AuditCriteriaPopupClosed as the callback.
        /// </summary>
        public Result OnAuditCriteriaFormulaPopup()
        {
            Result result = Result.Success; 

            VContext.Session[SessionPopupSource] = VContext.SourceID;

            result = base.CallChildApplet("Welririx.Inventory.StockAreaSetupApplet.AuditCriteriaSelectionApplet", new EventDelegate(AuditCriteriaPopupClosed),
                true,
                "Welririx.Inventory.StockInformation",
                "AuditAddCriteria",
                -1,
                "Formula Popup",
                5849,
                5850,
                5851);
            
            return result;
        }

        /// <summary>
        /// Popup callback. It takes the source control ID from the session, removing the entry so
        /// it is used only once, then writes the selected formula's name into that control and into
        /// the editor record of the audits grid.
        /// </summary>
        public Result AuditCriteriaPopupClosed(params object[] val)
        {

            Result result = Result.Success;
            String sKey = "";

            if (VContext.Session[SessionPopupSource] != null)
            {
                sKey = (String)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gdSelFormula = val[0] as GridState;
                if (gdSelFormula != null && gdSelFormula.SelectedKey != null)
                {
                    int formulaKey = int.Parse(gdSelFormula.SelectedKey.ToString());
                    object oName = gdSelFormula.SelectedRows[0].Cells.GetByInternalColumnID("FormulaName").Value;

                    // Only formula keys greater than 1 are applied; a selected key of 0 or 1
                    // leaves both controls unchanged.
                    if (sKey != null && formulaKey > 1)
                    {
                        SetControlValue(sKey, oName);

                        GridState oGS = FindGridState("gdAudits");
                        if (oGS != null)
                        {
                            // The name goes into the fifth column, index 4, of the grid's editor
                            // record.
                            oGS.SetCellValue("_EDITOR_RECORD_",oGS.Columns[4], oName);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a grid state by its exact ID or by any control key containing "_" plus the ID,
        /// which covers decorated names. It returns the first match whose value has exactly the
        /// GridState type, or null.
        /// </summary>
        private GridState FindGridState(string sGridID)
        {
            string sUnbound = "_" + sGridID;

            IDictionaryEnumerator eEnum = VContext.ControlValues.GetEnumerator();

            while (eEnum.MoveNext())
            {
                if (eEnum.Key.ToString() == sGridID || eEnum.Key.ToString().IndexOf(sUnbound) != -1)
                {
                    if (eEnum.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
                    {
                        return (GridState)eEnum.Value;
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Handles rows added to the audits grid. Only the first added row is used: its cells fill
        /// a new audit definition through each column's bind path, and the definition is added only
        /// if its criteria formula exists and its audit code is not already used.
        /// </summary>
        protected override Result BindAddedGridRows(GridState grid, out bool bContinue)
        {
            Result oResult = Result.Success;
            bool IsValid = true;
            bContinue = true;
            if (grid.ID.Contains("gdAudits"))
            {
                IAuditDefinition oAuditDef = (IAuditDefinition)this.NewComponent("Welririx.Inventory.AuditDefinition");
                IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);

                if (oStockArea != null && oAuditDef != null && grid.AddedRows.Count > 0)
                {
                    // bContinue is reported false once this override has handled the audits grid.
                    // Other grids go to the base class, which sets it.
                    bContinue = false;

                    foreach (GridState.GridCell oCell in grid.AddedRows[0].Cells)
                    {
                        oAuditDef.SetProperty(oCell.Column.Bind, oCell.Value);
                    }

                    // A formula is looked up only when a handler display name was given. Not
                    // finding it marks the criteria cell invalid.
                    if (oAuditDef.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
                    {
                        oResult = oAuditDef.AuditCriteriaFormula.LoadByID();

                        if (oResult.IsNoDataFound)
                        {
                            string sMsg;
                            sMsg = "InvalidAuditCriteria";
                            LoadLocalString(ref sMsg, sMsg);
                            SetValidationMessage(grid.ID + "!" + "gcAuditCriteria", sMsg);
                            IsValid = false;
                        }
                    }


                    // Every existing audit with the same code adds a message to the audit code
                    // cell, and any one of them blocks the add.
                    foreach (IAuditDefinition oAdDef in oStockArea.Audits)
                    {
                        if (oAdDef.AuditCode == oAuditDef.AuditCode)
                        {
                            IsValid = false;
                            string sMsg;
                            sMsg = "DuplicateAuditCode";
                            oResult = oResult + this.LoadLocalString(ref sMsg, sMsg);
                            oResult = oResult + this.SetValidationMessage(grid.ID + "!" + "gcAuditCode", sMsg);
                        }
                    }

                    if (IsValid == true)
                    {
                        oResult = oResult + oStockArea.Audits.Add(oAuditDef);

                        if (oResult.IsSuccess == true)
                        {
                            grid.Refresh(true);
                        }
                    }
                }
            }
            else
            {
                oResult = base.BindAddedGridRows(grid, out bContinue);
            }

            return oResult;
        }

        /// <summary>
        /// Handles an edited audits row by rebuilding the definition from the first updated row's
        /// cells, then replacing the stored audit with the same key. Unlike the add path, no
        /// duplicate code check is made.
        /// </summary>
        protected override Result BindUpdatedGridRows(GridState grid, out bool bContinue)
        {
            Result oResult = Result.Success;
            bool IsValid = true;
            bContinue = true;
            if (grid.ID.Contains("gdAudits"))
            {
                IAuditDefinition oAuditDef = (IAuditDefinition)this.NewComponent("Welririx.Inventory.AuditDefinition");
                IStockArea oStockArea = (IStockArea)CompList.GetByID(StockAreaSetupApplet.m_STOCKAREA);

                if (oStockArea != null && oAuditDef != null && grid.UpdatedRows.Count > 0)
                {
                    bContinue = false;

                    foreach (GridState.GridCell oCell in grid.UpdatedRows[0].Cells)
                    {
                        // The handler key is set only if a cell read earlier in the row already
                        // gave a handler display name. Otherwise the formula is cleared, so the
                        // result depends on the order of the cells.
                        if (oCell.Column.Bind == "AuditCriteriaFormula.HandlerKey")
                        {
                            if (oAuditDef.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
                            {
                                oAuditDef.SetProperty(oCell.Column.Bind, oCell.Value);
                            }
                            else
                            {
                                oAuditDef.AuditCriteriaFormula.Clear();
                            }
                        }
                        else
                        {
                            oAuditDef.SetProperty(oCell.Column.Bind, oCell.Value);
                        }
                    }

         
                    if (oAuditDef.AuditCriteriaFormula.HandlerDisplayName.Length > 0)
                    {
                        oResult = oAuditDef.AuditCriteriaFormula.LoadByID();

                        if (oResult.IsNoDataFound)
                        {
                            string sMsg;
                            sMsg = "InvalidAuditCriteria";
                            LoadLocalString(ref sMsg, sMsg);
                            SetValidationMessage(grid.ID + "!" + "gcAuditCriteria", sMsg);
                            IsValid = false;
                        }
                    }


                    if (IsValid == true)
                    {
                        //if the audit code or criteria are modified, we can't just re add
                        oResult = oResult + oStockArea.Audits.RemoveByKey(oAuditDef.AuditDefinitionKey);
                        oResult = oResult + oStockArea.Audits.Add(oAuditDef);

                        if (oResult.IsSuccess == true)
                        {
                            grid.Refresh(true);
                        }
                    }
                }
            }
            else
            {
                oResult = base.BindUpdatedGridRows(grid, out bContinue);
            }

            return oResult;
        }

        /// <summary>
        /// A stock area name is valid only when it has no '/'. For example, "North/East" returns
        /// false with the StockAreaNoSlash text, and "North" returns true with an empty message.
        /// </summary>
        public bool IsStockAreaNameValid(out string message)
        {
            bool bResult = true;
            message = "";

            if ((GetControlValue(GetDecoratedName("EBStockArea")).ToString()).IndexOf('/') > -1)
            {
                bResult = false;
                message = LoadLocalString("StockAreaNoSlash");
            }

            return bResult;
        }
    }
}
