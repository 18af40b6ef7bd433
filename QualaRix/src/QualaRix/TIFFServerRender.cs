/*
 * Serves one page of a document in a given folder over HTTP, either as a page count or as a
 * picture scaled to fit a requested box. Query values FN, PC, PN, RO, WI and HI are read first,
 * then the document is opened and rasterized. The step counter records how far the work got, so
 * any exception is answered with that number and the message. The page goes out as PNG when
 * unrotated, or as JPEG after a quarter-turn rotation.
 */
using System;
using System.Drawing;
using System.Web;
using System.Drawing.Imaging;

namespace QualaRix
{
	public class TIFFServerRender
	{
        public static void renderImage(string dpi_s, string resize_quality_s, string path, bool isLicensed)
        {
            string fn = "";
            string pc = "";
            string w = "";
            string h = "";
            int page = 0;
            int rot = 0;
            int step = 0;
            ceTe.DynamicPDF.Rasterizer.InputPdf source = null;
            ceTe.DynamicPDF.Rasterizer.PdfRasterizer converter = null;
            try
            {
                // Buffered output is discarded so the reply holds only the count, the image or the
                // error text.
                HttpContext.Current.Response.Clear();
                // A missing FN makes ToString throw, which is reported as STEP 0.
                fn = HttpContext.Current.Request["FN"].ToString();
                // Only documents inside the folder given as path are drawn.
                if (!System.IO.Path.GetFullPath(fn).StartsWith(System.IO.Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar))
                    throw new UnauthorizedAccessException("The document is not in the document folder.");
                if (HttpContext.Current.Request["PC"] != null)
                {
                    pc = HttpContext.Current.Request["PC"].ToString();
                }
                if (HttpContext.Current.Request["PN"] != null)
                {
                    try
                    {
                        // PN is 1-based, so PN=3 selects index 2; a missing or unparsable PN
                        // leaves the first page.
                        page = int.Parse(HttpContext.Current.Request["PN"])-1;
                    }
                    catch
                    {
                    }
                }
                if (HttpContext.Current.Request["RO"] != null)
                {
                    try
                    {
                        rot = int.Parse(HttpContext.Current.Request["RO"]);
                    }
                    catch
                    {
                    }
                }
                if (HttpContext.Current.Request["WI"] != null)
                {
                    w = HttpContext.Current.Request["WI"];
                }
                if (HttpContext.Current.Request["HI"] != null)
                {
                    h = HttpContext.Current.Request["HI"];
                }
                
                // Each step number is set just before the call it names, so the error reply shows
                // which stage failed.
                step = 2;
                source = new ceTe.DynamicPDF.Rasterizer.InputPdf(fn);
                step = 3;
                converter = new ceTe.DynamicPDF.Rasterizer.PdfRasterizer(source);
                ceTe.DynamicPDF.Rasterizer.PdfRasterizer.AddLicense("YOUR-DYNAMICPDF-RASTERIZER-LICENSE-KEY");
                step = 1;

                // Only the exact value "Y" returns the page count; any other PC value draws a
                // page.
                if (pc == "Y")
                {
                    step = 4;
                    HttpContext.Current.Response.ContentType = "text/html";
                    HttpContext.Current.Response.Write("afPageCount=" + converter.Pages.Count + ";isJPEGTIFF=0;");
                }
                else
                {

                    step = 5;
                    ceTe.DynamicPDF.Rasterizer.PngImageFormat pngFormat = new ceTe.DynamicPDF.Rasterizer.PngImageFormat(ceTe.DynamicPDF.Rasterizer.PngColorFormat.Rgb);
                    ceTe.DynamicPDF.Rasterizer.BmpColorFormat bmpFormat = ceTe.DynamicPDF.Rasterizer.BmpColorFormat.Rgb;
                    ceTe.DynamicPDF.Rasterizer.BmpImageFormat bmpImgformat = new ceTe.DynamicPDF.Rasterizer.BmpImageFormat(bmpFormat);

                    int width = 0;
                    try
                    {
                        // A missing or non-numeric size stays 0 and is derived from the other side
                        // below.
                        width = (int)decimal.Parse(w);
                    }
                    catch
                    {
                    }
                    int height = 0;
                    try
                    {
                        height = (int)decimal.Parse(h);
                    }
                    catch
                    {
                    }
                    
                    // With neither size given, the page is 750 pixels wide, as in the TIFF viewer.
                    if (width == 0 && height == 0)
                        width = 750;
                    if (width == 0)
                    {
                        // The missing side follows the page's shape: a 612 by 792 page asked for
                        // width 750 gets a height of about 750·792/612, roughly 970.
                        width = (int)(source.Pages[page].Width * ((height * 1000) / source.Pages[page].Height)) / 1000;
                    }
                    if (height == 0)
                    {
                        height = (int)(source.Pages[page].Height * ((width * 1000) / source.Pages[page].Width)) / 1000;
                    }
                    // The box is then shrunk on one side to match the page's shape, so the picture
                    // fits inside the requested width and height.
                    double hScale = source.Pages[page].Width / source.Pages[page].Height;
                    double wScale = (double)width / height;
                    // A box wider in shape than the page keeps its height: WI=750, HI=500 on a 612
                    // by 792 page gives width about 612·500/792, roughly 386.
                    if (wScale < hScale)
                    {
                        height = (int)(source.Pages[page].Height * ((width * 1000) / source.Pages[page].Width)) / 1000;
                    }
                    else
                    {
                        width = (int)(source.Pages[page].Width * ((height * 1000) / source.Pages[page].Height)) / 1000;
                    }

                    step = 6;

                    ceTe.DynamicPDF.Rasterizer.FixedImageSize fixedSize = new ceTe.DynamicPDF.Rasterizer.FixedImageSize(width, height);
                    ceTe.DynamicPDF.Rasterizer.MaxImageSize maxSize = new ceTe.DynamicPDF.Rasterizer.MaxImageSize(width, height);

                    if (rot == 0)
                    {
                        // With no rotation the page is drawn straight to PNG bytes, no larger than
                        // the computed size.
                        HttpContext.Current.Response.BinaryWrite((converter.Pages[page].Draw(pngFormat, maxSize)));
                    }
                    else
                    {
                        // Any nonzero RO takes this path, so a value other than 90, 180 or 270
                        // still yields an unrotated JPEG.
                        Bitmap drawn = converter.Pages[page].DrawToBitmap(ceTe.DynamicPDF.Rasterizer.BitmapColorFormat.Bgr, maxSize,false);
                        // The drawn bitmap is copied into a new Bitmap, and the rasterizer's
                        // bitmap is disposed straight after the copy.
                        Bitmap bitmap = new Bitmap(drawn);
                        drawn.Dispose();

                        if (rot == 90)
                        {
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        }
                        else if (rot == 180)
                        {
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        }
                        else if (rot == 270)
                        {
                            bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        }
                        // The rotated page is encoded as JPEG directly into the response stream.
                        bitmap.Save(HttpContext.Current.Response.OutputStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        bitmap.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is HTML-encoded because it is written into a reply that may be shown
                // as HTML.
                HttpContext.Current.Response.Write("STEP " + step + "<BR>" + HttpUtility.HtmlEncode(ex.Message));
                HttpContext.Current.Response.End();
            }
            finally
            {
                // Either object stays null if its construction failed, so only what was created is
                // disposed.
                if (source != null)
                    source.Dispose();
                if (converter != null)
                    converter.Dispose();
            }
            // Ends the reply once the count or image has been written.
            HttpContext.Current.Response.End();
        }
    }
}
