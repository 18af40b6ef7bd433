/*
 * Rewrites a multi-page TIFF to follow the page order, document splits and rotations posted by the
 * client, or, when asked, crops a zone from one page. Page_Load first handles the ZONE request and
 * the lock check. It then parses the colon-separated page list into per-document comma lists and
 * counts the documents in the docCount field, which doSave reads afterwards. doSave decodes each
 * page through the backend named in Session["ts_net_backend"] (CUSTOM, LIBTIFF, or otherwise GDI+
 * on a file stream), rotates it and encodes each document as a multi-frame TIFF in memory. It then
 * splits the annotation XML to match, archives, writes the files and unlocks, writing progress and
 * diagnostic text into the response throughout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welsavex.TIFF;
using ValteVel;
using SolraTro;
using System.Drawing.Imaging;
using BitMiracle.LibTiff.Classic;

namespace gdi {
	public class WebForm1 : System.Web.UI.Page {
		/// <summary>
		/// Count of "X" separators in the pages list. Documents are numbered 0 through docCount, so
		/// a list without any X gives one document; Page_Load sets it before doSave sizes its
		/// arrays from it.
		/// </summary>
		private int docCount=0;
		List<TiffTags> tags = new List<TiffTags>();
		// This object is the connector to the ValteVel API for COM/NET
		ValteVel.ValteVel t = null;

		/// <summary>
		/// Crops a rectangle, given as percentages of the page size, out of one page. It hands the
		/// result as TIFF bytes to SolraTro.SetZonedImage, then writes script to the parent frames
		/// reporting the outcome.
		/// </summary>
		private void doZone() {
			// Get the form values
			string FileName=Request["FN"];
			string Page=Request["PS"];
			string StartX=Request["ZSX"];
			string EndX=Request["ZEX"];
			string StartY=Request["ZSY"];
			string EndY=Request["ZEY"];
			// The folder check runs before any file is opened.
			if(!ValteVel.ValteVel.isInDocFolder(FileName)) throw new UnauthorizedAccessException(FileName+" is not in the document folder.");

			System.Drawing.Image i=null;
			FrameDimension fd = null;
			// Opened for every backend but read only by the default branch. GDI+ needs the stream
			// behind Image.FromStream to stay open while the image is in use, so it is closed only
			// after the crop.
			FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
			// PS is 1-based while frame and directory indexes are 0-based, so PS=3 selects index
			// 2. A non-numeric value makes int.Parse throw into Page_Load's catch.
			short p = (short)(int.Parse(Page) - 1);
			// A missing session value compares unequal to both names and falls through to the GDI+
			// branch.
			if ((string)Session["ts_net_backend"] == "CUSTOM")
            {
                i = System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(FileName));
                fd = new FrameDimension(i.FrameDimensionsList[0]);
                i.SelectActiveFrame(fd, p); 
            }
            else if ((string)Session["ts_net_backend"] == "LIBTIFF")
            {
                Tiff tif = Tiff.Open(FileName, "r");
                tif.SetDirectory(p);
                i=GetBitmapFormTiff(tif, p);
                tif.Close();
            }
            else 
            {
                i = System.Drawing.Image.FromStream(fs);
                fd = new FrameDimension(i.FrameDimensionsList[0]);
                i.SelectActiveFrame(fd, p);    
            }
			double iHeight=i.Height;
			double iWidth=i.Width;
			// Convert Percentages to pixel values
			double dStartX=double.Parse(StartX);
			double dStartY=double.Parse(StartY);
			double dEndX=double.Parse(EndX);
			double dEndY=double.Parse(EndY);
			// Percentages become pixels: on a 2000-pixel-wide page, ZSX=10 and ZEX=35 give 200 and
			// 700, so the zone is 500 pixels wide.
			double zSX=(iWidth*dStartX)/100;
			double zSY=(iHeight*dStartY)/100;
			double zEX=(iWidth*dEndX)/100;
			double zEY=(iHeight*dEndY)/100;
			// Calc width and height
			int zWidth=(int)(zEX-zSX);
			int zHeight=(int)(zEY-zSY);
			// create bitmap for marking zone
			System.Drawing.Bitmap ZonedBitmap=new System.Drawing.Bitmap(zWidth, zHeight);
			// get graphics from it
			System.Drawing.Graphics gfxZoned=System.Drawing.Graphics.FromImage(ZonedBitmap);
			// The source rectangle has the same size as the destination, so pixels are copied 1:1
			// from the zone's top-left corner without scaling.
			gfxZoned.DrawImage(i, new Rectangle(0,0, ZonedBitmap.Width, ZonedBitmap.Height), (int)zSX, (int)zSY, ZonedBitmap.Width, ZonedBitmap.Height,  GraphicsUnit.Pixel);
			MemoryStream Memory = new MemoryStream();
			// Encoding into memory before the disposals below leaves the stream holding the zone
			// independently of the bitmaps.
			ZonedBitmap.Save(Memory, System.Drawing.Imaging.ImageFormat.Tiff);
			i.Dispose();
			ZonedBitmap.Dispose();
			gfxZoned.Dispose();
			fs.Close();
			if(SolraTro.SolraTro.SetZonedImage(FileName,Memory)) {
				Response.Write("<SCRIPT>"+
					"\tvar z=parent.atf001.document.getElementById(\"zoom\");z.style.visibility=\"hidden\";"+
					"parent.atf003.doCapZoneGrey();"+
					"</SCRIPT>");
			}else{
				Response.Write("<SCRIPT>alert(\"An error occurred while capturing the selected zone\")</SCRIPT>");
			}

		}

		/// <summary>
		/// Handles every request. A ZONE=Y request is served by doZone alone; otherwise the lock
		/// step runs, the page list is parsed and the file is rebuilt by doSave.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e) {
			// Create the TIFFServerAPI connector
			try {
				t = new ValteVel.ValteVel();
				string doZ=Request["ZONE"];
				if(doZ=="Y") {
					doZone();
					// Response.End raises ThreadAbortException, which the empty catch below
					// absorbs, so nothing after this runs for a zone request.
					Response.End();
				}
				// "Y" tests and takes the lock, then ends the request; "U" releases the lock and
				// carries on to the save; any other value skips locking.
				string checkLock=Request["checklock"];
				// These lists are only echoed and read as numbers, so they are kept HTML-encoded.
				string Splits=HttpUtility.HtmlEncode(Request["splits"]);
				string Pages=HttpUtility.HtmlEncode(Request["pages"]);
				string Rotations=HttpUtility.HtmlEncode(Request["rotations"]);
				string FileName=Request["filename"];

				// One slot per document, indexed by docCount. A list with 100 or more X separators
				// runs past the end and lands in the error handler.
				string[] splits=new string[100];
				string[] pages=new string[100];
				Response.Write("<script src=messages.js></script>");
				if(checkLock=="Y") {
					t.writeToTSLog("Checking Lock..."+FileName);
					FenmeVio.TIFFServerAudit.logAction("EDIT"); 	
					if(!SolraTro.SolraTro.Lock(FileName)) {
						// On lock failure the parent is told the document was locked, message 1020
						// is shown and the top window switches from EDIT to SHOW.
						Response.Write("parent.waslocked=true; tsMessage(1020,\"\",\"\"); parent.parent.location=(parent.parent.location+'').replace(\"EDIT\",\"SHOW\");");
					} else {
						Response.Write("parent.waslocked=false;");
					}
					Response.End();
				} else if(checkLock=="U") {
					t.writeToTSLog("Unlocking..."+FileName);
					SolraTro.SolraTro.UnLock(FileName);
				} else {
					t.writeToTSLog("Not Checking Lock...");
				}	

				Response.Write("<BR>Filename="+HttpUtility.HtmlEncode(FileName));
				Response.Write("<BR>Splits="+Splits);
				Response.Write("<BR>Pages="+Pages);
				Response.Write("<BR>Rotations="+Rotations);
				Response.Write("<BR>");

				// Example: pages "3:1:X:2:4" gives pages[0]="3,1", docCount=1 and pages[1]="2,4".
				// The X entries stay in pagesSplit, and rotations is split the same way and
				// indexed by position in doSave.
				string[] pagesSplit=Pages.Split(':');
				string[] rotationsSplit=Rotations.Split(':');
				int i=0;
				int j=0;
				// Each document's entry starts empty so its first number gets no leading comma;
				// the X branch resets the next slot the same way.
				pages[0]="";
				for(i=0; i<pagesSplit.Length; i++){
					if(pagesSplit[i]=="X") {
						docCount++;
						Response.Write("<BR>");
						j=i;
						pages[docCount]="";
					} else {
						if(pages[docCount]!="") pages[docCount]+=",";
						pages[docCount]+=pagesSplit[i];
					}
					Response.Write(pagesSplit[i]+",");;
				}
				System.GC.Collect();
				t.writeToTSLog("Editing File "+FileName);
				// Checked after the lock step and before anything is read or overwritten.
				if(!ValteVel.ValteVel.isInDocFolder(FileName)) throw new UnauthorizedAccessException(FileName+" is not in the document folder.");
				doSave(FileName, pagesSplit, rotationsSplit, pages);

			} catch(System.Threading.ThreadAbortException) {
			} catch(System.Exception excep) {
				Response.Write("<SCRIPT>alert('An error occured while saving. A message has been written to the log file');</SCRIPT>");
				// Message, source, inner exception and stack trace are joined with colons into one
				// log entry.
				t.writeToTSLog(excep.Message + ":" + excep.Source + ":" + excep.InnerException + ":" + excep.StackTrace);
				Response.End();
			}

		}

		/// <summary>
		/// Turns an image into 1 bit per pixel. Each pixel whose blue, green and red bytes sum
		/// above 500 sets its bit and the others stay 0, packed eight pixels per byte with the
		/// leftmost pixel in the highest bit.
		/// </summary>
		public static Bitmap ConvertToBitonal(Bitmap original)
		{
			Bitmap source = null;
			
			// If original bitmap is not already in 32 BPP, ARGB format, then convert
			if (original.PixelFormat != PixelFormat.Format32bppArgb)
			{
				// Redrawing into 32bpp ARGB gives the fixed 4-byte layout (blue, green, red, alpha
				// in memory) that the loop below relies on; this copy is disposed at the end.
				source = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
				source.SetResolution(original.HorizontalResolution, original.VerticalResolution);
				using (Graphics g = Graphics.FromImage(source))
				{
					g.DrawImageUnscaled(original, 0, 0);
				}
			}
			else
			{
				source = original;
			}
			
			// Lock source bitmap in memory
			BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width,
				source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			
			// Copy image data to binary array
			int imageSize = sourceData.Stride * sourceData.Height;
			// The source pixels are copied out once, so the loop reads a managed array instead of
			// locked memory.
			byte[] sourceBuffer = new byte[imageSize];
			System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, imageSize);
			
			// Unlock source bitmap
			source.UnlockBits(sourceData);
			
			// Create destination bitmap
			Bitmap destination = new Bitmap(source.Width, source.Height,
				PixelFormat.Format1bppIndexed);
			// Resolution is carried over so the bitonal page keeps its physical size.
			destination.SetResolution(original.HorizontalResolution, original.VerticalResolution);
			
			// Lock destination bitmap in memory
			BitmapData destinationData = destination.LockBits(new Rectangle(0, 0,
				destination.Width, destination.Height), ImageLockMode.WriteOnly,
				PixelFormat.Format1bppIndexed);
			
			// Create destination buffer
			imageSize = destinationData.Stride * destinationData.Height;
			byte[] destinationBuffer = new byte[imageSize];
			
			int sourceIndex = 0;
			int destinationIndex = 0;
			int pixelTotal = 0;
			byte destinationValue = 0;
			// Bit mask for the current pixel in the output byte: 128 for the first of each group
			// of eight, halved per pixel down to 1.
			int pixelValue = 128;
			int height = source.Height;
			int width = source.Width;
			// Example: a pixel with blue 150, green 160 and red 200 sums to 510 and sets its bit,
			// while 160, 170, 170 sums to exactly 500 and does not. In the default 1bpp palette a
			// set bit is white.
			int threshold = 500;
			
			// Iterate lines
			for (int y = 0; y < height; y++)
			{
				// Each row starts at its stride, because rows may be padded beyond width times
				// bytes per pixel.
				sourceIndex = y * sourceData.Stride;
				destinationIndex = y * destinationData.Stride;
				destinationValue = 0;
				pixelValue = 128;
				
				// Iterate pixels
				for (int x = 0; x < width; x++)
				{
					// Compute pixel brightness (i.e. total of Red, Green, and Blue values)
					pixelTotal = sourceBuffer[sourceIndex] + sourceBuffer[sourceIndex + 1] +
						sourceBuffer[sourceIndex + 2];
					if (pixelTotal > threshold)
					{
						destinationValue += (byte)pixelValue;
					}
					// After the eighth pixel the byte is stored and the mask restarts at 128.
					if (pixelValue == 1)
					{
						destinationBuffer[destinationIndex] = destinationValue;
						destinationIndex++;
						destinationValue = 0;
						pixelValue = 128;
					}
					else
					{
						pixelValue >>= 1;
					}
					sourceIndex += 4;
				}
				// A row whose width is not a multiple of eight leaves a partial byte, which is
				// written here. For width 10, the last two pixels sit in bits 128 and 64 of the
				// row's second byte.
				if (pixelValue != 128)
				{
					destinationBuffer[destinationIndex] = destinationValue;
				}
			}
			
			// Copy binary image data to destination bitmap
			System.Runtime.InteropServices.Marshal.Copy(destinationBuffer, 0,
				destinationData.Scan0, imageSize);
			
			// Unlock destination bitmap
			destination.UnlockBits(destinationData);
			
			// Dispose of source if not originally supplied bitmap
			if (source != original)
			{
				// Only the temporary 32bpp copy is released; the caller's bitmap is left alone.
				source.Dispose();
			}
			
			// Return
			return destination;
		} 

		/// <summary>
		/// Builds a 32bpp bitmap from the directory currently selected in tif, so callers call
		/// SetDirectory first. Pixels come from ReadRGBAImage, and the result is null if that read
		/// fails.
		/// </summary>
		private static Bitmap GetBitmapFormTiff(Tiff tif, short pagenum)
		{
			FieldValue[] value = tif.GetField(TiffTag.IMAGELENGTH);
			int imageHeight = value[0].ToInt();
		
			value = tif.GetField(TiffTag.IMAGEWIDTH);
			int imageWidth = value[0].ToInt();
		
			value = tif.GetField(TiffTag.BITSPERSAMPLE);
			short bps = value[0].ToShort();
		
			value = tif.GetField(TiffTag.SAMPLESPERPIXEL);
			short spp = value[0].ToShort();
		
			value = tif.GetField(TiffTag.PHOTOMETRIC);
			Photometric photo = (Photometric)value[0].ToInt();
		
			// The resolution tags are optional; without them the bitmap keeps its 96 dpi.
			value = tif.GetField(TiffTag.XRESOLUTION);
			int xResolution = value == null ? 96 : (int)value[0].ToInt();
		
			value = tif.GetField(TiffTag.YRESOLUTION);
			int yResolution = value == null ? 96 : (int)value[0].ToInt();
		
			// One packed int per pixel, width times height entries.
			int[] raster = new int[imageHeight * imageWidth];
			if (!tif.ReadRGBAImage(imageWidth, imageHeight, raster))
				return null;
		
			Bitmap bmp = new Bitmap(imageWidth, imageHeight, PixelFormat.Format32bppRgb);
			Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData data = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
		
			byte[] pixels = new byte[data.Stride * data.Height];
		
			for (int y = 0; y < bmp.Height; y++)
			{
				int rasterOffset = y * bmp.Width;
				// ReadRGBAImage stores rows from the bottom of the image up, so raster row y goes
				// to bitmap row height-y-1. With height 100, raster row 0 becomes row 99.
				int bitsOffset = (bmp.Height - y - 1) * data.Stride;
		
				for (int x = 0; x < bmp.Width; x++)
				{
					int rgba = raster[rasterOffset++];
					// Each packed value holds red in its lowest byte and alpha in its highest,
					// while GDI+ 32bpp memory order is blue, green, red, alpha; hence the shifts.
					pixels[bitsOffset++] = (byte)((rgba >> 16) & 0xff); // Blue
					pixels[bitsOffset++] = (byte)((rgba >> 8) & 0xff);  // Green
					pixels[bitsOffset++] = (byte)(rgba & 0xff);         // Red
					pixels[bitsOffset++] = (byte)((rgba >> 24) & 0xff); // Alpha
				}
			}
		
			System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			bmp.UnlockBits(data);
			// Uses the resolution from the tags, or 96 dpi when they are absent.
			bmp.SetResolution(xResolution, yResolution);
		
			return bmp;
		}
		
		/// <summary>
		/// Builds one in-memory multi-frame TIFF per document from the pages in MDPages, applies
		/// rotations, splits the annotations to match, then archives, saves and unlocks. Each
		/// document follows the GDI+ encoder sequence: a MultiFrame Save for the first page, a
		/// FrameDimensionPage SaveAdd for each further page and a Flush SaveAdd to finish.
		/// </summary>
		private void doSave(string TIFFFileName, string[] pagesSplit, string[] rotationsSplit, string[] MDPages) {
			FenmeVio.TIFFServerAudit.logAction("SAVEEDIT"); 	
			Response.Write("DOCCOUNT="+docCount);
			// The Multi Doc pages
			int d=0;
			// Documents run from 0 to docCount inclusive.
			for(d=0; d<=docCount; d++) {
				Response.Write("<BR>Document #"+d+" has Pages : ");
				Response.Write(MDPages[d]);
			}
 
			// Calculate the number of pages
			int Pages=0;

			ImageCodecInfo info;
			// The annotation file sits next to the TIFF: "scan.tif" gives "scan_ann.xml".
			string annfile=TIFFFileName.Substring(0, TIFFFileName.LastIndexOf("."))+"_ann.xml";
			Response.Write("Anfile="+HttpUtility.HtmlEncode(annfile));
			string[] AnnString=new string[docCount+1];
			MemoryStream[] TIFFStreams=new MemoryStream[docCount+1];
			// Create the Encoder and EncoderParameter objects for the Encoder
			Encoder param;
			EncoderParameter param2;
			EncoderParameters m_ep;
 
			// Declare the image objects that we will use to save the image
			System.Drawing.Image m_newimage = null;
			System.Drawing.Image m_tiffimage = null;
			FrameDimension m_frameDimensions = null;

			// Use Tiff to load the pages one by one from the file
			Tiff tif = Tiff.Open(TIFFFileName, "r"); 

			// Now use the IMAGE object t open the file
			System.IO.FileStream TIFFFileStream = new FileStream(TIFFFileName, FileMode.Open, FileAccess.Read); 
			// The total counted here is only echoed; Pages is reassigned per document in the loop.
			if((string)Session["ts_net_backend"] == "CUSTOM")
            {
                m_tiffimage = System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(TIFFFileName));
                m_frameDimensions = new FrameDimension(m_tiffimage.FrameDimensionsList[0]);
                Pages = m_tiffimage.GetFrameCount(m_frameDimensions);
            }
            else if ((string)Session["ts_net_backend"] == "LIBTIFF")
            {
                Pages = tif.NumberOfDirectories();
            }
            else 
            {			
                m_tiffimage = System.Drawing.Image.FromStream(TIFFFileStream); 
				m_frameDimensions = new FrameDimension(m_tiffimage.FrameDimensionsList[0]);
				Pages = m_tiffimage.GetFrameCount(m_frameDimensions);
			}
		
			Response.Write ("<BR>Pages="+Pages);

			// The counting image is released; the loop opens a fresh image per page.
			if(m_tiffimage != null)
			{
				m_tiffimage.Dispose();
			}

			// i is the page number
			int i=0;

			// Returns null if no installed encoder reports this MIME type.
			info=GetEncoderInfo("image/tiff");

			// Page offset
			int PageCount=0;

			// Go through all multi doc pages	
			for(d=0; d<=docCount; d++) {			
				Response.Write ("<BR>DOC="+d);
				TIFFStreams[d]=new MemoryStream();
				Response.Write ("<BR>**0");
				// Save Space FLAG in the Parameters
				param = Encoder.SaveFlag;
				// Slot 0 carries the save flag, which changes per step; slot 1 carries the
				// compression, chosen per page from its pixel format.
				m_ep=new EncoderParameters(2);
				param2 = new EncoderParameter(param, (int)EncoderValue.MultiFrame);
				// Finally set the parameters atribute of ep
				m_ep.Param[0] = param2;
				Response.Write ("<BR>**1");
				i=0;
				//Split the multi doc array for Doc#
				pagesSplit=MDPages[d].Split(',');
				Response.Write ("<BR>**2");
		
				Response.Write("<BR>PS#="+pagesSplit.Length);
				Pages=pagesSplit.Length;	
		
				// Select the first page
				// Then go through the other pages
				short Page = (short)(int.Parse(pagesSplit[i])-1);
				Response.Write("<BR>Selecting "+(Page+1)+" ");

				if ((string)Session["ts_net_backend"]=="CUSTOM")
                {
                    m_tiffimage = System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(TIFFFileName));
                    m_frameDimensions = new FrameDimension(m_tiffimage.FrameDimensionsList[0]);
                    m_tiffimage.SelectActiveFrame(m_frameDimensions, Page);
                }
                else if ((string)Session["ts_net_backend"] == "LIBTIFF")
                {
                    tif.SetDirectory(Page);
                    FieldValue[] compressionValue = tif.GetField(TiffTag.COMPRESSION);
                    Compression compression = (Compression)compressionValue[0].ToInt();
                    // CCITT-compressed directories are bilevel. GetBitmapFormTiff returns 32bpp,
                    // so converting back to 1bpp lets the check below choose CCITT4 instead of
                    // LZW.
                    bool is1bpp = (compression == Compression.CCITTRLEW ||
                                   compression == Compression.CCITTFAX3 ||
                                   compression == Compression.CCITTFAX4 ||
                                   compression == Compression.CCITT_T4 ||
                                   compression == Compression.CCITT_T6 ||
                                   compression == Compression.CCITTRLE);
                    if (is1bpp)
                    {
                        m_tiffimage = ConvertToBitonal(GetBitmapFormTiff(tif, Page));
                    }
                    else 
                    {
                        m_tiffimage = GetBitmapFormTiff(tif, Page);
                    }
                }
                else 
                {            
                    m_tiffimage = System.Drawing.Image.FromStream(TIFFFileStream);
                    m_frameDimensions = new FrameDimension(m_tiffimage.FrameDimensionsList[0]);
                    m_tiffimage.SelectActiveFrame(m_frameDimensions, Page);
                }
				// 1bpp pages are written with CCITT Group 4 and all others with LZW.
				if(m_tiffimage.PixelFormat == PixelFormat.Format1bppIndexed)
					m_ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
				else
					m_ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);

				Response.Write ("<BR>**3");
				// Rotate if required
				if ( rotationsSplit[i+PageCount] != "0" )
				{
					// Rotations are indexed across all documents, with PageCount holding the pages
					// of earlier documents. If document 0 has two pages, the first page of
					// document 1 reads rotation entry 2. "1", "2" and "3" rotate 90, 180 and 270
					// degrees clockwise, and other values leave the page as is.
					if(rotationsSplit[i+PageCount]=="1") m_tiffimage.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
					if(rotationsSplit[i+PageCount]=="2") m_tiffimage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
					if(rotationsSplit[i+PageCount]=="3") m_tiffimage.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
					Response.Write ("<BR>P="+i+","+rotationsSplit[i]);
					// The MultiFrame save writes the first frame and makes m_tiffimage the target
					// for every SaveAdd that follows.
					m_tiffimage.Save(TIFFStreams[d], info, m_ep);
				} else {
					Response.Write ("<BR>Z="+i+","+rotationsSplit[i]);
					m_tiffimage.Save(TIFFStreams[d], info, m_ep);

				}

				param = Encoder.SaveFlag;
				param2 = new EncoderParameter(param, (int)EncoderValue.FrameDimensionPage);
			
				// Finally set the parameters atribute of ep
				m_ep.Param[0] = param2;

				// Now set the i
				i=1;

				// If there's more than one page, then write the pages
				for(i = 1; i < Pages; i++)
				{
					if( pagesSplit[i]=="X") Response.Write("<BR>");
					else {
						// Select the page we want work on 
						Page = (short)(int.Parse(pagesSplit[i])-1);
						Response.Write("<BR>Selecting (IN) "+(Page+1)+" ");

						if ((string)Session["ts_net_backend"]=="CUSTOM")
                        {
                            m_newimage = System.Drawing.Image.FromStream(SolraTro.SolraTro.GetStream(TIFFFileName));
                            m_frameDimensions = new FrameDimension(m_newimage.FrameDimensionsList[0]);
                            m_newimage.SelectActiveFrame(m_frameDimensions, Page);
                        }
                        else if ((string)Session["ts_net_backend"] == "LIBTIFF")
                        {
                            tif.SetDirectory(Page);
                            FieldValue[] compressionValue = tif.GetField(TiffTag.COMPRESSION);
                            Compression compression = (Compression)compressionValue[0].ToInt();
                            bool is1bpp = (compression == Compression.CCITTRLEW ||
                                           compression == Compression.CCITTFAX3 ||
                                           compression == Compression.CCITTFAX4 ||
                                           compression == Compression.CCITT_T4 ||
                                           compression == Compression.CCITT_T6 ||
                                           compression == Compression.CCITTRLE);
                            if (is1bpp)
                            {
                                m_newimage = ConvertToBitonal(GetBitmapFormTiff(tif, Page));
                            }
                            else 
                            {
                                m_newimage = GetBitmapFormTiff(tif, Page);
                            }
                        }
                        else
                        {     
                            m_newimage = System.Drawing.Image.FromStream(TIFFFileStream);
                            m_frameDimensions = new FrameDimension(m_newimage.FrameDimensionsList[0]);
                            m_newimage.SelectActiveFrame(m_frameDimensions, Page);
                        }
						if(m_newimage.PixelFormat == PixelFormat.Format1bppIndexed)
							m_ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
						else
							m_ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
			
						if ( rotationsSplit[i+PageCount] == "1" )
							m_newimage.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
						if ( rotationsSplit[i+PageCount] == "2" )
							m_newimage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
						if ( rotationsSplit[i+PageCount] == "3" )
							m_newimage.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
						// Appends the page as the next frame of the stream opened by the first
						// page's Save, encoded with the compression chosen for it above.
						m_tiffimage.SaveAdd(m_newimage, m_ep);						
					}

				}

				// Finally, after the pages have been written to the stream.
				// Provide the flush frame param
				param2 = new EncoderParameter(param, (int)EncoderValue.Flush);
		

				// And set it
				m_ep.Param[0] = param2;

				// and then flush	
				m_tiffimage.SaveAdd(m_ep);

				// Annotations are split using this document's original page numbers.
				AnnString[d]=SplitAnnotations(annfile, MDPages[d]);
				// The loop leaves i equal to the document's page count (1 for a one-page document,
				// since the loop body never runs). PageCount therefore advances by exactly that
				// many rotation entries.
				PageCount=PageCount+i;
				System.GC.Collect();
			}
		
			// Releasing the images, the LibTiff handle opened for every backend and the read
			// stream frees the source file before it is copied and recreated below.
			if(m_tiffimage!=null) {
				m_tiffimage.Dispose();
			}
			if(m_newimage!=null) {
				m_newimage.Dispose();
			}

			if(tif!=null) {
				tif.Close();
			}
			if(TIFFFileStream!=null) {				
				TIFFFileStream.Close();
			}

			// Archiving runs before the save so the copies keep the pre-edit file.
			if( (string)Session["edit_arch_folder"] != "") {
				doArchive(TIFFFileName, annfile);
			}

			// Save the docs
			if((string)Session["ts_net_backend"] == "CUSTOM") SolraTro.SolraTro.SaveEditedImages(TIFFFileName, TIFFStreams, annfile, AnnString);
			else SaveEditedImages(TIFFFileName, TIFFStreams, annfile, AnnString);
			// UnLock
			 if( (string)Session["lock_editdoc"] == "true") {
            if ((string)Session["ts_net_backend"] == "CUSTOM") SolraTro.SolraTro.UnLock(TIFFFileName);
			 }
			// Hides the progress indicator, shows message 1019 and switches the top window from
			// EDIT to SHOW.
			Response.Write("<SCRIPT>parent.parent.atf006.document.all.progress.style.visibility='hidden';tsMessage(1019,\"\",\"\");parent.parent.location=(parent.parent.location+'').replace(\"EDIT\",\"SHOW\");</SCRIPT>");
		}
		/// <summary>
		/// Reports success without doing anything; the page locks and unlocks through SolraTro
		/// instead.
		/// </summary>
		private bool Lock(string FileName) {
			return true;
		}
		private void UnLock(string FileName) {
		}
		/// <summary>
		/// Cuts the annotation XML down to the blocks for one document's pages and renumbers them
		/// to their positions in the new document, wrapped in a fresh root. Returns an empty string
		/// when there is no file or no matching page.
		/// </summary>
		private string SplitAnnotations(string AnnotationFileName, string Pages) {
			bool bDoesAnnotationsExist=false;
			string[] tPages=Pages.Split(',');
			string tStart="<?xml version=\"1.0\" encoding=\"ISO8859-1\" ?>\n<ts_annot>\n";
			string tEnd="</ts_annot>";
			// The trailing comma lets the last entry also be found as "n,". This test is only a
			// prefilter; the loop below compares whole entries.
			Pages=Pages+",";	
			// Without a local file nothing is read, even for the CUSTOM backend.
			if(!File.Exists(AnnotationFileName)) return "";
			StreamReader sr = File.OpenText(AnnotationFileName);
			string s;
			string asString="";
			while ((s = sr.ReadLine()) != null)
			{
				asString=asString + s + "\n";
			}
			sr.Close();
			if((string)Session["ts_net_backend"] == "CUSTOM")
            {
                // For CUSTOM, the text read above is replaced by the backend's copy.
                asString = SolraTro.SolraTro.GetAnnotations(AnnotationFileName);
            }
			int pStart=0, i, iPosition = 0;
			string thisPage;
			string[] arrThisPage;
			string OutputString="";
			// Each pass takes one annot_page block and moves the search past its start.
			while(iPosition>=0) {
				// Find the first instance
				pStart=asString.IndexOf("<annot_page", iPosition);
				if(pStart<0) {
					break;
				}
				// Then look for the end of the block
				iPosition=asString.IndexOf("</annot_page", pStart+1);
				// 13 is the length of "</annot_page>", so the block includes its closing tag. A
				// block without one makes IndexOf return -1 and Substring throw.
				thisPage=asString.Substring(pStart, iPosition-pStart+13);
				// Retrieve the page number
				// Split the section the page=""
				arrThisPage=thisPage.Split('\'');
				Response.Write("<BR>PAGE="+arrThisPage[1]);
				// But only if there's a page match
				if(Pages.IndexOf(arrThisPage[1]+",")>=0) {
					bDoesAnnotationsExist=true;
					// Go through the actual pages we're using
					for(i=0; i<tPages.Length; i++) {
						if(tPages[i]==arrThisPage[1]) {
							// Example: for pages "5,2", an annotation on page '5' is at position 0
							// and becomes page='1'.
							thisPage=thisPage.Replace("page='"+arrThisPage[1]+"'", "page='"+(i+1)+"'");
							OutputString+=thisPage;
						}
					}
				}
			}
			if(bDoesAnnotationsExist) {
				Response.Write("<BR>PAGES "+Pages+" does have annotations");
				Response.Write("<BR><TEXTAREA ROWS=20 COLS=40>"+tStart+OutputString+tEnd+"</TEXTAREA>");
				return tStart+OutputString+tEnd;
			} else {
				Response.Write("<BR>PAGES "+Pages+" does NOT have annotations");
				return "";
			}

		}
		/// <summary>
		/// Document 0 overwrites the original TIFF and annotation file, and document n goes beside
		/// them: "scan.tif" gives "scan_1.tif" and "scan_ann.xml" gives "scan_1_ann.xml".
		/// </summary>
		private void SaveEditedImages(string TIFFFileName, MemoryStream[] TIFFStreams, string AnnotationFileName, string[] AnnotationStrings) {
			int sCount=TIFFStreams.Length;
			for(int i=0; i<sCount; i++) {
				FileStream file;
				if(i==0) file=File.Create(TIFFFileName);
				else file=File.Create(TIFFFileName.Substring(0, TIFFFileName.LastIndexOf("."))+"_"+i+".tif");
				BinaryWriter BinWrite=new BinaryWriter(file);
				// GetBuffer returns the whole internal buffer, which can be longer than the data,
				// so only the bytes up to Position, where the encoder stopped, are written.
				file.Write(TIFFStreams[i].GetBuffer(), 0, (int)TIFFStreams[i].Position);
				BinWrite.Close();
				
				file.Close();
				// An empty string means the document has no annotations, so no file is written and
				// any existing file under that name is left untouched.
				if(AnnotationStrings[i]!="") {
					if(i==0) file=File.Create(AnnotationFileName);
					else file=File.Create(AnnotationFileName.Substring(0, AnnotationFileName.LastIndexOf("_"))+"_"+i+"_ann.xml");
					TextWriter twX=new StreamWriter(file);
					twX.Write(AnnotationStrings[i]);
					twX.Close();
					file.Close();
				}
			}
		}
		private void doArchive(string TIFFFileName, string AnnotationFileName) {
			DateTime ft=DateTime.UtcNow;
			// Example: folder "D:\arch", a tick count of 1234 and "C:\d\scan.tif" give
			// "D:\arch\1234scan.tif". No separator follows the ticks, so the tick count prefixes
			// the file name, and File.Copy throws if that target already exists.
			string strFolderName=((string)Session["edit_arch_folder"]+"\\"+ft.Ticks.ToString());
			string strTIFFFile=strFolderName+TIFFFileName.Substring(TIFFFileName.LastIndexOf("\\")+1);
			string strAnnotationFile=strFolderName+AnnotationFileName.Substring(AnnotationFileName.LastIndexOf("\\")+1);
			System.IO.File.Copy(TIFFFileName,strTIFFFile);
			if(System.IO.File.Exists(AnnotationFileName)) {
				System.IO.File.Copy(AnnotationFileName,strAnnotationFile );
			}
		}
		/// <summary>
		/// Linear search of the installed GDI+ encoders by MIME type; returns null when none
		/// matches.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for (j = 0; j < encoders.Length; ++j)
			{
				if (encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}
	
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that anything it wires up exists before
		/// the Init event fires.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent() {    
		}
	}
}
