<%@ Control Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.StockAreaLookup" %>
<w:NavigationBar id="nbSearchPartCatalog" runat="server">
	<w:Button id="btnSearch" runat="server" Text="Search" Method="PerformSearch"/>
	<w:MenuCommand id="mcDeleteStockArea" runat="server" Text="Delete" Method="OnStockAreaDelete"/>
</w:NavigationBar>
<w:EditBox id="EBStockArea" runat="server" Bind="StockArea.StockArea" Label="Stock Area"/>
<w:EditBox id="EBDescription" runat="server" Bind="StockArea.Description" Label="Description"/>
<w:AssetControl id="AssetControl1" runat="server" Bind="StockArea.AssetType.AssetType"/>
<w:SearchGridLayout id="SearchGridLayout1" runat="server">
	<w:Grid id="gdStockAreaLookup" runat="server" Bind="StockArea" KeyColumn="gcStockAreaKey">
		<w:GridColumn id="gcStockArea" runat="server" Bind="StockArea" Header="Stock Area"/>
		<w:GridColumn id="gcDescription" runat="server" Bind="Description" Header="Description"/>
		<w:GridColumn id="gcAssetType" runat="server" Bind="AssetType.AssetType" Header="Asset Type"/>
		<w:GridColumn id="gcUnitID" runat="server" Bind="Asset.UnitID" Header="Unit ID"/>
		<w:GridColumn id="gcStockAreaKey" runat="server" Bind="StockAreaKey" Header="Key"/>
	</w:Grid>
</w:SearchGridLayout>
