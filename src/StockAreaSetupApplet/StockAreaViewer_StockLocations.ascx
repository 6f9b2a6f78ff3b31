<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid id="gdStockLocation" runat="server" KeyColumn="gcLocationKey" AddMethod="OpenLocationStockInformationWin" EditMethod="UpdateLocationGridRows" DeleteMethod="DeleteLocationGridRows">
	<w:GridColumn id="gcLocationKey" runat="server" Bind="LOCATIONKEY" Header="Key"/>
	<w:GridColumn id="gcLocationName" runat="server" Bind="LOCATION" Header="Location"/>
	<w:GridColumn id="gcLocationDescription" runat="server" Bind="DESCRIPTION" Header="Description"/>
	<w:GridColumn id="gcSize" runat="server" Bind="LOCSIZE" Header="Size"/>
	<w:GridColumn id="gcUnitOfMeasure" runat="server" Bind="UNITOFMEASURE" Header="Unit of Measure"/>
	<w:GridColumn id="gcCount" runat="server" Bind="COUNT" Header="Count"/>
	<w:GridColumn id="gcParts" runat="server" Bind="PARTS" Header="Parts"/>
	<w:GridColumn id="gcPrimaryLocation" runat="server" Bind="PRIMARYLOC" Header="Primary Location"/>
</w:Grid>
<w:Grid id="gdPartStockInformation" runat="server" Bind="StockArea.StockAreaStockInformation" KeyColumn="gcPartNumber" AddMethod="OpenStockInformationWin" EditMethod="UpdateStockInformationGridRows" DeleteMethod="DeleteSelectedStockInfo">
	<w:GridColumn id="gcPartNumber" runat="server" Bind="Part.PartNumber" Header="Part"/>
	<w:GridColumn id="gcPartDescription" runat="server" Bind="Part.Description" Header="Description"/>
	<w:GridColumn id="gcStockInformationKey" runat="server" Bind="StockInformationKey" Header="Key"/>
</w:Grid>
