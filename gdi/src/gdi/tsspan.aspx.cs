/*
 * Serves one annotation request per page load, choosing the action from the an_save, an_url and
 * an_path request values. With none of them it writes a hidden form that client script posts back;
 * "REDACT" copies and redacts a TIFF; a missing an_save loads annotations; any other an_save value
 * saves them. The session value ts_backend picks file storage (".NET" or "CGI") or a MySQL table
 * whose table, key and column names also come from the session. Many paths finish with
 * Response.End or Response.Redirect, whose ThreadAbortException Page_Load catches and ignores,
 * while other exceptions go to the log.
 */
using System;
using System.Web;
using System.Web.UI;
using SqlConnection = MySqlConnector.MySqlConnection;
using SqlCommand = MySqlConnector.MySqlCommand;
using SqlDataReader = MySqlConnector.MySqlDataReader;
using System.Data;
using ValteVel;
using MelmeMex;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace gdi
{
    public class tsspan : System.Web.UI.Page
    {
        /// <summary>
        /// Annotation text rebuilt on each save request from the posted annots field plus any
        /// numbered annots1, annots2… fields, then written by the save method.
        /// </summary>
        private String annots;
        private String saveAnnotationsMessage = "";
        protected void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                // Buffering lets the load branches call Response.Clear and discard the messages.js
                // script tag written below, so the annotation response body is XML alone.
                Response.Buffer =true;

                String save = Request["an_save"];

                // GET AN FILE BY URL
                String an_url = Request["an_url"];

                // GET AN FILE BY PATH
                String an_path = Request["an_path"];

                // GET REDACT DATA
                String red_tiff = Request["red_tiff"];
                String red_ann = Request["red_ann"];
                String red_arch = Request["red_arch"];

                // Concatenating with "" turns a missing session key into an empty string, so an
                // unset ts_backend matches none of the load or save branches and the request
                // writes only the script tag.
                String backend = Session["ts_net_backend"] + "";
                String dbtype = Session["ts_backend"] + "";

                String anncol = Session["ts_annotation_column"] + "";
                String anntable = Session["ts_annotation_table"] + "";
                String anntablekey = Session["ts_annotation_table_key"] + "";
                String cstring = Session["ts_cstring"] + "";

                String strSelect = "";
                String strUpdate = "";
                String strInsert = "";
                String strWhere = "";

                // The audit entry is written only when at least one of an_url, an_path or an_save
                // is present; a bare request that only returns the form is not logged.
                if (an_url == null && an_path == null && save == null)
                {
                } else {
                if (save == null)
                {
                    FenmeVio.TIFFServerAudit.logAction("GETANNOTATIONS");
                }
                else
                {
                    FenmeVio.TIFFServerAudit.logAction("SAVEANNOTATIONS");
                }
                }
                // Table, key and column names are spliced in from the session and only @FN is a
                // parameter. For example, column ann, table docs and key fn give " SELECT ann FROM
                // docs WHERE fn=@FN".
                strSelect += " SELECT " + anncol + " FROM " + anntable;
                strSelect += " WHERE " + anntablekey + "=@FN";

                strUpdate += " UPDATE " + anntable + " SET " + anncol;
                // The insert seeds a row with an empty annotation column so that the later UPDATE
                // always finds a row to change.
                strInsert = " INSERT INTO  " + anntable + "(" + anntablekey + ",";
                strInsert += anncol + ") VALUES (@FN,'')";
                strWhere += " WHERE " + anntablekey + "=@FN";

                // The current tick count becomes the query string of messages.js, so each response
                // requests a new URL rather than a cached copy.
                String myrnd = DateTime.Now.Ticks.ToString();

                Response.Write("<script src=messages.js?" + myrnd + "></script>");

                // "REDACT" is checked before the form and load branches, so a redaction runs even
                // when an_url or an_path is also present.
                if (save == "REDACT")
                {
                    burnRedaction(red_tiff, red_ann, red_arch);

                    Response.Write("<SCRIPT>tsMessage(1021,\"\",\"\");</SCRIPT>");
                }
                else if (an_url == null && an_path == null && save == null)
                {
                    String f = "";

                    // The form posts back to this page and its an_save field is filled in, so a
                    // post of this form takes the save branch unless client script changes that
                    // field to REDACT.
                    f += "<FORM ID=anform METHOD=post  action=tsspan.aspx>";
                    f += "<INPUT TYPE=HIDDEN NAME=anfile VALUE=anfile.xml ID=\"anfile\">";
                    f += "<INPUT TYPE=HIDDEN NAME=FN VALUE= ID=\"FN\">";
                    f += "<INPUT TYPE=HIDDEN NAME=annots ID=\"annots\">";
                    f += "<INPUT TYPE=HIDDEN NAME=red_tiff ID=\"red_tiff\">";
                    f += "<INPUT TYPE=HIDDEN NAME=red_ann ID=\"red_ann\">";
                    f += "<INPUT TYPE=HIDDEN NAME=red_arch ID=\"red_arch\">";
                    f += "<INPUT TYPE=HIDDEN NAME=an_save VALUE=an_save ID=\"an_save\"></FORM>";
                    HttpContext.Current.Response.Write(f);
                    
                }
                else if (save == null)
                {
                    if (dbtype == ".NET" || dbtype == "CGI")
                    {
                        loadAnnotationsFromFile();
                    }
                    else if (dbtype == "DB")
                    {
                        loadAnnotationsFromDB(cstring, strSelect);
                    }
                }
                else
                {
                    // set annotation location
                    if (dbtype == ".NET" || dbtype == "CGI")
                    {
                        saveAnnotationsToFile();
				    }
                    else if (dbtype == "DB")
                    {
                        saveAnnotationsToDB(cstring, strSelect, strInsert, strUpdate, strWhere);
                    }

                }
                
            }
            catch (System.Threading.ThreadAbortException)
            { 
            }
            catch(Exception ex)
            {
                // ThreadAbortException is caught first, so the aborts raised by Response.End and
                // Response.Redirect never reach the log.
                ValteVel.ValteVel aftsdata = new ValteVel.ValteVel();
                aftsdata.writeToTSLog(ex.Message + ":" + ex.Source + ":" + ex.InnerException + ":" + ex.StackTrace);

            }
        }
        /// <summary>
        /// Checks all three paths against the document folder, then copies the TIFF to an archive
        /// path and passes the TIFF, annotation and archive paths to redactTIFFFile. Any failure
        /// writes an alert and ends the response, so the success message in Page_Load is not
        /// written.
        /// </summary>
        public void burnRedaction(String red_tiff, String red_ann, String red_arch )
        {
            try
            {
                HttpContext.Current.Response.Write("RED_TIFF=" + HttpUtility.HtmlEncode(red_tiff) + "<BR>");
                HttpContext.Current.Response.Write("RED_ANN=" + HttpUtility.HtmlEncode(red_ann) + "<BR>");
                HttpContext.Current.Response.Write("RED_ARCH=" + HttpUtility.HtmlEncode(red_arch) + "<BR>");
                // The archive folder is checked only when one was given; an empty value selects
                // the temp folder below instead.
                if (!ValteVel.ValteVel.isInDocFolder(red_tiff) || !ValteVel.ValteVel.isInDocFolder(red_ann) || (red_arch != "" && !ValteVel.ValteVel.isInDocFolder(red_arch)))
                    throw new UnauthorizedAccessException("The document, its annotations and the archive folder must be in the document folder.");

                String tiff_arch_loc;

                // Without an archive folder, a new GUID-named folder is made under this page's
                // temp folder. The archive name is the tick count followed by the original file
                // name, so "scan.tif" becomes "<ticks>scan.tif".
                if (red_arch == "")
                {
                    String address = HttpContext.Current.Server.MapPath(".");
                    tiff_arch_loc = address + "/temp/" + Guid.NewGuid().ToString().ToString();

                    if (!Directory.Exists(tiff_arch_loc))
                    {
                        DirectoryInfo di = Directory.CreateDirectory(tiff_arch_loc);
                    }

                    tiff_arch_loc = tiff_arch_loc + "/" + DateTime.Now.Ticks + Path.GetFileName(red_tiff);

                }
                else
                {
                    tiff_arch_loc = red_arch + "\\" + DateTime.Now.Ticks + Path.GetFileName(red_tiff);
                }

                // The copy is made before redaction so that the archive keeps the unredacted
                // image; the overwrite flag replaces any file already at that name.
                File.Copy(red_tiff,tiff_arch_loc,true);

                MelmeMex.MelmeMex objAF = new MelmeMex.MelmeMex();
               
                objAF.redactTIFFFile(red_tiff, red_ann, tiff_arch_loc );

            }catch(Exception e){
                // Quotes are removed, backslashes become slashes and line breaks are dropped
                // before JavaScript encoding, so the message stays on one line inside the alert
                // string.
                HttpContext.Current.Response.Write("<SCRIPT>alert(\"An error occurred during redaction.  The Error is : "+HttpUtility.JavaScriptStringEncode(e.Message.Replace("\"", "").Replace("\\","/").Replace("\n","").Replace("\r",""))+"\")</SCRIPT>");
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// Each branch either writes XML, redirects, or writes an empty ts_annot document; the
        /// empty-document branches and the alternate-location branch end the response, so nothing
        /// after them runs.
        /// </summary>
        public void loadAnnotationsFromFile()
        {
            // process alternative annotation location
            if (Session["alt_annotation_location"].ToString() != "")
            {
                // The drive root of the mapped an_url is replaced with the alternate location. For
                // example, "C:\docs\a.xml" with root "C:\" and location "D:\alt\" becomes
                // "D:\alt\docs\a.xml". ToString on the session value throws when the key is unset,
                // and Page_Load then logs the error.
                string altdir = Server.MapPath(Request["an_url"]).ToString();
                altdir = altdir.Replace(Path.GetPathRoot(altdir).ToString(), Session["alt_annotation_location"].ToString());
                if (File.Exists(altdir))
                {
                    Response.Clear();
                    Response.ContentType = "text/xml";
                    Response.WriteFile(altdir);
                    Response.End();
                }
                else
                {
                    Response.Clear();
                    Response.ContentType = "text/xml";
                    Response.Write("<?xml version=\"1.0\" encoding=\"ISO8859-1\" ?>\n");
                    Response.Write("<ts_annot>\n</ts_annot>");
                    Response.End();
                }
            }

            if (Request["an_url"] != null)
            {
                // With the CUSTOM backend the file need not exist on disk, because the annotations
                // come from GetAnnotations instead.
                if (Session["ts_net_backend"].ToString() == "CUSTOM" || File.Exists(Server.MapPath(Request["an_url"])))
                {
                    if (Session["ts_net_backend"].ToString()=="CUSTOM")
                    {
                        Response.Clear();

                        Response.ContentType = "text/xml";
                        Response.Write(SolraTro.SolraTro.GetAnnotations(Server.MapPath(Request["an_url"])));
                    }
                    else
                    {
                        Response.Clear();
                        
                        // Sends the browser to the annotation file's own URL rather than writing
                        // its contents; the redirect ends the response.
                        Response.Redirect(Request["an_url"]);
                    }
                }
                else
                {
                    Response.Clear();
                    Response.ContentType = "text/xml";
                    Response.Write("<?xml version=\"1.0\" encoding=\"ISO8859-1\" ?>\n");
                    Response.Write("<ts_annot>\n</ts_annot>");
                    Response.End();
                }

            }
            else if (Request["an_path"] != null)
            {
                // Unlike an_url, an_path is a file-system path, so it is checked against the
                // document folder and written directly without mapping.
                if (ValteVel.ValteVel.isInDocFolder(Request["an_path"]) && (Session["ts_net_backend"].ToString() == "CUSTOM" || File.Exists( Request["an_path"])))
                {
                    if (Session["ts_net_backend"].ToString() == "CUSTOM")
                    {
                        Response.Clear();
                        Response.ContentType = "text/xml";
                        Response.Write(SolraTro.SolraTro.GetAnnotations(Request["an_path"]));
                    }
                    else
                    {
                        Response.Clear();
                        Response.ContentType = "text/xml";
                        Response.WriteFile(Request["an_path"]);
                    }
                }
                else
                {
                    Response.Clear();
                    Response.ContentType = "text/xml";
                    Response.Write("<?xml version=\"1.0\" encoding=\"ISO8859-1\" ?>\n");
                    Response.Write("<ts_annot>\n</ts_annot>");
                    Response.End();
                }
            }



        }


        /// <summary>
        /// Acts only when both FN and an_url are present; an an_path request or a missing FN writes
        /// nothing more than the script tag from Page_Load.
        /// </summary>
        public void loadAnnotationsFromDB(String CString, String Query)
        {
            Int32 NO_OF_BYTES = 100000;
            if (Request["FN"] != null)
            {
                if (Request["an_url"] != null)
                {
                    Byte[] ann_buffer;

                    ann_buffer = new Byte[NO_OF_BYTES];

                    SqlConnection AnReadDBConnection;
                    SqlCommand AnReadDBCommand;

                    AnReadDBConnection = new SqlConnection(CString);
                    AnReadDBCommand = new SqlCommand(Query, AnReadDBConnection);
                    AnReadDBCommand.Parameters.AddWithValue("@FN", Request["FN"]);

                    AnReadDBConnection.Open();

                    SqlDataReader myAnReadData = AnReadDBCommand.ExecuteReader();

                    Response.Clear();
                    Response.ContentType = "text/xml";

                    // Only the first column of the first matching row is used. A missing row and a
                    // NULL column both return an empty ts_annot element, so the client always
                    // receives XML.
                    if (myAnReadData.Read())
                    {
                        if (!myAnReadData.IsDBNull(0))
                            HttpContext.Current.Response.Write(myAnReadData.GetString(0));
                        else
                            HttpContext.Current.Response.Write("<ts_annot></ts_annot>");
                    }
                    else
                    {
                        HttpContext.Current.Response.Write("<ts_annot></ts_annot>");
                    }
                    myAnReadData.Close();
                    AnReadDBConnection.Close();
                    Response.End();
                } 
            }

        }

        /// <summary>
        /// Makes sure a row exists for the FN key, then overwrites its annotation column with the
        /// joined text on the same open connection.
        /// </summary>
        public void saveAnnotationsToDB(String CString, String Select, String Insert, String Update, String Where)
        {
            int cnt = 0;
            annots = Request.Form["annots"];
            cnt++;

            // Appending "" turns a missing FN into an empty key, so the select, insert and update
            // then work on a row whose key is empty.
            String fn = Request["FN"] + "";

            SqlConnection AnWriteDBConnection1;
            SqlCommand AnWriteDBCommand1;

            AnWriteDBConnection1 = new SqlConnection(CString);
            AnWriteDBConnection1.Open();
            AnWriteDBCommand1 = new SqlCommand(Select, AnWriteDBConnection1);
            AnWriteDBCommand1.Parameters.AddWithValue("@FN", fn);
            SqlDataReader myAnWriteData1 = AnWriteDBCommand1.ExecuteReader();

            // The reader must be closed before another command can run on the same connection,
            // which is why both branches close it first.
            if (!myAnWriteData1.Read())
            {
                myAnWriteData1.Close();
                AnWriteDBCommand1 = new SqlCommand(Insert, AnWriteDBConnection1);
                AnWriteDBCommand1.Parameters.AddWithValue("@FN", fn);
                AnWriteDBCommand1.ExecuteNonQuery();
            }
            else
            {
                myAnWriteData1.Close();
            }

            // Chunks are joined in order until the first numbered field that is missing or empty.
            // For example, annots "<a", annots1 "b>" and no annots2 give "<ab>"; a gap at annots2
            // drops every later chunk.
            while (Request.Form["annots" + cnt] != "" && Request.Form["annots" + cnt] != null)
            {
                annots = annots + Request.Form["annots" + cnt];
                cnt++;
            }

            // With the clauses built in Page_Load this gives " UPDATE docs SET ann=@annots  WHERE
            // fn=@FN".
            String strUpdate1 = Update + "=@annots " + Where;

            AnWriteDBCommand1 = new SqlCommand(strUpdate1, AnWriteDBConnection1);
            AnWriteDBCommand1.Parameters.AddWithValue("@annots", annots);
            AnWriteDBCommand1.Parameters.AddWithValue("@FN", fn);
            AnWriteDBCommand1.ExecuteNonQuery();

            AnWriteDBConnection1.Close();
            HttpContext.Current.Response.Write("<SCRIPT>tsMessage(2001,\"\",\"\");</SCRIPT>");

        }
        public String genAnLoc(String s, String fn)
        {
            FileInfo check = new FileInfo(s);
            String anloc = "s";


            return anloc;
        }

        /// <summary>
        /// Writes the joined annotation text to the posted anfile path, either through
        /// SaveAnnotations for the CUSTOM backend or directly to disk as windows-1252 text, and
        /// then ends the response.
        /// </summary>
        public void saveAnnotationsToFile()
        {
            String filename = Request["anfile"].ToString();
            if (!ValteVel.ValteVel.isInDocFolder(filename))
                throw new UnauthorizedAccessException(filename + " is not in the document folder.");

            // The same root replacement as in loading moves the posted path under the alternate
            // annotation location.
            if (Session["alt_annotation_location"].ToString() != "") 
                filename=filename.Replace(Path.GetPathRoot(filename).ToString(), Session["alt_annotation_location"].ToString()) ; 

            int cnt = 0 ;

            // Only the first chunk is unescaped, so sequences such as \t or \n in it become real
            // characters, while the numbered chunks are appended exactly as posted.
            annots = System.Text.RegularExpressions.Regex.Unescape(Request.Form["annots"].ToString());
            cnt++;

            while (Request.Form["annots" + cnt] != "" && Request.Form["annots" + cnt] != null)
            {
                annots = annots + Request.Form["annots" + cnt];
                cnt++;
            }

            FileStream fs = null;
            String noOfColumnsString = "";



            if (Session["ts_net_backend"].ToString()=="CUSTOM")
            {

                Boolean isError = SolraTro.SolraTro.SaveAnnotations(filename, annots);

                // The SaveAnnotations result chooses which message the client shows; only the
                // second branch also reloads the page.
                if (isError)
                {
                    HttpContext.Current.Response.Write("<SCRIPT>tsMessage(2001,\"\",\"\");</SCRIPT>");
                }
                else
                {
                    HttpContext.Current.Response.Write("<SCRIPT>tsMessage(1013,\"\",\"\");location='tsspan.aspx';</SCRIPT>");
                }
                Response.End();
            }
            else
            {
                try
                {
                    // Opening with OpenOrCreate creates a missing file, because FileMode.Truncate
                    // below throws when the file does not exist.
                    fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write);
                    fs.Close();
                }
                catch (Exception e)
                {
                    // Response.End throws out of this catch block, so after a failed open the
                    // truncate and write below are never reached.
                    HttpContext.Current.Response.Write("<SCRIPT>tsMessage(1014,\"" + HttpUtility.JavaScriptStringEncode(filename.Replace("\\", "/") + ". " + e.Message) + "\",\"\");location='tsspan.aspx';</SCRIPT>");
                    HttpContext.Current.Response.End();
                }
                    // Truncate empties the existing file, so the new text replaces any older,
                    // longer content instead of leaving its tail behind.
                    fs = new FileStream(filename, FileMode.Truncate, FileAccess.Write);

                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("windows-1252");

                    StreamWriter sw = new StreamWriter(fs, enc);

                    sw.Write(annots);
                    sw.Close();

                    fs.Close();
                    HttpContext.Current.Response.Write("<SCRIPT>tsMessage(2001,\"\",\"\");location='tsspan.aspx';</SCRIPT>");
                    Response.End();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //

            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {	
        }
    }
}
