/*
 * Supporting code for converting TIFF images to PDF with LibTiff.Classic. MyErrorHandler silences
 * library diagnostics, and MyStream routes the library's writes into the output stream and byte
 * counter held by a T2P object passed as client data. TiffJunctionHelper checks a file's leading
 * bytes to see whether it is an image or a TIFF, prepares scratch directories, and builds output
 * paths from masks containing %filename, %dirname or %unique. The remaining classes and enums hold
 * per-page layout, tile boxes and flags for compression, sample conversion, colour space and
 * transcoding.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using BitMiracle.LibTiff.Classic;
using System.Text.RegularExpressions;

namespace Welsavex.Tiffserver
{
    /// <summary>
    /// All four overrides have empty bodies, so LibTiff warnings and errors reported through this
    /// handler produce no output.
    /// </summary>
    internal class MyErrorHandler : TiffErrorHandler
    {
        public override void WarningHandler(Tiff tif, string method, string format, params object[] args) { }
        public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) { }
        public override void ErrorHandler(Tiff tif, string method, string format, params object[] args) { }
        public override void ErrorHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) { }
    }

    internal class MyStream : TiffStream
    {
        /// <summary>
        /// Returning -1 means the stream cannot be read back; it only receives output.
        /// </summary>
        public override int Read(object clientData, byte[] buffer, int offset, int count)
        {
            return -1;
        }

        /// <summary>
        /// Bytes reach the T2P output file only while output is enabled and a file is set;
        /// otherwise they are dropped without error. m_outputwritten counts only the bytes actually
        /// forwarded.
        /// </summary>
        public override void Write(object clientData, byte[] buffer, int offset, int count)
        {
            T2P t2p = clientData as T2P;
            if (t2p == null)
                throw new ArgumentException("Unexpected type of client data", "clientData");

            if (!t2p.m_outputdisable && t2p.m_outputfile != null)
            {
                t2p.m_outputfile.Write(buffer, offset, count);
                t2p.m_outputwritten += count;
            }
        }

        /// <summary>
        /// When output is disabled or no file is set, the requested offset is echoed back, so
        /// LibTiff sees the seek as successful without a real position change.
        /// </summary>
        public override long Seek(object clientData, long offset, SeekOrigin origin)
        {
            T2P t2p = clientData as T2P;
            if (t2p == null)
                throw new ArgumentException("Unexpected type of client data", "clientData");

            if (!t2p.m_outputdisable && t2p.m_outputfile != null)
                return t2p.m_outputfile.Seek(offset, origin);

            return offset;
        }

        /// <summary>
        /// The output stream is not closed here, so it stays open for whoever owns the T2P object.
        /// </summary>
        public override void Close(object clientData)
        { }

        /// <summary>
        /// Returning -1 reports the size as unknown.
        /// </summary>
        public override long Size(object clientData)
        {
            return -1;
        }
    }

    internal class TiffJunctionHelper
    {
        private static string extension = string.Empty;
        /// <summary>
        /// Returns true when the first bytes match one of the signatures in the table, or when the
        /// first four bytes pass the two-word check further down. Missing, empty or unreadable
        /// files give false, because every exception is caught.
        /// </summary>
        public static bool IsValidImage(string filename)
        {
            Stream stream = null;
            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                if (stream.Length > 0)
                {
                    byte[] header = new byte[30];
                    // Latin-1 maps every byte to its own character, so bytes above 0x7F compare
                    // exactly.
                    Encoding latin1 = Encoding.GetEncoding("iso-8859-1");

                    // Compare the header of the file with the signatures 
                    string[] imageHeaderValidator = { "BM", "GIF", latin1.GetString(new byte[] { 0x89, 0x50, 0x4E, 0x47 }), latin1.GetString(new byte[] { 0xff, 0xd8, 0xff, 0xe0 }), latin1.GetString(new byte[] { 0xff, 0xd8, 0xff, 0xe1 }), latin1.GetString(new byte[] { 0x4D, 0x4D, 0x00, 0x2a }), latin1.GetString(new byte[] { 0x49, 0x49, 0x2A, 0x00 }) };

                    // Up to 30 bytes are read, and shorter files leave the rest of the buffer
                    // zeroed. Only the leading bytes matter, because the test uses StartsWith.
                    stream.Read(header, 0, header.Length);

                    // Compare the header of the file with the signatures 
                    bool imageValid = imageHeaderValidator.Count(str => latin1.GetString(header).StartsWith(str)) > 0;
                    // The first stream is closed and set to null before the file is reopened
                    // below, so the finally block does not close it a second time.
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }

                    if (!imageValid)
                    {
                        using (BinaryReader binaryReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read)))
                        {
                            // ReadUInt16 is little-endian, so 0xD8FF matches the file bytes FF
                            // then D8. A file shorter than four bytes throws EndOfStream, which is
                            // caught and gives false.
                            ushort headerValue = binaryReader.ReadUInt16();
                            ushort secondvalue = binaryReader.ReadUInt16();
                            bool validjpg = (headerValue == 0xD8FF) && (secondvalue == 0xE0FF || secondvalue == 0xE1FF);
                            return validjpg;
                        }
                    }

                    return imageValid;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Works like IsValidImage, but checks only against the two byte-order headers and has no
        /// fallback check.
        /// </summary>
        public static bool IsValidTiff(string filename)
        {
            Stream stream = null;
            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                if (stream.Length > 0)
                {
                    byte[] header = new byte[30];

                    // Compare the header of the file with the signatures 
                    string[] imageHeaderValidator = { "MM\x00\x2a", "II\x2a\x00" };

                    stream.Read(header, 0, header.Length);

                    // Compare the header of the file with the signatures 
                    bool imageValid = imageHeaderValidator.Count(str => Encoding.ASCII.GetString(header).StartsWith(str)) > 0;
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }
                    return imageValid;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// An existing directory is emptied rather than recreated. Any failure is printed to the
        /// console and not thrown, so callers continue even if the directory is unusable.
        /// </summary>
        public static void CreateTemp(string fileName)
        {
            try
            {
                if (Directory.Exists(fileName))
                    EmptyDirectory(fileName);
                else // Create the directory
                    Directory.CreateDirectory(fileName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error Encountered when trying to create temp directory {0}.\n{1}.", fileName, ex.Message);
            }
        }

        /// <summary>
        /// Each file and subdirectory is deleted on its own, and failures are ignored, so locked
        /// items stay behind while the rest are removed.
        /// </summary>
        public static void EmptyDirectory(string inputDir)
        {
            DirectoryInfo dir = new DirectoryInfo(inputDir);
            foreach (FileInfo file in dir.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                { }
            }
            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                try
                {
                    subDir.Delete(true);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Reads the first 16 bits of the image property with id 0x103 and maps values 1 to 5 to
        /// encoder values. Any other value gives LZW. If the property is absent, IndexOf returns -1
        /// and indexing throws, so the catch returns CompressionNone.
        /// </summary>
        public static EncoderValue GetCompressionType(System.Drawing.Image image)
        {
            try
            {
                int compressionIndex = Array.IndexOf(image.PropertyIdList, 0x103);

                PropertyItem compression = image.PropertyItems[compressionIndex];

                int value = BitConverter.ToInt16(compression.Value, 0);
                switch (value)
                {
                    case 1:
                        return EncoderValue.CompressionNone;
                    case 2:
                        return EncoderValue.CompressionRle;
                    case 3:
                        return EncoderValue.CompressionCCITT3;
                    case 4:
                        return EncoderValue.CompressionCCITT4;
                    case 5:
                        return EncoderValue.CompressionLZW;
                    default:
                        return EncoderValue.CompressionLZW;
                }
            }
            catch (Exception)
            {
                return EncoderValue.CompressionNone;
            }
        }

        /// <summary>
        /// An image counts as coloured as soon as a pixel has non-zero alpha and unequal R, G and B
        /// values. Fully transparent pixels are ignored. The scan stops at the first such pixel,
        /// but a grey image is read pixel by pixel with GetPixel.
        /// </summary>
        private static bool IsColored(System.Drawing.Image img)
        {
            using (Bitmap bmp = new Bitmap(img))
            {
                for (int i = 0; i < img.Height; i++)
                {
                    for (int j = 0; j < img.Width; j++)
                    {
                        Color c = bmp.GetPixel(j, i);
                        if (0 != c.A && (c.R != c.G || c.G != c.B))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, with case
        /// sensitivity, and throws when none does.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int i = 0; i < encoders.Length; ++i)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }

            throw new Exception(mimeType + " mime type not found in ImageCodecInfo");
        }

        /// <summary>
        /// %unique is found without regard to case, and the character right after it sets the
        /// minimum number of digits for the page number. For example, "scan%unique3.tif" with page
        /// 7 reads '3', removes that digit to give "scan%unique.tif", and then produces
        /// "scan007.tif".
        /// </summary>
        public static string GetUniqueName(string start, int page)
        {
            string end = start;
            int index = 0;
            if (start.ToUpper().Contains("%UNIQUE"))
            {
                try
                {
                    // If %unique ends the string, or the next character is not a digit, ElementAt
                    // or int.Parse throws and the width falls back to 1. In that case the
                    // non-digit character stays in the name.
                    string suffix = start.ToUpper().ElementAt(start.ToUpper().IndexOf("%UNIQUE") + 7).ToString();
                    index = int.Parse(suffix);
                    start = start.Remove(start.ToUpper().IndexOf("%UNIQUE") + 7, 1);
                }
                catch
                {
                    index = 1;
                }
                // A page number already longer than the width is inserted unpadded. For example,
                // page 1234 with width 3 gives "1234".
                if (page.ToString().Length > index)
                    end = Regex.Replace(start, "%unique", page.ToString(), RegexOptions.IgnoreCase);
                else 
                    end = Regex.Replace(start, "%unique", page.ToString().PadLeft(index, '0'), RegexOptions.IgnoreCase);
            }
            return end;
        }
        /// <summary>
        /// When target and mask share a TIFF extension, or are both .pdf, target is taken as the
        /// full output file path. Otherwise target is treated as a folder and the name comes from
        /// the mask.
        /// </summary>
        public static string GetOutFile(string target, string outputMask, string source)
        {
            string targetExtension = Path.GetExtension(target).ToLower();
            string maskExtension = Path.GetExtension(outputMask).ToLower();
            if ((targetExtension == ".tif" || targetExtension == ".tiff") && (maskExtension == ".tif" || maskExtension == ".tiff"))
                return target;
            else if (targetExtension == ".pdf" && maskExtension == ".pdf")
                return target;
            else
            {
                // If supplied mask has %filename wildcard then use it
                // Otherwise generage File name from source file
                string newname = string.Empty;
                // The mask is lower-cased before substitution, but the inserted source name keeps
                // its case. For example, mask "%FileName.PDF" with source "Scan1.tif" gives
                // "Scan1.pdf". %filename takes precedence over %dirname, and a mask with neither
                // leaves newname empty, so Path.Combine returns target alone.
                if (outputMask.ToLower().Contains("%filename"))
                    newname = outputMask.ToLower().Replace("%filename", Path.GetFileNameWithoutExtension(source));
                else if (outputMask.ToLower().Contains("%dirname"))
                {
                    // %dirname is the name of the folder that holds the source file.
                    DirectoryInfo inputFolder = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(source)));
                    newname = outputMask.ToLower().Replace("%dirname", inputFolder.Name);
                }
                return Path.Combine(target, newname);
            }
        }

        /// <summary>
        /// Here source is a folder: %dirname becomes its last path segment. If the mask also
        /// contains %filename, newname is rebuilt from the mask, so only %filename is substituted
        /// and %dirname stays as literal text.
        /// </summary>
        public static string GetOutFileMerge(string target, string outputMask, string source)
        {
            DirectoryInfo inputFolder = new DirectoryInfo(source);
            string newname = outputMask.ToLower().Replace("%dirname", inputFolder.Name);
            // If supplied mask has %filename wildcard then use it
            // Otherwise generage File name from source file
            if (outputMask.ToLower().Contains("%filename"))
                newname = outputMask.ToLower().Replace("%filename", Path.GetFileNameWithoutExtension(source));
            return Path.Combine(target, newname);
        }

    }

    internal class Tiff2PdfConstants
    {
        public const string TIFF2PDF_MODULE = "tiff2pdf";
        /*
         * This is used to go from inches as stored in the tiff file for
         * XResolution tag and YResolution tag with RESUNIT=2 (inches)
         * to PostScript's favored unit, defined as 1.0/72.0 inches.
         */
        public const float PS_UNIT_SIZE = 72.0f;        // 72.0
        public const string UnexpectedClientData = "Unexpected type of client data";

        /// <summary>
        /// The private constructor stops the class from being created, so only its constants are
        /// used.
        /// </summary>
        private Tiff2PdfConstants()
        { }
    }

    internal class T2P_PAGE
    {
        public short page_directory;
        public int page_number;
        public int page_tilecount;
        public int page_extra;
        public double height;
        public double xres;
        public int yres;
        public int width;
        public int tiles_tilewidth;
        public int tiles_tilelength;
        public int tiles_tilecountx;
        public int tiles_tilecounty;
        public int tiles_edgetilewidth;
        public int tiles_edgetilelength;
        public T2P_TILE[] tiles_tiles;
    }

    internal class T2P_BOX
    {
        public float x1;
        public float y1;
        public float x2;
        public float y2;
        /// <summary>
        /// Each box allocates its own nine-element mat array, so boxes never share one.
        /// </summary>
        public float[] mat = new float[9];
    }

    internal class T2P_TILE
    {
        /// <summary>
        /// Each tile starts with its own T2P_BOX, so the box can be filled without a null check.
        /// </summary>
        public T2P_BOX tile_box = new T2P_BOX();
    }

    /// <summary>
    /// Nonzero members are distinct bits, so values can be combined and tested with bitwise
    /// operators.
    /// </summary>
    internal enum t2p_compress_t
    {
        T2P_COMPRESS_NONE = 0x00,
        T2P_COMPRESS_G4 = 0x01,
        T2P_COMPRESS_JPEG = 0x02,
        T2P_COMPRESS_ZIP = 0x04,
    } ;

    /// <summary>
    /// Each conversion step has its own bit, so several sample conversions can be requested
    /// together in one value.
    /// </summary>
    internal enum t2p_sample_t
    {
        T2P_SAMPLE_NOTHING = 0,
        T2P_SAMPLE_ABGR_TO_RGB = 0x00000001,
        T2P_SAMPLE_RGBA_TO_RGB = 0x00000002,
        T2P_SAMPLE_RGBAA_TO_RGB = 0x00000004,
        T2P_SAMPLE_YCBCR_TO_RGB = 0x00000008,
        T2P_SAMPLE_YCBCR_TO_LAB = 0x00000010,
        T2P_SAMPLE_REALIZE_PALETTE = 0x00000020,
        T2P_SAMPLE_SIGNED_TO_UNSIGNED = 0x00000040,
        T2P_SAMPLE_LAB_SIGNED_TO_UNSIGNED = 0x00000080,
        T2P_SAMPLE_PLANAR_SEPARATE_TO_CONTIG = 0x00000100
    } ;

    /// <summary>
    /// T2P_CS_PALETTE uses a bit far above the other colour-space bits, so it can be ORed with a
    /// base colour space without overlapping it.
    /// </summary>
    internal enum t2p_cs_t
    {
        T2P_CS_UNKNOWN = 0,
        T2P_CS_BILEVEL = 0x01,
        T2P_CS_GRAY = 0x02,
        T2P_CS_RGB = 0x04,
        T2P_CS_CMYK = 0x08,
        T2P_CS_LAB = 0x10,
        T2P_CS_PALETTE = 0x1000,
        T2P_CS_CALGRAY = 0x20,
        T2P_CS_CALRGB = 0x40,
        T2P_CS_ICCBASED = 0x80
    } ;

    /// <summary>
    /// Two distinct bits separate passing data through raw from encoding it again, with zero
    /// meaning the choice is still unknown.
    /// </summary>
    internal enum t2p_transcode_t
    {
        T2P_TRANSCODE_UNKNOWN = 0,
        T2P_TRANSCODE_RAW = 0x01,
        T2P_TRANSCODE_ENCODE = 0x02
    };

}
