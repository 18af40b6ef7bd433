/*
 * Serves an ASP.NET page that turns a requested document into a PDF and writes it to the response.
 * The document can be a TIFF file, a folder of images, a virtual-document list, a database blob, a
 * custom stream, a URL or a text file. Page_Load logs the action, reads session and application
 * settings, checks the requested paths and dispatches on the backend to one of the createPDFFrom
 * methods, each of which stages the image in a temp folder and passes it on to createPDFFromFile.
 * That method reads the query parameters, optionally crops the image or burns in redactions, runs
 * the TIFF-to-PDF converter, adds open actions and header text, streams the result and deletes the
 * temp files. Most paths finish with Response.End.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ValteVel;
using SqlConnection = MySqlConnector.MySqlConnection;
using SqlCommand = MySqlConnector.MySqlCommand;
using SqlDataReader = MySqlConnector.MySqlDataReader;
using Page = System.Web.UI.Page;
using System.Drawing.Imaging;
using org.apache.pdfbox.pdmodel.encryption;
 /// <summary>
 /// Per-request page whose fields carry settings and query values between methods; GetParameters
 /// must run before CropTiffImage, CheckPDF or CreateTopAnnotation read them.
 /// </summary>
 public class tssppdf:Page {
  /// <summary>
  /// Text-to-PDF options loaded from application settings in Page_Load; if loading fails they keep
  /// these defaults, which renderTextPDF treats as A4 Courier at 10 points.
  /// </summary>
  private  string ts_gen_font="";
  private  float ts_gen_fontsize=10f;
  private  string ts_gen_pagesize="";
  private  string ts_gen_pagesep="";
  private  string ts_gen_fileend="";
  private String tiffFileName=String.Empty;
  /// <summary>
  /// Per-request folder under the system temp directory, named by a new GUID in Page_Load; it holds
  /// the generated PDF and the crop and header images. Several methods declare a local tempPath
  /// that hides this field and points into t.tempDir instead.
  /// </summary>
  private String tempPath = String.Empty;
  /// <summary>
  /// PN can replace this name; createPDFFromFile keeps only its file-name part and places it inside
  /// tempPath before conversion.
  /// </summary>
  private String pdfFileName = "tiffserver.pdf";

  private int pdfDirective=1;
  String StampName=String.Empty;
  string StampFile = String.Empty;
  String StampValue = String.Empty;
  String annotationString = String.Empty;
  /// <summary>
  /// Header-band settings used by CheckPDF and CreateTopAnnotation, overridable by AH, AF, AZ, AJ
  /// and AS; annotationHeight is both the band bitmap height and the distance below the page top
  /// where CheckPDF draws it.
  /// </summary>
  int annotationHeight = 13;
  int annotationFont = 0; // Helvitica
  int annotationFontSize = 9;
  int annotationJustification = 2; // center
  /// <summary>
  /// Frame index handed to SelectActiveFrame in CropTiffImage; SS sets it first and PS overrides it
  /// when both are present.
  /// </summary>
  int pageNumber=1;
  int pageCount=0;
  float scaleFactor=0F;
  /// <summary>
  /// Crop rectangle given as percentages of image width and height, with PSX/PSY as start and
  /// PEX/PEY as end; only a printEndX above zero turns cropping on.
  /// </summary>
  int printStartX=0;
  int printStartY=0;
  int printEndX=0;
  int printEndY=0;
  /// <summary>
  /// These flags choose the JavaScript open action CheckPDF writes into the PDF; when both are set,
  /// print wins.
  /// </summary>
  bool printOnOpen=false;
  bool emailOnOpen = false;

 /// <summary>
 /// Set when ts_pdf_backend is cgi in any letter case; createPDFFromFile then hands off to
 /// createPDFFromFileold instead of converting in this process.
 /// </summary>
 bool UseTiffPilot=false;

 ValteVel.ValteVel t;
 
 /// <summary>
 /// Session text; only the value true, in any case, turns on the converter's TIFF check in
 /// createPDFFromFile.
 /// </summary>
 private String check_tiff_files;
 
 /// <summary>
 /// Any exception in the body is logged and its HTML-encoded message written back.
 /// ThreadAbortException, which ASP.NET raises from Response.End, has its own empty catch so an
 /// ordinary end of the response is not reported as an error.
 /// </summary>
 protected void Page_Load(object sender,EventArgs e) {
   try {
     // When the session has no ts_net_backend yet, includevariables.aspx is executed before any
     // session setting below is read.
     if (String.IsNullOrEmpty(Session["ts_net_backend"] + "")) {
      Server.Execute("includevariables.aspx");
    }
    t=new  ValteVel.ValteVel();
    String VersionDirective=Request["VD"];
    String NTI=Request["NTI"];
    String MultiDocIndex=Request["MD"];
    // A fresh GUID folder per request keeps concurrent conversions from sharing output files.
    tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "northbeam", "tiffserver", System.Guid.NewGuid().ToString());

    // The audit entry is written before conversion: PRINT when PS is present and not the text
    // undefined, SAVEPDF when SPDF is 1, otherwise PDF.
    if (Request["PS"] != null && Request["PS"] != "undefined"){
      FenmeVio.TIFFServerAudit.logAction("PRINT");
    } else if (Request["SPDF"] == "1") {
      FenmeVio.TIFFServerAudit.logAction("SAVEPDF");
    } else {
      FenmeVio.TIFFServerAudit.logAction("PDF");
    }
   
    String image_column = Session["ts_image_column"]+"";
    String image_table = Session["ts_image_table"]+"";
    String image_table_key = Session["ts_image_table_key"]+"";

    String NetBackend = Session["ts_net_backend"]+"";
    String PDFBackend = Session["ts_pdf_backend"]+"";
    
    check_tiff_files = Session["check_tiff_files"]+"";
    
    if (PDFBackend.ToLower() == "cgi") {
      UseTiffPilot = true;
    }

    
    String URL=Request.Url.Query;
    
    String securerd = Session["ts_secure_redaction"]+"";
  
    String Backend=Session["ts_backend"]+"";
    String CString=Session["ts_cstring"]+"";

    String annotation_column = Session["ts_annotation_column"]+"";
    String annotation_table = Session["ts_annotation_table"]+"";
    String annotation_table_key = Session["ts_annotation_table_key"]+"";
  
    // Settings load failures are ignored, leaving the field defaults in place.
    try {
      if(!System.IO.Directory.Exists(tempPath)){
       System.IO.Directory.CreateDirectory(tempPath);
      }

      ts_gen_font=tiffserver.Properties.Settings.Default.ts_gen_font;
      ts_gen_fontsize=tiffserver.Properties.Settings.Default.ts_gen_fontsize;
      ts_gen_pagesize=tiffserver.Properties.Settings.Default.ts_gen_pagesize;
      ts_gen_pagesep=tiffserver.Properties.Settings.Default.ts_gen_pagesep;
      ts_gen_fileend=tiffserver.Properties.Settings.Default.ts_gen_fileend;
    } catch (Exception) {
    }
    
    String anPath = String.Empty;
    if(Request["AN"] != null){
      anPath = Request["AN"].ToString();
    }
    
    // Because && binds tighter than ||, the request is refused when FN lies outside the document
    // folder (unless VD is session), or when a non-empty AN lies outside it; the check applies
    // only to the .NET backend.
    if(Backend==".NET" && (Request["VD"]!="session" && !ValteVel.ValteVel.isInDocFolder(Request["FN"]+"") || anPath!="" && !ValteVel.ValteVel.isInDocFolder(anPath))) {
      Response.Write("PDF Conversion was aborted due to custum security settings.");
    } else if(Backend==".NET") {
      // Every path through createPDFFromNTI normally ends the response, so the branches below run
      // only when NTI is not Y.
      if(NTI=="Y") {
        createPDFFromNTI(Request["FN"].ToString(),anPath,Request["RX"]);
      }
      // A CUSTOM net backend reads through SolraTro streams; otherwise an empty or missing VD
      // means FN is the TIFF itself, and any other VD means FN (or the session) holds a
      // virtual-document XML.
      if(NetBackend=="CUSTOM") {
        createPDFFromCustomStream(Request["FN"].ToString(),anPath,Request["RX"]);
      } else if(VersionDirective==""||VersionDirective==null) {
        createPDFFromFile(Request["FN"].ToString(),anPath,Request["RX"]);
      } else {
        createPDFFromVDoc(anPath);
      }
    } else if(Backend=="DB") {
      // Table and column names come from session settings, while the document key from FN is bound
      // as the @FN parameter; the annotation query is built only when an annotation table is
      // configured.
      String Query1="";
      Query1=Query1+" SELECT "+image_column+" FROM "+image_table;
      Query1=Query1+" WHERE "+image_table_key+"=@FN";

      String Query2="";
      if(annotation_table!="") {
        Query2=Query2+" SELECT "+annotation_column+" FROM "+annotation_table;
        Query2=Query2+" WHERE "+annotation_table_key+"=@FN";
      }

      createPDFFromDB(CString,Query1,Query2);
    }
    
    // Both temp folders are emptied before deletion because Directory.Delete without recursion
    // fails on a folder that still holds files.
    try {
      if(System.IO.Directory.Exists(tempPath)){
        EmptyDirectory(tempPath);
        System.IO.Directory.Delete(tempPath);
      }
      if (System.IO.Directory.Exists(t.tempDir)) {
        EmptyDirectory(t.tempDir);
        System.IO.Directory.Delete(t.tempDir);
      }
    } catch (Exception folderDeleteException) {
      t.writeToTSLog(String.Format("Unable to delete temp folder {0},{1}{2}{3}" , new Object[] { tempPath,Environment.NewLine, folderDeleteException.Message,Environment.NewLine, folderDeleteException.StackTrace}));
    }
  } catch(System.Threading.ThreadAbortException) {
     } catch (Exception ex) {
    t.writeToTSLog(ex.Message+":"+ex.Source+":"+ex.InnerException+":"+ex.StackTrace);
    HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(ex.Message));
    Response.End();
  } 
 }

 /// <summary>
 /// Copies a stream to memory in 32 KB reads until Read returns zero or less and returns every byte
 /// read; deliverPDF uses it to buffer a downloaded PDF.
 /// </summary>
 public static byte[] ReadFully(System.IO.Stream stream)
    {
    byte[] buffer = new byte[32768];
     int read;
  using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
  {
   while (true)
   {
    read = stream.Read(buffer, 0, buffer.Length);
    if (read <= 0)
     return ms.ToArray();
    ms.Write(buffer, 0, read);
   }
  }
}

 
 /// <summary>
 /// Copies optional query values into fields; an empty value leaves the default, and numbers that
 /// fail to parse are ignored. Order matters: PS is read after SS, so PS decides pageNumber.
 /// </summary>
 public void GetParameters() {
  if(Request["SS"]!=null&&Request["SS"].ToString()!="") {
   try {
    pageNumber=int.Parse(Request["SS"].ToString());
   } catch(Exception) {}
  }
  if(Request["SN"]!=null&&Request["SN"].ToString()!="") {
   try {
    StampName=Request["SN"].ToString();
   } catch(Exception) {}
  }
  if(Request["SV"]!=null&&Request["SV"].ToString()!="") {
   try {
    StampValue=Request["SV"].ToString();
   } catch(Exception) {}
  }
  if(Request["PSX"]!=null&&Request["PSX"].ToString()!="") {
   try {
    printStartX=int.Parse(Request["PSX"].ToString());
   } catch(Exception) {}
  }
  if(Request["PSY"]!=null&&Request["PSY"].ToString()!="") {
   try {
    printStartY=int.Parse(Request["PSY"].ToString());
   } catch(Exception) {}
  }
  if(Request["PEX"]!=null&&Request["PEX"].ToString()!="") {
   try {
    printEndX=int.Parse(Request["PEX"].ToString());
   } catch(Exception) {}
  }
  if(Request["PEY"]!=null&&Request["PEY"].ToString()!="") {
   try {
    printEndY=int.Parse(Request["PEY"].ToString());
   } catch(Exception) {}
  }
  if(Request["PN"]!=null&&Request["PN"].ToString()!="") {
   pdfFileName=Request["PN"].ToString();
  }

  // printOnOpen is set before parsing, so a PS that is not a number still asks for printing while
  // pageNumber keeps its previous value.
  if(Request["PS"]!=null&&Request["PS"].ToString()!="") {
   try {
    printOnOpen=true;
    pageNumber=int.Parse(Request["PS"].ToString());
   } catch(Exception) {}
  }
  if(Request["EM"]!=null&&Request["EM"].ToString()!="") {
   emailOnOpen=true;
  }
  if(Request["AH"]!=null&&Request["AH"].ToString()!="") {
   try {
    annotationHeight=int.Parse(Request["AH"].ToString());
   } catch(Exception) {}
  }
  if(Request["AZ"]!=null&&Request["AZ"].ToString()!="") {
   try {
    annotationFontSize=int.Parse(Request["AZ"].ToString());
   } catch(Exception) {}
  }
  if(Request["AF"]!=null&&Request["AF"].ToString()!="") {
   try {
    annotationFont=int.Parse(Request["AF"].ToString());
   } catch(Exception) {}
  }
  if(Request["AJ"]!=null&&Request["AJ"].ToString()!="") {
   try {
    annotationJustification=int.Parse(Request["AJ"].ToString());
   } catch(Exception) {}
  }
  if(Request["AS"]!=null&&Request["AS"].ToString()!="") {
   try {
    annotationString=Request["AS"].ToString();
   } catch(Exception) {}
  }
  if(Request["SC"]!=null&&Request["SC"].ToString()!="") {
   try {
    pageCount=int.Parse(Request["SC"].ToString());
   } catch(Exception) {}
  }
  if(Request["SF"]!=null&&Request["SF"].ToString()!="") {
   try {
    scaleFactor=float.Parse(Request["SF"].ToString());
   } catch(Exception) {}
  }
 }
 /// <summary>
 /// Reads a virtual-document XML, collecting every ts_vdoc_url and ts_vdoc_path value into a list
 /// in document order and recording ts_vdoc_type, then converts one entry or all of them depending
 /// on that type.
 /// </summary>
 public void createPDFFromVDoc(String AnFile) {
 System.Collections.ArrayList list=new System.Collections.ArrayList();
  int objcount=0;
  System.Xml.XmlTextReader xmlreader=null;
  String str=Request["FN"];
  String vtype="file";
  String doc="";
  String strXML="";
  if(Session["AT_VDOC"]!=null)  strXML = Session["AT_VDOC"].ToString();
  // With VD=session the XML text comes from the AT_VDOC session value; otherwise FN is opened as
  // an XML file.
  if (Request["VD"] == "session") {
    xmlreader = new System.Xml.XmlTextReader(strXML, System.Xml.XmlNodeType.Element, null);
  } else { 
     System.IO.FileStream fileStream=new System.IO.FileStream(str,System.IO.FileMode.Open,System.IO.FileAccess.Read);  
    xmlreader=new System.Xml.XmlTextReader(fileStream);
  }
  xmlreader.XmlResolver=null;
  // MD is a one-based document number, so MD=2 selects list[1]; if MD is missing or not a number,
  // vi stays 0 and the first entry is used.
  int vi=0;
  try{
  vi=int.Parse(Request["MD"])-1;
  }catch{}
  try {
   while(xmlreader.Read()) {
    if(xmlreader.NodeType==System.Xml.XmlNodeType.Element) {
     if(xmlreader.Name.Equals("ts_vdoc_type")) {
      vtype=xmlreader.ReadString();
     } else if(xmlreader.Name.Equals("ts_vdoc_url")) {
      // Values starting with http are kept as URLs and fetched later; other URLs are mapped to
      // server paths with Server.MapPath, while ts_vdoc_path values are used as given.
      String s=xmlreader.ReadString();
      if(s.Substring(0,4)=="http")
       list.Insert(objcount,s);
      else
       list.Insert(objcount,Server.MapPath(s));
      objcount++;
     }
     if(xmlreader.Name.Equals("ts_vdoc_path")) {
      list.Insert(objcount,xmlreader.ReadString());
      objcount++;
     }
    }
   }
  } catch (Exception ex) {
   Response.Write(ex.Message);
   Response.End();
  } finally {
   if (xmlreader != null) xmlreader.Close();
  }
  
  // multidoc, file and directory all convert the single entry chosen by MD, downloading it first
  // when it starts with http.
  if(vtype=="multidoc") {
   doc=list[vi].ToString();
   if(doc.Substring(0,4)=="http")
    createPDFFromURL(doc);
   else
    createPDFFromFile(doc,AnFile,String.Empty);

  } else if(vtype=="file" || vtype =="directory") {
   doc=list[vi].ToString();
   if(doc.Substring(0,4)=="http")
    createPDFFromURL(doc);
   else
    createPDFFromFile(doc,AnFile,String.Empty);
  } else if(vtype=="multifile") {
   // multifile gathers every listed entry into one temp folder, and that folder path is what gets
   // converted.
   doc=createTempMultiFileDoc(list,objcount);
   createPDFFromFile(doc,AnFile,String.Empty);
  }
 }
 
 /// <summary>
 /// Clears the files in t.tempDir, then copies or downloads the first docCount entries into it and
 /// returns the folder path.
 /// </summary>
 public String createTempMultiFileDoc(System.Collections.ArrayList docFiles,int docCount) {
 
  int i;
     
  String tempDir=t.tempDir;
  if(System.IO.Directory.Exists(tempDir)){
   String[] removeFiles=System.IO.Directory.GetFiles(tempDir);
   foreach(String removeFile in removeFiles) System.IO.File.Delete(removeFile);
  }

  if(!System.IO.Directory.Exists(tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(tempDir);
  }
     
  for(i=0;i<docCount;i++) {
   if(docFiles[i].ToString().Substring(0,4)=="http") {
    System.Net.HttpWebRequest req=(System.Net.HttpWebRequest)System.Net.WebRequest.Create(docFiles[i].ToString());
    req.Credentials = System.Net.CredentialCache.DefaultCredentials;
    System.Net.HttpWebResponse webResponse=(System.Net.HttpWebResponse) req.GetResponse();
    // Names run 100000.tif, 100001.tif and so on, so every name has six digits and sorting by name
    // keeps list order.
    System.IO.FileStream fs=new System.IO.FileStream(tempDir+"/"+(100000+i)+".tif",System.IO.FileMode.Create,System.IO.FileAccess.Write);
    ReadWriteStream(webResponse.GetResponseStream(), fs);
   
    req = null;
    webResponse.Close();
   } else {
    System.IO.File.Copy(docFiles[i].ToString(),tempDir+"/"+(100000+i)+".tif");
   }
  }
  return tempDir;
 }
 /// <summary>
 /// Copies readStream into writeStream in 256-byte chunks and closes both streams at the end, so
 /// callers must not use either stream afterwards.
 /// </summary>
 private void ReadWriteStream(System.IO.Stream readStream, System.IO.Stream writeStream) {
  // The size of the chunk we want to read/write
   int Length = 256;
  // Create a buffer for the chunk to read into
   Byte[] buffer = new Byte[Length];
  
  // Read up to 256 bytes into the buffer
   int bytesRead = readStream.Read(buffer, 0, Length);
  
  // We know the stream has finished when the bytesRead drops to 0
   while (bytesRead > 0)
   {
   // Write the bytes read in the buffer
    writeStream.Write(buffer, 0, bytesRead);
   
   // Re-read more if there's any more to read
    bytesRead = readStream.Read(buffer, 0, Length);
   }
  // Close the streams to free up the resources
   readStream.Close();
   writeStream.Close();
 }
 /// <summary>
 /// Paints a black rectangle from fractional page coordinates whose y axis runs up from the bottom.
 /// For Width 1000, Height 2000, x1 0.1, y1 0.9, x2 0.5, y2 0.8 the rectangle starts at (100, 200)
 /// and is 400 by 200 pixels, so y1 must be the upper edge for a positive height.
 /// </summary>
 public void doRedact(System.Drawing.Graphics g,int Height,int Width,float x1,float y1,float x2,float y2) {
  System.Drawing.SolidBrush rBrush=  new System.Drawing.SolidBrush(System.Drawing.Color.Black);
  float lx=0;
  float ly=0;
  float lw=0;
  float lh=0;
  System.Drawing.Drawing2D.Matrix pdfMatrix=new System.Drawing.Drawing2D.Matrix();
  System.Drawing.Point pdfLocation;
  pdfLocation= new System.Drawing.Point();
  lx=x1*Width;
  ly=(1-y1)*Height;
  lw=x2*Width-x1*Width;
  lh=(1-y2)*Height-(1-y1)*Height; 
  pdfLocation.X=Width/2; 
  pdfLocation.Y=Height/2;
  g.FillRectangle(rBrush,lx,ly,lw,lh);
  
 }
 /// <summary>
 /// Returns true as soon as any jso element's text starts with red, and false when the file is
 /// missing or holds no such element; callers use it to decide whether redaction is needed.
 /// </summary>
 public bool checkRedact(String doc) {
  String annotationFile=doc;

  if (!System.IO.File.Exists(annotationFile)) return false;

  System.Xml.XmlTextReader m_annotationReader=new System.Xml.XmlTextReader(annotationFile);
  m_annotationReader.XmlResolver=null;
  while(m_annotationReader.Read()) {
   System.Xml.XmlNodeType nType=m_annotationReader.NodeType;
   if(nType==System.Xml.XmlNodeType.Element) {
    if(m_annotationReader.Name.ToString()=="jso") {
     // Advancing one node moves onto the element's text, whose Value holds the annotation kind.
     m_annotationReader.Read();
     if(m_annotationReader.Value.ToString().Substring(0,3)=="red") {m_annotationReader.Close();return true;}
    }                
   }
  }
  m_annotationReader.Close();
  return false;
 }
 /// <summary>
 /// Scans the annotation XML and draws every redaction listed under the annot_page whose page
 /// attribute matches the frame, using the most recent pdf_params on that page as the rectangle.
 /// </summary>
 public void renderRedact(System.Drawing.Graphics g,int Height,int Width,int pageNumber,String doc) {
  // Frames are counted from zero, while annot_page numbers start at one, so frame 0 matches
  // page="1".
  pageNumber++;
  String annotationFile=doc;
  String pdfparams="";

  if (!System.IO.File.Exists(annotationFile)) return;
 
  String[] parray;
  System.Xml.XmlTextReader m_annotationReader=new System.Xml.XmlTextReader(annotationFile);
  m_annotationReader.XmlResolver=null;
  String pageString;
  bool renderPage=false;
  while(m_annotationReader.Read()) {
   System.Xml.XmlNodeType nType=m_annotationReader.NodeType;
   if(nType==System.Xml.XmlNodeType.Element) {
    if(m_annotationReader.Name.ToString()=="annot_page") {
     renderPage=false;
     pageString=m_annotationReader.GetAttribute("page");
     if(pageString==pageNumber.ToString() ) {
      renderPage=true;
      annotationFile=annotationFile+"\nPage "+pageString;
     }
    } else {
     // pdf_params must come before its jso element on the page, because the redaction uses the
     // value read last.
     if(renderPage && m_annotationReader.Name.ToString()=="pdf_params") {m_annotationReader.Read(); pdfparams=m_annotationReader.Value.ToString();}
     if(renderPage && m_annotationReader.Name.ToString()=="jso") {
      m_annotationReader.Read();
      if(m_annotationReader.Value.ToString().Substring(0,3)=="red") {
       annotationFile=annotationFile+"\nRedact "+pdfparams;
       // pdf_params holds four space-separated numbers, x1 y1 x2 y2, parsed with the invariant
       // culture so a dot is always the decimal separator, for example "0.1 0.9 0.5 0.8".
       parray=pdfparams.Split(new char[] {' '});
       annotationFile=annotationFile+"\n"+parray[0];
       annotationFile=annotationFile+"\n"+parray[1];
       annotationFile=annotationFile+"\n"+parray[2];
       annotationFile=annotationFile+"\n"+parray[3];
       doRedact(g,Height,Width,Convert.ToSingle(parray[0],System.Globalization.CultureInfo.InvariantCulture),Convert.ToSingle(parray[1],System.Globalization.CultureInfo.InvariantCulture),Convert.ToSingle(parray[2],System.Globalization.CultureInfo.InvariantCulture),Convert.ToSingle(parray[3],System.Globalization.CultureInfo.InvariantCulture));
      }
     }
    }                 
   }
  }
  m_annotationReader.Close();
 } 
 /// <summary>
 /// Returns the first installed encoder whose MIME type matches exactly, or null when none does.
 /// </summary>
 private static ImageCodecInfo GetEncoderInfo(String mimeType) {
  int j;
  ImageCodecInfo[] encoders;
  encoders = ImageCodecInfo.GetImageEncoders();
  for(j = 0; j < encoders.Length; ++j) {
   if(encoders[j].MimeType == mimeType)
    return encoders[j];
  }
  return null;
 }
 /// <summary>
 /// Sets or clears one bit in a 1-bit-per-pixel buffer, with the leftmost pixel in the high bit.
 /// For x 10, y 2 and stride 256 the byte is at 2*256 + 1 = 513 and the mask is 0x80 &gt;&gt; 2 =
 /// 0x20; setting ORs the mask in, clearing ANDs with 0xDF.
 /// </summary>
 protected void SetIndexedPixel(int x, int y, System.Drawing.Imaging.BitmapData bmd, bool pixel) {
  int index = (y * bmd.Stride) + (x >> 3);
  byte p = System.Runtime.InteropServices.Marshal.ReadByte(bmd.Scan0, index);
  byte mask = (byte)(0x80 >> (x & 0x7));
  if (pixel)
    p |= mask;
  else
    p &= (byte)(mask ^ 0xFF);
  System.Runtime.InteropServices.Marshal.WriteByte(bmd.Scan0, index, p);
}
 /// <summary>
 /// Converts a 32-bit bitmap to the 1-bit destination d, setting a bit only for pixels brighter
 /// than 0.5 and leaving all other bits at palette entry 0. Both bitmaps must have at least the
 /// source's size, and the source must use 4 bytes per pixel.
 /// </summary>
 public void reduceTo1Bit(System.Drawing.Bitmap s,System.Drawing.Bitmap d) {
  System.Drawing.Imaging.BitmapData sourceData = s.LockBits(new System.Drawing.Rectangle(0, 0, s.Width, s.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, s.PixelFormat);
  System.Drawing.Imaging.BitmapData destData = d.LockBits(new System.Drawing.Rectangle(0, 0, d.Width, d.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
  for (int y = 0; y < s.Height; y++) {
   for (int x = 0; x < s.Width; x++) {
    // At 4 bytes per pixel, x 3 is at offset y*Stride + 12; the bytes at +2, +1 and +0 are red,
    // green and blue in the blue-first byte order of 32-bit GDI+ bitmaps.
    int index = y * sourceData.Stride + x * 4;
    System.Drawing.Color color = System.Drawing.Color.FromArgb(
         System.Runtime.InteropServices.Marshal.ReadByte(sourceData.Scan0, index + 2),
         System.Runtime.InteropServices.Marshal.ReadByte(sourceData.Scan0, index + 1),
          System.Runtime.InteropServices.Marshal.ReadByte(sourceData.Scan0, index));
         if (color.GetBrightness() > 0.5f) SetIndexedPixel(x, y, destData, true);
   }
  }
  d.UnlockBits(destData);
  s.UnlockBits(sourceData);
 }
 /// <summary>
 /// Burns redactions from the annotation file an into a copy of the TIFF and returns the copy's
 /// path. Each frame is drawn onto a 32-bit bitmap, redacted, reduced back to 1 bit when the source
 /// frame was 1-bit, and written as a page of a multi-frame TIFF.
 /// </summary>
 public String redactTIFFFile(String doc,String an) {
 String tempPath;
 System.IO.FileStream inputStream, outputStream;
  int pages;
  int j=0;
  System.Drawing.Image Frame;
  System.Drawing.Imaging.FrameDimension Dimension;
  System.Drawing.Graphics g;
  System.Drawing.Imaging.ImageCodecInfo tiffInfo;
  System.Drawing.Imaging.Encoder enc ;
  System.Drawing.Imaging.EncoderParameter eparam;
  System.Drawing.Imaging.EncoderParameters encoderParameters, encoderSPT;
  System.Drawing.Imaging.ImageCodecInfo[] info;
  int i;
  System.Drawing.Rectangle recDest;
  System.Drawing.Bitmap ltemp;
  System.Drawing.Bitmap b1;
  System.Drawing.Bitmap b2;
  System.Drawing.Bitmap b3;
  int firstFrame=0;
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }

  // The output name is fixed, so each call overwrites the previous redacted copy in t.tempDir.
  tempPath=t.tempDir+"/redacttemp.tif";
  inputStream = new System.IO.FileStream(doc, System.IO.FileMode.Open, System.IO.FileAccess.Read);
  outputStream = new System.IO.FileStream(tempPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
  Frame=null;
  Frame = System.Drawing.Image.FromStream(inputStream); 
  Dimension = new System.Drawing.Imaging.FrameDimension(Frame.FrameDimensionsList[0]);
  // When a print selection is given (PSX), only the frame numbered by PS is processed.
  if(Request["PSX"]!=null && Request["PSX"].ToString()!="") {
   pages=1;
   firstFrame=int.Parse(Request["PS"]);
   Frame.SelectActiveFrame(Dimension,firstFrame);
  } else {
   pages=Frame.GetFrameCount(Dimension);
   Frame.SelectActiveFrame(Dimension,0);
  }
 
  encoderSPT = new System.Drawing.Imaging.EncoderParameters(1);
  encoderSPT.Param[0]= new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,(long) System.Drawing.Imaging.EncoderValue.MultiFrame);
  info = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
  j=0;
  while (info[j].MimeType!="image/tiff") j++;
  recDest = new System.Drawing.Rectangle(0, 0, Frame.Width, Frame.Height);
  // The frame is copied onto a new bitmap because GDI+ cannot create a Graphics object on an
  // indexed pixel format, and 1-bit frames are indexed.
  ltemp=new System.Drawing.Bitmap(Frame.Width,Frame.Height);
  g=System.Drawing.Graphics.FromImage(ltemp);
  g.DrawImage(Frame, recDest,0,0,Frame.Width,Frame.Height, System.Drawing.GraphicsUnit.Pixel);
  ltemp.SetResolution(Frame.HorizontalResolution,Frame.VerticalResolution);
  renderRedact(g,Frame.Height,Frame.Width,firstFrame,an);
  tiffInfo = GetEncoderInfo("image/tiff");
  enc = System.Drawing.Imaging.Encoder.SaveFlag;
  encoderParameters = new System.Drawing.Imaging.EncoderParameters(2);

  eparam=new System.Drawing.Imaging.EncoderParameter(enc, (long)System.Drawing.Imaging.EncoderValue.MultiFrame);
 
  encoderParameters.Param[0] = eparam;
  // Bilevel frames are saved with CCITT Group 3 compression, all other frames with LZW.
  if (Frame.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
  {
   encoderParameters.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression,(long)System.Drawing.Imaging.EncoderValue.CompressionCCITT3);
  } else {
   encoderParameters.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionLZW);
  }
  b3=new System.Drawing.Bitmap(Frame.Width,Frame.Height,System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
  // 1-bit sources are reduced back to 1 bit with reduceTo1Bit so the redacted output stays
  // bilevel; other formats are saved from the 32-bit copy.
  if (Frame.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
  {
   reduceTo1Bit(ltemp,b3);
   b3.SetResolution(Frame.HorizontalResolution, Frame.VerticalResolution);
   b3.Save(outputStream, tiffInfo, encoderParameters);
  } else {
   ltemp.SetResolution(Frame.HorizontalResolution, Frame.VerticalResolution);
   ltemp.Save(outputStream, tiffInfo, encoderParameters);
  }
 
  // From here on slot 1 carries FrameDimensionPage, so each SaveAdd call appends its bitmap as a
  // new page of the file opened by the first Save.
  encoderParameters.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long) System.Drawing.Imaging.EncoderValue.FrameDimensionPage);
  b1=null;
  b2=null;
  if (pages> 1)
  {
   // Frames after the first are redacted with their own zero-based index so each one picks up its
   // own annot_page entries.
   for (i = 1; i < pages; i++)  {
    Frame.SelectActiveFrame(Dimension, i);
    if (Frame.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
    {
     recDest = new System.Drawing.Rectangle(0, 0, Frame.Width, Frame.Height);
     ltemp = new System.Drawing.Bitmap(Frame.Width, Frame.Height);
     g = System.Drawing.Graphics.FromImage(ltemp);
     g.DrawImage(Frame, recDest, 0, 0, Frame.Width, Frame.Height, System.Drawing.GraphicsUnit.Pixel);
     renderRedact(g, Frame.Height, Frame.Width, i, an);
     b1 = new System.Drawing.Bitmap(Frame.Width, Frame.Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
     reduceTo1Bit(ltemp, b1);
     b1.SetResolution(Frame.HorizontalResolution, Frame.VerticalResolution);
     b3.SaveAdd(b1, encoderParameters);
    } else {
     recDest=new System.Drawing.Rectangle(0,0,Frame.Width,Frame.Height);
     b2=new System.Drawing.Bitmap(Frame.Width,Frame.Height);
     g=System.Drawing.Graphics.FromImage(b2);
     g.DrawImage(Frame,recDest,0,0,Frame.Width,Frame.Height, System.Drawing.GraphicsUnit.Pixel);
     renderRedact(g,Frame.Height,Frame.Width,i,an);
     ltemp.SaveAdd(b2,encoderParameters);
    }
   }
  }
 
  // The Flush save flag finishes the multi-frame file; the output stream is closed only after
  // this.
  eparam=new System.Drawing.Imaging.EncoderParameter(enc, (long)System.Drawing.Imaging.EncoderValue.Flush);
  encoderParameters.Param[0] = eparam;

  if (Frame.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
   b3.SaveAdd(encoderParameters);
  else 
   ltemp.SaveAdd(encoderParameters);

  Frame.Dispose();
  ltemp.Dispose();

  if(b1!=null) b1.Dispose();
  if(b2!=null) b2.Dispose();

  inputStream.Close();
  outputStream.Close();
  return tempPath;
 

 }
 /// <summary>
 /// Produces a PDF from a native-type image or a folder of images. JPEG and GIF files go straight
 /// to createPDFFromFile; anything else is first rebuilt as an LZW multi-page TIFF in t.tempDir.
 /// </summary>
 public void createPDFFromNTI(String doc,String an,String rx) {
  bool multiImage = false;
  String[] fileList=null;
  System.IO.FileStream fsInput;
  System.Drawing.Image Frame=null;
  String validExt = "jpg,jpeg,gif";
  String ext =doc.Substring(doc.LastIndexOf(".")+1);
  if(validExt.IndexOf(ext.ToLower()) >= 0){
   createPDFFromFile(doc, an, rx);
  } else {
   // A folder contributes every file matching *.png.*, with the first match as page one; under the
   // CUSTOM backend the image bytes come from SolraTro.GetStream instead of the opened file.
   if(System.IO.Directory.Exists(doc)){
    multiImage=true;
    fileList=System.IO.Directory.GetFiles(doc,@"*.png.*");
    fsInput=new System.IO.FileStream(fileList[0],System.IO.FileMode.Open,System.IO.FileAccess.Read);
    if(Session["ts_net_backend"]+""=="CUSTOM") {
     Frame=System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(fileList[0]));
    } else {
     Frame=System.Drawing.Image.FromStream(fsInput);
    }
   } else {
    fsInput=new System.IO.FileStream(doc,System.IO.FileMode.Open,System.IO.FileAccess.Read);
    if(Session["ts_net_backend"]+""=="CUSTOM") {
     Frame=System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(doc));
    } else {
     Frame=System.Drawing.Image.FromStream(fsInput);
    }
   }
   String tempPath=t.tempDir+"/temp.tif";
   if(!System.IO.Directory.Exists(t.tempDir)){
    System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
   }

   Encoder enc = Encoder.SaveFlag;
   ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
   int i=0;
   while (info[i].MimeType!="image/tiff") i++;
 
   ImageCodecInfo tiffInfo = GetEncoderInfo("image/tiff");
   EncoderParameters encoderParameters= new EncoderParameters(2);
   EncoderParameter eparam = new EncoderParameter(enc, (long)EncoderValue.MultiFrame);
   encoderParameters.Param[0] = eparam;
   encoderParameters.Param[1] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
   // The first image starts the multi-frame TIFF; the remaining folder images are appended as
   // pages and Flush finishes the file.
   Frame.Save(tempPath,tiffInfo, encoderParameters);
   encoderParameters.Param[0] = new EncoderParameter(enc, (long)EncoderValue.FrameDimensionPage);
   if(multiImage) {
    for(i=1;i<fileList.Length;i++) {
     System.Drawing.Image img=null;
     System.IO.FileStream fsImage=null;
     if(Session["ts_net_backend"]+""=="CUSTOM") {
      img=System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(fileList[i]));
     } else {
      fsImage=new System.IO.FileStream(fileList[i],System.IO.FileMode.Open,System.IO.FileAccess.Read);
      img=System.Drawing.Image.FromStream(fsImage);
     }
     Frame.SaveAdd(img,encoderParameters);
     img.Dispose();
     if(fsImage!=null) fsImage.Close();
    }
   }
   eparam = new EncoderParameter(enc, (long)EncoderValue.Flush);
   encoderParameters.Param[0] = eparam;
   Frame.SaveAdd(encoderParameters);
   Frame.Dispose();
   fsInput.Close();
   // Under the CUSTOM backend, the annotation text is fetched with SolraTro.GetAnnotations and
   // written to temp.xml so the converter gets a local file.
   if(Session["ts_net_backend"]+""=="CUSTOM") {
    String annTmpPath=t.tempDir+"/temp.xml";
    System.IO.FileStream fs=null;
    int step=0;
    try {
     fs=new System.IO.FileStream(annTmpPath,System.IO.FileMode.Create,System.IO.FileAccess.Write);
     step=1;
     // step records how far writing got, so the error message shows which operation failed.
     System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding("windows-1252");
     step=2;
     System.IO.StreamWriter sw=new System.IO.StreamWriter(fs,utf8);
     step=3;
     sw.Write(SolraTro.SolraTro.GetAnnotations(an));
     step=4;
     sw.Close();
     step=5;
     fs.Close();
    } catch(Exception ex) {
     Response.Write("STEP "+step+" : AnFile="+HttpUtility.HtmlEncode(an)+"<BR>"+HttpUtility.HtmlEncode(ex.Message));
     t.writeToTSLog(ex.StackTrace);
     fs.Close();
     Response.End();
    }
    createPDFFromFile(tempPath,annTmpPath,rx);
   } else {
    createPDFFromFile(tempPath,an,rx);  
   }
   // Ends the response after delivery so Page_Load goes no further.
   Response.End();
  }
 }
 /// <summary>
 /// Builds a PDF from a plain-text file line by line and sends it inline. A line equal to
 /// ts_gen_pagesep starts a new page, and reading stops at end of file or at a line equal to
 /// ts_gen_fileend.
 /// </summary>
 public void renderTextPDF(String doc) {
  Response.Write("Gen text");
 

  System.IO.MemoryStream m = new System.IO.MemoryStream();
  iTextSharp.text.Document document =  new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
  // Page size is A4 unless the setting is LETTER; the font is Courier unless it is TIMES_ROMAN or
  // HELVETICA.
  if (ts_gen_pagesize == "LETTER") {
   document.Close(); 
   document =  new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);
  }
  iTextSharp.text.pdf.PdfWriter writer;
  writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, m);
  iTextSharp.text.Font ffont = new iTextSharp.text.Font(iTextSharp.text.Font.COURIER, ts_gen_fontsize);
  if (ts_gen_font == "TIMES_ROMAN")  {
   ffont = new iTextSharp.text.Font(iTextSharp.text.Font.TIMES_ROMAN, ts_gen_fontsize);
  }
  if (ts_gen_font == "HELVETICA")  {
   ffont = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, ts_gen_fontsize);
  }

  document.Open();
  // Keeps the MemoryStream open after document.Close so its bytes can still be sent.
  writer.CloseStream = false;
  System.IO.StreamReader sr= System.IO.File.OpenText(doc);
  String s;
  while ((s = sr.ReadLine()) != null && s != ts_gen_fileend) {
   if(s == ts_gen_pagesep) {
     document.NewPage();
   } else {
     document.Add(new iTextSharp.text.Paragraph(s, ffont));
   }
   
  }
  sr.Close();
  document.Close();

  Response.Clear();
  Response.AppendHeader("Content-Disposition", "filename=test.pdf");
  Response.ContentType = "application/pdf";
  // GetBuffer can return more bytes than were written, so only m.Length bytes are sent.
  Response.OutputStream.Write(m.GetBuffer(), 0, (int)m.Length);
  Response.OutputStream.Flush();

  Response.End();

 }
 public void stamp(string src, string dest,float x, float y) {
  iTextSharp.text.pdf.PdfReader objReader = new iTextSharp.text.pdf.PdfReader(src);
  iTextSharp.text.pdf.PdfStamper objStamper = new iTextSharp.text.pdf.PdfStamper(objReader, new System.IO.FileStream(dest, System.IO.FileMode.Create));
  for (int i = 1; i <= objReader.NumberOfPages; i++) {
   iTextSharp.text.pdf.PdfContentByte objPDFContent = objStamper.GetOverContent(i);
   iTextSharp.text.pdf.ColumnText.ShowTextAligned(objPDFContent, iTextSharp.text.Element.ALIGN_LEFT, new iTextSharp.text.Phrase("Northbeam Evaluation", iTextSharp.text.FontFactory.GetFont("Courier", 30)), 20, 20, 0);
  }
  objStamper.Close();
  objReader.Close();
 }

 /// <summary>
 /// Converts a local TIFF (or a folder of TIFF pages) to PDF and streams it. Exit codes from
 /// ConvertTiffToPDF: 0 means success, 2 means the conversion was refused by security settings, and
 /// anything else is an error. Temp files are removed afterwards and the response is ended.
 /// </summary>
 public void createPDFFromFile(String doc,String an,String rx) {
   if (UseTiffPilot) {
      createPDFFromFileold(doc,an,rx);
      return;
   }
   // Text files are rendered directly by renderTextPDF instead of the TIFF converter.
   if (System.IO.Path.GetExtension(doc) == ".txt") {
    renderTextPDF(doc);
    Response.End();
   }
   
   // With SPDF=1 and AR=1, doc is sent back unchanged as a save.pdf attachment.
   if (Request["SPDF"] == "1") {
      if (Request["AR"] == "1") {
         Response.ContentType = "application/pdf";
         Response.AddHeader("content-disposition", "attachment;filename=save.pdf");
         Response.WriteFile(doc);
         Response.End();
         return;
      }
   }
      
      
   // Parameters are read here, before cropping, redaction and CheckPDF use them.
   GetParameters();

   // Cropping replaces doc with the cropped file in tempPath, so later steps, including redaction,
   // work on the selection.
   if(printEndX>0) {
    doc=CropTiffImage(doc);
   }
   // Redaction runs only when ts_secure_redaction is true, in any case, and the annotation file
   // contains at least one redaction.
   if(HttpContext.Current.Session["ts_secure_redaction"].ToString().ToLower()=="true" && checkRedact(an)) {
    doc=this.redactTIFFFile(doc,an);
   }
   tiffFileName=doc;
   
   // Unless rx is 1, the root of the annotation path is swapped for alt_annotation_location, so
   // C:\ann\a.xml with location D:\mirror\ becomes D:\mirror\ann\a.xml.
   if(rx!="1") {
    if(Request["AN"]!=null && Request["AN"].ToString()!="") {
     if(Session["alt_annotation_location"].ToString()!="") {
      String annotationFile;
      annotationFile=an;
      if(annotationFile!="") 
       annotationFile=annotationFile.Replace(System.IO.Path.GetPathRoot(annotationFile).ToString(),Session["alt_annotation_location"].ToString());
      an=annotationFile;
     }
    }
   }  
   StampFile =Server.MapPath("~/stamps/stamps.txt");
   
    // Only the file-name part of pdfFileName is kept and it is placed in the per-request folder.
    pdfFileName=System.IO.Path.Combine(tempPath, System.IO.Path.GetFileName(pdfFileName));
    String[] args;
    // The -m option and the annotation path are added only when an annotation path is present.
    if(String.IsNullOrEmpty(an)) {
     args =new String[] {"-z", "-h","-o",pdfFileName,tiffFileName}; 
    } else {
     args =new String[] {"-m", an,"-z", "-h","-o",pdfFileName,tiffFileName}; 
    }
    bool tiffPilotTiffCheck = false;
    if (check_tiff_files.ToLower() == "true") {
      tiffPilotTiffCheck=true;
    }
    int retValue = Welsavex.Tiffserver.Program.ConvertTiffToPDF(args,false,System.IO.Path.GetDirectoryName(pdfFileName),tiffPilotTiffCheck);
    if(retValue==0) {
    
    // CheckPDF rewrites the PDF before the stamp and trial steps modify it further.
    CheckPDF();
    
    if(StampName.Length>0) {
     Welsavex.Tiffserver.StampPDF.StampPDFFiles(StampName,pdfFileName,StampFile,this.StampValue);
    }
    // If t.ValidateLicense returns false, the PDF is passed to CheckTrial before delivery.
    if (!t.ValidateLicense()) {
     Welsavex.Tiffserver.StampPDF.CheckTrial(pdfFileName);
    }
   
    using (System.IO.FileStream rfs=new System.IO.FileStream(pdfFileName,System.IO.FileMode.Open)) {
    try	{
     long attachmentSize=rfs.Length;
     const int CHUNK_READ_SIZE=10000;
     int bytesRead=0;
     byte[] bytesToReturn=new byte[CHUNK_READ_SIZE];
     Response.ContentType="application/pdf";
     if(Request["SPDF"]=="1") 
      Response.AddHeader("content-disposition","attachment;filename=save.pdf");
     else
      Response.AddHeader("content-disposition","inline;filename=save.pdf");

     // The file goes out in 10000-byte reads, each flushed; a 25000-byte PDF is sent as 10000,
     // 10000 and 5000 bytes. If the client disconnects, attachmentSize becomes -1 and the loop
     // stops.
     while(attachmentSize>0) {
      if(Response.IsClientConnected) {
       bytesRead=rfs.Read(bytesToReturn,0,CHUNK_READ_SIZE);
       Response.OutputStream.Write(bytesToReturn,0,bytesRead);
       Response.Flush();
       bytesToReturn=new byte[CHUNK_READ_SIZE];
       attachmentSize-=bytesRead;
      } else {
       attachmentSize=-1;
      }
     }
    } catch (Exception ex) {
       Response.Write(String.Format("Error occured while downloading PDF.{0}{1}",Environment.NewLine,ex.Message));
    t.writeToTSLog(String.Format("Unable to deliver the generated file {0}{1}{2}.{3}This could be because the file is too large. Try save the tiff as pdf file then print it." , new Object[] { ex.Message,Environment.NewLine, ex.StackTrace ,Environment.NewLine}));
  }
    }
    } else if(retValue==2) {
    // Code 2: for print or save requests the reply is a script alert, and for plain views it is
    // plain text.
    if(printOnOpen || Request["SPDF"] == "1") {
     Response.ClearContent();
     Response.Write("<script language=javascript>alert('The Printing Process was aborted due to custum security settings.');</script>");
    } else  if(Request["SPDF"] == "1") {
     Response.ClearContent();
     Response.Write("<script language=javascript>alert('PDF Conversion was aborted due to custum security settings.');</script>");
    } else {
    Response.ClearContent();
    Response.Write("PDF Conversion was aborted due to custum security settings.");
    }
    } else {
    // Any other code is reported as a conversion error, again as an alert for print and save
    // requests.
    if(printOnOpen) {
     Response.ClearContent();
     Response.Write("<script language=javascript>alert('Error printing TIFF Image.');</script>");
    } else if(Request["SPDF"] == "1") {
     Response.ClearContent();
    Response.Write("<script language=javascript>alert('Error in TIFF to PDF Conversion.');</script>");
    } else {
    Response.ClearContent();
    Response.Write("Error in TIFF to PDF Conversion.");
    }
  }
  // Cleanup removes the PDF, the cropped file when cropping ran, and both temp folders; any
  // failure here is only logged.
  try {
    if (System.IO.File.Exists(pdfFileName)) {
        System.IO.File.Delete(pdfFileName);
    }
    if(printEndX>0) {
      if (System.IO.File.Exists(doc)) {
          System.IO.File.Delete(doc);
      }
    }
    if(System.IO.Directory.Exists(tempPath)){
     EmptyDirectory(tempPath);
     System.IO.Directory.Delete(tempPath);
    }

    if (System.IO.Directory.Exists(t.tempDir)) {
      EmptyDirectory(t.tempDir);
      System.IO.Directory.Delete(t.tempDir);
    }
  } catch (Exception deletepdfEx){
      t.writeToTSLog(String.Format("Unable to delete temp pdf file {0},{1}{2}{3}" , new Object[] { pdfFileName,deletepdfEx.Message,Environment.NewLine, deletepdfEx.StackTrace}));
  }
     Response.End();
 }
 /// <summary>
 /// Deletes every file and, recursively, every subfolder of inputDir, skipping items that fail; the
 /// folder itself stays, so callers delete it afterwards.
 /// </summary>
 public void EmptyDirectory(String inputDir) {
  System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(inputDir);

  foreach (System.IO.FileInfo fi in dirInfo.GetFiles()) {
   try {
    fi.Delete();
   } catch (Exception) {
   }
  } 
  foreach (System.IO.DirectoryInfo di in dirInfo.GetDirectories()) {
      try{
          di.Delete(true);
      }catch (Exception) {}
  }
 }
 /// <summary>
 /// Crops the frame selected by pageNumber to the percentage rectangle and saves it as
 /// printselection.tiff in tempPath, returning that path, or null on any error. For a 2000x3000
 /// image with PSX 10, PEX 60, PSY 20 and PEY 50, the rectangle is (200, 600) with size 1000 by
 /// 900.
 /// </summary>
 public String CropTiffImage(String tiffFileName) {
  
  try {
   System.Drawing.Bitmap bmp=(System.Drawing.Bitmap)System.Drawing.Image.FromFile(tiffFileName);
   int totalWidth=bmp.Width;
   int totalHeight=bmp.Height;
   double sx=(double)totalWidth*((double)printStartX/100);
   double ex=(double)totalWidth*((double)printEndX/100);
   double sy=(double)totalHeight*((double)printStartY/100);
   double ey=(double)totalHeight*((double)printEndY/100);
   double cropwidth=ex-sx;
   double cropheight=ey-sy;
   // An end beyond the image is pulled in to 5 pixels short of the edge: with height 3000, PSY 20
   // and PEY 105, the height 2550 becomes 3000 - 5 - 600 = 2395.
   if(cropheight+sy>totalHeight) {
    cropheight=totalHeight-5-sy;
   }
   if(cropwidth+sx>totalWidth) {
    cropwidth=totalWidth-5-sx;
   }
   System.Drawing.Rectangle cropRect=new System.Drawing.Rectangle((int)sx,(int)sy,(int)cropwidth,(int)cropheight);

   String temporaryPath=System.IO.Path.Combine(tempPath,"printselection.tiff");
   if(!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(temporaryPath)))
    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(temporaryPath));

   System.Guid objGuid = bmp.FrameDimensionsList[0];
   System.Drawing.Imaging.FrameDimension objDimension = new System.Drawing.Imaging.FrameDimension(objGuid);
   bmp.SelectActiveFrame(objDimension, pageNumber);
   System.Drawing.Bitmap target=bmp.Clone(cropRect,bmp.PixelFormat);

   target.Save(temporaryPath,ImageFormat.Tiff);
    
   //now dispose the images
   target.Dispose();
   bmp.Dispose();

   return temporaryPath;
  } catch(Exception) {
   return null;
  }
 }
 /// <summary>
 /// Hands conversion to the external tiffpilot.exe by building its URL from the current request.
 /// Redaction and the text case are handled here first, and the query values are forwarded before
 /// deliverPDF sends or redirects to the result.
 /// </summary>
 public void createPDFFromFileold(String doc,String an,String rx) {
  System.IO.FileInfo fi=new System.IO.FileInfo(doc);
  String ext=fi.Extension.ToString().ToLower();
  if(ext == ".txt") {
    renderTextPDF(doc);
    Response.End();
  }
  if(HttpContext.Current.Session["ts_secure_redaction"].ToString().ToLower()=="true" && checkRedact(an)) {
    doc=this.redactTIFFFile(doc,an);
  }
  String retURL="";
  String sserver="";
  // The base is the request URL up to the slash before tssppdf.aspx, or before tiffpilot.aspx when
  // the page is reached under that name; the -1 drops that slash.
  if(Request.Url.ToString().IndexOf("tssppdf.aspx")>=0)
   sserver=Request.Url.ToString().Substring(0,Request.Url.ToString().IndexOf("tssppdf.aspx")-1);
  else
   sserver=Request.Url.ToString().Substring(0,Request.Url.ToString().IndexOf("tiffpilot.aspx")-1);

  retURL=sserver+ "/tiffpilot.exe?FN="+ doc+"&PD=1";
  if(Request["SS"]!=null && Request["SS"].ToString()!="")
   retURL=retURL+"&SS="+Request["SS"].ToString();
  if(Request["SN"]!=null && Request["SN"].ToString()!="")
   retURL=retURL+"&SN="+Request["SN"].ToString();
  if(Request["SV"]!=null && Request["SV"].ToString()!="")
   retURL=retURL+"&SV="+Request["SV"].ToString();
  if(Request["PSX"]!=null && Request["PSX"].ToString()!="")
   retURL=retURL+"&PSX="+Request["PSX"].ToString();
  if(Request["PSY"]!=null && Request["PSY"].ToString()!="")
   retURL=retURL+"&PSY="+Request["PSY"].ToString();
  if(Request["PEX"]!=null && Request["PEX"].ToString()!="")
   retURL=retURL+"&PEX="+Request["PEX"].ToString();
  if(Request["PEY"]!=null && Request["PEY"].ToString()!="")
   retURL=retURL+"&PEY="+Request["PEY"].ToString();

  
  // AN is forwarded only when rx is not 1, with the same root replacement by
  // alt_annotation_location used in createPDFFromFile.
  if(rx!="1") {
  if(Request["AN"]!=null && Request["AN"].ToString()!="")
  {
  
   if(Session["alt_annotation_location"].ToString()!="") {
  
    String annotationFile;
    annotationFile=an;
    if(annotationFile!="") 
    annotationFile=annotationFile.Replace(System.IO.Path.GetPathRoot(annotationFile).ToString(),Session["alt_annotation_location"].ToString());
    retURL=retURL+"&AN="+annotationFile;
   }
   else {
    retURL=retURL+"&AN="+an;
   }
  }
  }  
  if(Request["PN"]!=null && Request["PN"].ToString()!="")
   retURL=retURL+"&PN="+Request["PN"].ToString();
  if(Request["PS"]!=null && Request["PS"].ToString()!="") {
   if(Request["PSX"]!=null && Request["PSX"].ToString()!="")
    retURL=retURL+"&PS="+Request["PS"].ToString();
   else
    retURL=retURL+"&PS="+Request["PS"].ToString();
  }
  deliverPDF(retURL);
  Response.End();
 }
 
 /// <summary>
 /// Post-processes the generated PDF in place: it sets a print or email open action and draws the
 /// header text band on each page. Any exception is swallowed, so the PDF is delivered as the
 /// converter produced it.
 /// </summary>
 private void CheckPDF() {
  try {
   String JavaScript = String.Empty;
   org.apache.pdfbox.pdmodel.PDDocument document = org.apache.pdfbox.pdmodel.PDDocument.load(pdfFileName);
   // The print script runs only in viewers that report viewerType and a version of 5.0 or later;
   // it opens the print dialog with shrink-to-fit.
   if (printOnOpen) {
    org.apache.pdfbox.pdmodel.interactive.action.type.PDActionJavaScript action = new org.apache.pdfbox.pdmodel.interactive.action.type.PDActionJavaScript(" if(typeof(app.viewerType)=='undefined' || app.viewerVersion<5.0) {  } else {this.print({bUI: true, bShrinkToFit:true});} ");
    document.getDocumentCatalog().setOpenAction(action);
   } else if(emailOnOpen) {
    // The email action runs only when the document's path contains tssppdf.aspx, which means it
    // fires when the PDF is viewed straight from this page.
    org.apache.pdfbox.pdmodel.interactive.action.type.PDActionJavaScript action = new org.apache.pdfbox.pdmodel.interactive.action.type.PDActionJavaScript( " if(typeof(app.viewerType)=='undefined' || app.viewerVersion<5.0) {  } else {if(this.path.indexOf('tssppdf.aspx')>=0)this.mailDoc( {bShrinkToFit: true});} ");
    document.getDocumentCatalog().setOpenAction(action);
   }
   
   // In the header text, %p becomes the one-based page number and %n the page count, so Page %p of
   // %n on the second of five pages reads Page 2 of 5.
   if (!String.IsNullOrEmpty(annotationString)) {
    java.util.List kids = new java.util.ArrayList();
    document.getDocumentCatalog().getPages().getAllKids(kids);
    int numberOfPages = document.getNumberOfPages();
    for (int p = 0; p < kids.size(); p++) {
     JavaScript = annotationString.Replace("%p", (p + 1).ToString());
     JavaScript = JavaScript.Replace("%n",numberOfPages.ToString());
     org.apache.pdfbox.pdmodel.PDPage page = (org.apache.pdfbox.pdmodel.PDPage)kids.get(p);
     String annotatePath = CreateTopAnnotation((float)page.getMediaBox().getWidth(),JavaScript);
     org.apache.pdfbox.pdmodel.graphics.xobject.PDXObjectImage ximage = new org.apache.pdfbox.pdmodel.graphics.xobject.PDPixelMap(document, javax.imageio.ImageIO.read(new java.io.File(annotatePath)));
     
     // The content stream is opened with append and compress set, so the band is drawn over the
     // existing page content.
     org.apache.pdfbox.pdmodel.edit.PDPageContentStream contentStream = new org.apache.pdfbox.pdmodel.edit.PDPageContentStream(document, page, true, true);
     // PDF y runs up from the bottom, so a page 792 units tall with the default annotationHeight
     // of 13 gets the band at y 779, along the top edge.
     contentStream.drawImage(ximage, 0, page.getMediaBox().getHeight() - annotationHeight);
     contentStream.close();
    }
   }
   // The document is saved under the same name, so later steps and delivery see the modified file.
   document.save(pdfFileName);
   document.close();
  } catch(Exception) {
  
  }
 }

 /// <summary>
 /// Draws sImageText in white bold Arial, sized in pixels by annotationFontSize, on a black band
 /// width by annotationHeight pixels, and saves it as printselection.png in tempPath. Each call
 /// overwrites that file, so CheckPDF reads it before the next page.
 /// </summary>
 public String CreateTopAnnotation(float width,String sImageText) {
  String FilePath=System.IO.Path.Combine(tempPath, "printselection.png");
  System.Drawing.Bitmap outputImage = new System.Drawing.Bitmap((int)width, annotationHeight);
  System.Drawing.Font New_Font = null;
  string FontFamily=string.Empty;
  if (annotationFont == 1) {
   FontFamily = "HELVETICA";
  } else if (annotationFont == 2){
   FontFamily = "COURIER";
  } else if (annotationFont == 3){
   FontFamily = "TIMES-ROMAN";
  } else {
   FontFamily = "HELVETICA";
  }
  New_Font = new System.Drawing.Font("Arial", (float)annotationFontSize, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);

  System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(outputImage);
  g = System.Drawing.Graphics.FromImage(outputImage);
  
  System.Drawing.SizeF stringSize = g.MeasureString(sImageText, New_Font);

  g.Clear(System.Drawing.Color.Black);
  g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
  g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

  // Justification 1 draws at the left edge, 2 centres the text (width 612 and text width 100 give
  // x 256), and 3 aligns it right; any other value leaves the band empty black.
  if (annotationJustification == 1) {
   g.DrawString(sImageText, New_Font, new System.Drawing.SolidBrush(System.Drawing.Color.White), 0f, 0);
  } else if (annotationJustification == 2){
   g.DrawString(sImageText, New_Font, new System.Drawing.SolidBrush(System.Drawing.Color.White), (width/2)-(stringSize.Width/2), 0);
  } else if (annotationJustification == 3) {
   g.DrawString(sImageText, New_Font, new System.Drawing.SolidBrush(System.Drawing.Color.White), width-(stringSize.Width), 0);
  }
  g.Flush();
  outputImage.Save(FilePath, ImageFormat.Png);
   
  outputImage.Dispose();
  return FilePath;
 }

 
 /// <summary>
 /// With SPDF=1 the PDF is sent as an attachment, either by writing FN directly (AR=1) or by
 /// downloading URL into memory and writing those bytes; otherwise the browser is redirected to
 /// URL.
 /// </summary>
 public void deliverPDF(String URL) {
  if(Request["SPDF"]=="1") {
      Response.ContentType="application/pdf";
      Response.AddHeader("content-disposition","attachment;filename=save.pdf");
      if(Request["AR"]=="1") {
         Response.WriteFile(Request["FN"]);
      } else {
      System.Net.WebClient client=new System.Net.WebClient();
      System.IO.Stream stream=client.OpenRead(URL);
      try {
      byte[] buffer=ReadFully(stream);
      Response.BinaryWrite(buffer);
      } catch (Exception) {
      Response.Write("Error occured while downloading PDF");
      } 
      }
   } else {
    Response.Redirect(URL);
   }
 }
 /// <summary>
 /// Writes the first column of the first row returned by Query1 to temp.tif in t.tempDir, writes
 /// the annotation text from Query2, if any, to temp.xml, and converts both through
 /// createPDFFromFile.
 /// </summary>
 public void createPDFFromDB(String CString,String Query1,String Query2) {
  
  String tempPath=t.tempDir+"/temp.tif";
  String annxmlPath=t.tempDir+"/temp.xml";
    
  SqlConnection myConnection = new SqlConnection(CString);
  SqlCommand myCommand = new SqlCommand(Query1,myConnection);
  myCommand.Parameters.AddWithValue("@FN", Request["FN"]+"");
  myConnection.Open();
  try {
  SqlDataReader myReader = myCommand.ExecuteReader();
  myReader.Read();

  System.IO.FileStream fs;
  System.IO.BinaryWriter bw;
  
  int bufferSize =100000;
  byte[] outBytes = new byte [bufferSize]; 
  long retval;
  long startIndex = 0;
 
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }

  fs=new System.IO.FileStream(tempPath,System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.Write);
  bw=new System.IO.BinaryWriter(fs);
  
  startIndex=0;

  // The blob is copied in 100000-byte slices until a read comes back short; a 250000-byte value
  // gives two full slices and a final 50000, and an exact multiple ends with a read of 0.
  retval = myReader.GetBytes(0,startIndex, outBytes, 0, bufferSize);
  while(retval == bufferSize) {
   bw.Write(outBytes);
   bw.Flush();
   startIndex += bufferSize;
   retval = myReader.GetBytes(0, startIndex, outBytes, 0, bufferSize);
  }
  
  bw.Write(outBytes,0,(int)retval);
  bw.Flush();
  bw.Close();
  fs.Close();

  myReader.Close();

  // The annotation file is written only when a row exists and its value is not NULL.
  if(Query2!="") {
   myCommand = new SqlCommand(Query2,myConnection);
   myCommand.Parameters.AddWithValue("@FN", Request["FN"]+"");
   myReader = myCommand.ExecuteReader();
   if(myReader.Read()) {
    if(!myReader.IsDBNull(0)) {
     System.IO.StreamWriter sw=new System.IO.StreamWriter(annxmlPath);
     sw.Write(myReader.GetString(0));
     sw.Close();
    }
   }
   myReader.Close();
  }
  } finally {
   // createPDFFromFile ends the response, so the connection is closed before it.
   myConnection.Close();
  }
  createPDFFromFile(tempPath,annxmlPath,"");
     
  try {
    if (System.IO.File.Exists(tempPath)) {
        System.IO.File.Delete(tempPath);
    }
  } catch (Exception) {}
 }
  
 /// <summary>
 /// Copies the TIFF bytes from SolraTro.GetStream into temp.tif and the annotations from
 /// SolraTro.GetAnnotations into temp.xml, then converts them with createPDFFromFile.
 /// </summary>
 public void createPDFFromCustomStream(String TIFFFile,String AnFile,String rx) {
  
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }
  
  String tempPath=t.tempDir+"/temp.tif";
  String annxmlPath=t.tempDir+"/temp.xml";
  
  int bufferSize =100000;
  byte[] outBytes = new byte [bufferSize];
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }
  
  System.IO.FileStream fs=new System.IO.FileStream(tempPath,System.IO.FileMode.Create,System.IO.FileAccess.Write);
  System.IO.MemoryStream ms=SolraTro.SolraTro.GetStream(TIFFFile);
  // GetBuffer can be longer than the data, so only ms.Length bytes are written.
  int outLength=(int)ms.Length;
  byte[] outData=new byte[outLength];
  outData=ms.GetBuffer();
  fs.Write(outData,0,outLength);
  ms.Close();
  fs.Close();

  System.IO.FileStream fsAnn=null;
  int step=0;
  try {
   fsAnn=new System.IO.FileStream(annxmlPath,System.IO.FileMode.Create,System.IO.FileAccess.Write);
   step=1;
   System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding("windows-1252");
   step=2;
   System.IO.StreamWriter sw=new System.IO.StreamWriter(fsAnn,utf8);
   step=3;
   sw.Write(SolraTro.SolraTro.GetAnnotations(AnFile));
   step=4;
   sw.Close();
   step=5;
   fsAnn.Close();
  } catch(Exception ex) {
   Response.Write("STEP "+step+" : AnFile="+HttpUtility.HtmlEncode(AnFile)+"<BR>"+HttpUtility.HtmlEncode(ex.Message));
   t.writeToTSLog(ex.StackTrace);
   fsAnn.Close();
   Response.End();
  }
  createPDFFromFile(tempPath,annxmlPath,rx);
  try {
    if (System.IO.File.Exists(tempPath)) {
        System.IO.File.Delete(tempPath);
    }
  } catch (Exception) {}
 }
 
#region Web Form Designer generated code
 /// <summary>
 /// InitializeComponent is empty, so this only forwards to the base Page initialisation.
 /// </summary>
 override protected void OnInit(EventArgs e) {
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
  #endregion

 /// <summary>
 /// Downloads URL with the process's default credentials into memory in 1 KB reads, writes it to
 /// temp.tif in t.tempDir and converts it with no annotation file.
 /// </summary>
 public void createPDFFromURL(String URL) {
  
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }
  
  String tempPath=t.tempDir+"/temp.tif";
  
  int bufferSize =100000;
  byte[] outBytes = new byte [bufferSize];
  if(!System.IO.Directory.Exists(t.tempDir)){
   System.IO.DirectoryInfo di=System.IO.Directory.CreateDirectory(t.tempDir);
  }
  System.Net.HttpWebRequest req=(System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
  req.Credentials = System.Net.CredentialCache.DefaultCredentials;
  System.Net.HttpWebResponse webResponse=(System.Net.HttpWebResponse) req.GetResponse();
  System.IO.Stream downloadStream=webResponse.GetResponseStream();
  System.IO.MemoryStream downloadStreamMem=new System.IO.MemoryStream();
  byte[] outChunk=new byte[1024];
  int numberOfWrites=0;
  try {
   int readCount=downloadStream.Read(outChunk, 0, outChunk.Length);
   while (readCount > 0 ) {
    downloadStreamMem.Write(outChunk, 0 ,readCount);
    numberOfWrites++;
    readCount=downloadStream.Read(outChunk,0,outChunk.Length);
   }
  } finally {
   downloadStream.Close();
   webResponse.Close();
  }
  // ToArray returns exactly Length bytes, so outLength matches the data written to the file.
  int outLength=(int)downloadStreamMem.Length;
  byte[] outData=new byte[outLength];
  outData=downloadStreamMem.ToArray();
  System.IO.FileStream fs=new System.IO.FileStream(tempPath,System.IO.FileMode.Create,System.IO.FileAccess.Write);
  fs.Write(outData,0,outLength);
  webResponse.Close();
  fs.Close();
  createPDFFromFile(tempPath,"","");
 

 }

}
