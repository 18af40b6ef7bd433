<%@ Page Language="C#" %><%@ Import Namespace="System.Configuration" %><%
    // The session values the TIFF server pages read: one for each appSettings entry of web.config.
    foreach (string key in ConfigurationManager.AppSettings.AllKeys)
        Session[key] = ConfigurationManager.AppSettings[key];
%>