/*
 * Appends one line per audited request to a CSV-style audit file whose path comes from the session
 * value ts_audit_file. logAction reads the file name, user and host from the current request and
 * takes the file name from a different request field for edit and annotation actions. It then runs
 * securityCheck and writes the entry through csvField, so request values cannot break the line.
 * Any exception ends the call silently, so logging never stops the request.
 */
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
				// A missing session value makes ToString throw, and the catch at the end swallows
				// it, so nothing is logged.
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
					// Annotation reads pass a URL rather than a file name, so it is mapped to a
					// server path to record the file on disk.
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
				using (StreamWriter file = new StreamWriter(logFile, true))
				{
					// The columns are time, action, the check result (which stays "OK" here),
					// file, user, host and the full request URL.
					file.WriteLine(DateTime.Now + "," + action + "," + securityCheckResult + "," + csvField(fileAccessed) + "," + csvField(authUser) + "," + csvField(remoteHost) + "," + csvField(HttpContext.Current.Request.Url.ToString()));
					// Each entry is followed by an empty line.
					file.WriteLine();
					file.Flush();
				}
			}
			catch (Exception) {  } // just in case anything goes wrong
		}

		/// <summary>
		/// A request value as one field of the audit line: a value holding a comma, a quote or a
		/// line break is quoted, its quotes doubled and its line breaks written as \r and \n.
		/// </summary>
		private static string csvField(string value)
		{
			if (value == null || value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
				return value;
			// For a"b,c the comma forces quoting and the quote is doubled, giving "a""b,c" wrapped
			// in outer quotes.
			return "\"" + value.Replace("\"", "\"\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
		}
	}
}
