// Stand-in for BitMiracle's TiffCP utility (a LibTiff.NET sample program that no package serves).
// Only its merge entry point: every page of every input file is copied, compressed data and all,
// into one multi-page output file with LibTiff.NET.
using System.Collections.Generic;
using BitMiracle.LibTiff.Classic;

namespace BitMiracle.TiffCP
{
    public class Program
    {
        /// <summary>The tags that describe a page's image data, copied as they are.</summary>
        private static readonly TiffTag[] PageTags =
        {
            TiffTag.IMAGEWIDTH, TiffTag.IMAGELENGTH, TiffTag.BITSPERSAMPLE, TiffTag.SAMPLESPERPIXEL,
            TiffTag.COMPRESSION, TiffTag.PHOTOMETRIC, TiffTag.FILLORDER, TiffTag.ORIENTATION,
            TiffTag.ROWSPERSTRIP, TiffTag.PLANARCONFIG, TiffTag.XRESOLUTION, TiffTag.YRESOLUTION,
            TiffTag.RESOLUTIONUNIT, TiffTag.PREDICTOR, TiffTag.T4OPTIONS, TiffTag.T6OPTIONS,
            TiffTag.COLORMAP, TiffTag.EXTRASAMPLES, TiffTag.SAMPLEFORMAT, TiffTag.JPEGTABLES,
            TiffTag.YCBCRSUBSAMPLING, TiffTag.REFERENCEBLACKWHITE
        };

        /// <summary>
        /// Merges the input files into the output file, which is the last argument. Options come
        /// first: -i goes on past an input that cannot be read, -x numbers the output pages in
        /// sequence. Returns 0 when the output is written, 1 otherwise.
        /// </summary>
        public static int MergeTiffFiles(string[] args)
        {
            bool ignoreErrors = false, numberPages = false;
            List<string> files = new List<string>();
            foreach (string arg in args)
            {
                // Unlike tiffcp, which also takes options that carry a value, such as -c, this
                // stub counts any argument other than -i and -x as a file name.
                if (arg == "-i")
                    ignoreErrors = true;
                else if (arg == "-x")
                    numberPages = true;
                else
                    files.Add(arg);
            }
            if (files.Count < 2)
                return 1;

            List<Tiff> inputs = new List<Tiff>();
            int pageCount = 0;
            for (int i = 0; i < files.Count - 1; i++)
            {
                Tiff input = Tiff.Open(files[i], "r");
                if (input == null)
                {
                    if (ignoreErrors)
                        continue;
                    inputs.ForEach(t => t.Dispose());
                    return 1;
                }
                inputs.Add(input);
                pageCount += input.NumberOfDirectories();
            }

            using (Tiff output = Tiff.Open(files[files.Count - 1], "w"))
            {
                if (output == null)
                    return 1;
                int page = 0;
                foreach (Tiff input in inputs)
                {
                    using (input)
                    {
                        short directories = input.NumberOfDirectories();
                        for (short d = 0; d < directories; d++)
                        {
                            input.SetDirectory(d);
                            CopyPage(input, output);
                            output.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                            if (numberPages)
                                output.SetField(TiffTag.PAGENUMBER, page, pageCount);
                            output.WriteDirectory();
                            page++;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike tiffcp, which decodes each strip or tile and writes it again in the chosen
        /// compression, this stub copies the raw compressed bytes unchanged.
        /// </summary>
        private static void CopyPage(Tiff input, Tiff output)
        {
            foreach (TiffTag tag in PageTags)
            {
                FieldValue[] value = input.GetField(tag);
                if (value == null)
                    continue;
                if (tag == TiffTag.JPEGTABLES)
                    output.SetField(tag, value[0].ToInt(), value[1].ToByteArray());
                else if (tag == TiffTag.COLORMAP)
                    output.SetField(tag, value[0].ToShortArray(), value[1].ToShortArray(), value[2].ToShortArray());
                else if (tag == TiffTag.EXTRASAMPLES)
                    output.SetField(tag, value[0].ToInt(), value[1].ToShortArray());
                else
                    output.SetField(tag, System.Array.ConvertAll(value, v => v.Value));
            }

            bool tiled = input.IsTiled();
            int count = tiled ? input.NumberOfTiles() : input.NumberOfStrips();
            if (tiled)
            {
                output.SetField(TiffTag.TILEWIDTH, input.GetField(TiffTag.TILEWIDTH)[0].Value);
                output.SetField(TiffTag.TILELENGTH, input.GetField(TiffTag.TILELENGTH)[0].Value);
            }
            long[] sizes = input.GetField(tiled ? TiffTag.TILEBYTECOUNTS : TiffTag.STRIPBYTECOUNTS)[0].TolongArray();
            for (int i = 0; i < count; i++)
            {
                byte[] buffer = new byte[sizes[i]];
                if (tiled)
                {
                    int read = input.ReadRawTile(i, buffer, 0, buffer.Length);
                    output.WriteRawTile(i, buffer, read);
                }
                else
                {
                    int read = input.ReadRawStrip(i, buffer, 0, buffer.Length);
                    output.WriteRawStrip(i, buffer, read);
                }
            }
        }
    }
}
