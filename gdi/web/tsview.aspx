<%@ Page Language="C#" Inherits="gdi.tsview" %>
