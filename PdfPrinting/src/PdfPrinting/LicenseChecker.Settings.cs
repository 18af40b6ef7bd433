/*
 * Reads the program's configuration into static fields of LicenseChecker in a single pass. The
 * first group of values comes from a NameValueCollection returned by Helpers2.GetAppSettings and
 * is looked up through ConversionHost.GetNamedValue. The second group is read straight from
 * System.Configuration.ConfigurationManager.AppSettings. Every key name is built at run time by a
 * DecodeString or DecodeStringFromAlt call, not written as a literal. Code that reads these fields
 * sees their prior values until LoadSettings has run, and any exception stops loading at the
 * failing setting and is reported through WriteMessage.
 */
using System;
using System.Collections.Specialized;
using Helpers = PdfPrinting.ConversionHost.Helpers;
using Helpers2 = PdfPrinting.ConversionHost.Helpers.Helpers2;

namespace PdfPrinting
{
    internal sealed partial class LicenseChecker
    {
        /// <summary>
        /// Returns nothing, so its only results are the static fields it assigns. All steps share
        /// one try block, so an exception at any step skips every later assignment, and those
        /// fields keep whatever values they held before.
        /// </summary>
        private static void LoadSettings()
        {
            try
            {
                // This collection is the source for every GetNamedValue call down to
                // ParseImageCompression. After that the code queries
                // ConfigurationManager.AppSettings directly on each lookup instead.
                NameValueCollection settings = Helpers2.GetAppSettings('\u0082', 'Æ');

                // The extension lists are stored as the raw strings returned and are not split
                // here. Each assignment is unconditional, so whatever GetNamedValue returns for an
                // absent key replaces the field's earlier value.
                nativePdfExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250978845, '\u001B', null, 7), 'φ', 910);
                pdfTitle = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(8, 'U', 538205335), 'ʂ', 714);
                extendedPrintExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708478, 5), 'ò', 186);
                printJobExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979299, '\u0097', null, 3), 'ˌ', 644);
                wordExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(6, '\u0093', 538206057), '̪', 866);
                moreWordExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708452, 1), '˵', 701);
                ErrorPrefix = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979279, ')', null, 5), 'Ͱ', 824);
                excelExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(8, '6', 538206071), 'ϣ', 939);
                outlookExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708447, 8), 'Č', 324);
                openOfficeExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979294, '\'', null, 8), 'ģ', 363);
                powerPointExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(5, '\u00A0', 538206027), 'Ĕ', 348);
                visioExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708420, 6), 'κ', 1010);
                ieExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979256, 'È', null, 4), '\u0080', 200);
                ieExtendedExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(2, '¦', 538206038), 'Ƣ', 490);
                rejectedExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708276, 7), ']', 21);
                pdfExtensions = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979214, '¿', null, 4), 'ʬ', 740);

                // pdfTitle is the only value from the block above that is checked. There is no
                // return after the message call, so the remaining settings are still read after a
                // fatal error is reported.
                if (pdfTitle == null)
                    WriteMessage(MessageTypes.FATAL_ERROR, Helpers.DecodeStringFromAlt(5, '_', 538205991), Helpers2.DecodeString(250978847, 'E', null, 6), Helpers2.DecodeString(250978841, 'Ø', null, 0));

                // EvaluateStringFlag turns the looked-up string into the flag value. The two
                // trailing numbers are passed through unchanged.
                HasLicenseKey = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(0, 'V', 538206203), 'ƪ', 482), 15, 37);
                ConvertBookmarks = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979227, '^', null, 0), 's', 59), 428, 390);
                // AuthorName and DocumentPassword are stored as raw strings without a presence
                // check.
                AuthorName = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708254, 6), '˭', 677);
                ConvertHyperlinks = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979172, '\0', null, 8), '\u0016', 94), 547, 521);
                DocumentPassword = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708237, 5), 'Ƚ', 629);

                // This is the guarded pattern used below. The key is looked up once to test for
                // null and again to read it. When the test fails, PaperSizeIndex keeps its earlier
                // value and ParseInt is never called.
                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979186, ' ', null, 2), 'M', 5) != null)
                    PaperSizeIndex = Helpers.ParseInt<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979187, '}', null, 3), 'ɡ', 553), '§', 130);

                UseCompression = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(1, '¯', 538206152), '\u0011', 89), 504, 466);
                IsDebug = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979145, '}', null, 4), 'ɥ', 557), 364, 326);

                // dpiX is only overwritten when its key yields a non-null value, so an absent key
                // leaves the earlier resolution in place.
                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708344, 3), 'Ʈ', 486) != null)
                    dpiX = DocumentHelpers.GetLength<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708351, 4), 'Ȕ', 604), 'ʜ', '˚');

                // ParseColorType gets the lookup result with no null check, unlike the guarded
                // settings around it. It therefore has to cope with whatever GetNamedValue returns
                // for an absent key.
                ParseColorType(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979166, '\u0084', null, 2), '̌', 836));

                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979118, 'Y', null, 1), '͘', 784) != null)
                    dpiY = DocumentHelpers.GetLength<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979119, 'á', null, 0), 'Ʌ', 525), '˚', 'ʜ');

                // The three flags below follow the guarded pattern. An absent key leaves
                // disableScriptDebugger, displayErrorDialogOnEveryError or duplex at its prior
                // value instead of evaluating null.
                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(2, '\u0086', 538206162), 'Ƅ', 460) != null)
                    disableScriptDebugger = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(0, '\u009F', 538206160), 'ć', 335), 618, 576);

                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708334, 8), '\u0005', 77) != null)
                    displayErrorDialogOnEveryError = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708325, 3), 'Ȑ', 600), 984, 1010);

                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979133, 'ä', null, 7), '\u0013', 91) != null)
                    duplex = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979134, 'P', null, 4), '»', 243), 46, 4);

                // LicenseKey and OutputExtension are assigned unconditionally, like the extension
                // lists above.
                LicenseKey = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(8, 'à', 538206128), '¯', 231);
                OutputExtension = ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708288, 7), 'Ȱ', 632);

                // jpegQuality and copies are converted by GetLength only when their keys are
                // present, and the parsed value is stored without a range check here.
                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979086, 'z', null, 5), 'Ń', 267) != null)
                    jpegQuality = DocumentHelpers.GetLength<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979085, '\u009F', null, 6), 'Ƙ', 464), 'Ů', 'Ĩ');

                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(0, '.', 538206131), 'ʨ', 736) != null)
                    IsSilent = Helpers.EvaluateStringFlag<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeStringFromAlt(5, 'Ù', 538206134), 'Ƿ', 447), 748, 710);

                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708153, 1), '̍', 837) != null)
                    copies = DocumentHelpers.GetLength<string>(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers.DecodeString(null, 152708157, 5), 'ǵ', 445), '͔', '̒');

                // ParseImageCompression is called unguarded, the same way as ParseColorType.
                ParseImageCompression(ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250979090, '<', null, 7), '\u008F', 199));

                // Convert.ToBoolean accepts "true" or "false" in any letter case with surrounding
                // whitespace. Any other text throws FormatException, which ends in the catch block
                // and skips every setting below.
                if (ConversionHost.GetNamedValue<string, NameValueCollection>(settings, Helpers2.DecodeString(250978535, 'ñ', null, 1), 'ͱ', 825) != null)
                    collate = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978535, '\u000B', null, 1)));

                // Both font parsers receive the raw AppSettings value, which is null when the key
                // is missing.
                ParseFontEmbedding(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(5, '§', 538206104)));
                ParseFontSubstitution(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(6, '=', 538205803)));

                // Convert.ToInt32 parses with the current culture. Text such as "abc" throws
                // FormatException, and a number beyond the Int32 range throws OverflowException.
                // Either one stops loading.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(1, ' ', 538205823)) != null)
                    columnIndex = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(1, '×', 538205823)));

                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708136, 3)) != null)
                    rowIndex = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708141, 6)));

                // This read has no presence check. Convert.ToBoolean returns false for a null
                // string, so a missing key sets createOutputFolder to false instead of keeping its
                // prior value.
                createOutputFolder = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978499, 'A', null, 8)));
                // ExtraFolder becomes null when the key is missing, overwriting any earlier value.
                ExtraFolder = System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708119, 4));

                // IsVerbose is only changed when its key is present, so a missing key keeps the
                // earlier setting.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978515, 'å', null, 8)) != null)
                    IsVerbose = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978525, '¡', null, 6)));

                // The orientation and size parsers run only when their keys are present.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(5, 'Ý', 538205763)) != null)
                    ParsePaperOrientation(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(0, '\u0088', 538205766)));

                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978469, ')', null, 8)) != null)
                    ParsePaperSize(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978476, 'p', null, 1)));

                // Parsing with InvariantCulture makes the period the decimal separator whatever
                // the machine's locale, so "12.5" becomes 12.5. Margins are only overwritten when
                // their keys are present, and negative or oversized numbers are stored as given.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708097, 0)) != null)
                    MarginBottom = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708097, 0)), System.Globalization.CultureInfo.InvariantCulture);

                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978481, '4', null, 8)) != null)
                    MarginTop = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978490, 'Ø', null, 3)), System.Globalization.CultureInfo.InvariantCulture);

                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(3, 'µ', 538205776)) != null)
                    MarginLeft = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(7, 'ð', 538205780)), System.Globalization.CultureInfo.InvariantCulture);

                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708213, 5)) != null)
                    MarginRight = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeString(null, 152708210, 2)), System.Globalization.CultureInfo.InvariantCulture);

                // PageHeight and PageWidth follow the same guarded, invariant-culture parsing as
                // the margins.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978480, '§', null, 5)) != null)
                    PageHeight = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers2.DecodeString(250978486, 'T', null, 3)), System.Globalization.CultureInfo.InvariantCulture);

                // PageWidth is the last setting read, so a failure on any earlier line leaves it
                // unchanged.
                if (System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(7, '>', 538205729)) != null)
                    PageWidth = System.Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings.Get(Helpers.DecodeStringFromAlt(3, '?', 538205733)), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Every exception is reported as ERROR, not FATAL_ERROR, and then swallowed.
                // LoadSettings returns normally, so a caller cannot tell from the call itself that
                // loading stopped partway.
                WriteMessage(MessageTypes.ERROR, ex.Message, Helpers2.DecodeString(250978842, '\\', null, 3), Helpers2.DecodeString(250978840, '³', null, 1));
            }
        }
    }
}
