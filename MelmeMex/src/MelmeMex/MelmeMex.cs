/*
 * Writes a redacted copy of a multi-frame TIFF by reading each frame from an archive file,
 * painting black rectangles listed in an XML annotation file over it, and saving the pages as one
 * multi-frame TIFF. redactTIFFFile drives the work and calls renderRedact for each page.
 * renderRedact finds the matching annot_page in the XML and calls doRedact, which turns fractional
 * coordinates into a filled rectangle. Bilevel pages are redrawn in 32-bit colour and then
 * thresholded back to 1 bit by reduceTo1Bit and SetIndexedPixel. checkRedact and hasRedact answer
 * yes-or-no questions about the same XML, one for the whole file and one per page.
 */
using System;
using System.IO;

using System.Drawing.Imaging;
using System.Drawing;

using System.Xml;

namespace MelmeMex
{
    public class MelmeMex 
    {
        public MelmeMex() {}

        /// <summary>
        /// Reads the image from archiveFile and the annotations from the path in an, then creates
        /// or truncates the file at doc, writes the result there and returns that same path.
        /// </summary>
        public string redactTIFFFile(string doc,string an,string archiveFile) {

            string srcFile = doc;

            FileStream archive =
            new FileStream(archiveFile,FileMode.Open,FileAccess.Read);

            FileStream dest =
            new FileStream(srcFile,FileMode.Create,FileAccess.Write);

            int count,i;

            System.Drawing.Image bitmap = null;

            // GDI+ needs the source stream to stay open while the image is in use, so archive is
            // closed only after bitmap has been disposed.
            bitmap = System.Drawing.Image.FromStream(archive);

            // Frames are counted and selected along the first dimension the image lists.
            System.Drawing.Imaging.FrameDimension dimension =
            new System.Drawing.Imaging.FrameDimension(bitmap.FrameDimensionsList[0]);

            count = bitmap.GetFrameCount(dimension);
            bitmap.SelectActiveFrame(dimension,0);

            Graphics g;
            System.Drawing.Imaging.ImageCodecInfo info;
            System.Drawing.Imaging.Encoder enc;
            System.Drawing.Imaging.EncoderParameter ep;
            System.Drawing.Imaging.EncoderParameters ep2;
            System.Drawing.Imaging.EncoderParameters ep4;

            ep4 = new EncoderParameters(1);

            ep4.Param[0] = new EncoderParameter(Encoder.SaveFlag,(long)EncoderValue.MultiFrame);
            System.Drawing.Imaging.ImageCodecInfo[] info2 = ImageCodecInfo.GetImageEncoders();
            // Find Tiff CODEC
            i = 0;

            while (info2[i].MimeType != "image/tiff" ) i++;

            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0,0,bitmap.Width,bitmap.Height);
            // A Bitmap built with only a size is 32bpp ARGB, which is the 4-bytes-per-pixel layout
            // that reduceTo1Bit reads.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(bitmap.Width,bitmap.Height);
            g = System.Drawing.Graphics.FromImage(b);
            // Giving the source rectangle in pixels copies the frame one-to-one, whatever its DPI.
            g.DrawImage(bitmap,rec,0,0,bitmap.Width,bitmap.Height,System.Drawing.GraphicsUnit.Pixel);
            b.SetResolution(bitmap.HorizontalResolution,bitmap.VerticalResolution);
            renderRedact(g,bitmap.Height,bitmap.Width,0,an);

            info = GetEncoderInfo("image/tiff");
            enc = Encoder.SaveFlag;
            ep2 = new EncoderParameters(2);
            ep = new EncoderParameter( enc,(long)EncoderValue.MultiFrame );
            ep2.Param[0] = ep;

            // CCITT Group 4 is used only when the first frame is bilevel; every other format gets
            // LZW.
            if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed) {
                ep2.Param[1] = new EncoderParameter(Encoder.Compression,(long)EncoderValue.CompressionCCITT4);
            } else {
                ep2.Param[1] = new EncoderParameter(Encoder.Compression,(long)EncoderValue.CompressionLZW);
            }

            Bitmap d = new Bitmap(bitmap.Width,bitmap.Height,System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            Bitmap writer;

            // The first frame's pixel format decides which bitmap becomes the multi-frame writer:
            // d for bilevel input, b otherwise. Every later SaveAdd and the final Flush go to
            // that same object, whatever the format of their own page.
            if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed) {
                reduceTo1Bit(b,d);
                d.SetResolution(bitmap.HorizontalResolution,bitmap.VerticalResolution);
                d.Save(dest,info,ep2);
                writer = d;
            } else {
                b.SetResolution(bitmap.HorizontalResolution,bitmap.VerticalResolution);
                b.Save(dest,info,ep2);
                writer = b;
            }
            g.Dispose();

            // From here on, ep2 holds two SaveFlag entries (MultiFrame and FrameDimensionPage) and
            // no compression entry, and SaveAdd uses it in that form.
            ep2.Param[1] = new EncoderParameter(Encoder.SaveFlag,(long)EncoderValue.FrameDimensionPage);
            Bitmap b2 = null;
            Bitmap b3 = null;

            if (count > 1) {
                // Save the remaining frames as further pages.

                for (i = 1; i < count; i++) {
                    bitmap.SelectActiveFrame(dimension,i);

                    if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed) {
                        // A bilevel page without annotations skips the colour round trip and is
                        // appended straight from the source frame.
                        if (hasRedact(i,an)) {
                            rec = new System.Drawing.Rectangle(0,0,bitmap.Width,bitmap.Height);
                            Bitmap page = new System.Drawing.Bitmap(bitmap.Width,bitmap.Height);
                            g = System.Drawing.Graphics.FromImage(page);
                            g.DrawImage(bitmap,rec,0,0,bitmap.Width,bitmap.Height,System.Drawing.GraphicsUnit.Pixel);
                            renderRedact(g,bitmap.Height,bitmap.Width,i,an);
                            g.Dispose();

                            if (b2 != null) b2.Dispose();
                            b2 = new Bitmap(bitmap.Width,bitmap.Height,System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
                            reduceTo1Bit(page,b2);
                            page.Dispose();
                            b2.SetResolution(bitmap.HorizontalResolution,bitmap.VerticalResolution);
                            writer.SaveAdd(b2,ep2);
                        } else {
                            writer.SaveAdd(bitmap,ep2);
                        }
                    } else {
                        rec = new System.Drawing.Rectangle(0,0,bitmap.Width,bitmap.Height);
                        if (b3 != null) b3.Dispose();
                        b3 = new System.Drawing.Bitmap(bitmap.Width,bitmap.Height);
                        g = System.Drawing.Graphics.FromImage(b3);
                        g.DrawImage(bitmap,rec,0,0,bitmap.Width,bitmap.Height,System.Drawing.GraphicsUnit.Pixel);
                        renderRedact(g,bitmap.Height,bitmap.Width,i,an);
                        g.Dispose();
                        // The page keeps the source DPI, as the first page does.
                        b3.SetResolution(bitmap.HorizontalResolution,bitmap.VerticalResolution);
                        writer.SaveAdd(b3,ep2);
                    }
                }
            }
            // Flush finishes the multi-frame file; it must come after the last SaveAdd and before
            // dest is closed.
            ep = new EncoderParameter( enc,(long)EncoderValue.Flush);
            ep2.Param[0] = ep;
            writer.SaveAdd( ep2 );

            bitmap.Dispose();
            b.Dispose();
            d.Dispose();

            if (b2 != null) b2.Dispose();
            if (b3 != null) b3.Dispose();

            archive.Close();
            dest.Close();
            return srcFile;
        }

        /// <summary>
        /// Returns true if any jso element anywhere in the file, on any page, has text starting
        /// with "red"; returns false if the file is missing.
        /// </summary>
        public bool checkRedact(string doc) {
            string srcFile = doc;

            if (!System.IO.File.Exists(srcFile))  return false;
            XmlTextReader m_tr = new XmlTextReader(srcFile);
            // With no resolver, external DTDs and entities are not fetched while the file is read.
            m_tr.XmlResolver = null;
            while(m_tr.Read()) {
                XmlNodeType nType = m_tr.NodeType;
                if (nType == XmlNodeType.Element) {
                    if (m_tr.Name.ToString() == "jso") {
                        // This moves to the node right after the start tag, so the text must
                        // follow the tag directly; whitespace or a child element there makes Value
                        // fail to match.
                        m_tr.Read();
                        if (m_tr.Value.ToString().StartsWith("red", StringComparison.Ordinal)) {
                            m_tr.Close();
                            return true;
                        }
                    }
                }
            }
            m_tr.Close();
            return false;
        }

        /// <summary>
        /// Coordinates are fractions of the page, with y measured up from the bottom. For example,
        /// Width 1000, Height 2000, x1 0.1, y1 0.9, x2 0.5, y2 0.7 fill a 400×400 rectangle at
        /// (100, about 200). Width and height come out positive only when x2 &gt; x1 and y2 &lt;
        /// y1.
        /// </summary>
        public void doRedact(Graphics g,int Height,int Width,float x1,float y1,float x2,float y2) {
            System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            float xx = 0.0f,yy = 0.0f,ww = 0.0f,hh = 0.0f;

            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();

            System.Drawing.Point p;

            xx = (x1 * Width);
            yy =  ((1.0f-y1) * Height);
            ww = (x2 * Width) - (x1 * Width);
            hh = ((1.0f-y2) * Height) -
                ((1.0f-y1) * Height);

           p = new System.Drawing.Point( (int)(Width / 2.0f),(int)(Height / 2.0f));
           g.FillRectangle(drawBrush,xx,yy,ww,hh);
        }

        public void renderRedact(Graphics g,int Height,int Width,int pageNumber,string doc) {
            string[] coord;
            // Turns the zero-based frame index into the one-based value of the page attribute; for
            // example, frame 0 matches page="1".
            pageNumber++;
            string srcFile=doc,pdf_params = "";

            if (!System.IO.File.Exists(srcFile))  return;
            XmlTextReader m_tr = new XmlTextReader(srcFile);
            m_tr.XmlResolver = null;
            string strN;
            bool choice = false;

            while(m_tr.Read()) {
                XmlNodeType nType = m_tr.NodeType;
                if (nType == XmlNodeType.Element) {
                    if (m_tr.Name.ToString() == "annot_page") {
                        // choice is reset only at the next annot_page start tag, so elements after
                        // the matching page's end tag still count as part of it until another
                        // annot_page appears.
                        choice = false;
                        strN = m_tr.GetAttribute("page");
                        if (strN == pageNumber.ToString()) {
                            choice = true;
                            srcFile = srcFile + "\nPage " + strN;
                        }
                    } else {
                    if (choice)
                        if (m_tr.Name.ToString() == "pdf_params") { // Get PDF_Params
                        m_tr.Read();
                        // pdf_params keeps its last value between elements, so each jso uses the
                        // most recent pdf_params read before it. If there is none yet, it is
                        // empty, and the indexing below throws.
                        pdf_params = m_tr.Value.ToString();
                    }

                    if (choice)
                        if (m_tr.Name.ToString() == "jso") {
                        m_tr.Read();

                        if (m_tr.Value.ToString().StartsWith("red", StringComparison.Ordinal)) {
                        //redact
                            srcFile = srcFile + "\nRedact " + pdf_params;
                            // Expects at least four space-separated numbers: x1 y1 x2 y2. With
                            // fewer, the indexing throws. The numbers are written with a decimal
                            // point, whatever the culture.
                            coord = pdf_params.Split(' ');
                            srcFile = srcFile + "\n" + coord[0];
                            srcFile = srcFile + "\n" + coord[1];
                            srcFile = srcFile + "\n" + coord[2];
                            srcFile = srcFile + "\n" + coord[3];
                            doRedact(g,Height,Width,System.Convert.ToSingle(coord[0],System.Globalization.CultureInfo.InvariantCulture),System.Convert.ToSingle(coord[1],System.Globalization.CultureInfo.InvariantCulture),System.Convert.ToSingle(coord[2],System.Globalization.CultureInfo.InvariantCulture),System.Convert.ToSingle(coord[3],System.Globalization.CultureInfo.InvariantCulture));
                       }
                        }
                    }
                }
            }
            m_tr.Close();
        }


        /// <summary>
        /// Returns true as soon as the requested zero-based page has any jso element, whatever its
        /// text; renderRedact then draws only the entries starting with "red".
        /// </summary>
        public bool hasRedact(int pageNumber,string doc) {

            string[] ua;
            pageNumber++;
            string srcFile=doc,pdf_params = "";

            if (!System.IO.File.Exists(srcFile))  return false;
            XmlTextReader m_tr = new XmlTextReader(srcFile);
            m_tr.XmlResolver = null;
            string strN;
            bool choice = false;

            while(m_tr.Read()) {
                XmlNodeType nType = m_tr.NodeType;
                if (nType == XmlNodeType.Element) {
                    if (m_tr.Name.ToString() == "annot_page") {
                        choice = false;
                        strN = m_tr.GetAttribute("page");
                        if (strN == pageNumber.ToString()) {
                            choice = true;
                            srcFile = srcFile + "\nPage " + strN;
                        }
                    } else {
                        if (choice)
                        if (m_tr.Name.ToString() == "jso") {
                            m_tr.Close();
                            return true;
                        }
                    }
                }
            }
            m_tr.Close();
            return false;
        }

        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, or null if none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();

            for(j = 0; j < encoders.Length; ++j) {
                if(encoders[j].MimeType == mimeType) {
                    return encoders[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Thresholds s into d pixel by pixel. It reads s as 4 bytes per pixel in blue, green, red,
        /// alpha order, so s must be 32bpp and no larger than d. Alpha is ignored.
        /// </summary>
        public void reduceTo1Bit(System.Drawing.Bitmap s, System.Drawing.Bitmap d) {

                BitmapData srcData = s.LockBits(new System.Drawing.Rectangle(0,0,s.Width,s.Height),System.Drawing.Imaging.ImageLockMode.ReadOnly,s.PixelFormat);
                BitmapData dstData = d.LockBits(new System.Drawing.Rectangle(0,0,d.Width,d.Height),ImageLockMode.ReadWrite,System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
                int x,y;

                for (y = 0;y < s.Height;y++) {
                    for (x = 0;x < s.Width;x++) {
                        // The row offset comes from Stride, not from Width × 4, because of the
                        // padding GDI+ may add at the end of each row.
                        int pos = y * srcData.Stride + x * 4;
                        // GetBrightness is (max + min) / 2 of the channels. Pure red gives (1 + 0)
                        // / 2 = 0.5 and is not set, while grey 128 gives about 0.502 and is set.
                        // Pixels at or below the threshold keep whatever bit d already held.
                        if (System.Drawing.Color.FromArgb(
                            System.Convert.ToInt32(System.Runtime.InteropServices.Marshal.ReadByte(srcData.Scan0,pos+2)),
                            System.Convert.ToInt32(System.Runtime.InteropServices.Marshal.ReadByte(srcData.Scan0,pos+1)),
                            System.Convert.ToInt32(System.Runtime.InteropServices.Marshal.ReadByte(srcData.Scan0,pos))).GetBrightness() > 0.5F)
                                SetIndexedPixel(x,y,dstData,true);

                    }
                }

                d.UnlockBits(dstData);
                s.UnlockBits(srcData);
        }

        /// <summary>
        /// Bits are packed eight pixels per byte, with the most significant bit first. For example,
        /// x = 10 is byte 1 of the row with mask 0x80 &gt;&gt; 2 = 0x20. The byte is read, changed
        /// and written back, so the other seven pixels in it are kept.
        /// </summary>
        protected void SetIndexedPixel(int x,int y,BitmapData bmd,bool pixel) {
            int index = y * bmd.Stride + (x>>3);
            byte p = System.Runtime.InteropServices.Marshal.ReadByte(bmd.Scan0,index);
            byte mask = (byte)(0x80>>(x&0x7));
            if (pixel)
                p |= mask;
            else
                p &= (byte)(mask^0xFF);

            System.Runtime.InteropServices.Marshal.WriteByte(bmd.Scan0,index,p);
        }

    }
}
