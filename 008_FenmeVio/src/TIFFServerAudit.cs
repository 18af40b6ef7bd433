using System;
using System.IO;
using System.Web;

namespace FenmeVio
{
	/// <summary>
	/// TIFF server audit class.  
	/// </summary>
	public class TIFFServerAudit
	{
		public static bool securityCheck(string fileName, string action, string AUTH_USER)
		{
			return true; // always return true, always accept access requests
		}

		/// <summary>
		/// Log IMTOOL actions.  The audit file is the file defined by the session variable ts_audit_file. 
		/// </summary>
		/// <param name="action">IMTOOL action - see details in client code e.g. VIEW</param>
		public static void logAction(string action)
		{
			try
			{
				string securityCheckResult = "OK"; // default value
				string logFile = HttpContext.Current.Session["ts_audit_file"].ToString();
				if (logFile == null || logFile == "") return; // no audit file

				// initialise variables
				string fileAccessed = HttpContext.Current.Request["FN"];
				string pdfConvert = HttpContext.Current.Request["PC"];
				string authUser = HttpContext.Current.Request.ServerVariables["AUTH_USER"];
				string remoteHost = HttpContext.Current.Request.ServerVariables["REMOTE_HOST"];

				// change fields for differen action types
				if (action == "EDIT" || action == "SAVEEDIT")
				{
					fileAccessed = HttpContext.Current.Request["filename"];
				}
				else if (action == "GETANNOTATIONS")
				{
					fileAccessed = HttpContext.Current.Server.MapPath(HttpContext.Current.Request["an_url"]);
				}
				else if (action == "SAVEANNOTATIONS")
				{
					fileAccessed = HttpContext.Current.Request["anfile"];
				}

				// security checking
				if (!securityCheck(fileAccessed, action, authUser))
				{
					if (action == "GETANNOTATIONS")
					{
						HttpContext.Current.Response.Write("<ts_annot></ts_annot>");
						HttpContext.Current.Response.End();
					}
					if (pdfConvert == "Y")
					{
						HttpContext.Current.Response.Write("afPageCount=-5;afMessage='You do not have permission to access this file.  Please contact your system administrator.';");
						HttpContext.Current.Response.End();
					}
					else
					{
						HttpContext.Current.Response.Clear();
						HttpContext.Current.Response.End();
					}
				}

				// don't audit non-PDF view
				if (action == "VIEW" && pdfConvert != "Y") return;

				// Write to file
				StreamWriter file = new StreamWriter(logFile, true);
				if (file != null)
				{
					file.WriteLine(DateTime.Now + "," + action + "," + securityCheckResult + "," + fileAccessed + "," + authUser + "," + remoteHost + "," + HttpContext.Current.Request.Url);
					file.WriteLine();
					file.Flush();
					file.Close();
				}
			}
			catch (Exception) {  } // just in case anything goes wrong
		}
	}
}
