<%@ Page Language="C#" Inherits="gdi.tsspan" %>
