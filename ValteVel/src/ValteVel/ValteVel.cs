/*
 * Renders pages of TIFF images, and other images GDI+ can read, as web responses. Page-count
 * queries get a short "afPageCount=N;..." text, page-info queries get XML, and page renders get a
 * PNG scaled to a requested size, optionally rotated, inverted, stamped with text from a
 * stamps.txt file and marked with a trial stamp when the license check fails. Images come from a
 * URL, from SolraTro when the session's ts_net_backend is CUSTOM, from a database query or from
 * the local file system, and are decoded by GDI+ or LibTiff, each falling back to the other. The
 * steps share instance state: the caller sets the public request fields (pageNumber, imageWidth,
 * imageRotation and so on), afReadStampFile fills afStamps and stampCount, the loaders put the
 * decoded page in b, and renderImage reads all of these and sets imageFactor before any stamps are
 * drawn. Errors go to writeToTSLog and, on several paths, to renderMessage, which answers with a
 * GIF and ends the response.
 */
using System;
using System.Data;
using System.Drawing.Drawing2D;
using SqlConnection = MySqlConnector.MySqlConnection;
using SqlCommand = MySqlConnector.MySqlCommand;
using SqlDataReader = MySqlConnector.MySqlDataReader;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Globalization;

using BitMiracle.LibTiff.Classic;

using SolraTro;


/// <summary>
/// ValteVel - Asp.Net class to handle TIFF file rendering.
/// </summary>

namespace ValteVel
{
	public class ValteVel
	{
		public static bool is64bit = false;
		/// <summary>
		/// Frame dimension taken from the first entry of b's FrameDimensionsList; SelectActiveFrame
		/// uses it to pick a page of a multipage image.
		/// </summary>
		public System.Drawing.Imaging.FrameDimension fd;


		/// <summary>
		/// Written into the licenseCheck text by ValidateLicense.
		/// </summary>
		string tsVersion = "4.0.070416";
		public string appLocation = "";
		public string fileName = "";
		/// <summary>
		/// One-based page number as text; the loaders subtract 1 to get the frame or directory
		/// index, and renderStamp falls back to it when logicalPageNumber is empty.
		/// </summary>
		public string pageNumber = "1";
		/// <summary>
		/// Page number that stamp page ranges are tested against and that replaces %p in stamp
		/// text.
		/// </summary>
		public string logicalPageNumber = "1";
		/// <summary>
		/// Requested output width as text; it is parsed as a decimal and truncated, and an empty or
		/// unparsable value becomes 0, which tells renderImage to derive the width.
		/// </summary>
		public string imageWidth = "";
		public string imageHeight = "";
		/// <summary>
		/// Only "90", "180" and "270" change the output; any other value draws the page unrotated.
		/// </summary>
		public string imageRotation = "";
		/// <summary>
		/// "1" inverts the colours of the finished output, stamps included.
		/// </summary>
		public string imageInvert = "";
		/// <summary>
		/// Besides stamps named "STAMP", only stamps whose afsName equals this value are kept by
		/// afReadStampFile.
		/// </summary>
		public string stampName = "";
		/// <summary>
		/// Replaces every %s in a stamp's text.
		/// </summary>
		public string stampValue = "";

		/// <summary>
		/// The currently decoded page, shared between the loaders, renderSS, renderPC and
		/// renderImage; each loader replaces it and disposes it when done.
		/// </summary>
		public Image b = null;
        /// <summary>
        /// When true, renderImage first round-trips b through an in-memory TIFF before scaling it.
        /// </summary>
        bool isGDI = false;
        bool isLibtiff = false;
		/// <summary>
		/// Number of completed, kept stamps in afStamps; it is also the index where the next parsed
		/// stamp is written.
		/// </summary>
		public int stampCount = 0;
		/// <summary>
		/// Output width divided by source width, times 2; renderStamp multiplies font sizes by it
		/// so stamps scale with the rendered page.
		/// </summary>
		public float imageFactor = 0;
		/// <summary>
		/// HTML text (lines joined with &lt;BR&gt;) that ValidateLicense fills with install details
		/// and the license outcome.
		/// </summary>
		public string licenseCheck = "Not Checked";
		public bool isLicensed = false;

		public string appDir = "";
		public string tempDir = "";

		/// <summary>
		/// Resolution used for either axis when the image reports a resolution of 0, so the
		/// aspect-ratio maths never divides by zero.
		/// </summary>
		public int defaultRes = 200;

		/// <summary>
		/// One stamp definition read from stamps.txt; each key in the file has the same name as the
		/// field it sets.
		/// </summary>
		public class afStamp
		{
			public string afsName;
			public int afsStartPage;
			public int afsEndPage;
			public int afsPageIncrement;
			public string afsFont;
			public int afsFontSize;
			public int afsTextMode;
			public int afsWeight;
			public string afsText;
			public string afsVpos;
			public string afsHpos;
			public string afsDiag;
			public int afsVmargin;
			public int afsHmargin;
			

			/// <summary>
			/// Defaults apply to any key a stamp block leaves out; an end page of 0 and an
			/// increment of 0 turn those page checks off in renderStamp, and text mode 2 draws
			/// filled text rather than an outline.
			/// </summary>
			public afStamp()
			{
				afsName="";
				afsStartPage=1;
				afsEndPage=0;
				afsPageIncrement=0;
				afsFont="";
				afsFontSize=0;
				afsTextMode=2;
				afsWeight=1;
				afsText="";
				afsVpos="TOP";
				afsHpos="LEFT";
				afsDiag="NONE";
				afsVmargin=0;
				afsHmargin=0;
			}
		}

		/// <summary>
		/// Holds afStamp objects; only the first stampCount entries are completed blocks, and any
		/// entry past them is the block still being parsed.
		/// </summary>
		public ArrayList afStamps = new ArrayList();

		/// <summary>
		/// Runs the license check first, then finds the application folder by cutting the
		/// assembly's local path at "/bin/"; appDir is still empty while ValidateLicense runs, so a
		/// log entry written from its catch goes to "/logs/tslog.txt" unless the session names a
		/// log file.
		/// </summary>
		public ValteVel()
		{
			// ServicePointManager.CertificatePolicy is static, so this policy applies to every web
			// request in the process, including the URL loads here.
			System.Net.ServicePointManager.CertificatePolicy = new TestingCertificatePolicy();
			//Check whether license has been installed...
			
			isLicensed = ValidateLicense();
			string appPath =	Assembly.GetAssembly(this.GetType()).CodeBase.ToString();

			appDir = new Uri(appPath).LocalPath;
			// If the path has no "/bin/" segment, IndexOf returns -1, Substring throws and the
			// constructor fails.
			appDir = appDir.Substring(0,appDir.IndexOf("/bin/"));
			// The GUID gives each instance its own temp folder name.
			tempDir = appDir + "/temp/" + System.Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Whether a file or folder named in a request lies inside the document folder of the
		/// settings (ts_doc_folder), once "." and ".." are resolved.
		/// </summary>
		public static bool isInDocFolder(string file)
		{
			// Appending "" turns a null session value into an empty string. The trailing separator
			// keeps a sibling folder from matching, e.g. folder C:\docs becomes C:\docs\, so
			// C:\docs2\a.tif fails the prefix test; the comparison is case-sensitive.
			string folder = Path.GetFullPath(HttpContext.Current.Session["ts_doc_folder"] + "").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(file).StartsWith(folder);
		}

		/// <summary>
		/// Certificate policy installed by the constructor.
		/// </summary>
		internal sealed class TestingCertificatePolicy : ICertificatePolicy
		{
			public TestingCertificatePolicy()
			{
			}
			public bool CheckValidationResult(
				ServicePoint s,
				System.Security.Cryptography.X509Certificates.X509Certificate c,
				WebRequest r,
				int i)
			{
				// i is the certificate problem code passed in; the policy accepts the certificate
				// only when that code is 0.
				return i == 0;
			}
		}

		/// <summary>
		/// Returns, in degrees, the angle between the rectangle's bottom edge and its diagonal, as
		/// acos(width/diagonal); e.g. w=300, h=400 gives diagonal 500 and acos(0.6) ≈ 53.13.
		/// </summary>
		public float doAngle(int w,int h)
		{

			float w2f = (float)w;
			float h2f = (float)h;

			float diagonal = (float)Math.Sqrt((w2f*w2f) + (h2f*h2f));

		// 3.1416 stands in for pi, so the result differs from the exact angle by only a tiny
		// fraction of a degree.
		float angleInDegrees =(float)(1.0*(float)Math.Acos(w2f/diagonal)*180.0/(float)3.1416);

		return angleInDegrees;

		}

		/// <summary>
		///  AFREADSTAMPFILE
		/// </summary>
		public void afReadStampFile(string doc)
		{
			// Picks the stamp file, then parses it as blocks between BEGINSTAMP and ENDSTAMP
			// lines, each holding key=value lines. A stamps.txt beside a local document wins over
			// appDir/stamps/stamps.txt, and URLs always use the application one. Kept stamps are
			// added to afStamps after any read earlier, so calling this twice on one instance adds
			// the same stamps again.
			bool isURL = false;
			if (doc.StartsWith("http", StringComparison.Ordinal))
				isURL = true;
			// A null doc throws at StartsWith above, before this empty check is reached.
			if(doc=="") return;

			//Get the real document location

			string appPath =	System.Reflection.Assembly.GetAssembly(this.GetType()).CodeBase.ToString();
			string serverHomeDirectory = new Uri(appPath).LocalPath;
			serverHomeDirectory = serverHomeDirectory.Substring(0,serverHomeDirectory.IndexOf("/bin/"));
			

			String TsStampFileLoc = serverHomeDirectory+"/stamps/stamps.txt";


			FileInfo fileLine;

			if(!isURL)
			{
				fileLine = new FileInfo(doc);
				// FileInfo resolves a relative doc against the process's current directory before
				// its folder is checked.
				if(System.IO.File.Exists(fileLine.Directory.FullName + "/stamps.txt"))
				{
					TsStampFileLoc = fileLine.Directory.FullName+ "/stamps.txt";
				}
			}


			fileLine = new FileInfo(TsStampFileLoc);
			bool isStamp = false;

			string lineStr="";
			string keyStr = "";
			string argStr = "";
			StreamReader lineRead;


			if (fileLine.Exists)
			{
				lineRead = fileLine.OpenText();
				while ((lineStr = lineRead.ReadLine()) != null)
				{
				

				try
				{
					// Empty lines, comments and lines that start with a space are skipped, so
					// indented keys are ignored.
					if (lineStr.Length == 0 || lineStr.StartsWith("#") || lineStr.StartsWith(" "))
					{
						// nothing on this line
						continue;
					}
					else if (!isStamp && lineStr == "BEGINSTAMP")
					{
						// The new block goes in at stampCount, the slot right after the kept
						// stamps, so afStamps[stampCount] always names the block being parsed.
						afStamps.Insert(stampCount,new afStamp());
						isStamp = true;
						continue;
					}
					else if (isStamp && lineStr == "ENDSTAMP")
					{
						// Clean up
						if ( ((afStamp)afStamps[stampCount]).afsName == "STAMP" || ((afStamp)afStamps[stampCount]).afsName == this.stampName)
						{
							// A block is kept only if its name is "STAMP" or equals stampName; a
							// rejected block is removed, so the next BEGINSTAMP reuses the same
							// index. E.g. blocks named STAMP, OTHER and STAMP with stampName "X"
							// leave stampCount at 2.
							stampCount ++;
						}
						else
						{
							afStamps.RemoveAt(stampCount);
						}
						isStamp = false;
						continue;
					}
					
					// Everything after the first '=' is the value, so values may contain '='. A
					// line without '=' makes IndexOf return -1, Substring throws and the catch
					// skips the line. A key line outside a block indexes one past the list and is
					// skipped the same way.
					keyStr = lineStr.Substring(0,lineStr.IndexOf("="));
					argStr = lineStr.Substring(lineStr.IndexOf("=")+1);

					// Unknown keys are ignored; an int.Parse failure skips the line and the field
					// keeps its default.
					if (keyStr == "afsName") ((afStamp)afStamps[stampCount]).afsName = argStr;
					else if (keyStr == "afsEndPage") ((afStamp)afStamps[stampCount]).afsEndPage = int.Parse(argStr);
					else if (keyStr == "afsStartPage") ((afStamp)afStamps[stampCount]).afsStartPage = int.Parse(argStr);
					else if (keyStr == "afsPageIncrement") ((afStamp)afStamps[stampCount]).afsPageIncrement = int.Parse(argStr);
					else if (keyStr == "afsFont") ((afStamp)afStamps[stampCount]).afsFont = argStr;
					else if (keyStr == "afsFontSize") ((afStamp)afStamps[stampCount]).afsFontSize = int.Parse(argStr);
					else if (keyStr == "afsTextMode") ((afStamp)afStamps[stampCount]).afsTextMode = int.Parse(argStr);
					else if (keyStr == "afsWeight") ((afStamp)afStamps[stampCount]).afsWeight = int.Parse(argStr);
					else if (keyStr == "afsText") ((afStamp)afStamps[stampCount]).afsText = argStr;
					else if (keyStr == "afsVpos") ((afStamp)afStamps[stampCount]).afsVpos = argStr;
					else if (keyStr == "afsHpos") ((afStamp)afStamps[stampCount]).afsHpos = argStr;
					else if (keyStr == "afsDiag") ((afStamp)afStamps[stampCount]).afsDiag = argStr;
					else if (keyStr == "afsVmargin") ((afStamp)afStamps[stampCount]).afsVmargin = int.Parse(argStr);
					else if (keyStr == "afsHmargin") ((afStamp)afStamps[stampCount]).afsHmargin = int.Parse(argStr);


				} 
				catch
				{
					continue;
				}
				}
				lineRead.Close();
				lineRead = null;
			}
		} // end readStampFile

		/// <summary>
		/// Logs the message, then draws it in red on a 500 by 500 white GIF written straight to the
		/// response. A non-empty session genericErrorMessage replaces the text and is drawn at 40
		/// points instead of 12.
		/// </summary>
		public void renderMessage(string s)
		{
			// Write the error message to the log
			s = "TIFF Server : " + s;
			writeToTSLog(s);

			string errMes = HttpContext.Current.Session["genericErrorMessage"].ToString();
			Font errFont;
			int width = 500;
			int height = 500;
			FontFamily fontFamily = new FontFamily("Arial");
			if(errMes != "")
			{
				//If the administrator has supplied a overriding message use that instead
				s = errMes;
				errFont = new Font(fontFamily,40);
			}
			else
			{
				errFont = new Font(fontFamily, 12);
			}


			// The content type must be set before the GIF bytes reach the output stream.
			HttpContext.Current.Response.ContentType = "image/gif";
			

			Bitmap errBitmap = new Bitmap(width,height);
			Graphics g = Graphics.FromImage(errBitmap);
			g.InterpolationMode = InterpolationMode.High;
			g.SmoothingMode = SmoothingMode.None;
			g.PixelOffsetMode = PixelOffsetMode.None;
			Rectangle r = new Rectangle(0,0,width,height);
			g.FillRectangle(Brushes.White,0,0,500,500);
			// Drawing into the rectangle wraps long text such as stack traces over several lines;
			// text past the bottom edge is cut off.
			g.DrawString(s,errFont,Brushes.Red,r,StringFormat.GenericTypographic);
			
			errBitmap.Save(HttpContext.Current.Response.OutputStream,System.Drawing.Imaging.ImageFormat.Gif);
			
			// If b is null, b.Dispose throws, and the catch swallows it along with the remaining
			// disposals and Response.End; several callers call Response.End again after this
			// returns.
			try
			{
				errFont.Dispose();
				b.Dispose();
				g.Dispose();
				fontFamily.Dispose();
				errFont.Dispose();
				errBitmap.Dispose();
				HttpContext.Current.Response.End();
			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Draws two fixed stamps: a 50-point hollow (text mode 1) diagonal line running down
		/// across the page and a 14-point filled line at the top right. The zeros turn off page
		/// filtering and margins, and both font sizes are still scaled by imageFactor.
		/// </summary>
		public void trialStamp(Graphics g,Rectangle r)
		{
			renderStamp(g, r, "Welsavex Evaluation", "CENTER", "CENTER", "Helvetica", 50, 1, "DOWN", 1, 0, 0 , 0 , 0 ,0);
			renderStamp(g, r, "For more information : http://www.welsavex.example", "TOP", "RIGHT", "Helvetica", 14, 2, "NONE" , 1 , 0 , 0 , 0 , 0 ,0);
		}

		/// <summary>
		/// Draws each kept stamp through renderStamp. The name test repeats the filter applied in
		/// afReadStampFile, so it holds for every stamp that file kept.
		/// </summary>
		public void drawStamps(Graphics g, Rectangle r)
		{
			int i=0;
			if (stampCount > 0)
			{
				for(i=0; i < stampCount; i ++)
				{
					if ( ((afStamp)afStamps[i]).afsName == "STAMP" || ((afStamp)afStamps[i]).afsName == this.stampName)
					renderStamp(g,r,((afStamp)afStamps[i]).afsText,((afStamp)afStamps[i]).afsVpos,((afStamp)afStamps[i]).afsHpos,((afStamp)afStamps[i]).afsFont,((afStamp)afStamps[i]).afsFontSize,((afStamp)afStamps[i]).afsTextMode,((afStamp)afStamps[i]).afsDiag,((afStamp)afStamps[i]).afsWeight,((afStamp)afStamps[i]).afsEndPage,((afStamp)afStamps[i]).afsStartPage,((afStamp)afStamps[i]).afsPageIncrement,((afStamp)afStamps[i]).afsHmargin,((afStamp)afStamps[i]).afsVmargin);
				}
			}
		}

		/// <summary>
		/// Fills a black rectangle given as page fractions, with y measured from the bottom, so y1
		/// is the upper edge. Example on an unrotated 1000x800 rectangle: x1=0.1, y1=0.9, x2=0.3,
		/// y2=0.7 gives x=100, y=80, width 200, height 160. The transform set here stays on g after
		/// return.
		/// </summary>
		public void doRedact(Graphics g,Rectangle r,float x1,float y1,float x2,float y2,string rotation)
		{
			System.Drawing.SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);

			float doubleX;
			float doubleY;
			float doubleWidth;
			float doubleHeight;

			Matrix matrix = new Matrix();
			Point rp = new Point();

			// For 90 and 270 the rectangle is already the rotated output (its width is the page
			// height), so fractions are scaled by the swapped sides to land on the unrotated page
			// before the rotation is applied.
			if (rotation == "90")
			{
				doubleX = x1 * r.Height;
				doubleY = (1-y1) * r.Width;
				doubleWidth = (x2 * r.Height) - (x1 * r.Height);
				doubleHeight = ((1-y2) * r.Width) - ((1-y1) * r.Width);
				// Rotating 90 degrees about (c,c) maps (x,y) to (2c-y, x); with c half the output
				// width, the page's top-left corner lands on the output's top-right corner.
				rp.X = r.Width / 2;
				rp.Y = r.Width / 2;
			}
			else if (rotation == "270")
			{
				doubleX = x1 * r.Height;
				doubleY = (1-y1) * r.Width;
				doubleWidth = (x2 * r.Height) - (x1 * r.Height);
				doubleHeight = ((1-y2) * r.Width) - ((1-y1) * r.Width);
				// Rotating -90 degrees about (c,c) maps (x,y) to (y, 2c-x); c here is half the
				// output height, which is the unrotated page width.
				rp.X = r.Height / 2;
				rp.Y = r.Height / 2;
			}
			else
			{
				doubleX = x1 * r.Width;
				doubleY = (1-y1) * r.Height;
				doubleWidth = (x2 * r.Width) - (x1 * r.Width);
				doubleHeight = ((1-y2) * r.Height) - ((1-y1) * r.Height);
				rp.X = r.Width / 2;
				rp.Y = r.Height / 2;
			}

			if (rotation == "90")
			{
				matrix.RotateAt(90F, rp);
				g.Transform = matrix;
				g.FillRectangle(brush, doubleX, doubleY, doubleWidth, doubleHeight);
			}
			else if (rotation == "180")
			{
				// The 180 case keeps the unswapped scaling and turns about the centre, mapping
				// (x,y) to (W-x, H-y).
				matrix.RotateAt(180F, rp);
				g.Transform = matrix;
				g.FillRectangle(brush, doubleX, doubleY, doubleWidth, doubleHeight);
			}
			else if (rotation == "270")
			{
				matrix.RotateAt(-90F, rp);
				g.Transform = matrix;
				g.FillRectangle(brush, doubleX, doubleY, doubleWidth, doubleHeight);
			}
			else
			{
				g.FillRectangle(brush, doubleX, doubleY, doubleWidth, doubleHeight);
			}

		}


		/// <summary>
		/// Draws the redactions saved for this page in the document's "&lt;name&gt;_ann.xml". It is
		/// skipped while the session's at_editannot is "on", unless the request's TN is "1". A doc
		/// with no '.' makes LastIndexOf return -1 and Substring throw.
		/// </summary>
		public void renderRedact(Graphics g,Rectangle r,int pageNumber,string doc,string rotation)
		{
			string trackNail = HttpContext.Current.Request["TN"];
			if(HttpContext.Current.Session["at_editannot"].ToString() == "on"
				&& trackNail != "1")
				//Let the Thumbnail's anno's appear.
				return;

			// The caller's page is zero-based; the page attribute in the annotation file is
			// one-based.
			pageNumber++;

			string annFile = doc.Substring(0,doc.LastIndexOf(".")) + "_ann.xml";

			FileInfo fileLine = new FileInfo(annFile);
			if (!fileLine.Exists) return;

			string redString = "";
			string[] XYwh;
			
			XmlTextReader reader;

			if(HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
			{
				// With the CUSTOM backend, the annotation XML comes as a string from
				// SolraTro.GetAnnotations rather than from the file system, though the local
				// _ann.xml file must still exist to get here.
				reader = new XmlTextReader(new StringReader(SolraTro.SolraTro.GetAnnotations(annFile)));
			}
			else
			{
				reader = new XmlTextReader(annFile);
			}
			// With no resolver, external DTDs and entities in the annotation file are not fetched.
			reader.XmlResolver = null;

			string lineStr;
			bool doesApply = false;

			while (reader.Read())
			{
				XmlNodeType nType = reader.NodeType;
				if (nType == XmlNodeType.Element)
				{
					// Each annot_page element resets doesApply, so only child elements of the
					// matching page take effect.
					if(reader.Name.ToString() == "annot_page")
					{
						//Now the new annot_page element so 
						doesApply = false;
						lineStr = reader.GetAttribute("page");

						if (lineStr == pageNumber.ToString())
						{
							doesApply = true;
							annFile = annFile + "\nPage " + lineStr;
						}
					}
					else
					{
						if(doesApply && reader.Name.ToString() == "pdf_params")
						{
							// Moves onto the element's text node; redString keeps the latest
							// pdf_params text, so within a page pdf_params must come before the
							// jso element it belongs to.
							reader.Read();
							redString = reader.Value.ToString();
						}

						if(doesApply && reader.Name.ToString() == "jso")
						{
							reader.Read();
							// A jso text shorter than three characters makes Substring throw, and
							// that exception leaves this method.
							if(reader.Value.ToString().Substring(0,3) == "red")
							{
								annFile = annFile + "\nRedact " + redString + "";
								//this is a redaction so render it
								XYwh = redString.Split(' ');
								annFile = annFile + "\n" + XYwh[0];
								annFile = annFile + "\n" + XYwh[1];
								annFile = annFile + "\n" + XYwh[2];
								annFile = annFile + "\n" + XYwh[3];

								doRedact(g, r, Convert.ToSingle(XYwh[0], CultureInfo.InvariantCulture), Convert.ToSingle(XYwh[1], CultureInfo.InvariantCulture), Convert.ToSingle(XYwh[2], CultureInfo.InvariantCulture), Convert.ToSingle(XYwh[3], CultureInfo.InvariantCulture), rotation);
							}
						}
					}
				}
			} // end while
			reader.Close();
		}

		/// <summary>
		/// Draws one stamp if the logical page passes its range. Example: start 2, increment 3, end
		/// 0 draws on pages 2, 5, 8 and so on, since (5-2)%3 is 0 and (6-2)%3 is not. Weights of 3
		/// or more draw bold, and the text is filled or hollow according to the text mode.
		/// </summary>
		public void renderStamp(Graphics g,Rectangle r,string afsText,string afsVpos,string afsHpos,string afsFont,int afsFontSize , int afsTextMode, string afsDiag ,int afsWeight, int afsEndPage,int afsStartPage,int afsPageIncrement, int afsHmargin, int afsVmargin)
		{

			// The fallback is written back to the field, so later stamps on this instance see the
			// same value.
			if(logicalPageNumber == null || logicalPageNumber == "") logicalPageNumber = pageNumber;
			// A non-numeric page number throws FormatException here, uncaught.
			int ln = int.Parse(logicalPageNumber);

			if(afsEndPage != 0)
				if(ln > afsEndPage) return;

			if(afsStartPage != 0)
				if(ln < afsStartPage) return;

			if(afsPageIncrement != 0)
				if((ln-afsStartPage) % afsPageIncrement != 0) return;
			
			FontStyle style = FontStyle.Regular;
			if(afsWeight >= 3) style = FontStyle.Bold;

			afsText = afsText.Replace("%s",stampValue);
			afsText = afsText.Replace("%p",ln.ToString());

			// Example: a 12-point stamp with imageFactor 0.88 becomes 10 points after truncation,
			// and anything below 1 is raised to 1 so Font never gets a size of 0.
			afsFontSize = (int)(afsFontSize * imageFactor);
			if(afsFontSize < 1) afsFontSize = 1;

			GraphicsPath gp = new GraphicsPath();

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			// Defaults are left-aligned and bottom-aligned, so a BOTTOM stamp needs no alignment
			// change below.
			sf.LineAlignment = StringAlignment.Far;
			if(afsFont == "TIMES-ROMAN") afsFont = "Times New Roman";
			else if(afsFont == "HELVETICA") afsFont = "Helvetica";
			else if(afsFont == "COURIER") afsFont = "Courier";

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			float xpos = 0;
			float ypos = 0;

			// The saved state is never restored; ResetTransform at the end returns g to identity
			// instead, which also clears any transform g had before this call.
			GraphicsState Transform_Reset = g.Save();
			SizeF strMes = g.MeasureString(afsText,new Font(afsFont, afsFontSize, style), int.MaxValue, sf);
			// The side of a square whose diagonal equals the text width; xpos and ypos centre that
			// square in r. E.g. text 700 wide gives 495, and r of 1000x1400 gives xpos 252.5 and
			// ypos 452.5.
			float diag = (float)Math.Sqrt((strMes.Width*strMes.Width/2));
			ypos = (r.Height - diag)/2;
			xpos = (r.Width - diag)/2;

			if(afsDiag == "DOWN")
			{
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Near;
				// Moves to the upper-left of the centred square and turns clockwise by the
				// page-diagonal angle, so the text runs down towards the lower right.
				g.TranslateTransform(xpos , ypos - strMes.Height);
				g.RotateTransform(doAngle(r.Width,r.Height));


			}
			else if(afsDiag == "UP")
			{
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Near;
				// Moves to the lower-left of the centred square and turns counter-clockwise by the
				// same angle, so the text runs up.
				g.TranslateTransform(xpos , r.Height - ypos);
				g.RotateTransform(0-doAngle(r.Width,r.Height));
			}
			else
			{
				if(afsVpos == "TOP")
				{
					// TOP pushes the text down by the margin, and BOTTOM, which keeps the far line
					// alignment, pulls it up by the margin; CENTER ignores the vertical margin.
					g.TranslateTransform(0, afsVmargin);
					sf.LineAlignment = StringAlignment.Near;
				}
				else if(afsVpos == "CENTER")
				{
					sf.LineAlignment = StringAlignment.Center;
				}
				else if(afsVpos == "BOTTOM")
				{
					g.TranslateTransform(0, 0 - afsVmargin);
				}

				if(afsHpos == "RIGHT")
				{
					// RIGHT moves the layout left by the margin and right-aligns; LEFT moves it
					// right; CENTER ignores the horizontal margin.
					g.TranslateTransform(0 - afsHmargin, 0);
					sf.Alignment = StringAlignment.Far;
				}
				else if(afsHpos == "CENTER")
				{
					sf.Alignment = StringAlignment.Center;
				}
				else if(afsHpos == "LEFT")
				{
					g.TranslateTransform(afsHmargin, 0);
				}
			}

			if(afsTextMode == 1)
			{
				//Outline Text (Hollow)
				string newFontFamily = "";
			
				// Only the three mapped names set a family; any other afsFont leaves newFontFamily
				// as an empty string.
				if(afsFont == "Times New Roman") newFontFamily = "Times New Roman";
				else if(afsFont == "Helvetica") newFontFamily = "Helvetica";
				else if(afsFont == "Courier") newFontFamily = "Courier";
				// The path's em size is the measured line height rather than afsFontSize, and
				// GenericTypographic is used instead of sf, so the alignment worked out above does
				// not shape hollow text; only the transforms do.
				gp.AddString(afsText, new FontFamily(newFontFamily), 0 , strMes.Height , r, StringFormat.GenericTypographic);

				// The outline pen is gray, afsWeight pixels wide.
				Pen p1 = new Pen(System.Drawing.Color.Gray,afsWeight);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawPath(p1,gp);
				p1.Dispose();
				gp.Dispose();
			} 
			else
			{			
				// Filled text is black and laid out in r with the alignment chosen above.
				g.DrawString(afsText,new Font(afsFont, afsFontSize , style),Brushes.Black,r,sf);
			}
			g.ResetTransform();
			sf.Dispose();
		}

		/// <summary>
		/// Writes page info as XML: width in pixels, horizontal dpi and pn as given. Without the
		/// CUSTOM backend, b must already hold the loaded image. pn is a zero-based frame index,
		/// and an index past the last frame throws at SelectActiveFrame.
		/// </summary>
		public void renderSS(int pn, string doc)
		{
			if(HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
			{
				 
				//Server Streaming API
				//Use this API to get the Image
				try
				{

					b = Bitmap.FromStream(SolraTro.SolraTro.GetStream(doc));
					fd = new FrameDimension(b.FrameDimensionsList[0]); 

				}
				catch (Exception e)
				{
					renderMessage(e.ToString());
					HttpContext.Current.Response.End();
				}


			}
			else
			{
				// This is get the Image from the Local File System
				fd = new FrameDimension(b.FrameDimensionsList[0]); 

			}

			// The active frame must be chosen before Width and HorizontalResolution are read,
			// since frames can differ in size and resolution.
			b.SelectActiveFrame(fd, pn);
			
			// Clear drops anything already buffered so the XML is the whole response.
			HttpContext.Current.Response.Clear();
			HttpContext.Current.Response.ContentType = "text/xml";
		
			HttpContext.Current.Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" ?> ");
			HttpContext.Current.Response.Write("<TIFFServer>");
			HttpContext.Current.Response.Write("<width>" + b.Width + "</width> ");
			HttpContext.Current.Response.Write("<dpi>" + b.HorizontalResolution + "</dpi>");
			HttpContext.Current.Response.Write("<page>" + pn + "</page>");
			HttpContext.Current.Response.Write("</TIFFServer>");

			// b is disposed here, so callers must not use it after this returns.
			b.Dispose();
		}

		/// <summary>
		/// Opens a local file for renderSS; the CUSTOM backend goes straight to renderSS, which
		/// loads the image itself.
		/// </summary>
		public void renderSSFromFile(int pn, string doc)
		{
			if(HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
			{
				renderSS(pn, doc);
			}
			else
			{
				try
				{
					// The stream stays open until renderSS has finished with b, because a GDI+
					// image read from a stream keeps reading from that stream.
					FileStream fs = new System.IO.FileStream(doc,System.IO.FileMode.Open ,System.IO.FileAccess.Read);

					b = Bitmap.FromStream(fs);
					renderSS(pn, doc);
					b.Dispose();
					fs.Close();
				}
				catch (Exception e)
				{
					renderMessage(e.ToString());
					HttpContext.Current.Response.End();
				}
			}
		} // end of renderSSFromFile

		/// <summary>
		/// Writes the frame count of the already loaded b as "afPageCount=N;isJPEGTIFF=0;".
		/// </summary>
		public void renderPC()
		{
			int pageCount = 0;
			fd = new FrameDimension(b.FrameDimensionsList[0]);
			pageCount = b.GetFrameCount(fd);

		
			HttpContext.Current.Response.ContentType = "text/html";
			HttpContext.Current.Response.Write("afPageCount="+pageCount+";isJPEGTIFF=0;");
		}

		/// <summary>
		/// Loads the file with GDI+ and reports its page count; any failure reports afPageCount=-4,
		/// the failure value this file sends to the client.
		/// </summary>
		public void OLDrenderPCFromFile(string doc)
		{
			try
			{
				b = System.Drawing.Image.FromFile(doc);
				renderPC();
			} 
			catch (Exception)
			{
				HttpContext.Current.Response.ContentType = "text/html";
				HttpContext.Current.Response.Write("afPageCount=-4;isJPEGTIFF=0;");
				HttpContext.Current.Response.End();
			}
		}

        /// <summary>
        /// True when LibTiff opens the file; a null handle and any exception both give false.
        /// </summary>
        public bool IsTiff(string fileName)
        {
            try
            {
                using (var image = Tiff.Open(fileName, "r"))
                {
                    if (image == null)
                    {
                        return false;
                    }

                    image.Dispose();
                    return true;

                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks at the file's first bytes for either of the two TIFF byte-order signatures. A file
        /// shorter than 30 bytes leaves the rest of the buffer as zeros, which does not affect the
        /// prefix test; an empty, missing or unreadable file gives false.
        /// </summary>
        public bool isTIFFImage(string file)
        {
            Stream fs = null;

            try
            {
                fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                if (fs.Length > 0)
                {
                    //Read first 30 bytes of stream
                    byte[] header = new byte[30];
                    String[] TIFF_HEADER = { "MM\x00\x2a", "II\x2a\x00" };
                    fs.Read(header, 0, header.Length);

                    //Convert to string for comparison
                    var headerString = Encoding.ASCII.GetString(header);
                    var isValidTiff = TIFF_HEADER.Count(s => headerString.StartsWith(s)) > 0;

                    // The stream is closed and set to null here, so the finally block does not
                    // close it a second time.
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }

                    return isValidTiff;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Reports the page count. A URL is counted by GDI+ with LibTiff as fallback. A local file
        /// without a TIFF header is reported as one page with isPNG=1. The CUSTOM backend is
        /// counted by GDI+ from SolraTro, with a GDI+ file load as fallback. A local TIFF is
        /// counted by LibTiff, with GDI+ as fallback. Failures report -4 and are logged.
        /// </summary>
        public void renderPCFromFile(string doc)
        {
            bool isURL = false;
            try
            {
                // A doc shorter than four characters throws here and is handled by the outer
                // catch, which reports -4.
                if (doc.Substring(0, 4) == "http")
                    isURL = true;
                int pageCount;

                if (isURL)
                {

                    HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create(doc);
                    wReq.Credentials = CredentialCache.DefaultCredentials;
                    // This assignment replaces the credentials set on the line above.
                    wReq.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                    HttpWebResponse wResp = (HttpWebResponse)wReq.GetResponse();

                    pageCount = 0;
                    try
                    {
                        b = Bitmap.FromStream(wResp.GetResponseStream());
                        fd = new FrameDimension(b.FrameDimensionsList[0]);
                        pageCount = b.GetFrameCount(fd);
                        wResp.Close();

                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // The fallback opens doc with LibTiff as a path, while the log entry
                            // below reports the GDI+ exception ex, not the fallback's.
                            pageCount = GetPageCountLibtiff(doc);
                        }
                        catch (Exception)
                        {
                            writeToTSLog("Could not get page number of file " + doc + " because \n" + ex.Message + "\n" + ex.StackTrace);
                            HttpContext.Current.Response.ContentType = "text/html";
                            HttpContext.Current.Response.Write("afPageCount=-4;isJPEGTIFF=0;");
                            HttpContext.Current.Response.End();
                            return;
                        }
                    }
                    HttpContext.Current.Response.ContentType = "text/html";
                    HttpContext.Current.Response.Write("afPageCount=" + pageCount + ";isJPEGTIFF=0;");

                }
                else
                {

                    // The header test is skipped for the CUSTOM backend because that document is
                    // read through SolraTro, not from the file system.
                    if (HttpContext.Current.Session["ts_net_backend"].ToString() != "CUSTOM" && !isTIFFImage(doc))
                    {
                        HttpContext.Current.Response.ContentType = "text/html";
                        HttpContext.Current.Response.Write("afPageCount=1;isJPEGTIFF=0;isPNG=1;");
                        return;
                    }

                    if (HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
                    {
                        int pC = 0;
                        try
                        {
                            b = Bitmap.FromStream(SolraTro.SolraTro.GetStream(doc));
                            pC = b.GetFrameCount(new FrameDimension(b.FrameDimensionsList[0]));
                            b.Dispose();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                pC = GetTiffNumOfPages(doc);
                            }
                            catch (Exception)
                            {
                                writeToTSLog("Could not get page number of file " + doc + " because \n" + ex.Message + "\n" + ex.StackTrace);
                                HttpContext.Current.Response.ContentType = "text/html";
                                HttpContext.Current.Response.Write("afPageCount=-4;isJPEGTIFF=0;");
                                HttpContext.Current.Response.End();
                                return;
                            }
                        }
                        HttpContext.Current.Response.ContentType = "text/html";
                        HttpContext.Current.Response.Write("afPageCount=" + pC + ";isJPEGTIFF=0;");
                        return;
                    }


                    int pCLibtiff = 0;
                    try
                    {
                        pCLibtiff = GetPageCountLibtiff(doc);
                    }
                    catch (Exception)
                    {
                        // An exception from this GDI+ fallback is not caught here and reaches the
                        // outer catch.
                        pCLibtiff = GetTiffNumOfPages(doc);

                    }

                    // A count of 0, which is what GetPageCountLibtiff returns when LibTiff cannot
                    // open the file, is treated as a failure.
                    if (pCLibtiff > 0)
                    {
                        HttpContext.Current.Response.ContentType = "text/html";
                        HttpContext.Current.Response.Write("afPageCount=" + pCLibtiff + ";isJPEGTIFF=0;");
                        return;
                    }

                    HttpContext.Current.Response.ContentType = "text/html";
                    HttpContext.Current.Response.Write("afPageCount=-4;isJPEGTIFF=0;");
                    HttpContext.Current.Response.End();

                }
            }
            catch (Exception e)
            {
                writeToTSLog("Could not get page number of file " + doc + " because \n" + e.Message + "\n" + e.StackTrace);
                HttpContext.Current.Response.ContentType = "text/html";
                HttpContext.Current.Response.Write("afPageCount=-4;isJPEGTIFF=0;");
                HttpContext.Current.Response.End();


            }
        }

        /// <summary>
        /// Counts the TIFF's directories, one per page; 0 when LibTiff cannot open the file.
        /// </summary>
        private int GetPageCountLibtiff(string doc)
        {
            int pageCount = 0;

            // Open the TIFF file
            using (Tiff image = Tiff.Open(doc, "r"))
            {

                if (image == null)
                {
                    return 0;

                }

                return image.NumberOfDirectories();

            }

        }

		public void loadImageFromDB(string CString, string Query)
		{
			try
			{
				using (SqlConnection myCon = new SqlConnection(CString))
				{
				myCon.Open();

				SqlCommand myCmd = new SqlCommand(Query, myCon);
				myCmd.Parameters.AddWithValue("@FN", HttpContext.Current.Request["FN"] + "");

				using (SqlDataReader myData = myCmd.ExecuteReader())
				{
				myData.Read();
				
					// The MemoryStream is left open because the GDI+ image built from it keeps
					// reading from it.
					b = Bitmap.FromStream(new MemoryStream((byte[])(myData[0])));
				}
				}
			}
			catch(Exception e)
			{renderMessage(e.ToString());
			HttpContext.Current.Response.End();
			}
		}
        /// <summary>
        ///  TIFFTOBITMAP
        /// </summary>

        /*
        * Load a specific page from a monochrome multipage TIFF.
        */
        private Bitmap tiffToBitmap(string fileName, short pagenum)
        {
            // Loads one zero-based page as a 1-bit bitmap, or returns null when the page is not 1
            // bit per sample with 1 sample per pixel and a min-is-white or min-is-black palette.
            using (Tiff image = Tiff.Open(fileName, "r"))
            {
                if (image == null)
                    return null;

                // Check that it is of a type that we support
                image.SetDirectory(pagenum);
                FieldValue[] value = image.GetField(TiffTag.IMAGELENGTH);
                int height = value[0].ToInt();
                value = image.GetField(TiffTag.IMAGEWIDTH);
                int width = value[0].ToInt();
                value = image.GetField(TiffTag.BITSPERSAMPLE);
                short depth = value[0].ToShort();

                if (depth != 1)
                    return null; // Not monochrome image
                value = image.GetField(TiffTag.SAMPLESPERPIXEL);
                short samples = value[0].ToShort();
                if (samples != 1)
                    return null; // Not monochrome image
                value = image.GetField(TiffTag.PHOTOMETRIC);

                Photometric photo = (Photometric)value[0].ToInt();
                if (photo != Photometric.MINISWHITE &&
                    photo != Photometric.MINISBLACK)
                    return null; // Not monochrome image

                int stride = image.ScanlineSize();

                Bitmap bmp = new Bitmap(width, height,
                    System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

                // With min-is-white, bit value 0 is white, so palette entry 0 is white and entry 1
                // black; min-is-black is the reverse.
                bool isZeroWhite = photo == Photometric.MINISWHITE; // if 0 is white
                System.Drawing.Imaging.ColorPalette pal = bmp.Palette;
                pal.Entries[0] = isZeroWhite ?
                    Color.White : Color.Black;
                pal.Entries[1] = isZeroWhite ?
                    Color.Black : Color.White;
                bmp.Palette = pal;

                for (int i = 0; i < height; i++)
                {

                    // Each row is locked and copied on its own, so the bitmap's 4-byte row padding
                    // never matters; e.g. width 1700 packs into 213 bytes per scanline, 8 pixels
                    // per byte, most significant bit first, the layout Format1bppIndexed uses.
                    Rectangle rect = new Rectangle(0, i, width, 1);
                    System.Drawing.Imaging.BitmapData data = bmp.LockBits(rect,
                        System.Drawing.Imaging.ImageLockMode.WriteOnly,
                        System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
                    byte[] buffer = new byte[stride];
                    image.ReadScanline(buffer, i);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, buffer.Length);
                    bmp.UnlockBits(data);
                }

                return bmp;

            }
        }

		/// <summary>
		/// Renders the page with GDI+ decoding and LibTiff as fallback. checktiff becomes isGDI,
		/// which makes renderImage round-trip b through TIFF first. pn is pageNumber minus 1, so
		/// "1" selects frame 0 and a non-numeric value keeps 0. A doc shorter than four characters
		/// throws at the Substring below.
		/// </summary>
		public void renderImageGDI(string doc,bool checktiff)
		{isGDI = checktiff;
			bool isURL = false;
			if (doc.Substring(0,4) == "http")
				isURL = true;

			// Stamps are read before loading so renderImage can draw them.
			afReadStampFile(doc);
			FrameDimension fd;

			//Rewritten to include tifflib for loading non-compatabile tiffs (and allowing us to GetPageCount)
			int pn = 0;
			int w = 0;
			try{w = (int)decimal.Parse(imageWidth);} catch{}
			int h = 0;
			try{h = (int)decimal.Parse(imageHeight);} catch{}
			try{pn = int.Parse(pageNumber)-1;} catch{}

			if(isURL)
			{ //show it from a URL
				HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create(doc);
				wReq.Credentials = CredentialCache.DefaultCredentials;
				HttpWebResponse wResp = (HttpWebResponse)wReq.GetResponse();
				try
				{
					b = Bitmap.FromStream(wResp.GetResponseStream());									 
					fd = new FrameDimension(b.FrameDimensionsList[0]); 		
					b.SelectActiveFrame(fd, pn);
				}
				catch (Exception)
				{
					// Any GDI+ failure, including a page index past the last frame, falls back to
					// LibTiff on the same page.
					b = GetBitmapFromTiff(doc, (short)pn);
				}
				
				renderImage(doc);
				b.Dispose();
				wResp.Close();
			}


			else if(HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
			{
				try
				{
					b = Bitmap.FromStream(SolraTro.SolraTro.GetStream(doc));
					fd = new FrameDimension(b.FrameDimensionsList[0]); 		
					b.SelectActiveFrame(fd, pn);
				}
				catch (Exception)
				{
					b = GetBitmapFromTiff(doc, (short)pn);
				}
				
				renderImage(doc);
				b.Dispose();
			}
			else
			{
				// The file stream stays open until after renderImage, because the GDI+ image may
				// still read from it.
				FileStream fs = new System.IO.FileStream(doc,System.IO.FileMode.Open ,System.IO.FileAccess.Read);
				try
				{
					b = Bitmap.FromStream(fs);
					fd = new FrameDimension(b.FrameDimensionsList[0]); 
					b.SelectActiveFrame(fd, pn);

				}
				catch (Exception)
				{
					b = GetBitmapFromTiff(doc, (short)pn);
				}

				renderImage(doc);
				b.Dispose();
			    fs.Close();
			}

            // need to display the TIFF in PNG format so we avoid ALL issues with not knowing if there
            // is Multiple Images within a TIFF and how to extract the correct page!  
		}

        /// <summary>
        /// Renders the page with LibTiff decoding first. Any exception, from loading or from
        /// renderImage, switches to renderImageGDI with isGDI set. That includes a null page from
        /// GetBitmapFromTiff, since renderImage then fails reading b. renderImageGDI reads the
        /// stamp file again.
        /// </summary>
        public void renderLibTiff(string doc)
        {
            isLibtiff = true;

            bool isURL = false;
            if (doc.Substring(0, 4) == "http")
                isURL = true;

            afReadStampFile(doc);

            //Rewritten to include tifflib for loading non-compatabile tiffs (and allowing us to GetPageCount)
            int pn = 0;
            int w = 0;
            try { w = (int)decimal.Parse(imageWidth); }
            catch { }
            int h = 0;
            try { h = (int)decimal.Parse(imageHeight); }
            catch { }
            // A page number that is not an integer leaves pn at 0, the first page.
            try { pn = int.Parse(pageNumber) - 1; }
            catch { }



            if (isURL)
            { //show it from a URL
                HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create(doc);
                wReq.Credentials = CredentialCache.DefaultCredentials;
                HttpWebResponse wResp = (HttpWebResponse)wReq.GetResponse();
                try
                {
                    b = GetBitmapFromTiff(doc, (short)pn);
                    renderImage(doc);
                }
                catch (Exception)
                {
                    renderImageGDI(doc, true);
                }


                b.Dispose();
                wResp.Close();
            }

            else if (HttpContext.Current.Session["ts_net_backend"].ToString() == "CUSTOM")
            {
                try
                {
                    b = GetBitmapFromTiff(doc, (short)pn);
                    renderImage(doc);
                }
                catch (Exception)
                {
                    renderImageGDI(doc, true);
                }
               

                b.Dispose();
            }
            else
            {
                
                try
                {
                    b = GetBitmapFromTiff(doc, (short)pn);
                    renderImage(doc);
                }
                catch (Exception)
                {
                    renderImageGDI(doc, true);
                }

                b.Dispose();
               
            }

            // need to display the TIFF in PNG format so we avoid ALL issues with not knowing if there
            // is Multiple Images within a TIFF and how to extract the correct page!  
        }

        /// <summary>
        /// Decodes one zero-based page. Bilevel pages become a 1-bit indexed bitmap as in
        /// tiffToBitmap. Any other page is read through LibTiff's RGBA reader into a 32-bit bitmap.
        /// Returns null if the file cannot be opened, the size is unusable or the RGBA read fails.
        /// </summary>
        private static Bitmap GetBitmapFromTiff(string doc, short pagenum)
        {

            // Open the TIFF file

            using (Tiff image = Tiff.Open(doc, "r"))
            {

                if (image == null) return null;

                // Check that it is of a type that we support
                image.SetDirectory(pagenum);

                FieldValue[] value = image.GetField(TiffTag.IMAGELENGTH);
                int height = value[0].ToInt();

                value = image.GetField(TiffTag.IMAGEWIDTH);
                int width = value[0].ToInt();

                value = image.GetField(TiffTag.BITSPERSAMPLE);
                short depth = value[0].ToShort();

                value = image.GetField(TiffTag.SAMPLESPERPIXEL);
                short samples = value[0].ToShort();

                value = image.GetField(TiffTag.PHOTOMETRIC);

                Photometric photo = (Photometric)value[0].ToInt();


                // Orientation is optional; a page without it is top-left.
                value = image.GetField(TiffTag.ORIENTATION);
                // GetField returns null when the tag is absent, hence the check before indexing.
                Orientation photoOrientation = value == null ? Orientation.TOPLEFT : (Orientation)value[0].ToInt();

                if ((photo == Photometric.MINISWHITE || photo == Photometric.MINISBLACK)
                    && samples == 1
                    && depth == 1)
                {
                    int stride = image.ScanlineSize();
                    Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

                    bool isZeroWhite = photo == Photometric.MINISWHITE; // if 0 is white
                    System.Drawing.Imaging.ColorPalette pal = bmp.Palette;
                    pal.Entries[0] = isZeroWhite ?
                        Color.White : Color.Black;
                    pal.Entries[1] = isZeroWhite ?
                        Color.Black : Color.White;

                    bmp.Palette = pal;

                    for (int i = 0; i < height; i++)
                    {
                        Rectangle rect = new Rectangle(0, i, width, 1);
                        System.Drawing.Imaging.BitmapData data = bmp.LockBits(rect,
                            System.Drawing.Imaging.ImageLockMode.WriteOnly,
                            System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
                        byte[] buffer = new byte[stride];
                        image.ReadScanline(buffer, i);
                        System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, buffer.Length);
                        bmp.UnlockBits(data);
                    }
                    if (image != null)
                    {
                        image.Close();
                    }

                    return bmp;
                }

                else
                {
                    // The RGBA raster is a single int array, so width times height must fit in an
                    // int; e.g. 50000x50000 is 2.5 billion and exceeds int.MaxValue, so null is
                    // returned.
                    if (width <= 0 || height <= 0 || (long)width * height > int.MaxValue)
                    {
                        return null;
                    }

                    Bitmap newb = new Bitmap(width,height,PixelFormat.Format32bppRgb);

                    int[] raster = new int[width * height];
                    // ReadRGBAImage fills the raster bottom row first, each int packing red in the
                    // low byte, then green, blue and alpha.
                    if (!image.ReadRGBAImage(width, height, raster))
                    {
                        newb.Dispose();
                        return null;
                    }


                    Rectangle rectangle = new Rectangle(0, 0, newb.Width, newb.Height);
                    System.Drawing.Imaging.BitmapData bmpData = newb.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                    byte[] bits = new byte[bmpData.Stride * bmpData.Height];
                    for (int y = 0; y < newb.Height; ++y)
                    {
                        int rasterOffset = y * newb.Width;
                        // Raster row y is written to bitmap row Height-1-y, which flips the
                        // bottom-up raster to top-down.
                        int bitsOffset = (newb.Height - y - 1) * bmpData.Stride;
                        for (int x = 0; x < newb.Width; ++x)
                        {
                            int rgba = raster[rasterOffset++];
                            // Bytes are written blue, green, red, then alpha, the in-memory order
                            // of a 32bpp GDI+ pixel; e.g. raster 0xFF0000FF (opaque red) gives
                            // bytes 00 00 FF FF. Format32bppRgb ignores the fourth byte.
                            bits[bitsOffset++] = (byte)((rgba >> 16) & 0xff);
                            bits[bitsOffset++] = (byte)((rgba >> 8) & 0xff);
                            bits[bitsOffset++] = (byte)(rgba & 0xff);
                            bits[bitsOffset++] = (byte)((rgba >> 24) & 0xff); // alpha value
                        }
                    }
                    System.Runtime.InteropServices.Marshal.Copy(bits, 0, bmpData.Scan0, bits.Length);
                    newb.UnlockBits(bmpData);

                    if (image != null)
                    {
                        image.Close();
                    }
                    
                    return newb;
                }
            }
        }


        /// <summary>
        /// Scales b to the requested box while keeping its shape, correcting for unequal horizontal
        /// and vertical dpi. It then draws b onto a new bitmap with the requested rotation, adds
        /// the trial stamp when unlicensed, draws any stamps, optionally inverts, and writes the
        /// result as PNG. It sets imageFactor before any stamp is drawn, because renderStamp reads
        /// it.
        /// </summary>
        public void renderImage(string doc)
		{
			int horizontalResolution;
			int verticalResolution;
			bool singleDimension = false;

			int w = 0;
			try{w = (int)decimal.Parse(imageWidth);} catch{}
			int h = 0;
			try{h = (int)decimal.Parse(imageHeight);} catch{}
			Graphics g;
			Rectangle r;
			if(isGDI)
			{
				try
				{
					// Saving b as TIFF into memory and loading it back gives a freshly decoded
					// bitmap; any failure is swallowed and b stays as it was loaded.
					using (MemoryStream memStm = new MemoryStream())
					{
						// Re-encode the image through GDI+
						System.Drawing.Imaging.ImageCodecInfo ici = GetEncoderInfo("image/tiff");
						System.Drawing.Imaging.Encoder encParam = System.Drawing.Imaging.Encoder.SaveFlag;
						System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(2);
						ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(encParam, (long)System.Drawing.Imaging.EncoderValue.MultiFrame);
						ep.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionLZW);
						b.Save(memStm, System.Drawing.Imaging.ImageFormat.Tiff);
						b = (Bitmap)System.Drawing.Image.FromStream(memStm);
					}
				}
				catch(Exception)
				{
				}
			}

			// With neither size given, the width defaults to 750. With only a height, the width
			// follows from the source shape, multiplied by 1000 so integer maths keeps three
			// digits of the ratio; e.g. h=1100 on 1700x2200 gives 1100000/2200=500, then
			// 1700*500/1000=850.
			if(w == 0)
			{
				if(h == 0)
				{
					//Default to 750px setting.
					w = 750; 
				}
				else
				{
					w = b.Width * ((h*1000)/ b.Height) / 1000;
				}
			}

			if(h == 0)
			{
				singleDimension = true;
				// Example with 1700x2200 and w=750: 750000/1700=441 and 2200*441/1000 gives h=970.
				h = b.Height * ((w*1000)/ b.Width) / 1000; 
			}
				
			verticalResolution = (int)b.VerticalResolution;
			horizontalResolution = (int)b.HorizontalResolution;

			if(verticalResolution == 0) verticalResolution = defaultRes;
			if(horizontalResolution == 0) horizontalResolution = defaultRes;

			// The shape of the displayed page: pixel ratio times vertical over horizontal dpi.
			// E.g. 1700x2200 at 200x100 dpi gives 0.7727*0.5 ≈ 0.386, so the page shows half as
			// wide relative to its height as its raw pixels suggest.
			decimal aspectRatio = ((decimal)b.Width / (decimal)b.Height) * ((decimal)verticalResolution / (decimal)horizontalResolution);
			decimal resultRatio = (decimal)w / (decimal)h;
						
			if(singleDimension)
			{
				// When only the width was requested, the derived height is stretched by horizontal
				// over vertical dpi; at equal dpi it is unchanged.
				h = (int)((decimal)h * (decimal)horizontalResolution / (decimal)verticalResolution);
			}

			// A box narrower than the page shape fits the width and recomputes the height;
			// otherwise it fits the height and recomputes the width. Example at 200x200 dpi:
			// 750x970 on 1700x2200 has ratio 0.7732, above 0.7727, so w becomes 1700*440.909/1000,
			// truncated to 749.
			if(resultRatio < aspectRatio) // We will have white space at bottom or on both sides
			{
				h = (int)((decimal)b.Height * (((decimal)w*(decimal)1000) / (decimal)b.Width) / (decimal)1000);
				h = (int)((decimal)h * (decimal)horizontalResolution / (decimal)verticalResolution);
			}
			else // We will not have white space
			{
				w = (int)((decimal)b.Width * (((decimal)h*(decimal)1000) / (decimal)b.Height) / (decimal)1000);
				w = (int)((decimal)w * (decimal)verticalResolution / (decimal)horizontalResolution);
			}


			// Example: w=749 on a 1700-pixel-wide source gives 2*749/1700 ≈ 0.881.
			imageFactor = 2 * (float)w/b.Width;

			Bitmap newImage = new Bitmap(w,h);
			
			// For 90 and 270 the output is h by w and b is turned in place before drawing;
			// RotateFlip changes b itself, so b stays rotated until the caller disposes it.
			if (imageRotation == "90") 
			{
				newImage = new Bitmap(h,w);
				g = Graphics.FromImage(newImage);
				g.InterpolationMode = InterpolationMode.High;
				g.SmoothingMode = SmoothingMode.None;
				g.PixelOffsetMode = PixelOffsetMode.None;
				r = new Rectangle(0,0,h,w);
				b.RotateFlip(RotateFlipType.Rotate90FlipNone);
				g.DrawImage(b,r,0,0,b.Width,b.Height,GraphicsUnit.Pixel);
                var fontFamily = new FontFamily("Arial");
                
                var font = new Font(fontFamily, 12);
				if(!isLicensed) trialStamp(g,r);
                if (stampCount > 0) drawStamps(g, r);
				
                // Invert takes height first, then width; the 90 and 270 outputs are h wide and w
                // tall, hence (w, h) here and (h, w) in the other branches.
                if (imageInvert == "1") Invert(newImage, w, h);

			}
			else if (imageRotation == "180") 
			{
				
				g = Graphics.FromImage(newImage);
				g.InterpolationMode = InterpolationMode.High;
				g.SmoothingMode = SmoothingMode.None;
				g.PixelOffsetMode = PixelOffsetMode.None;
				r = new Rectangle(0,0,w,h);
				b.RotateFlip(RotateFlipType.Rotate180FlipNone);
				g.DrawImage(b,r,0,0,b.Width,b.Height,GraphicsUnit.Pixel);
				if(!isLicensed) trialStamp(g,r);
                if (stampCount > 0) drawStamps(g, r);
				if (imageInvert == "1") Invert(newImage, h, w);
			}
			else if (imageRotation == "270") 
			{
				
				newImage = new Bitmap(h,w);
				g = Graphics.FromImage(newImage);
				g.InterpolationMode = InterpolationMode.High;
				g.SmoothingMode = SmoothingMode.None;
				g.PixelOffsetMode = PixelOffsetMode.None;
				r = new Rectangle(0,0,h,w);
				b.RotateFlip(RotateFlipType.Rotate270FlipNone);
				g.DrawImage(b,r,0,0,b.Width,b.Height,GraphicsUnit.Pixel);
				if(!isLicensed) trialStamp(g,r);
                if (stampCount > 0) drawStamps(g, r);
                if (imageInvert == "1") Invert(newImage, w, h);
			}
			else
			{
				g = Graphics.FromImage(newImage);
				g.InterpolationMode = InterpolationMode.High;
				g.SmoothingMode = SmoothingMode.None;
				g.PixelOffsetMode = PixelOffsetMode.None;
				r = new Rectangle(0,0,w,h);
				g.DrawImage(b,r,0,0,b.Width,b.Height,GraphicsUnit.Pixel);

                var fontFamily = new FontFamily("Arial");
                var font = new Font(fontFamily, 12);
                var DrawFormat = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };
				
				if(!isLicensed) trialStamp(g,r);
                if (stampCount > 0) drawStamps(g, r);
                if (imageInvert == "1") Invert(newImage, h, w);

			}
			// PNG is encoded into a MemoryStream first because the GDI+ PNG encoder needs a
			// seekable stream; Clear drops anything already buffered in the response.
			using (MemoryStream memStream = new MemoryStream())
			{
				HttpContext.Current.Response.Clear();
				HttpContext.Current.Response.ContentType = "image/png";
				newImage.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
				memStream.WriteTo(HttpContext.Current.Response.OutputStream);
			}
			if (newImage != null)
			{
				newImage.Dispose();
			}
			if (g != null)
			{
				g.Dispose();
			}
		}

        /// <summary>
        /// Inverts each pixel of a phi-tall, pwi-wide area one pixel at a time and forces alpha to
        /// 255; e.g. (10,200,30) becomes (245,55,225).
        /// </summary>
        void Invert(Bitmap bp, int phi, int pwi)
        {
            for (int w = 0; w < pwi; w++)
            {
                for (int h = 0; h < phi; h++)
                {
                    Color clr = bp.GetPixel(w, h);
                    bp.SetPixel(w, h, Color.FromArgb(255, 255 - clr.R, 255 - clr.G, 255 - clr.B));
                }
            }
        }

        /// <summary>
        /// Reads the 16-bit value of the property with id 0x0103 on the given zero-based frame. If
        /// the frame has no such property, IndexOf returns -1 and the PropertyItems lookup throws.
        /// </summary>
        public static int GetCompressionType(string imagePath, int pagenumber)
        {
            using (Image image = Image.FromFile(imagePath))
            {
                FrameDimension dimension
                 = new FrameDimension(image.FrameDimensionsList[0]);

                image.SelectActiveFrame(dimension, pagenumber);

                int index = Array.IndexOf(image.PropertyIdList, 0x0103);

                PropertyItem propItem = image.PropertyItems[index];
                return BitConverter.ToInt16(propItem.Value, 0);
            }

        }

        /// <summary>
        /// Same lookup on the first frame, returning -1 for any failure, including a missing file
        /// or a missing property.
        /// </summary>
        public static int GetCompressionType(string imagePath)
        {
            try
            {
                using (Image image = Image.FromFile(imagePath))
                {
                    FrameDimension dimension
                     = new FrameDimension(image.FrameDimensionsList[0]);

                    image.SelectActiveFrame(dimension, 0);

                    int index = Array.IndexOf(image.PropertyIdList, 0x0103);

                    PropertyItem propItem = image.PropertyItems[index];
                    return BitConverter.ToInt16(propItem.Value, 0);
                }
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Returns the first encoder whose MIME type matches exactly; throws when none does.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < codecs.Length; j++)
            {
                if (codecs[j].MimeType == mimeType)
                    return codecs[j];
            }
            throw new Exception(mimeType + " mime type not found in ImageCodecInfo");
        }

		/// <summary>
		/// Reads the first line of license/key.txt (null for an empty file, an empty string when
		/// the file is absent) and checks it with IsLicense50. The key "TRIAL" and any status with
		/// an error bit (8, 16, 32, 128 or 256) give false. Bit 4 gives true unless bit 64 is also
		/// set, bit 2 gives true, and anything else gives false. Each outcome is appended to
		/// licenseCheck.
		/// </summary>
		public bool ValidateLicense()
		{
			//Validate the License
			try
			{ 
				bool retLicense = false;
				FileInfo fileLine;
				string lineStr = "";
				StreamReader lineRead;
				string appPath =	System.Reflection.Assembly.GetAssembly(this.GetType()).CodeBase.ToString();
				string serverHomeDirectory = new Uri(appPath).LocalPath;
				serverHomeDirectory = serverHomeDirectory.Substring(0,serverHomeDirectory.IndexOf("/bin/"));
				licenseCheck = "TIFF Server Version " + tsVersion + " <BR>";
				licenseCheck = licenseCheck + "Installation Directory : " + serverHomeDirectory + "<BR>";
               
				String TsLicFileLoc = serverHomeDirectory+"/license/key.txt";

				fileLine = new FileInfo(TsLicFileLoc);
				if (fileLine.Exists)
				{
					lineRead = fileLine.OpenText();
					lineStr = lineRead.ReadLine(); // This is the license Key
		
					lineRead.Close();

				}				
				// The product code, name, numbers and identifier passed below are handed to the
				// license manager as they stand.
				IsLicense50.IsLicenseMgr isl = new IsLicense50.IsLicenseMgr();
				isl.DefineProduct(16, "TIFF Server", 4, 0, "ts","{B85D4DAD-FB86-4D48-9FC9-898B01FF9936}");
				String isLicense = isl.ValidateLicense(lineStr);
				int status = isl.GetStatus();

				if(lineStr == "TRIAL")
				{
					licenseCheck = licenseCheck + "Trial License";
				}
				else
				{

					// The error bits are tested first, so a status carrying both an error bit and
					// the permanent bit is reported invalid.
					if((IsTrue(status,8) == true)
						|| (IsTrue(status,16) == true)
						|| (IsTrue(status,32) == true) 
						|| (IsTrue(status,256) == true) 
						|| (IsTrue(status,128) == true)
						) //Invalid key
					{
						licenseCheck = licenseCheck + "Invalid License Key:" + isLicense;
					}
					else
					{	
						if(IsTrue(status,4) == true) 
						{  							
							if(IsTrue(status,64) == true) //It's an expired licence
							{
								licenseCheck = licenseCheck + "Expired :" + isLicense;
							}
							else
							{
								//Demo
								licenseCheck = licenseCheck + "Demo Key :" + isLicense;
								retLicense = true;
							}
						}
						else if(IsTrue(status,2) == true) 
						{							
							// Permanent key
							licenseCheck = licenseCheck + "Permanent License " + lineStr;
							retLicense = true;
						}
					}

				}				
				return retLicense;

			}
			catch (Exception e )
			{
				// Any exception, such as a path without "/bin/" or a license manager failure, is
				// logged and treated as unlicensed.
				writeToTSLog(String.Format("Error while validating License. {0}\n{1}",e.Message,e.StackTrace));
				return false;
			}
		}

		/// <summary>
		/// True when every bit of nVal2 is set in nVal1, or when nVal1's bits all lie within nVal2.
		/// E.g. status 6 with flag 4 is true, with flag 8 false, and a status of 0 is true for
		/// every flag.
		/// </summary>
		private bool IsTrue(int nVal1, int nVal2)
		{
			if(((nVal1 & nVal2) == nVal1) || ((nVal1 & nVal2) == nVal2))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends a timestamp with the request's raw URL, the message and a blank line to the log.
		/// The path is the session's ts_log_file, whose folder is created when missing, or
		/// appDir/logs/tslog.txt. Write failures are swallowed so logging never breaks the request.
		/// </summary>
		public void writeToTSLog(string s)
		{
            String appPath = appDir + "/logs/tslog.txt";
            try
            {
                object objLogFile = HttpContext.Current.Session["ts_log_file"];
                if (objLogFile != null && !string.IsNullOrEmpty(objLogFile.ToString()))
                {
                    appPath = objLogFile.ToString();

                    //If not exist, create directory. 
                    if (!Directory.Exists(Path.GetDirectoryName(appPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(appPath));
                    }
                }
            }
            catch (Exception ex)
            {
                // If the session cannot be read, the default path is used and the error text is
                // added to the message.
                appPath = appDir + "/logs/tslog.txt";
                s = s + " \nError getting log file path from config.inc\n" + ex.Message;
            }
            //need to try catch the following lines as it could prevent click through the
            //website
            try
            {
                StreamWriter lineWrite = new StreamWriter(appPath, true);
                if (lineWrite != null)
                {
                    lineWrite.WriteLine(System.DateTime.Now + ":" + HttpContext.Current.Request.RawUrl);
                    lineWrite.WriteLine(s);
                    lineWrite.WriteLine();
                    lineWrite.Flush();
                    lineWrite.Close();
                }
            }
            catch (Exception)
            {
            }
		}


		/// <summary>
		/// Same path choice and entry format as writeToTSLog, but it creates no folder, lets write
		/// exceptions reach the caller and returns the path used.
		/// </summary>
		public string writeToTSLogTest(string s)
		{
			//Check if configured log path has been supplied. If yes, then use that log file instead.
            String appPath = appDir + "/logs/tslog.txt";

            try
            {
                object objLogFile = HttpContext.Current.Session["ts_log_file"];
                if (objLogFile != null && !string.IsNullOrEmpty(objLogFile.ToString()))
                {
                    appPath = objLogFile.ToString();
                }
            }
            catch (Exception ex)
            {
                appPath = appDir + "/logs/tslog.txt";
                s = s + " \nError getting log file path from config.inc\n" + ex.Message;
            }

            StreamWriter lineWrite = new StreamWriter(appPath, true);
                if (lineWrite != null)
                {
                    lineWrite.WriteLine(System.DateTime.Now + ":" + HttpContext.Current.Request.RawUrl);
                    lineWrite.WriteLine(s);
                    lineWrite.WriteLine();
                    lineWrite.Flush();
                    lineWrite.Close();
                }

            return appPath;
		}

        /// <summary>
        /// Counts frames with GDI+ from a file path; any failure throws to the caller, which in
        /// renderPCFromFile is the last fallback before -4 is reported.
        /// </summary>
        public int GetTiffNumOfPages(string FileName)
        {
            using (Image image = Image.FromFile(FileName))
            {
                Guid guid = image.FrameDimensionsList[0];
                FrameDimension fd = new FrameDimension(guid);
                return image.GetFrameCount(fd);
            }
        }
	}

}
