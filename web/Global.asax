<%@ Application Inherits="IntraWeb.IWP.MvcApplication" %>
