/*
 * Reads named stamp definitions from a text file and writes a stamp's text onto selected pages of
 * a PDF with iTextSharp, replacing the PDF in place. StampPDFFiles finds the stamp by name through
 * GetStampVariables, sets the shared static fontStamp, then calls StampFile, which needs fontStamp
 * already set. StampFile measures the text with System.Drawing, picks a base font, angle and page
 * list through GetPageNumbers, and places the text with GetXaxis and GetYaxis. StampFile and
 * CheckTrial both copy the PDF to a sibling "trial.pdf" file, read from that copy, and overwrite
 * the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq;
using System.IO;
using Font = System.Drawing.Font;
namespace Welsavex.Tiffserver
{
    class StampPDF
    {
        /// <summary>
        /// Path that CreateBitmapImage saves its rendered PNG to.
        /// </summary>
        static string trialStamp = string.Empty;
        /// <summary>
        /// Path of an image that StampFile opens only to get a Graphics for measuring text;
        /// StampPDFFiles sets it right before each StampFile call.
        /// </summary>
        static string fontStamp = string.Empty;
        /// <summary>
        /// Draws a fixed grey message on a white PNG sized to fit the text: a 1x1 bitmap supplies a
        /// Graphics to measure with, then a bitmap of the measured size is made and drawn on.
        /// </summary>
        private static void CreateBitmapImage()
        {
            string text = "  This document was generated with an evaluation version of TIFF Junction.\n";
            text += "Documents generated with the fully licensed version do not include this page.\n\n\n";
            text += "\t\t\thttp: //www.welsavex.example";
            Bitmap img = new Bitmap(1, 1);
            int width = 0;
            int height = 0;
            Font font = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.Pixel);

            Graphics drawing = Graphics.FromImage(img);
            // Both sizes are truncated to whole pixels, so a measured 412.7 becomes 412.
            width = (int)drawing.MeasureString(text, font).Width;
            height = (int)drawing.MeasureString(text, font).Height;

            // Scales the 1x1 bitmap up to the measured size; its old content does not matter
            // because the next steps clear it to white.
            img = new Bitmap(img, new Size(width, height));

            drawing = Graphics.FromImage(img);
            drawing.Clear(System.Drawing.Color.White);

            drawing.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            drawing.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            drawing.DrawString(text, font, new SolidBrush(System.Drawing.Color.FromArgb(102, 102, 102)), 0f, 0f);
            drawing.Flush();
            img.Save(trialStamp, System.Drawing.Imaging.ImageFormat.Png);
        }
        public static void StampPDFFiles(string StampName, string pdfFileName, string StampFilePath, string StampValue)
        {
            StampVariable stamp = new StampVariable();
            if (!string.IsNullOrEmpty(StampName))
            {
                // The name match ignores case, and SingleOrDefault gives null when nothing matches
                // but throws when two stamps share a name in any mix of case.
                stamp = GetStampVariables(StampFilePath).Where(s => s.Name.ToLower() == StampName.ToLower()).SingleOrDefault();
                // The stamp is applied only if the case also matches exactly, so asking for
                // "Draft" finds a stamp named "DRAFT" but stamps nothing.
                if (stamp != null && stamp.Name == StampName)
                {
                    // Works on the lowercased path, so "C:\Cfg\Stamps.txt" becomes
                    // "c:\cfg\stamp.png"; a path without "stamps.txt" is left as the stamps file
                    // path itself.
                    fontStamp = StampFilePath.ToLower().Replace("stamps.txt", "stamp.png");
                    StampFile(stamp, pdfFileName, StampValue);
                }
            }
        }
        /// <summary>
        /// Writes a fixed Courier 30 line at (20, 20), near the bottom-left corner, on every page,
        /// in place; any exception is swallowed, so the caller cannot tell whether the file was
        /// stamped.
        /// </summary>
        public static void CheckTrial(string name)
        {
            try
            {
                string originalFile = name;
                // The whole path is lowercased before every ".pdf" is replaced, so "Doc.PDF" gives
                // "doctrial.pdf".
                string newFile = name.ToLower().Replace(".pdf", "trial.pdf");
                // File.Copy throws when the target exists, so an old copy is deleted first.
                if (File.Exists(newFile)) File.Delete(newFile);
                File.Copy(originalFile, newFile);
                // The reader works on the copy so that the FileMode.Create stream below can
                // truncate the original.
                PdfReader pdfReader = new PdfReader(newFile);
                // The stamper leaves its output stream open, so the stream is closed here.
                System.IO.FileStream output = new System.IO.FileStream(originalFile, System.IO.FileMode.Create);
                PdfStamper stamper = new PdfStamper(pdfReader, output);
                for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                {
                    PdfContentByte cb = stamper.GetOverContent(i);
                    ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase("Welsavex Evaluation", FontFactory.GetFont("Courier", 30)), 20, 20f, 0);
                }
                // The stamper must close first so the stamped PDF is written to the stream before
                // the stream and reader are closed.
                stamper.Close();
                output.Close();
                pdfReader.Close();
                // The copy is removed only on success; an exception earlier leaves it on disk.
                if (File.Exists(newFile)) File.Delete(newFile);

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Stamps the pages chosen by the stamp with its text, replacing "%s" with stampText and
        /// "%p" with the page number, using a font size, font, angle and position taken from the
        /// stamp.
        /// </summary>
        private static void StampFile(StampVariable stamp, string name, string stampText)
        {
            int diagonalflag = 0;
            float pagefontSize = 12;
            string font;
            try
            {
                // A null or unparsable size falls back to 12; the parse follows the current
                // culture's decimal separator.
                pagefontSize = float.Parse(stamp.FontSize);
            }
            catch (Exception ex)
            {
                pagefontSize = 12f;
            }
            
            Font pagefont;
            // Matches by case-insensitive substring, Helvetica first, so "Times-Roman Bold"
            // selects Times and an unknown name selects Helvetica; pagefont is only used to
            // measure text.
            if (stamp.Font.ToUpper().Contains(BaseFont.HELVETICA.ToUpper())) {
                font = BaseFont.HELVETICA;
                pagefont = new Font(BaseFont.HELVETICA.ToUpper(), pagefontSize, FontStyle.Bold, GraphicsUnit.Pixel);
               
            }
            else if (stamp.Font.ToUpper().Contains(BaseFont.TIMES_ROMAN.ToUpper())) {
                font = BaseFont.TIMES_ROMAN;
                pagefont = new Font(BaseFont.TIMES_ROMAN.ToUpper(), pagefontSize, FontStyle.Bold, GraphicsUnit.Pixel);
                
            }
            else if (stamp.Font.ToUpper().Contains(BaseFont.COURIER.ToUpper())) {
                font = BaseFont.COURIER;
                pagefont = new Font(BaseFont.COURIER.ToUpper(), pagefontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            }
            else {
                font = BaseFont.HELVETICA;
                pagefont = new Font(BaseFont.HELVETICA.ToUpper(), pagefontSize, FontStyle.Bold, GraphicsUnit.Pixel);
                
            }

            // "UP" gives a 45 degree rotation and "DOWN" 200 degrees; any other non-null value
            // keeps the 0 set above.
            if (stamp.Diagonal == null)
                diagonalflag = 0;
            else if (stamp.Diagonal.ToUpper().Contains("UP"))
                diagonalflag = 45;
            else if (stamp.Diagonal.ToUpper().Contains("DOWN"))
                diagonalflag = 200;

            System.Drawing.Bitmap stampImage = new System.Drawing.Bitmap(fontStamp);
            Graphics g = Graphics.FromImage(stampImage);
            // The measured string gets three extra spaces after stampText but keeps "%p"
            // unreplaced, and its pixel size is later used as PDF points.
            SizeF size = g.MeasureString(stamp.Text.Replace("%s", stampText+"   "), pagefont);
            g.Dispose();
            stampImage.Dispose();
            pagefont.Dispose();
            int padX = 0;
            int Width = (int)size.Width + padX;
            // Three units are added to the measured height.
            int Height = (int)size.Height + 3;
            string originalFile = name;
            // Same copy scheme as CheckTrial; here the copy is left on disk after stamping.
            string newFile = name.ToLower().Replace(".pdf", "trial.pdf");
            if (File.Exists(newFile)) File.Delete(newFile);
            File.Copy(originalFile, newFile);
            // The reader is opened before the output stream, so a copy that fails to open as a PDF
            // throws before the original is truncated.
            PdfReader pdfReader = new PdfReader(newFile);
            System.IO.FileStream output = new System.IO.FileStream(originalFile, System.IO.FileMode.Create);
            PdfStamper stamper = new PdfStamper(pdfReader, output);
            try
            {
                int n = pdfReader.NumberOfPages;
                // Every number returned is at most n, because GetPageNumbers caps its exclusive
                // end at n + 1.
                List<int> pages = GetPageNumbers(stamp, n);
                foreach (int pageNumber in pages)
                {
                    string Txt = stamp.Text.Replace("%s", stampText);
                    Txt = Txt.Replace("%p",pageNumber.ToString());
                    // Text size is measured once, but page size is read per page, so pages of
                    // different sizes get their own positions.
                    float posX = GetXaxis(stamp.HPos, pdfReader.GetPageSize(pageNumber).Width,Width);
                    float posY = GetYaxis(stamp.VPos, pdfReader.GetPageSize(pageNumber).Height,Height);

                    PdfContentByte cb = stamper.GetOverContent(pageNumber);
                    ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(Txt, FontFactory.GetFont(font, pagefontSize)), posX, posY, diagonalflag);
                   
                }
            }
            finally
            {
                // Runs even when stamping throws, and in the order the stamper needs; the original
                // has already been truncated by then.
                stamper.Close();
                output.Close();
                pdfReader.Close();
            }
        }
        /// <summary>
        /// LEFT and unknown values give 5; RIGHT sets the text flush right, clamped at 0; CENTER is
        /// not clamped. With width 612 and text 200, RIGHT gives 412 and CENTER 206. A null pos
        /// throws.
        /// </summary>
        private static float GetXaxis(string pos, float PageWidth, float stringWidth)
        {
            switch (pos.ToUpper())
            {
                case "LEFT":
                    return 5;
                case "RIGHT":
                    if (PageWidth - stringWidth <= 0)
                        return 0;
                    return PageWidth - stringWidth;
                case "CENTER":
                    return (PageWidth - stringWidth) / 2;
                default:
                    return 5;
            }
        }
        /// <summary>
        /// PDF y grows upward from the bottom, so TOP is the height minus the text height: with 792
        /// and 17, TOP gives 775, CENTER 387.5, BOTTOM 5, and unknown values act as TOP.
        /// </summary>
        private static float GetYaxis(string pos, float PageHeight, float fontHeigth)
        {
            switch (pos.ToUpper())
            {
                case "TOP":
                    return PageHeight - fontHeigth;
                case "CENTER":
                    return (PageHeight - fontHeigth) / 2;
                case "BOTTOM":
                    return 5;
                default:
                    return PageHeight - fontHeigth ;
            }
        
        }
        /// <summary>
        /// Lists start, start + step, and so on, below an exclusive end; for 5 pages with StartPage
        /// "2", EndPage "7" and PageIncrement "2", end is capped at 6, giving 2 and 4.
        /// </summary>
        private static List<int> GetPageNumbers(StampVariable stamp, int numbeOfPages)
        {
            int start, end;
            int step = 0;
            List<int> pageNumbers = new List<int>();
            // All three "0" means every page; the defaults are written back into the stamp object
            // itself.
            if(stamp.StartPage=="0" && stamp.EndPage=="0" && stamp.PageIncrement =="0")
            {
                stamp.StartPage = "1";
                stamp.EndPage = numbeOfPages.ToString();
                stamp.PageIncrement = "1";
            }
            // A null or unparsable start page becomes 1.
            if (stamp.StartPage != null)
            {
                try
                {
                    start = int.Parse(stamp.StartPage);
                }
                catch (Exception ex)
                {
                    start = 1;
                }
            }
            else start = 1;
            // A null, "0" or unparsable end page means up to the last page.
            if (stamp.EndPage != null && stamp.EndPage!="0")
            {
                try
                {
                    // The end page is stamped too, as the viewer does.
                    end = int.Parse(stamp.EndPage) + 1;
                    if (end > numbeOfPages) end = numbeOfPages + 1;
                }
                catch (Exception ex)
                {
                    end = numbeOfPages + 1;
                }
            }
            else end = numbeOfPages + 1;
            if (stamp.PageIncrement != null)
            {
                try
                {
                    step = int.Parse(stamp.PageIncrement);
                }
                catch (Exception ex)
                {
                    step = 1;
                }
              }
            // A missing, zero or negative increment becomes 1, which also keeps the loop from
            // running forever.
            if (step <= 0) step = 1;
            for (int i = start; i < end; i = i + step)
            {
                pageNumbers.Add(i);
            }
            return pageNumbers;
        }
        /// <summary>
        /// Reads blocks between BEGINSTAMP and ENDSTAMP lines into stamps, ignoring lines outside a
        /// block; an ENDSTAMP with no open block adds a null entry.
        /// </summary>
        private static List<StampVariable> GetStampVariables(string stampFile)
        {
            using (StreamReader reader = new StreamReader(stampFile))
            {
                List<StampVariable> stamps = new List<StampVariable>();
                StampVariable stamp = null;
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line.Contains("BEGINSTAMP"))
                        stamp = new StampVariable();
                    else if (line.Contains("ENDSTAMP"))
                    {
                        stamps.Add(stamp);
                        stamp = null;
                    }
                    else if(stamp != null)
                    {
                        // Keys are found by substring, so the order of tests matters: afsTextMode
                        // is tested before afsText, and afsFontSize before afsFont, or the longer
                        // keys would be taken by the shorter ones.
                        if (line.Contains("afsName"))
                        {
                            // The value is everything after the first "="; a line with no "="
                            // gives IndexOf -1, so the whole line is taken.
                            stamp.Name = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsTextMode"))
                        {
                            stamp.TextMode = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsText"))
                        {
                            stamp.Text = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsFontSize"))
                        {
                            stamp.FontSize = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsFont"))
                        {
                            stamp.Font = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsVpos"))
                        {
                            stamp.VPos = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsHpos"))
                        {
                            stamp.HPos = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsDiag"))
                        {
                            stamp.Diagonal = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsWeight"))
                        {
                            stamp.Weight = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsStartPage"))
                        {
                            stamp.StartPage = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsEndPage"))
                        {
                            stamp.EndPage = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                        else if (line.Contains("afsPageIncrement"))
                        {
                            stamp.PageIncrement = line.Substring(line.IndexOf("=") + 1);
                            continue;
                        }
                    }

                }
                return stamps;
            }
        }
    }
}
