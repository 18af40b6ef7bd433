using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using BitMiracle.LibTiff.Classic;

namespace Welsavex.Tiffserver
{
    /// <summary>
    /// Writes a PDF with one page per TIFF directory: each page has the size of its image at the
    /// image's resolution and shows the image in DeviceRGB, Flate-compressed. The redaction boxes
    /// of an annotation file are drawn onto their pages as 007 MelmeMex reads them. Every byte goes
    /// out through MyStream into m_outputfile.
    /// </summary>
    internal class T2P
    {
        public Stream m_outputfile;
        public bool m_outputdisable;
        public long m_outputwritten;

        /// <summary>The annotation file given with -m, or null.</summary>
        public string AnnotationFile;

        private readonly MyStream output = new MyStream();
        private readonly List<long> offsets = new List<long>();

        public void Write(Tiff input)
        {
            int pages = input.NumberOfDirectories();
            WriteText("%PDF-1.4\n");
            // Object 1 is the catalog and 2 the page tree; each page then takes three: the page,
            // its content stream and its image.
            WriteObject("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++)
                kids.Append(3 + 3 * p).Append(" 0 R ");
            WriteObject("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");

            for (short p = 0; p < pages; p++)
            {
                input.SetDirectory(p);
                int width = input.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = input.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                float pageWidth = width * Tiff2PdfConstants.PS_UNIT_SIZE / Resolution(input, TiffTag.XRESOLUTION);
                float pageHeight = height * Tiff2PdfConstants.PS_UNIT_SIZE / Resolution(input, TiffTag.YRESOLUTION);
                byte[] image = Deflate(ReadPage(input, p, width, height));
                int id = 3 + 3 * p;

                WriteObject("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(pageWidth) + " " + Number(pageHeight) + "] /Resources << /XObject << /Im0 " + (id + 2) + " 0 R >> >> /Contents " + (id + 1) + " 0 R >>");
                string content = "q " + Number(pageWidth) + " 0 0 " + Number(pageHeight) + " 0 0 cm /Im0 Do Q";
                WriteStream("<< /Length " + content.Length + " >>", Encoding.ASCII.GetBytes(content));
                WriteStream("<< /Type /XObject /Subtype /Image /Width " + width + " /Height " + height + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode /Length " + image.Length + " >>", image);
            }

            long xref = m_outputwritten;
            StringBuilder table = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                table.Append(offset.ToString("D10")).Append(" 00000 n \n");
            table.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            WriteText(table.ToString());
        }

        /// <summary>Pixels per inch, 72 when the file gives none.</summary>
        private static float Resolution(Tiff input, TiffTag tag)
        {
            FieldValue[] value = input.GetField(tag);
            float resolution = value == null ? 0 : value[0].ToFloat();
            if (resolution <= 0)
                return Tiff2PdfConstants.PS_UNIT_SIZE;
            FieldValue[] unit = input.GetField(TiffTag.RESOLUTIONUNIT);
            return unit != null && (ResUnit)unit[0].ToInt() == ResUnit.CENTIMETER ? resolution * 2.54f : resolution;
        }

        /// <summary>The page as RGB rows, top row first, with its redactions drawn in.</summary>
        private byte[] ReadPage(Tiff input, int page, int width, int height)
        {
            int[] raster = new int[width * height];
            if (!input.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT))
                throw new IOException("Page " + (page + 1) + " of the TIFF cannot be read.");
            // The raster holds A, B, G, R from the high byte down; a 32bpp bitmap wants A, R, G, B.
            for (int i = 0; i < raster.Length; i++)
                raster[i] = (int)(raster[i] & 0xFF00FF00) | (raster[i] & 0xFF) << 16 | (raster[i] >> 16) & 0xFF;

            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                Rectangle all = new Rectangle(0, 0, width, height);
                BitmapData data = bitmap.LockBits(all, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(raster, 0, data.Scan0, raster.Length);
                bitmap.UnlockBits(data);
                if (AnnotationFile != null)
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        new MelmeMex.MelmeMex().renderRedact(g, height, width, page, AnnotationFile);
                }
                data = bitmap.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(data.Scan0, raster, 0, raster.Length);
                bitmap.UnlockBits(data);
            }

            byte[] rgb = new byte[width * height * 3];
            for (int i = 0, j = 0; i < raster.Length; i++)
            {
                rgb[j++] = (byte)(raster[i] >> 16);
                rgb[j++] = (byte)(raster[i] >> 8);
                rgb[j++] = (byte)raster[i];
            }
            return rgb;
        }

        /// <summary>The data in the zlib format that FlateDecode reads: header, deflate, Adler-32.</summary>
        private static byte[] Deflate(byte[] data)
        {
            MemoryStream result = new MemoryStream();
            result.WriteByte(0x78);
            result.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(result, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = b << 16 | a;
            result.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            return result.ToArray();
        }

        private static string Number(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private void WriteObject(string dictionary)
        {
            offsets.Add(m_outputwritten);
            WriteText(offsets.Count + " 0 obj\n" + dictionary + "\nendobj\n");
        }

        private void WriteStream(string dictionary, byte[] data)
        {
            offsets.Add(m_outputwritten);
            WriteText(offsets.Count + " 0 obj\n" + dictionary + "\nstream\n");
            output.Write(this, data, 0, data.Length);
            WriteText("\nendstream\nendobj\n");
        }

        private void WriteText(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            output.Write(this, bytes, 0, bytes.Length);
        }
    }
}
