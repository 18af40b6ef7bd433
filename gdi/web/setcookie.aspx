<%@ Page Language="C#" Inherits="tiffserver.setcookie" %>
<html><body><form id="form1" runat="server"></form></body></html>
