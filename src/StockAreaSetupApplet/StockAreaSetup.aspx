<%@ Page Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.StockAreaSetup" %>
<form id="frmStockAreaSetup" runat="server">
	<w:NavigationBar id="NBStockAreaSetup" runat="server">
		<w:Button id="button1" runat="server" Text="Save" Method="SaveStockArea"/>
		<w:Button id="button2" runat="server" Text="Clear" Method="ClearForm"/>
	</w:NavigationBar>
	<w:EditBox id="EBStockArea" runat="server" Bind="StockArea.StockArea" Required="true" Label="Stock Area"/>
	<w:EditBox id="EBDescription" runat="server" Bind="StockArea.Description" Label="Description"/>
	<w:GroupBox id="gbAdditionalInfo" runat="server" GroupBoxTitle="Additional Information">
		<w:DropDownBox id="DDBCostingMethod" runat="server" Bind="StockArea.CostingMethod" Label="Costing Method"/>
		<w:AssetControl id="AssetControl1" runat="server" Bind="StockArea.AssetType.AssetType"/>
		<w:CheckBox id="CBLocationsRequired" runat="server" Bind="StockArea.LocationsRequired" Label="Locations Required" Method="HideWithoutLocations"/>
		<w:CheckBox id="CBAreMultiplesPerLocationAllowed" runat="server" Bind="StockArea.AreMultiplesPerLocationAllowed" Label="Multiple Parts per Location" Method="OnChangeMultipleParts"/>
		<w:Label id="Label1" runat="server" Text="Budget Number"/>
		<w:UserControlContainer id="uccBudgetNumber" runat="server"/>
	</w:GroupBox>
	<w:TextButton id="tbAddLocation" runat="server" Text="Add Location Stock Information" Method="OpenLocationStockInformationWin"/>
	<w:Grid id="gdStockLocation" runat="server" Bind="StockArea.StockLocations" KeyColumn="gcLocationName" AddMethod="AddStockLocations" EditMethod="UpdateLocationGridRows" DeleteMethod="DeleteLocationGridRows">
		<w:GridColumn id="gcLocationName" runat="server" Bind="LocationName" Header="Location"/>
		<w:GridColumn id="gcLocationDescription" runat="server" Bind="LocationDescription" Header="Description"/>
		<w:GridColumn id="gcSize" runat="server" Bind="Size" Header="Size"/>
		<w:GridColumn id="gcUnitOfMeasure" runat="server" Bind="UnitOfMeasure.Code" Header="Unit of Measure"/>
		<w:GridColumn id="gcStockLocationKey" runat="server" Bind="StockLocationKey" Header="Key"/>
	</w:Grid>
	<w:Grid id="gdPartStockInformation" runat="server" Bind="StockArea.StockAreaStockInformation" KeyColumn="gcAssociatedPart" AddMethod="OpenStockInformationWin" EditMethod="UpdateStockInformationGridRows" DeleteMethod="DeleteSelectedStockInfo">
		<w:GridColumn id="gcAssociatedPart" runat="server" Bind="Part.PartNumber" Header="Part"/>
		<w:GridColumn id="gcPartDescription" runat="server" Bind="Part.Description" Header="Description"/>
		<w:GridColumn id="gcStockLocKey" runat="server" Bind="StockInformationKey" Header="Key"/>
	</w:Grid>
	<w:Grid id="gdAudits" runat="server" Bind="StockArea.Audits" KeyColumn="gcAuditCode">
		<w:GridColumn id="gcAuditDefinitionKey" runat="server" Bind="AuditDefinitionKey" Header="Key"/>
		<w:GridColumn id="gcAuditCode" runat="server" Bind="AuditCode" Header="Audit Code"/>
		<w:GridColumn id="gcAuditDescription" runat="server" Bind="Description" Header="Description"/>
		<w:GridColumn id="gcAuditCriteriaKey" runat="server" Bind="AuditCriteriaFormula.HandlerKey" Header="Criteria Key"/>
		<w:GridColumn id="gcAuditCriteria" runat="server" Bind="AuditCriteriaFormula.HandlerDisplayName" Header="Audit Criteria" Method="OnAuditCriteriaFormulaPopup"/>
	</w:Grid>
</form>
