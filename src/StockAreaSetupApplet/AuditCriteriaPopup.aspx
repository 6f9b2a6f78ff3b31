<%@ Page Language="C#" Inherits="Welririx.Inventory.StockAreaSetupApplet.AuditCriteriaPopup" %>
<form id="frmAuditCriteriaPopup" runat="server">
	<w:NavigationBar id="nbAuditCriteria" runat="server">
		<w:Button id="btnSelect" runat="server" Text="Select" Method="OnNavSelect"/>
		<w:MenuCommand id="mcNewCalculation" runat="server" Text="New Criteria" Method="CodeNewCalculation"/>
	</w:NavigationBar>
	<w:Grid id="CalcGrid" runat="server" KeyColumn="intName" EditMethod="EditCalculation" DeleteMethod="OnDeleteCalculation">
		<w:GridColumn id="FormulaName" runat="server" Bind="dispName" Header="Criteria"/>
		<w:GridColumn id="intName" runat="server" Bind="intName" Header="Key"/>
	</w:Grid>
</form>
