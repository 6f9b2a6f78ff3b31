<%@ Page Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.MultiStockInformation" %>
<form id="frmStockInformation" runat="server">
	<w:NavigationBar id="nbPartStockInformation" runat="server">
		<w:Button id="button1" runat="server" Text="Save" Method="SavePartStockInformation"/>
	</w:NavigationBar>
	<w:NavigationBar id="nbBtnAction" runat="server"/>
	<w:GroupBox id="gbPart" runat="server" GroupBoxTitle="Part">
		<w:EditBox id="ebPartNumber" runat="server" Bind="StockInformation.Part.PartNumber" Label="Part Number" Required="true" Method="OnPartChanged" SearchMethod="OpenPartPopup"/>
		<w:EditBox id="ebPartDescription" runat="server" Bind="StockInformation.Part.Description" Label="Part Description"/>
		<w:CheckBox id="cbPrimaryLocation" runat="server" Bind="StockInformation.PrimaryLocation" Label="Primary Location"/>
		<w:Label id="lblSerialPart" runat="server" Text="This part is tracked by lot or serial number." Visible="false">
			<w:Button id="button4" runat="server" Text="Lot and Serial" Method="OnOpenSerialAndLot"/>
		</w:Label>
		<w:EditBox id="ebOnHand" runat="server" Label="On Hand" DataType="Double" Enabled="false"/>
		<w:EditBox id="ebAvailable" runat="server" Label="Available" DataType="Double" Enabled="false"/>
		<w:EditBox id="ebReserved" runat="server" Label="Reserved" DataType="Double" Enabled="false"/>
	</w:GroupBox>
	<w:GroupBox id="gbOrderInformation" runat="server" GroupBoxTitle="Order Information">
		<w:CheckBox id="cbAutomaticRequisition" runat="server" Bind="StockInformation.AutoRequisitioned" Label="Automatic Requisition"/>
		<w:CheckBox id="cbAllowOrdering" runat="server" Bind="StockInformation.CanBeOrdered" Label="Allow Ordering"/>
		<w:EditBox id="ebNormalBidPeriod" runat="server" Bind="StockInformation.BidPeriod" Label="Normal Bid Period" DataType="Integer"/>
		<w:EditBox id="ebNormalPOLeadTime" runat="server" Bind="StockInformation.PurchaseOrderLeadTime" Label="Normal PO Lead Time" DataType="Integer"/>
		<w:EditBox id="ebReorderLevelConfidenceFactor" runat="server" Bind="StockInformation.ReorderLevelConfidenceFactor" Label="Reorder Level Confidence Factor" DataType="Double"/>
		<w:EditBox id="ebReorderLevel" runat="server" Bind="StockInformation.ReorderLevel" Label="Reorder Level" DataType="Double"/>
		<w:EditBox id="ebReorderQuantity" runat="server" Bind="StockInformation.ReorderQuantity" Label="Reorder Quantity" DataType="Double"/>
		<w:EditBox id="ebMaxOnHandQty" runat="server" Bind="StockInformation.MaximumQuantityOnHand" Label="Maximum On Hand Quantity" DataType="Double"/>
		<w:EditBox id="ebCarryingCost" runat="server" Bind="StockInformation.CarryCost" Label="Carrying Cost" DataType="Double"/>
		<w:EditBox id="ebEstYearlyUsage" runat="server" Bind="StockInformation.EstimatedYearlyUsage" Label="Estimated Yearly Usage" DataType="Double"/>
	</w:GroupBox>
	<w:GroupBox id="gbSeasonalDemand" runat="server" GroupBoxTitle="Seasonal Demand">
		<w:EditBox id="ebExtraLevel" runat="server" Bind="StockInformation.SeasonalDemandExtraLevel" Label="Extra Level" DataType="Double"/>
		<w:EditBox id="ebExtraQty" runat="server" Bind="StockInformation.SeasonalDemandExtraQty" Label="Extra Quantity" DataType="Double"/>
		<w:EditBox id="ebFrom" runat="server" Bind="StockInformation.SeasonalDemandFrom" Label="From"/>
		<w:EditBox id="ebTo" runat="server" Bind="StockInformation.SeasonalDemandTo" Label="To"/>
	</w:GroupBox>
	<w:GroupBox id="gbAssociated" runat="server" GroupBoxTitle="Associated Information">
		<w:DropDownBox id="DDBCostingMethod" runat="server" Bind="StockInformation.CostingMethod" Label="Costing Method"/>
		<w:EditBox id="ebQtyperUnitofIssue" runat="server" Bind="StockInformation.QuantityPerUOI" Label="Quantity per Unit of Issue" DataType="Double"/>
		<w:EditBox id="ebUnitOfIssue" runat="server" Bind="StockInformation.UnitOfIssue" Label="Unit of Issue"/>
		<w:EditBox id="ebQtyperHeight" runat="server" Label="Quantity per Height" DataType="Double"/>
		<w:EditBox id="ebHeightMeasurement" runat="server" Label="Height Measurement" DataType="Double"/>
		<w:EditBox id="ebLedgerCode" runat="server" Label="Ledger Code"/>
		<w:EditBox id="ebAreaAverageCost" runat="server" Label="Area Average Cost" DataType="Double" Enabled="false"/>
		<w:EditBox id="ebAveragePartCost" runat="server" Label="Average Part Cost" DataType="Double" Enabled="false"/>
	</w:GroupBox>
	<w:GroupBox id="gbAudits" runat="server" GroupBoxTitle="Audits">
		<w:EditBox id="ebCode" runat="server" Bind="StockInformation.AuditDefinition.AuditCode" Label="Audit Code" SearchMethod="OpenAuditCodePopup"/>
		<w:EditBox id="ebLastCount" runat="server" Label="Last Count" Enabled="false"/>
	</w:GroupBox>
</form>
