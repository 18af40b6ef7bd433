/*
 * Converts the PDF held in _temparg to PDF/A and reports whether the result passes a preflight
 * check. Execute runs the whole process. It validates the source file first, then edits the open
 * pdDoc in stages: it strips image soft masks, passes the collected pages to EmbedFonts, adds an
 * ICC output intent and rewrites the Info dictionary and XMP metadata. After each stage it saves
 * the document back to SourceFile, so ValidatePreflight always checks what is on disk. pdDoc must
 * already be loaded before Execute is called. Execute closes it, and OutputFile only receives a
 * copy when the final check passes.
 */
using System;
using System.Collections.Generic;
using org.apache.pdfbox.pdmodel;
using FileHelpers = CommandLine.Utility.Arguments.FileHelpers;
using DictionaryHelpers = CommandLine.Utility.Arguments.FileHelpers.DictionaryHelpers;
using ParsingHelpers = CommandLine.Utility.Arguments.FileHelpers.DictionaryHelpers.ParsingHelpers;

namespace PdfaTools
{
    ///**************************************************************************
    ///<summary>PDF/A-化加工を行います。</summary>
    internal sealed partial class PdfaConverter
    {
        #region フィールド

        /// <summary> 出力インテントに使用するICCプロファイルのファイル名 </summary>
        private string _iccProfileFile;

        private string _sTitle;

        /// <summary> 設定値を検索する設定ファイル </summary>
        private string _settingFile;

        private string _sSubject;

        /// <summary> PDF/AのPartを設定します。 </summary>
        private int _pdfaPart = 1;

        /// <summary> レジストリ情報を取得するためのキー </summary>
        private static Microsoft.Win32.RegistryKey _keyLm = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432node\BCL\eAPDF7");

        /// <summary>
        /// Holds the open document and both paths. Every save in this class overwrites SourceFile
        /// in place, so the source is modified even when conversion fails. OutputFile is written
        /// only by File.Copy after a successful re-check.
        /// </summary>
        private DictionaryHelpers.DocumentHolder _temparg = new DictionaryHelpers.DocumentHolder();

        #endregion

        #region コンストラクタ

        ///***************************************************************************
        /// <summary>コンストラクタ</summary>
        public PdfaConverter()
        {
        }

        #endregion

        #region メソッド


        ///***************************************************************************
        /// <summary>
        /// PDF/A化を実行する
        /// </summary>
        /// <returns>正常終了ならば、True。それ以外ならば、False</returns>
        public bool Execute()
        {
            // Starts as false so that every path other than the two successful copies, including
            // the exception handler, reports failure.
            bool rtn = false;

            try
            {
                // 変換前のPDF/A判定処理
                var preCheckResult = ValidatePreflight(_temparg.SourceFile);
                // A source that already conforms returns true at once, before any edit, save or
                // copy. The finally block still closes pdDoc on this path.
                if (preCheckResult != null && preCheckResult.isValid())
                {
                    Console.WriteLine(_temparg.OutputFile + "号坦п椡睨ȭ");
                    return true;
                }

                // fontError is set when preflight could not run at all (null result) or when any
                // reported error has the code "file-pdfa-not-conform". Other error codes leave it
                // false.
                bool fontError = false;
                java.util.List pages = new java.util.ArrayList();
                // Fills the list with the leaf pages of the page tree. The list is built before
                // the image pass, and it is used only by EmbedFonts.
                _temparg.pdDoc.getDocumentCatalog().getPages().getAllKids(pages);

                // The return value is ignored. When an image matches the filter check, the method
                // returns early, and images on later pages keep their soft masks.
                _transparencyImages();

                if (preCheckResult != null)
                {
                    java.util.List errors = preCheckResult.getErrorsList();

                    for (int idx = 0; idx < errors.size(); idx++)
                    {
                        var bufer = errors.get(idx) as org.apache.pdfbox.preflight.ValidationResult.ValidationError;

                        // PDF/A規定不適合メッセージを判定
                        if (bufer.getErrorCode() == "file-pdfa-not-conform")
                        {
                            fontError = true;
                        }
                    }
                }
                else
                {
                    fontError = true;
                }

                EmbedFonts(pages, fontError);
                // The font and image edits must be saved here, because the checks and later stages
                // reread SourceFile rather than the in-memory document.
                _temparg.pdDoc.save(_temparg.SourceFile);

                // 出力インテントを登録
                PDDocumentCatalog pdDocCatalog = _temparg.pdDoc.getDocumentCatalog();
                // Any exception in this block, such as an unreadable ICC profile, is swallowed.
                // Conversion then continues without an output intent, and the final re-check
                // decides the outcome.
                try
                {
                    // A document with no pages gets no output intent and no save at this point.
                    if (pdDocCatalog.getAllPages().size() > 0)
                    {
                        java.io.InputStream profile = new java.io.FileInputStream(_iccProfileFile);
                        org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent outputIntent =
                            new org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent(_temparg.pdDoc, profile);

                        ParsingHelpers.SetOutputIntentInfo<org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent, string>(outputIntent, "", 311, 'ĩ');
                        ParsingHelpers.SetOutputIntentInfo<org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent, string>(outputIntent, "", 442, 'ƥ');
                        ParsingHelpers.SetOutputIntentInfo<org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent, string>(outputIntent, "", 480, 'ǀ');
                        ParsingHelpers.SetOutputIntentInfo<org.apache.pdfbox.pdmodel.graphics.color.PDOutputIntent, string>(outputIntent, "", 880, '͑');

                        // The intent joins the catalog's output intent list and is written to disk
                        // by the following save.
                        pdDocCatalog.addOutputIntent(outputIntent);
                        _temparg.pdDoc.save(_temparg.SourceFile);
                    }
                }
                catch (Exception)
                {
                }

                // ドキュメントのプロパティを更新
                AddDocumentProperties();

                // PDF/A-化後の再チェック
                var checkResult = ValidatePreflight(_temparg.SourceFile);
                // The re-check has already read the saved file, so the document can be closed
                // here. Setting pdDoc to null keeps the finally block from closing it a second
                // time.
                _temparg.pdDoc.close();
                _temparg.pdDoc = null;

                // A null result means validation threw something other than a syntax exception. It
                // is treated the same as an invalid file.
                if (checkResult == null || !checkResult.isValid())
                {
                    // Per-error details are written only for part 1. For other parts, a single
                    // message is written.
                    if (_pdfaPart == 1)
                    {
                        FileHelpers.WriteLine<string>("", 81, 93);

                        // With a null result, an empty list is used, so only the heading line at
                        // 133 is written.
                        java.util.List errors = checkResult != null ? checkResult.getErrorsList() : new java.util.ArrayList();

                        for (int idx = 0; idx < errors.size(); idx++)
                        {
                            var bufer = errors.get(idx) as org.apache.pdfbox.preflight.ValidationResult.ValidationError;
                            FileHelpers.WriteLine<string>(bufer.getDetails(), 830, 818);
                        }

                        rtn = false;
                    }
                    else
                    {
                        FileHelpers.WriteLine<string>("", 736, 748);
                        rtn = false;
                    }
                }
                else
                {
                    if (_pdfaPart == 1)
                    {
                        FileHelpers.WriteLine<string>("", 636, 624);
                        // The third argument allows File.Copy to overwrite an existing output
                        // file.
                        System.IO.File.Copy(_temparg.SourceFile, _temparg.OutputFile, true);
                        rtn = true;
                    }
                    else
                    {
                        CommandLine.Utility.Arguments.WriteMessage<object, string>("", (object)_pdfaPart, 882, 880);
                        System.IO.File.Copy(_temparg.SourceFile, _temparg.OutputFile, true);
                        rtn = true;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("", e.Message);
                rtn = false;
            }
            finally
            {
                // pdDoc is still non-null here only when the code left before the close above: the
                // early return for an already valid source, or an exception.
                if (null != _temparg.pdDoc)
                {
                    _temparg.pdDoc.close();
                }
            }

            return rtn;
        }

        ///***************************************************************************
        /// <summary>タイムゾーンを適用した日付を取得</summary>
        private java.util.Date _parsePdfDateFormat(java.util.Calendar nowDateCalendar)
        {
            java.util.TimeZone tz = java.util.TimeZone.getTimeZone("GMT+09:00");

            // A null calendar falls back to the current time.
            if (nowDateCalendar == null)
            {
                nowDateCalendar = new java.util.GregorianCalendar();
            }

            // Changing the zone changes only how the calendar's fields are read. It is also
            // applied to the caller's own calendar object.
            nowDateCalendar.setTimeZone(tz);

            // The Date is the calendar's instant, whatever zone the machine is in.
            java.util.Date rtnDate = nowDateCalendar.getTime();

            return rtnDate;
        }

        ///***************************************************************************
        /// <summary>設定ファイルから値を取得</summary>
        private string _getXMPString(string xmpStr)
        {
            // Stays null when neither XPath query finds a node.
            string sbTemp = null;

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            // Path.Combine with a single element returns that element unchanged, so the settings
            // file is loaded from _settingFile on every call.
            doc.Load(System.IO.Path.Combine(new string[] { _settingFile }));

            var node = doc.SelectSingleNode(string.Format("x:xmpmeta/rdf:RDF/rdf:Description/dc:title/rdf:Alt/rdf:li",
                FileHelpers.ToLowerText<string>(xmpStr, 'Ǭ', 'ǘ')));

            if (node != null)
            {
                sbTemp = node.InnerText;
            }
            else
            {
                // Fallback: when no title entry exists, the first creator entry is used instead.
                node = doc.SelectSingleNode(string.Format("x:xmpmeta/rdf:RDF/rdf:Description/dc:creator/rdf:Seq/rdf:li", ""));

                if (node != null)
                {
                    sbTemp = node.InnerText;
                }
            }

            return sbTemp;
        }

        ///***************************************************************************
        /// <summary>レジストリから設定値を取得</summary>
        public string GetRegistryValue(string query)
        {
            string hexValue = null;

            // A value found in the settings file replaces the caller's query. Without one, the
            // original query is used as the registry value name.
            string mappedQuery = _getXMPString(query);
            if (mappedQuery != null)
            {
                query = mappedQuery;
            }

            Microsoft.Win32.RegistryKey key = null;

            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. Any other size leaves
            // key null.
            if (IntPtr.Size == 4)
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("");
            }
            else if (IntPtr.Size == 8)
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("");
            }

            // A missing key yields null rather than an exception.
            if (key == null)
            {
                return hexValue;
            }

            hexValue = key.GetValue(query) as string;

            // A blank value is reported as null. Otherwise the value is read from the key again
            // and returned.
            if (CommandLine.Utility.Arguments.IsEmptyOrBlank<string>(hexValue, 966, 1017))
            {
                return null;
            }

            return key.GetValue(query) as string;
        }



        ///***************************************************************************
        /// <summary>
        /// ドキュメントのプロパティとメタデータを更新
        /// </summary>
        private void AddDocumentProperties()
        {
            // java.util.TimeZone.getTimeZone returns GMT for an ID it cannot parse. The calendar
            // holds the current instant, and the zone affects only its field view.
            java.util.TimeZone tz = java.util.TimeZone.getTimeZone("");
            java.util.Calendar now = new java.util.GregorianCalendar();
            now.setTimeZone(tz);

            PDDocumentInformation pdDocinfo = this._temparg.pdDoc.getDocumentInformation();

            // Document Information Dictionaryのプロパティを強制更新
            pdDocinfo.setModificationDate(now);

            // The producer is read again before each check, so each check sees whatever the
            // previous helper call stored.
            if (pdDocinfo.getProducer() == null)
            {
                DictionaryHelpers.SetDocumentInfoField<PDDocumentInformation, string>(pdDocinfo, "", 387, 468);
            }

            if (CommandLine.Utility.Arguments.IsEmptyOrBlank<string>(pdDocinfo.getProducer(), 925, 930) ||
                CommandLine.Utility.Arguments.IsEmptyOrBlank<string>(pdDocinfo.getProducer(), 692, 756))
            {
                DictionaryHelpers.SetDocumentInfoField<PDDocumentInformation, string>(pdDocinfo, "", 82, 10);
            }

            if (pdDocinfo.getProducer() == null)
            {
                DictionaryHelpers.SetDocumentInfoField<PDDocumentInformation, string>(pdDocinfo, "", 66, 27);
            }

            // The stored date goes through _parsePdfDateFormat before the XMP block copies it, so
            // the Info dictionary and the XMP hold the same time.
            now.setTime(_parsePdfDateFormat(pdDocinfo.getModificationDate()));
            // The instant is unchanged by _parsePdfDateFormat. Storing it again makes the Info
            // dictionary and the XMP copy below use the same calendar.
            pdDocinfo.setModificationDate(now);

            this._temparg.pdDoc.setDocumentInformation(pdDocinfo);
            // The save comes before the XMP is built, and the Info dictionary is read again at
            // 312, so the XMP copies the stored values.
            this._temparg.pdDoc.save(this._temparg.SourceFile);

            PDDocumentCatalog pdDocCatalog = this._temparg.pdDoc.getDocumentCatalog();
            pdDocinfo = this._temparg.pdDoc.getDocumentInformation();

            // Document catalog metadataのプロパティを強制更新
            org.apache.jempbox.xmp.XMPMetadata xmp = new org.apache.jempbox.xmp.XMPMetadata();
            org.apache.jempbox.xmp.XMPSchemaPDF pdfSchema = xmp.addPDFSchema();
            pdfSchema.setProducer(pdDocinfo.getProducer());
            pdfSchema.setProducer(pdDocinfo.getProducer());

            org.apache.jempbox.xmp.XMPSchemaBasic xmpSchema = xmp.addBasicSchema();
            xmpSchema.setModifyDate(pdDocinfo.getModificationDate());
            xmpSchema.setCreateDate(pdDocinfo.getCreationDate());
            xmpSchema.setCreatorTool(pdDocinfo.getCreator());
            // The metadata date is the time of this call, not the modification date stored above.
            xmpSchema.setMetadataDate(new java.util.GregorianCalendar());

            org.apache.jempbox.xmp.XMPSchemaDublinCore dcSchema =
                xmp.addDublinCoreSchema();
            dcSchema.setTitle(pdDocinfo.getTitle());
            dcSchema.addCreator(pdDocinfo.getAuthor());
            dcSchema.setDescription(pdDocinfo.getSubject());

            org.apache.jempbox.xmp.pdfa.XMPSchemaPDFAId pdfaid =
                new org.apache.jempbox.xmp.pdfa.XMPSchemaPDFAId(xmp);
            // The part comes from _pdfaPart and the conformance level is always B. For example,
            // _pdfaPart = 1 declares PDF/A-1b, and 2 declares PDF/A-2b.
            pdfaid.setPart(new java.lang.Integer(_pdfaPart));
            pdfaid.setConformance("B");
            xmp.addSchema(pdfaid);

            org.apache.pdfbox.pdmodel.common.PDMetadata metadata = new org.apache.pdfbox.pdmodel.common.PDMetadata(this._temparg.pdDoc);
            metadata.importXMPMetadata(xmp);
            pdDocCatalog.setMetadata(metadata);

            // Saved so the re-check in Execute, which reads from disk, sees the new metadata.
            this._temparg.pdDoc.save(this._temparg.SourceFile);
        }


        ///***************************************************************************
        /// <summary>PDF/A適合性を検証</summary>
        public org.apache.pdfbox.preflight.ValidationResult ValidatePreflight(string file)
        {
            // Results: a full validation result when parsing succeeds, the partial result carried
            // by a syntax exception, or null for any other exception.
            object result = null;
            // The parser reads the file path, so it validates the saved file, never the unsaved
            // in-memory pdDoc.
            org.apache.pdfbox.pdfparser.NonSequentialPDFParser parser = new org.apache.pdfbox.preflight.parser.PreflightParser(file);
            org.apache.pdfbox.preflight.PreflightDocument doc;
            try
            {
                parser.parse();
                doc = (parser as org.apache.pdfbox.preflight.parser.PreflightParser).getPreflightDocument();
                (doc as org.apache.pdfbox.preflight.PreflightDocument).validate();
                result = (doc as org.apache.pdfbox.preflight.PreflightDocument).getResult();
                (doc as org.apache.pdfbox.preflight.PreflightDocument).close();
            }
            catch (org.apache.pdfbox.preflight.exception.SyntaxValidationException ex)
            {
                // A syntax failure still yields a result with errors. Execute treats it like any
                // other invalid result.
                result = ex.getResult();
            }
            catch (System.Exception)
            {
                return null;
            }

            return result as org.apache.pdfbox.preflight.ValidationResult;
        }

        ///***************************************************************************
        /// <summary>
        /// 透過画像シリアルチェック用判定処理
        /// </summary>
        /// <returns></returns>
        private bool _transparencyImages()
        {
            // Pages are walked in page tree order, and each page's image resources are visited
            // once.
            java.util.List pageIndexList = _temparg.pdDoc.getDocumentCatalog().getAllPages();
            java.util.Iterator pageIterator = pageIndexList.iterator();

            while (pageIterator.hasNext())
            {
                var page = (PDPage)pageIterator.next();
                var resourcesDictionary = page.getResources();

                // Pages without resources or without images are skipped.
                if (resourcesDictionary == null)
                {
                    continue;
                }

                var imageMap = resourcesDictionary.getImages() as java.util.Map;

                if (imageMap == null)
                {
                    continue;
                }

                java.util.Iterator imageIterator = imageMap.keySet().iterator();

                while (imageIterator.hasNext())
                {
                    // Keys are the resource names. Each one is used to fetch the matching image
                    // from the same map.
                    string cosName = (string)imageIterator.next();
                    org.apache.pdfbox.pdmodel.graphics.xobject.PDXObjectImage image = (org.apache.pdfbox.pdmodel.graphics.xobject.PDXObjectImage)imageMap.get(cosName);
                    var stream = image.getCOSStream();
                    var filter = DictionaryHelpers.GetStreamFilters<org.apache.pdfbox.cos.COSStream>(stream, 'ñ', 'ä') as org.apache.pdfbox.cos.COSBase;

                    // A matching filter ends the whole pass with false, so images on later pages
                    // are left unchanged.
                    if (filter != null)
                    {
                        if (FileHelpers.ToLowerText<string>(filter.toString(), 'Ǎ', 'ǹ') == "" ||
                            FileHelpers.ToLowerText<string>(filter.toString(), 'Œ', 'Ŧ') == "")
                        {
                            return false;
                        }
                    }

                    // ソフトマスクは削除し、イメージマスクの色空間を解除する
                    org.apache.pdfbox.pdmodel.graphics.xobject.PDXObjectImage smask = image.getSMaskImage();

                    // Removing the SMask entry directly from the image stream dictionary means the
                    // soft mask is no longer referenced by this image.
                    if (smask != null)
                    {
                        // PDF/A-1 allows no soft mask, so it is removed; the image keeps its own
                        // colour space. Only an image mask carries none.
                        image.getCOSStream().removeItem(org.apache.pdfbox.cos.COSName.SMASK);
                    }

                    // An image mask has no colour space, so any colour space it carries is
                    // cleared.
                    if (image.getImageMask())
                    {
                        image.setColorSpace((org.apache.pdfbox.pdmodel.graphics.color.PDColorSpace)null);
                    }
                }
            }

            // True is returned only when every image on every page was processed without an early
            // return.
            return true;
        }

        #endregion
    }
}
