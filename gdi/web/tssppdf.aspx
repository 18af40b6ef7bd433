<%@ Page Language="C#" Inherits="tssppdf" %>
