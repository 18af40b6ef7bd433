/*
 * Converts a PDF into a PDF/A file (part 1, 2 or 3, chosen by convertTemplate) and writes the
 * result back over the input file. The constructor copies the input into a fresh temp work folder,
 * builds a new PDDocument from the source's pages and catalog entries, raises its PDF version,
 * saves it to state.FilePath and reloads it. Validate must run after that constructor: it
 * preflight-checks the saved file, then prepares images, embeds fonts, adds an ICC output intent
 * and rewrites the metadata, saving to state.FilePath between steps. It then validates again and
 * copies the result to state.OutputPath. The state object and iConvertTemplate carry the document,
 * paths and target part across these calls.
 */
using System;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using java.util;
using org.apache.jempbox.xmp;
using org.apache.jempbox.xmp.pdfa;
using org.apache.log4j;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdfparser;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.common;
using org.apache.pdfbox.pdmodel.graphics.color;
using org.apache.pdfbox.pdmodel.graphics.xobject;
using org.apache.pdfbox.preflight;
using org.apache.pdfbox.preflight.exception;
using org.apache.pdfbox.preflight.parser;
using Welsavex.PDFJunction;
using CommandLine.Utility;
using IsLicense50;
using PdfBridgeHelpers = PdfBridge.DocumentBridge.PdfBridgeHelpers;

namespace PdfBridge
{
    internal sealed partial class PdfaConverter
    {
        /// <summary>
        /// Path of the ICC colour profile read when the output intent is added in Validate; like
        /// the other paths it is built from appDir in the constructor.
        /// </summary>
        private string sICCProfile;
        /// <summary>
        /// Per-instance temp folder named by a new Guid, so two conversions never share a work
        /// copy.
        /// </summary>
        private string sWorkFolder;
        private string sLicenceFilePath;
        private string sAppFile;
        /// <summary>
        /// Opened once by the static constructor and shared by every instance.
        /// </summary>
        private static RegistryKey licenceKey;
        /// <summary>
        /// Target PDF/A part (1, 2 or 3); it selects the PDF version, is written as the pdfaid part
        /// in the XMP, and decides how Validate treats a failed second validation.
        /// </summary>
        private int iConvertTemplate = 1;
        /// <summary>
        /// Holds the open document plus OutputPath (the caller's input file, overwritten on
        /// success) and FilePath (the working file every save and validation uses).
        /// </summary>
        private PdfBridge2.DocumentState state = new PdfBridge2.DocumentState();

        /// <summary>
        /// Any exception thrown here reaches the caller, since nothing in the constructor catches
        /// it.
        /// </summary>
        public PdfaConverter(string inputFileName, string fileName, int convertTemplate)
        {
            // A failure here is passed on to the caller, so Validate never works on a document that
            // was only partly loaded.
            string codeBase = PdfBridge2.ObjectToString<object>(PdfBridge2.GetAssemblyCodeBase<Assembly>(DocumentBridge.GetAssemblyOfType<Type>(Arguments.GetObjectType<object>(this, 565, 586), 316, 'ŭ'), 521, 580), 'ɤ', 585);
            // The int returned by CompareStringValues is used as a position: appDir starts 8
            // characters past the first marker in codeBase and is then cut at a second marker on
            // the next line.
            string appDir = DocumentBridge.SubstringFrom<string>(codeBase, PdfBridge2.CompareStringValues<string, string>(codeBase, Bookmark.DecodeString(typeof(Bookmark), 395923028, 1), 292, 284) + 8, 549, 'ɘ');
            appDir = PdfBridge2.SubstringOf<string>(appDir, 0, PdfBridge2.CompareStringValues<string, string>(appDir, Bookmark.DecodeString(typeof(PdfBridge2), 395923013, 7), 551, 543), 'ʇ', 732);
            // The root log4j logger's level is set before any PDF is loaded, so it applies to
            // PDFBox logging for the whole conversion.
            DocumentBridge.SetCategoryLevel<Category, Level>(DocumentBridge.GetRootLogger('¥', 'Î'), Bookmark.GetLevelOff('ϝ', 965), 60, 120);

            // OutputPath is the input file itself, so a successful Validate overwrites the
            // caller's original.
            state.OutputPath = inputFileName;
            sAppFile = DocumentBridge.ConcatenateStrings<string, string>(appDir, Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395922208, 6), 'ʅ', 'ʩ');
            sICCProfile = DocumentBridge.ConcatenateStrings<string, string>(appDir, Bookmark.DecodeString(typeof(FontNameChecker), 395922200, 0), '¯', '\u0083');
            sLicenceFilePath = DocumentBridge.ConcatenateStrings<string, string>(appDir, Bookmark.DecodeString(typeof(DocumentBridge), 395922419, 4), '˄', '˨');

            string tempRoot = Bookmark.GetTempPath(284, 333);
            Guid guid = DocumentBridge.CreateGuid(962, 931);
            sWorkFolder = DocumentBridge.ConcatenateStrings<string, string>(tempRoot, guid.ToString(), 'M', 'a');
            // The folder is created only when CheckStringOrPath reports false for it.
            if (!PdfBridge2.CheckStringOrPath<string>(sWorkFolder, 539, 'Ș'))
            {
                DocumentBridge.CreateDirectoryInfo<string>(sWorkFolder, 381, 363);
            }

            // Only the GetFileNamePart result of fileName is used; the work copy lives inside the
            // Guid folder.
            string workCopy = DocumentBridge.ConcatenateStrings<string, string>(sWorkFolder, DocumentBridge.GetFileNamePart<string>(fileName, 333, 328), 'ϫ', 'χ');
            state.FilePath = PdfBridgeHelpers.ComposeThreeStrings<string, string, string>(DocumentBridge.GetFileNamePart<string>(workCopy, 115, 119), Bookmark.DecodeString(typeof(Arguments), 395922404, 4), Bookmark.DecodeString(typeof(MessageCatalog), 395922385, 8), 732, 'ʭ') as string;
            // The input is copied rather than opened in place, so loading and later saves never
            // touch the caller's file until the final copy in Validate.
            Arguments.CopyFile<string, string>(state.OutputPath, workCopy, true, 419, 488);
            PDDocument source = PdfBridgeHelpers.LoadPdfDocument<string>(workCopy, '°', 212);

            // A fresh document is filled with the source pages instead of repairing the source, so
            // only the pages and the catalog entries copied below carry over.
            state.Document = new PDDocument();
            iConvertTemplate = convertTemplate;

            // Set the PDF version required by the conversion standard
            switch (iConvertTemplate)
            {
                // PDF/A-1
                case 1:
                    // The version is only raised, never lowered: with template 1 a 1.4 document
                    // stays as is; with template 2 or 3 a 1.4 document becomes 1.7. Any other
                    // template value leaves the version unchanged.
                    if (DocumentBridge.GetCosDocumentVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 367, 'ű'), 'ͭ', '͞') < 1.4f)
                    {
                        PdfBridgeHelpers.SetCosVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 49, '/'), 1.4f, 'Ǵ', 470);
                    }
                    break;

                // PDF/A-2
                case 2:
                    if (DocumentBridge.GetCosDocumentVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 232, 'ö'), 'ΐ', 'Σ') < 1.7f)
                    {
                        PdfBridgeHelpers.SetCosVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 339, 'ō'), 1.7f, 'ȭ', 527);
                    }
                    break;

                // PDF/A-3
                case 3:
                    if (DocumentBridge.GetCosDocumentVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 496, 'Ǯ'), 'V', 'e') < 1.7f)
                    {
                        PdfBridgeHelpers.SetCosVersion<COSDocument>(Arguments.GetDocument<PDDocument>(state.Document, 424, 'ƶ'), 1.7f, 'A', 99);
                    }
                    break;
            }

            java.util.List allPages = new java.util.ArrayList();
            // GetAllKidsOfNode collects the page nodes from the source's page tree into allPages,
            // which are then added in order to the new document.
            PdfBridgeHelpers.GetAllKidsOfNode<PDPageNode, java.util.List>(PdfBridge2.GetPageTree<PDDocumentCatalog>(Arguments.GetDocumentCatalog<PDDocument>(source, 'Ȁ', 636), '̮', '̤'), allPages, 202, 159);
            for (int i = 0; i < allPages.size(); i++)
            {
                PdfBridge2.AddPageToDocument<PDDocument, PDPage>(state.Document, (PDPage)allPages.get(i), 921, 964);
            }

            // Copy some header values, for example: creation day, producer and so on.
            state.Document.setDocumentInformation(source.getDocumentInformation());
            // Each catalog entry is handed over from source as is; the metadata set here is
            // replaced later by DoMetaDataUpdate.
            state.Document.getDocumentCatalog().setDocumentOutline(source.getDocumentCatalog().getDocumentOutline());
            state.Document.getDocumentCatalog().setAcroForm(source.getDocumentCatalog().getAcroForm());
            state.Document.getDocumentCatalog().setLanguage(source.getDocumentCatalog().getLanguage());
            state.Document.getDocumentCatalog().setMetadata(source.getDocumentCatalog().getMetadata());
            state.Document.getDocumentCatalog().setPageLabels(source.getDocumentCatalog().getPageLabels());
            state.Document.getDocumentCatalog().setViewerPreferences(source.getDocumentCatalog().getViewerPreferences());
            state.Document.getDocumentCatalog().setPageMode(source.getDocumentCatalog().getPageMode());
            state.Document.getDocumentCatalog().setPageLayout(source.getDocumentCatalog().getPageLayout());

            // Saving comes before source.close() so the pages and entries taken from source are
            // written while it is still open; reloading then gives state.Document a copy tied only
            // to state.FilePath.
            state.Document.save(state.FilePath);
            state.Document = PDDocument.load(state.FilePath);
            // close temp document
            source.close();
        }

        /// <summary>
        /// Leaves state without paths or a document and iConvertTemplate at 1; on such an instance
        /// only ValidateFile, called with an explicit path, has a file to work on.
        /// </summary>
        public PdfaConverter()
        {
        }

        // Perform the PDF/A conversion
        public bool Validate()
        {
            // Every step returns a bool rather than throwing: any exception becomes a message and
            // false, and the finally block closes a document still held in state.
            try
            {
                // Validation reads the saved file at state.FilePath, not the in-memory document,
                // which is why each change below is saved before the next check.
                ValidationResult result = ValidateFile(state.FilePath);
                // An input that already passes returns true at once without copying anything, so
                // the file at OutputPath stays unchanged.
                if (result != null && DocumentBridge.IsResultValid<ValidationResult>(result, 454, 'Ǚ'))
                {
                    Console.WriteLine(string.Concat(state.OutputPath, Bookmark.DecodeString(typeof(PdfaConverter), 395921736, 6)));
                    return true;
                }

                // Fonts are embedded when any first-pass error has a matching code, or when
                // validation produced no result at all (null), because then there are no errors to
                // judge by.
                bool embedFonts = false;
                java.util.List allPages = new java.util.ArrayList();
                PdfBridgeHelpers.GetAllKidsOfNode<PDPageNode, java.util.List>(PdfBridge2.GetPageTree<PDDocumentCatalog>(Arguments.GetDocumentCatalog<PDDocument>(state.Document, 'Ǔ', 431), '˂', 'ˈ'), allPages, 79, 26);
                // Its bool result is not checked, so the conversion goes on even when it stops
                // early.
                PrepareImages();

                if (result != null)
                {
                    java.util.List validationErrors = Bookmark.GetErrorsList<ValidationResult>(result, 586, 543);
                    for (int i = 0; i < validationErrors.size(); i++)
                    {
                        ValidationResult.ValidationError ve = (ValidationResult.ValidationError)validationErrors.get(i);
                        if (PdfBridge2.EvaluateStringTest<string, string>(ve.getErrorCode(), Bookmark.DecodeString(typeof(Welsavex.PDFJunction.LicenseManager), 395922396, 8), 1, 67))
                        {
                            embedFonts = true;
                        }
                    }
                }
                else
                {
                    embedFonts = true;
                }

                // EmbedFonts gets every page and the flag chosen above; the save afterwards makes
                // the changes visible to the later file-based validation.
                EmbedFonts(allPages, embedFonts);
                PdfBridge2.SaveDocument<string, PDDocument>(state.Document, state.FilePath, 191, 165);

                PDDocumentCatalog catalog = Arguments.GetDocumentCatalog<PDDocument>(state.Document, 'ʨ', 724);
                try
                {
                    // The intent is added to a document that has pages; a failure here is
                    // swallowed so metadata and validation still run.
                    if (DocumentBridge.GetAllPages<PDDocumentCatalog>(catalog, 382, 'Ğ').size() > 0)
                    {
                        // Output intent with the ICC profile at sICCProfile; it is added and saved
                        // only for a document with at least one page.
                        java.io.InputStream colorProfile = new java.io.FileInputStream(sICCProfile);
                        PDOutputIntent oi = new PDOutputIntent(state.Document, colorProfile);
                        Arguments.ApplyOutputIntent<string, PDOutputIntent>(oi, Bookmark.DecodeString(typeof(IIsLicenseMgr), 395922382, 0), 374, 373);
                        Arguments.ApplyOutputIntent<string, PDOutputIntent>(oi, Bookmark.DecodeString(typeof(PdfBridge2), 395922376, 6), 523, 527);
                        Arguments.ApplyOutputIntent<string, PDOutputIntent>(oi, Bookmark.DecodeString(typeof(MessageCatalog), 395922381, 3), 51, 54);
                        Arguments.ApplyOutputIntent<string, PDOutputIntent>(oi, Bookmark.DecodeString(typeof(TextCatalog), 395922354, 0), 209, 215);
                        PdfBridgeHelpers.AddOutputIntentTo<PDOutputIntent, PDDocumentCatalog>(catalog, oi, 'ˍ', 732);
                        PdfBridge2.SaveDocument<string, PDDocument>(state.Document, state.FilePath, 611, 633);
                    }
                }
                catch (Exception)
                {
                }

                // DoMetaDataUpdate saves to state.FilePath itself, so the validation that follows
                // sees the new metadata.
                DoMetaDataUpdate();
                result = ValidateFile(state.FilePath);
                // state.Document is nulled after closing so the finally block does not close it a
                // second time.
                PdfBridgeHelpers.ClosePdfDocument<PDDocument>(state.Document, 62, 38);
                state.Document = null;

                // A null result means ValidateFile could not run; this counts as failure and
                // nothing is copied.
                if (result == null)
                {
                    Arguments.WriteMessage<string>(Bookmark.DecodeString(typeof(Bookmark), 395922334, 5), 118, 111);
                    return false;
                }

                // For part 1 the output is copied over OutputPath only when the second validation
                // passes.
                if (iConvertTemplate == 1 && DocumentBridge.IsResultValid<ValidationResult>(result, 371, 'Ŭ'))
                {
                    Arguments.WriteMessage<string>(Bookmark.DecodeString(typeof(Program.DirectoryWalker), 395922004, 1), 444, 421);
                    Arguments.CopyFile<string, string>(state.FilePath, state.OutputPath, true, 403, 472);
                    return true;
                }

                // For parts 2 and 3 the file is copied and true returned whatever the second
                // validation reported.
                if (iConvertTemplate != 1)
                {
                    PdfBridge2.WriteFormattedLine<object, string>(Bookmark.DecodeString(typeof(TextCatalog), 395922093, 8), iConvertTemplate, '˭', 640);
                    System.IO.File.Copy(state.FilePath, state.OutputPath, true);
                    return true;
                }

                // Report the validation errors
                Arguments.WriteMessage<string>(Bookmark.DecodeString(typeof(IIsLicenseMgr), 395922159, 5), 266, 275);
                // Reached only for part 1 with a failed validation: every error's details are
                // printed and OutputPath is left untouched.
                java.util.List errors = Bookmark.GetErrorsList<ValidationResult>(result, 227, 182);
                for (int i = 0; i < errors.size(); i++)
                {
                    ValidationResult.ValidationError error = (ValidationResult.ValidationError)errors.get(i);
                    Arguments.WriteMessage<string>(error.getDetails(), 67, 90);
                }
                return false;
            }
            catch (Exception e)
            {
                // The decoded text is used as a format string with e.Message as its argument.
                Console.WriteLine(Bookmark.DecodeString(typeof(PdfBridge2), 395921700, 6), e.Message);
                return false;
            }
            finally
            {
                //Cleanup
                if (state.Document != null)
                    state.Document.close();
            }
        }

        // Convert helper functions for setting the MetaData, is required for PDF/A
        private Date CalendarToDate(Calendar calendar)
        {
            // The zone is fetched by a fixed identifier on every call.
            java.util.TimeZone zone = Arguments.GetTimeZone<string>(Bookmark.DecodeString(typeof(Arguments), 395921917, 3), 429, 395);

            // A null calendar is replaced by a fresh instance, so the method returns a Date
            // instead of failing on missing input.
            if (calendar == null)
                calendar = PdfBridgeHelpers.GetCalendarInstance(185, 143);

            PdfBridge2.SetCalendarTimeZone<java.util.TimeZone, Calendar>(calendar, zone, 'ɠ', 573);
            // The Date is the calendar's instant, whatever zone the machine is in.
            Date date = PdfBridgeHelpers.GetCalendarTime<Calendar>(calendar, 78, '\u0001');

            return date;
        }

        // Looks up a setting in the licence XML file
        private string ReadLicenceValue(string name)
        {
            // XmlResolver is set to null so loading the licence file resolves no external entities
            // or DTDs.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A one-element array is passed to CombinePaths, so the loaded path is
            // sLicenceFilePath alone.
            string[] paths = new string[1];
            paths[0] = sLicenceFilePath;
            PdfBridgeHelpers.LoadXmlDocument<string, XmlDocument>(doc, PdfBridge2.CombinePaths(paths, 3, 60), 684, 678);

            // The first query is built from the GetFileNamePart result of name; if it finds
            // nothing, a second query with a fixed argument is tried, and null comes back only
            // when both miss.
            string query = PdfBridgeHelpers.FormatStrings<string, object>(Bookmark.DecodeString(typeof(IsLicenseMgr), 395921871, 6), DocumentBridge.GetFileNamePart<string>(name, 931, 935), 135, 246);
            XmlNode node = Arguments.SelectXmlNode<string, XmlNode>(doc, query, 'Ć', 339) as XmlNode;
            if (node != null)
                return node.InnerText;

            query = PdfBridgeHelpers.FormatStrings<string, object>(Bookmark.DecodeString(typeof(Bookmark), 395921857, 8), Bookmark.DecodeString(typeof(FontNameMatcher), 395921852, 2), 750, 671);
            node = Arguments.SelectXmlNode<string, XmlNode>(doc, query, 'ư', 485) as XmlNode;
            if (node != null)
                return node.InnerText;

            return null;
        }

        public string GetRegistryValue(string name)
        {
            // A value found in the licence file replaces name, so the registry is read under the
            // mapped name when one exists.
            string mappedName = ReadLicenceValue(name);
            if (mappedName != null)
                name = mappedName;

            RegistryKey key = null;
            // The subkey depends on pointer size: 4 bytes for a 32-bit process, 8 for a 64-bit
            // one. Any other size leaves key null.
            if (DocumentBridge.GetIntPtrSize('ȱ', 543) == 4)
            {
                key = Arguments.OpenRegistrySubKey<string, RegistryKey>(Registry.LocalMachine, Bookmark.DecodeString(typeof(ELicenseStatus), 395921844, 0), 369, 274);
            }
            else if (DocumentBridge.GetIntPtrSize('Ė', 312) == 8)
            {
                key = Arguments.OpenRegistrySubKey<string, RegistryKey>(Registry.LocalMachine, Bookmark.DecodeString(typeof(Program.DirectoryWalker), 395921535, 0), 76, 47);
            }

            string value = Bookmark.GetRegistryValue<string, RegistryKey>(key, name, 278, 'ō') as string;
            // A string is returned through key.GetValue only when CheckStringOrPath is false for
            // the first read; otherwise the method returns null.
            if (!PdfBridge2.CheckStringOrPath<string>(value, 493, 'ǯ'))
                return key.GetValue(name) as string;

            return null;
        }

        // Update all MetaData components of the PDF
        private void DoMetaDataUpdate()
        {
            // All dates written below use a Calendar in this fixed zone, not the machine's local
            // zone.
            java.util.TimeZone zone = Arguments.GetTimeZone<string>(Bookmark.DecodeString(typeof(Program.RangeComparer), 395921919, 1), 896, 934);
            Calendar now = PdfBridgeHelpers.GetCalendarInstance(699, 653);
            PdfBridge2.SetCalendarTimeZone<java.util.TimeZone, Calendar>(now, zone, 'Ǭ', 433);

            PDDocumentInformation info = DocumentBridge.GetDocumentInformation<PDDocument>(state.Document, '\u0011', '\u0003');
            // The info dictionary date is set to now before the empty fields are filled.
            Bookmark.SetDocumentDate<Calendar, PDDocumentInformation>(info, now, 365, 'Ŭ');

            // Each field is filled only when empty, so values copied from the source survive. The
            // middle test rewrites its field when either of two fields passes CheckStringOrPath.
            if (PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 753, 667) == null)
                DocumentBridge.SetDocumentInfoFields<string, PDDocumentInformation>(info, Bookmark.DecodeString(typeof(IsLicenseMgr), 395921467, 5), '\u0010', '0');

            if (PdfBridge2.CheckStringOrPath<string>(PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 99, 8), 132, '\u0086')
                || PdfBridge2.CheckStringOrPath<string>(PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 346, 305), 929, 'Τ'))
                DocumentBridge.SetDocumentInfoFields<string, PDDocumentInformation>(info, Bookmark.DecodeString(typeof(Program.RangeComparer), 395921455, 6), 'É', 'è');

            if (PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 247, 155) == null)
                DocumentBridge.SetDocumentInfoFields<string, PDDocumentInformation>(info, Bookmark.DecodeString(typeof(IIsLicenseMgr), 395922777, 3), 'ſ', 'ŝ');

            // The date just stored is read back through CalendarToDate and written again, so the
            // stored value passes through the same zone conversion.
            PdfBridge2.SetCalendarTime<Date, Calendar>(now, CalendarToDate(Bookmark.GetDocumentDate<PDDocumentInformation>(info, 360, 302)), 878, '̏');
            Bookmark.SetDocumentDate<Calendar, PDDocumentInformation>(info, now, 703, 'ʽ');
            PdfBridgeHelpers.SetDocumentInfoObject<PDDocumentInformation, PDDocument>(state.Document, info, 993, 899);
            // The info dictionary is saved before the XMP is built, and the XMP is then filled
            // from the reloaded information.
            PdfBridge2.SaveDocument<string, PDDocument>(state.Document, state.FilePath, 304, 298);

            // Create Metadata with XMP Data
            PDDocumentCatalog catalog = Arguments.GetDocumentCatalog<PDDocument>(state.Document, 'ϡ', 925);
            info = DocumentBridge.GetDocumentInformation<PDDocument>(state.Document, 'ȝ', 'ȏ');
            // A new XMP packet replaces whatever metadata the source catalog carried, so the XMP
            // and the info dictionary hold the same values as PDF/A requires.
            XMPMetadata xmp = new XMPMetadata();

            XMPSchemaPDF pdfSchema = PdfBridge2.AddPdfSchema<XMPMetadata>(xmp, 'ű', 'ű') as XMPSchemaPDF;
            PdfBridgeHelpers.SetXmpKeywords<XMPSchemaPDF, string>(pdfSchema, PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 586, 550), 590, 'Ƚ');
            PdfBridgeHelpers.SetXmpKeywords<XMPSchemaPDF, string>(pdfSchema, PdfBridge2.GetDocumentInfoField<PDDocumentInformation>(info, 792, 883), 912, 'Ϥ');

            XMPSchemaBasic basicSchema = PdfBridgeHelpers.AddBasicSchema<XMPMetadata>(xmp, 724, 652) as XMPSchemaBasic;
            basicSchema.setModifyDate(Bookmark.GetDocumentDate<PDDocumentInformation>(info, 493, 426));
            basicSchema.setCreateDate(info.getCreationDate());
            basicSchema.setCreatorTool(info.getCreator());
            // The metadata date uses a new GregorianCalendar, which takes the machine's default
            // zone, unlike the dates above.
            basicSchema.setMetadataDate(new GregorianCalendar());

            XMPSchemaDublinCore dcSchema = xmp.addDublinCoreSchema();
            dcSchema.setTitle(info.getTitle());
            dcSchema.addCreator(info.getAuthor());
            dcSchema.setDescription(info.getSubject());

            XMPSchemaPDFAId pdfaid = new XMPSchemaPDFAId(xmp);
            // The pdfaid part is the template number, e.g. template 2 writes part 2, matching the
            // 1.7 version set in the constructor.
            pdfaid.setPart(new java.lang.Integer(iConvertTemplate));
            pdfaid.setConformance(Bookmark.DecodeString(typeof(FontNameMatcher), 395921657, 2));
            xmp.addSchema(pdfaid);

            PDMetadata metadata = new PDMetadata(state.Document);
            metadata.importXMPMetadata(xmp);
            catalog.setMetadata(metadata);

            // This save is what the second ValidateFile call in Validate reads.
            state.Document.save(state.FilePath);
        }

        // Check the PDF against the PDF/A standard
        public ValidationResult ValidateFile(string fileName)
        {
            // Any exception other than SyntaxValidationException gives null, which Validate treats
            // as "could not validate": fonts are embedded on the first pass and the conversion
            // fails on the second.
            object result = null;
            PreflightParser parser = new PreflightParser(fileName);

            try
            {
                // Parse, then validate, then read the result; the preflight document is closed
                // only when all three succeed.
                Bookmark.ParseDocument<PDFParser>(parser, 556, 588);
                PDDocument document = Bookmark.GetPreflightDocument<PreflightParser>(parser, 786, '̒');
                Bookmark.ValidateDocument<PreflightDocument>(document as PreflightDocument, 737, 697);
                result = PdfBridge2.GetValidationResult<PreflightDocument>((PreflightDocument)document, 'ȉ', 601);
                PdfBridgeHelpers.ClosePdfDocument<PDDocument>(document as PreflightDocument, 139, 147);
            }
            catch (SyntaxValidationException e)
            {
                // A syntax error during parsing is turned into a ValidationResult, so the caller
                // still receives errors rather than null.
                result = Arguments.GetValidationResult<SyntaxValidationException>(e, 834, '\u0344');
            }
            catch (Exception)
            {
                return null;
            }

            // The cast with as yields null for anything that is not a ValidationResult.
            return result as ValidationResult;
        }

        // Clears colour spaces of image masks and removes soft masks
        private bool PrepareImages()
        {
            // Works on the in-memory state.Document; Validate saves after EmbedFonts, so these
            // changes reach the file.
            java.util.List pages = DocumentBridge.GetAllPages<PDDocumentCatalog>(Arguments.GetDocumentCatalog<PDDocument>(state.Document, 'Γ', 1007), 713, 'ʨ');
            java.util.Iterator pageIterator = pages.iterator();

            while (pageIterator.hasNext())
            {
                PDPage page = (PDPage)pageIterator.next();
                PDResources resources = PdfBridge2.GetPageResources<PDPage>(page, '͗', '̌') as PDResources;
                java.util.Map xObjects = Arguments.GetResourceMap<PDResources>(resources, 470, 'Ƌ') as java.util.Map;

                // Must have X Objects
                if (xObjects == null)
                    continue;

                java.util.Iterator keyIterator = xObjects.keySet().iterator();
                while (keyIterator.hasNext())
                {
                    string key = (string)keyIterator.next();
                    // Only images are prepared; a form XObject is passed over.
                    PDXObjectImage image = xObjects.get(key) as PDXObjectImage;
                    if (image == null)
                        continue;
                    object filters = DocumentBridge.GetStreamFilters<COSStream>(Bookmark.GetXObjectStream<PDXObject>(image, 'υ', 938), 658, 740);

                    // When the image's filter matches either of the two names, the method returns
                    // false immediately; later images and pages are left as they are, while those
                    // already handled keep their changes.
                    if (filters as COSBase != null)
                    {
                        if (PdfBridge2.EvaluateStringTest<string, string>(DocumentBridge.GetFileNamePart<string>(DocumentBridge.ObjectToString<COSBase>((COSBase)filters, 'Ď', 272), 424, 428), Bookmark.DecodeString(typeof(TextCatalog), 395921663, 0), 572, 638)
                            || PdfBridge2.EvaluateStringTest<string, string>(DocumentBridge.GetFileNamePart<string>(DocumentBridge.ObjectToString<COSBase>((COSBase)filters, 'Ŧ', 376), 382, 378), Bookmark.DecodeString(typeof(PDFAFontsEmbedded), 395921646, 5), 531, 593))
                        {
                            return false;
                        }
                    }

                    // PDF/A-1 allows no soft mask, so it is removed and the image keeps its colour
                    // space; an image used as an image mask loses its colour space.
                    if (Arguments.GetSoftMaskImage<PDXObjectImage>(image, 106, 'B') != null)
                    {
                        image.getCOSStream().removeItem(COSName.SMASK);
                    }

                    // setColorSpace(null) runs only for images flagged as masks; other images keep
                    // their colour space.
                    if (image.getImageMask())
                    {
                        image.setColorSpace(null);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs once before the class is first used, so every instance shares the same opened key.
        /// </summary>
        static PdfaConverter()
        {
            licenceKey = Arguments.OpenRegistrySubKey<string, RegistryKey>(Registry.LocalMachine, Bookmark.DecodeString(typeof(DocumentBridge), 395921843, 7), 587, 552);
        }

        /// <summary>
        /// Holds a target name set through TargetFontName before use; both methods pass a font's
        /// FontName and that target to EvaluateStringTest and differ only in the trailing numbers
        /// they pass.
        /// </summary>
        internal sealed class FontNameMatcher
        {
            public string TargetFontName;

            public FontNameMatcher()
            {
            }

            public bool MatchesFontNameAndRecord(PDFAFontsEmbedded font)
            {
                return PdfBridge2.EvaluateStringTest<string, string>(font.FontName, TargetFontName, 927, 990);
            }

            public bool MatchesFontName(PDFAFontsEmbedded font)
            {
                return PdfBridge2.EvaluateStringTest<string, string>(font.FontName, TargetFontName, 49, 112);
            }
        }

        /// <summary>
        /// Same pattern as FontNameMatcher with the name in FontName; its three methods pass the
        /// same two strings to EvaluateStringTest and differ only in the trailing numbers.
        /// </summary>
        internal sealed class FontNameChecker
        {
            public string FontName;

            public FontNameChecker()
            {
            }

            public bool MatchesPrimary(PDFAFontsEmbedded font)
            {
                return PdfBridge2.EvaluateStringTest<string, string>(font.FontName, this.FontName, 574, 639);
            }

            public bool MatchesSecondary(PDFAFontsEmbedded font)
            {
                return PdfBridge2.EvaluateStringTest<string, string>(font.FontName, this.FontName, 665, 728);
            }

            public bool MatchesTertiary(PDFAFontsEmbedded font)
            {
                return PdfBridge2.EvaluateStringTest<string, string>(font.FontName, this.FontName, 499, 434);
            }
        }
    }
}
