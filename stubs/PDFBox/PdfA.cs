// Stand-in for the parts of PDFBox under IKVM that PdfaTools, PDFJunction and PdfPrinting use for PDF/A conversion and
// validation (preflight, XMP schemas, fonts, COS objects), with Java's calendar and logging types.
// No served package does PDF/A work: these are plain stand-ins that keep what is set on them and
// let the code run; a document is never found PDF/A valid.
using System;
using System.Collections.Generic;

namespace org.apache.pdfbox.cos
{
    /// <summary>
    /// Models PDFBox's COS, document, font, XObject, preflight and XMP types, with Java calendar,
    /// logging and stream types, as holders: setters keep values in fields, while many getters that
    /// PDFBox derives from the parsed file answer null, false or a new empty object here, so
    /// changes made through those objects are lost.
    /// </summary>
    public class COSBase : java.lang.Object { }

    public class COSName : COSBase
    {
        public static readonly COSName SUBTYPE = new COSName { Name = "Subtype" };
        public static readonly COSName SMASK = new COSName { Name = "SMask" };
        internal string Name;
        public override string toString() { return Name; }
    }

    public class COSStream : COSBase
    {
        /// <summary>
        /// Always null here, where PDFBox returns the stream's Filter entry; removeItem also does
        /// nothing, where PDFBox removes the key.
        /// </summary>
        public COSBase getFilters() { return null; }
        public void removeItem(COSName key) { }
    }

    public class COSDictionary : COSBase
    {
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();
        public void setName(COSName key, string value) { names[key.Name] = value; }
    }

    public class COSDocument
    {
        private float version = 1.4f;
        public float getVersion() { return version; }
        public void setVersion(float value) { version = value; }
    }
}

namespace org.apache.pdfbox.pdmodel
{
    public partial class PDDocument
    {
        private PDDocumentInformation information = new PDDocumentInformation();
        private readonly cos.COSDocument document = new cos.COSDocument();
        internal readonly java.util.ArrayList AddedPages = new java.util.ArrayList();

        public PDDocumentInformation getDocumentInformation() { return information; }
        public void setDocumentInformation(PDDocumentInformation value) { information = value; }
        public cos.COSDocument getDocument() { return document; }
        public void addPage(PDPage page) { AddedPages.add(page); }
        public bool isEncrypted() { return Reader != null && Reader.IsEncrypted(); }
        /// <summary>
        /// Both do nothing here; in PDFBox the first makes a save drop encryption and the second
        /// decrypts the document.
        /// </summary>
        public void setAllSecurityToBeRemoved(bool remove) { }
        public void openProtection(encryption.DecryptionMaterial material) { }
    }

    public partial class PDDocumentCatalog
    {
        private object acroForm, outline, pageLabels, viewerPreferences;
        private string language, pageLayout, pageMode;
        private common.PDMetadata metadata;
        private readonly java.util.ArrayList outputIntents = new java.util.ArrayList();

        public object getAcroForm() { return acroForm; }
        public void setAcroForm(object value) { acroForm = value; }
        public object getDocumentOutline() { return outline; }
        public void setDocumentOutline(object value) { outline = value; }
        public object getPageLabels() { return pageLabels; }
        public void setPageLabels(object value) { pageLabels = value; }
        public object getViewerPreferences() { return viewerPreferences; }
        public void setViewerPreferences(object value) { viewerPreferences = value; }
        public string getLanguage() { return language; }
        public void setLanguage(string value) { language = value; }
        public string getPageLayout() { return pageLayout; }
        public void setPageLayout(string value) { pageLayout = value; }
        public string getPageMode() { return pageMode; }
        public void setPageMode(string value) { pageMode = value; }
        public common.PDMetadata getMetadata() { return metadata; }
        public void setMetadata(common.PDMetadata value) { metadata = value; }
        public java.util.List getOutputIntent() { return outputIntents; }
        public void addOutputIntent(graphics.color.PDOutputIntent intent) { outputIntents.add(intent); }

        public java.util.List getAllPages()
        {
            java.util.ArrayList pages = new java.util.ArrayList();
            getPages().getAllKids(pages);
            return pages;
        }
    }

    public partial class PDPage
    {
        /// <summary>
        /// Each call gives a new PDResources whose maps are null, where PDFBox returns the page's
        /// own resources.
        /// </summary>
        public PDResources findResources() { return new PDResources(); }
        public PDResources getResources() { return new PDResources(); }
    }

    public class PDResources
    {
        public java.util.Map getXObjects() { return null; }
        public java.util.Map getFonts() { return null; }
        public java.util.Map getImages() { return null; }
    }

    public class PDDocumentInformation
    {
        private string author, title, subject, creator, producer, keywords;
        private java.util.Calendar created, modified;

        public string getAuthor() { return author; }
        public void setAuthor(string value) { author = value; }
        public string getTitle() { return title; }
        public void setTitle(string value) { title = value; }
        public string getSubject() { return subject; }
        public void setSubject(string value) { subject = value; }
        public string getCreator() { return creator; }
        public void setCreator(string value) { creator = value; }
        public string getProducer() { return producer; }
        public void setProducer(string value) { producer = value; }
        public string getKeywords() { return keywords; }
        public void setKeywords(string value) { keywords = value; }
        public java.util.Calendar getCreationDate() { return created; }
        public void setCreationDate(java.util.Calendar value) { created = value; }
        public java.util.Calendar getModificationDate() { return modified; }
        public void setModificationDate(java.util.Calendar value) { modified = value; }
    }
}

namespace org.apache.pdfbox.pdmodel.common
{
    public class PDStream { }

    public class PDMetadata
    {
        private jempbox.xmp.XMPMetadata xmp;

        public PDMetadata(PDDocument document) { }
        public void importXMPMetadata(jempbox.xmp.XMPMetadata value) { xmp = value; }
    }
}

namespace org.apache.pdfbox.pdmodel.font
{
    public class PDFont
    {
        private string baseFont;

        public string getSubType() { return null; }
        public string getBaseFont() { return baseFont; }
        public void setBaseFont(string value) { baseFont = value; }
        public PDFontDescriptor getFontDescriptor() { return null; }
        /// <summary>
        /// A new dictionary on every call, so a name set on it is lost, unlike PDFBox's font
        /// dictionary; the char setters are ignored.
        /// </summary>
        public cos.COSDictionary getCOSObject() { return new cos.COSDictionary(); }
        public java.util.List getWidths() { return new java.util.ArrayList(); }
        public void setFirstChar(int value) { }
        public void setLastChar(int value) { }
    }

    public class PDFontDescriptor { }
    public class PDFontDescriptorDictionary : PDFontDescriptor
    {
        public common.PDStream getFontFile2() { return null; }
    }

    public class PDTrueTypeFont : PDFont
    {
        /// <summary>
        /// The file is neither read nor embedded, as PDFBox would do.
        /// </summary>
        public static PDTrueTypeFont loadTTF(PDDocument document, java.io.File file) { return new PDTrueTypeFont(); }
    }
}

namespace org.apache.pdfbox.pdmodel.graphics.color
{
    public class PDColorSpace { }

    public class PDOutputIntent
    {
        private string info, condition, identifier, registry;

        public PDOutputIntent(PDDocument document, java.io.InputStream profile) { }
        public void setInfo(string value) { info = value; }
        public void setOutputCondition(string value) { condition = value; }
        public void setOutputConditionIdentifier(string value) { identifier = value; }
        public void setRegistryName(string value) { registry = value; }
    }
}

namespace org.apache.pdfbox.pdmodel.graphics.xobject
{
    public class PDXObject
    {
        public cos.COSStream getCOSStream() { return new cos.COSStream(); }
    }

    public abstract partial class PDXObjectImage
    {
        private color.PDColorSpace colorSpace;

        public bool getImageMask() { return false; }
        public void setColorSpace(color.PDColorSpace value) { colorSpace = value; }
        public PDXObjectImage getSMaskImage() { return null; }
    }
}

namespace org.apache.pdfbox.pdfparser
{
    public class PDFParser
    {
        public void parse() { }
    }

    public class NonSequentialPDFParser : PDFParser { }
}

namespace org.apache.pdfbox.util
{
    public class PDFTextStripper { }
}

namespace org.apache.pdfbox.preflight
{
    public class PreflightDocument : pdmodel.PDDocument
    {
        private ValidationResult result;

        public void validate() { result = new ValidationResult(); }
        public ValidationResult getResult() { return result; }
    }

    /// <summary>No PDF/A validator is served: every result is invalid and lists no errors.</summary>
    public class ValidationResult
    {
        public bool isValid() { return false; }
        public java.util.List getErrorsList() { return new java.util.ArrayList(); }

        public class ValidationError
        {
            public string getErrorCode() { return null; }
            public string getDetails() { return null; }
        }
    }
}

namespace org.apache.pdfbox.preflight.parser
{
    public class PreflightParser : pdfparser.NonSequentialPDFParser
    {
        /// <summary>
        /// The file name is ignored and each getter gives a new document, where PDFBox returns the
        /// one parsed document.
        /// </summary>
        public PreflightParser(string fileName) { }
        public pdmodel.PDDocument getPDDocument() { return new PreflightDocument(); }
        public PreflightDocument getPreflightDocument() { return new PreflightDocument(); }
    }
}

namespace org.apache.pdfbox.preflight.exception
{
    public class SyntaxValidationException : Exception
    {
        public ValidationResult getResult() { return new ValidationResult(); }
    }
}

namespace org.apache.jempbox.xmp
{
    public class XMPSchema { }

    public class XMPMetadata
    {
        private readonly List<XMPSchema> schemas = new List<XMPSchema>();

        public XMPSchemaPDF addPDFSchema() { return Add(new XMPSchemaPDF()); }
        public XMPSchemaBasic addBasicSchema() { return Add(new XMPSchemaBasic()); }
        public XMPSchemaDublinCore addDublinCoreSchema() { return Add(new XMPSchemaDublinCore()); }
        public void addSchema(XMPSchema schema) { schemas.Add(schema); }

        private T Add<T>(T schema) where T : XMPSchema
        {
            schemas.Add(schema);
            return schema;
        }
    }

    public class XMPSchemaPDF : XMPSchema
    {
        private string keywords, producer;
        public void setKeywords(string value) { keywords = value; }
        public void setProducer(string value) { producer = value; }
    }

    public class XMPSchemaBasic : XMPSchema
    {
        private java.util.Calendar modified, created, metadataDate;
        private string creatorTool;
        public void setModifyDate(java.util.Calendar value) { modified = value; }
        public void setCreateDate(java.util.Calendar value) { created = value; }
        public void setMetadataDate(java.util.Calendar value) { metadataDate = value; }
        public void setCreatorTool(string value) { creatorTool = value; }
    }

    public class XMPSchemaDublinCore : XMPSchema
    {
        private string title, description;
        private readonly List<string> creators = new List<string>();
        public void setTitle(string value) { title = value; }
        public void setDescription(string value) { description = value; }
        public void addCreator(string value) { creators.Add(value); }
    }
}

namespace org.apache.jempbox.xmp.pdfa
{
    public class XMPSchemaPDFAId : XMPSchema
    {
        private java.lang.Integer part;
        private string conformance;
        public XMPSchemaPDFAId(XMPMetadata metadata) { }
        public void setPart(java.lang.Integer value) { part = value; }
        public void setConformance(string value) { conformance = value; }
    }
}

namespace org.apache.log4j
{
    public class Category
    {
        private Level level;
        public void setLevel(Level value) { level = value; }
    }

    public class Logger : Category
    {
        private static readonly Logger root = new Logger();
        public static Logger getRootLogger() { return root; }
    }

    public class Level
    {
        public static readonly Level OFF = new Level();
    }
}

namespace java.util
{
    public class Date
    {
        internal DateTime Value;
        /// <summary>
        /// Keeps minutes and seconds: 10:30 with 14 gives 14:30 the same day; Java reads the hour
        /// in local time, this uses Value as stored.
        /// </summary>
        public void setHours(int hours) { Value = Value.Date.AddHours(hours).Add(Value.TimeOfDay - TimeSpan.FromHours(Value.Hour)); }
    }

    public class TimeZone
    {
        internal TimeZoneInfo Zone = TimeZoneInfo.Utc;

        public static TimeZone getTimeZone(string id)
        {
            try
            {
                return new TimeZone { Zone = TimeZoneInfo.FindSystemTimeZoneById(id) };
            }
            catch (Exception)
            {
                return new TimeZone();
            }
        }
    }

    public class Calendar
    {
        public const int HOUR_OF_DAY = 11;
        internal DateTime Value = DateTime.UtcNow;
        internal TimeZone Zone = new TimeZone();

        public static Calendar getInstance() { return new GregorianCalendar(); }
        public void setTimeZone(TimeZone zone) { Zone = zone; }
        public void setTime(Date date) { Value = date.Value; }
        public Date getTime() { return new Date { Value = Value }; }
        /// <summary>
        /// Only HOUR_OF_DAY is answered, in the calendar's zone (22:00 UTC with a UTC+1 zone gives
        /// 23); other fields give 0, unlike Java.
        /// </summary>
        public int get(int field) { return field == HOUR_OF_DAY ? TimeZoneInfo.ConvertTimeFromUtc(Value, Zone.Zone).Hour : 0; }
    }

    public class GregorianCalendar : Calendar { }

    public interface Collection { }

    public interface Iterator
    {
        bool hasNext();
        object next();
    }

    public interface Set
    {
        Iterator iterator();
    }

    public interface Map
    {
        Set keySet();
        Set entrySet();
        object get(object key);
    }

    public class AbstractMap : Map
    {
        public virtual Set keySet() { return null; }
        public virtual Set entrySet() { return null; }
        public virtual object get(object key) { return null; }
    }
}

namespace java.lang
{
    public class Object
    {
        public virtual string toString() { return ToString(); }
    }

    public class Throwable : Exception
    {
        public string getMessage() { return Message; }
    }

    public class Integer
    {
        internal readonly int Value;
        public Integer(int value) { Value = value; }
    }
}

namespace java.io
{
    public class InputStream { }

    public class FileInputStream : InputStream
    {
        /// <summary>
        /// The file is not opened; Java throws FileNotFoundException for a missing one.
        /// </summary>
        public FileInputStream(string fileName) { }
    }
}
