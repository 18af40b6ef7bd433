/*
 * Holds one image's TIFF tag values as settable properties, using BitMiracle LibTiff.Classic enums
 * for planar configuration, compression, photometric interpretation and resolution unit. Nothing
 * here reads or writes a file; callers fill the properties after construction.
 */
using BitMiracle.LibTiff.Classic;
namespace gdi
{
    /// <summary>
    /// 根据TIFF tags创建TiffTags对象.
    /// </summary>
    public class TiffTags
    {
        public int SAMPLESPERPIXEL
        {
            get;
            set;
        }
        public int BITSPERSAMPLE
        {
            get;
            set;
        }
        public PlanarConfig PLANARCONFIG
        {
            get;
            set;
        }
        public Compression COMPRESSION
        {
            get;
            set;
        }
        public Photometric PHOTOMETRIC
        {
            get;
            set;
        }
        public int ROWSPERSTRIP
        {
            get;
            set;
        }
        public int XRESOLUTION
        {
            get;
            set;
        }
        public int YRESOLUTION
        {
            get;
            set;
        }
        public int SubFileType
        {
            get;
            set;
        }
        public int StripOffsets
        {
            get;
            set;
        }
        public int StripByteCounts
        {
            get;
            set;
        }
        public ResUnit ResolutionUnit
        {
            get;
            set;
        }
        /// <summary>
        /// Every integer property starts at -1, which no stored TIFF count, size or offset can
        /// equal, so -1 shows a value never assigned. The enum properties instead start at ordinary
        /// members, so an unassigned COMPRESSION is indistinguishable from an uncompressed image.
        /// </summary>
        public TiffTags()
        {
            this.SAMPLESPERPIXEL = -1;
            this.BITSPERSAMPLE = -1;
            this.PLANARCONFIG = PlanarConfig.UNKNOWN;
            this.COMPRESSION = Compression.NONE;
            this.PHOTOMETRIC = Photometric.MASK;
            this.ROWSPERSTRIP = -1;
            this.XRESOLUTION = -1;
            this.YRESOLUTION = -1;
            this.SubFileType = -1;
            this.StripOffsets = -1;
            this.StripByteCounts = -1;
            this.ResolutionUnit = ResUnit.NONE;
        }
    }
}
