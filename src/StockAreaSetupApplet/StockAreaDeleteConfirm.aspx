<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<form id="frmStockAreaDeleteConfirm" runat="server">
	<w:TextButton id="tbStockAreaDeleteConfirm" runat="server" Text="Delete Stock Area(s)?"/>
	<w:NavigationBar id="nbDeleteConfirm" runat="server">
		<w:Button id="btnOK" runat="server" Text="OK" Method="OnDeleteConfirmOK"/>
		<w:Button id="btnCancel" runat="server" Text="Cancel" Method="OnDeleteConfirmCancel"/>
	</w:NavigationBar>
</form>
