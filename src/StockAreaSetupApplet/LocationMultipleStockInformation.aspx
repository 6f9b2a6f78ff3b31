<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<form id="frmLocationMultipleStockInformation" runat="server">
	<w:NavigationBar id="nbLocationMultipleStockInformation" runat="server">
		<w:Button id="btnSave" runat="server" Text="Save" Method="SaveLocationMultiPartStockInformation"/>
	</w:NavigationBar>
	<w:GroupBox id="gbLocation" runat="server" GroupBoxTitle="Location">
		<w:EditBox id="ebLocationName" runat="server" Bind="StockLocation.LocationName" Required="true" Label="Location"/>
		<w:EditBox id="ebLocationDescription" runat="server" Bind="StockLocation.LocationDescription" Label="Description"/>
		<w:EditBox id="ebSize" runat="server" Bind="StockLocation.Size" Label="Size" DataType="Double"/>
		<w:EditBox id="ebUnitOfMeasure" runat="server" Bind="StockLocation.UnitOfMeasure.Code" Label="Unit of Measure"/>
	</w:GroupBox>
	<w:Grid id="gdPartStockInformation" runat="server" Bind="StockLocation.LocationStockInformation" KeyColumn="gcPartNumber" AddMethod="OpenStockInformationWin" EditMethod="UpdateStockInformationGridRows" DeleteMethod="DeleteStockInformationGridRows">
		<w:GridColumn id="gcPartNumber" runat="server" Bind="Part.PartNumber" Header="Part"/>
		<w:GridColumn id="gcPartDescription" runat="server" Bind="Part.Description" Header="Description"/>
		<w:GridColumn id="gcPrimaryLocation" runat="server" Bind="PrimaryLocation" Header="Primary Location"/>
	</w:Grid>
</form>
