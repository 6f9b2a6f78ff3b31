<%@ Control Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.StockAreaViewer_Information" %>
<w:GroupBox id="gbAdditionalInfo" runat="server" GroupBoxTitle="Additional Information">
	<w:DropDownBox id="DDBCostingMethod" runat="server" Bind="StockArea.CostingMethod" Label="Costing Method"/>
	<w:AssetControl id="AssetControl1" runat="server" Bind="StockArea.AssetType.AssetType"/>
	<w:CheckBox id="CBLocationsRequired" runat="server" Bind="StockArea.LocationsRequired" Label="Locations Required" Method="OnChangeLocReqd"/>
	<w:CheckBox id="CBAreMultiplesPerLocationAllowed" runat="server" Bind="StockArea.AreMultiplesPerLocationAllowed" Label="Multiple Parts per Location" Method="OnChangeMultipleParts"/>
	<w:EditBox id="ebAdministrator" runat="server" Bind="StockArea.StockAreaAdministrator.EmployeeID" Label="Administrator"/>
	<w:EditBox id="ebSupplyingStockArea" runat="server" Bind="StockArea.SupplyingStockArea.StockArea" Label="Supplying Stock Area" SearchMethod="OnStockAreaPopup" LinkMethod="OnOpenSupplyStockArea"/>
	<w:Label id="Label1" runat="server" Text="Budget Number"/>
	<w:UserControlContainer id="uccBudgetNumber" runat="server"/>
</w:GroupBox>
