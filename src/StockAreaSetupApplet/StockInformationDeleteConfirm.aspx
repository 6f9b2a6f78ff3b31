<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<form id="frmStockInformationDeleteConfirm" runat="server">
	<w:TextButton id="tbStockInformationDeleteConfirm" runat="server" Text="Delete the stock information of this location?"/>
	<w:NavigationBar id="nbDeleteConfirm" runat="server">
		<w:Button id="btnOK" runat="server" Text="OK" Method="OnDeleteConfirmOK"/>
		<w:Button id="btnCancel" runat="server" Text="Cancel" Method="OnDeleteConfirmCancel"/>
	</w:NavigationBar>
</form>
