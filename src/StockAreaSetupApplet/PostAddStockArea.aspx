<%@ Page Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.PostAddStockArea" %>
<form id="frmPostAddStockArea" runat="server">
	<w:NavigationBar id="NavigationBar1" runat="server">
		<w:Button id="Button1" runat="server" Text="New Stock Area" Method="RestartProcess"/>
		<w:Button id="btnBack" runat="server" Text="Back" Method="GetPreviousPage"/>
		<w:Button id="btnView" runat="server" Text="View Stock Area" Method="OpenInfoviewer"/>
	</w:NavigationBar>
	<w:GroupBox id="gbPostAddMessage" runat="server" GroupBoxTitle="Stock Area Created">
		<w:TextTemplate id="TextTemplate1" runat="server" Text="Stock Area"/>
		<w:EditBox id="EBStockArea" runat="server" Bind="StockArea.StockArea" Enabled="false"/>
		<w:Label id="lbMessage" runat="server"/>
	</w:GroupBox>
	<w:GroupBox id="gbStockAreaSummary" runat="server" GroupBoxTitle="Next Steps">
		<w:TextTemplate id="TextTemplate2" runat="server" Text="New Stock Area: create another stock area."/>
		<w:TextTemplate id="TextTemplate3" runat="server" Text="View Stock Area: open the new stock area in its viewer."/>
	</w:GroupBox>
</form>
