<%@ Page Language="C#" Inherits="Welririx.Search.SearchPage" %>
<%-- Stand-in of the Welririx search page: the search layout is loaded into the form. --%>
<html><body><form id="SearchForm" runat="server"></form></body></html>
