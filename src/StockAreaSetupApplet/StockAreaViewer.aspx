<%@ Page Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.StockAreaViewer" %>
<form id="frmStockAreaViewer" runat="server">
	<w:NavigationBar id="nbStockAreaViewer" runat="server">
		<w:Button id="btnEdit" runat="server" Text="Save" Method="UpdateStockArea"/>
	</w:NavigationBar>
	<w:GroupBox id="GroupBox1" runat="server" GroupBoxTitle="Stock Area">
		<w:EditBox id="EBStockArea" runat="server" Bind="StockArea.StockArea" Required="true" Label="Stock Area" Enabled="false"/>
		<w:EditBox id="EBDescription" runat="server" Bind="StockArea.Description" Label="Description"/>
	</w:GroupBox>
	<w:TabPane id="tpSAInfoViewer" runat="server"><w:TabPage id="tpInformation" runat="server" Text="Information" Moniker="Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet" Method="SwapTab_Information"/><w:TabPage id="tabPage2" runat="server" Text="Stock Locations" Moniker="Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet" Method="SwapTab_Locations"/><w:TabPage id="tpAudit" runat="server" Text="Audit Codes" Moniker="Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet" Method="SwapTab_AuditCodes"/></w:TabPane>
</form>
