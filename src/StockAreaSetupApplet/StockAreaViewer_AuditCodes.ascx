<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<w:Grid id="gdAudits" runat="server" Bind="StockArea.Audits" KeyColumn="gcAuditDefinitionKey">
	<w:GridColumn id="gcAuditDefinitionKey" runat="server" Bind="AuditDefinitionKey" Header="Key"/>
	<w:GridColumn id="gcAuditCode" runat="server" Bind="AuditCode" Header="Audit Code"/>
	<w:GridColumn id="gcAuditDescription" runat="server" Bind="Description" Header="Description"/>
	<w:GridColumn id="gcAuditCriteria" runat="server" Bind="AuditCriteriaFormula.HandlerDisplayName" Header="Audit Criteria" Method="OnAuditCriteriaFormulaPopup"/>
	<w:GridColumn id="gcAuditCriteriaKey" runat="server" Bind="AuditCriteriaFormula.HandlerKey" Header="Criteria Key"/>
</w:Grid>
