using System.IO;
using BitMiracle.LibTiff.Classic;
using TIFFServerCustumSecurity;

namespace Welsavex.Tiffserver
{
    public class Program
    {
        /// <summary>
        /// Converts a TIFF into a PDF. args: [-m annotationfile] [-z] [-h] -o output.pdf input;
        /// -m draws the annotation file's redactions onto their pages, -z and -h are taken and the
        /// page images are always Flate-compressed. An input folder is first merged into one TIFF
        /// in tempPath (its TIFFs and images; repair is handed to the merge). With checkTiff the
        /// input must be a valid TIFF. Returns 0 when the PDF is written, 2 when the custom
        /// security refuses the input, 1 otherwise.
        /// </summary>
        public static int ConvertTiffToPDF(string[] args, bool repair, string tempPath, bool checkTiff)
        {
            string input = null, output = null, annotations = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-o" && i + 1 < args.Length)
                    output = args[++i];
                else if (args[i] == "-m" && i + 1 < args.Length)
                    annotations = args[++i];
                else if (!args[i].StartsWith("-"))
                    input = args[i];
            }
            if (input == null || output == null)
                return 1;
            if (!CustumSecurity.AllowAccess(input))
                return 2;
            if (Directory.Exists(input))
                input = new MergeTiff().MergeTiffFiles(input, tempPath, repair);
            if (input == null || (checkTiff && !TiffJunctionHelper.IsValidTiff(input)))
                return 1;

            Tiff.SetErrorHandler(new MyErrorHandler());
            using (Tiff tiff = Tiff.Open(input, "r"))
            {
                if (tiff == null)
                    return 1;
                using (FileStream file = new FileStream(output, FileMode.Create))
                    new T2P { m_outputfile = file, AnnotationFile = annotations }.Write(tiff);
            }
            return 0;
        }
    }
}
