using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using iTextSharp.text.pdf;

namespace Registry
{
    internal sealed partial class Program
    {
        /// <summary>
        /// The folder that holds the source file.
        /// </summary>
        private static String GetSourcePath(FileInfo source)
        {
            return source.DirectoryName;
        }

        /// <summary>
        /// Reads the XMP packet at path: its text becomes the document's metadata stream, and its
        /// Dublin Core, PDF and XMP basic properties fill the eight document information entries,
        /// in the order of the PDF information dictionary (title, author, subject, keywords,
        /// creator, producer, creation and modification dates).
        /// </summary>
        private static void ReadXmp(String path)
        {
            XmpData = File.ReadAllText(path);
            XmpStream = new MemoryStream(Encoding.UTF8.GetBytes(XmpData));

            XmlDocument document = new XmlDocument();
            document.LoadXml(XmpData);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            namespaces.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
            namespaces.AddNamespace("pdf", "http://ns.adobe.com/pdf/1.3/");
            namespaces.AddNamespace("xmp", "http://ns.adobe.com/xap/1.0/");

            Action<string>[] setters = { Settings.SetFirstEntry, Settings.SetSecondEntry, Settings.SetThirdEntry, Settings.SetFourthEntry, Settings.SetFifthEntry, Settings.SetSixthEntry, Settings.SetSeventhEntry, Settings.SetEighthEntry };
            string[] properties = { "dc:title", "dc:creator", "dc:description", "pdf:Keywords", "xmp:CreatorTool", "pdf:Producer", "xmp:CreateDate", "xmp:ModifyDate" };
            for (int i = 0; i < properties.Length; i++)
            {
                // A property is an element or an attribute of rdf:Description; a list holds its
                // value in its first rdf:li.
                XmlNode node = document.SelectSingleNode("//rdf:Description/" + properties[i] + " | //rdf:Description/@" + properties[i], namespaces);
                if (node == null)
                    continue;
                XmlNode item = node.SelectSingleNode(".//rdf:li", namespaces);
                setters[i]((item ?? node).InnerText.Trim());
                if (Verbose)
                    Console.WriteLine(properties[i] + ": " + (item ?? node).InnerText.Trim());
            }
        }

        /// <summary>
        /// Writes the source PDF again, to OutputPath when given and over itself otherwise, with
        /// the entries read into Settings added to its information dictionary and the XMP packet as
        /// its metadata stream.
        /// </summary>
        private static void WriteDocument()
        {
            PdfReader reader = new PdfReader(File.ReadAllBytes(SourceData));
            var info = reader.Info;
            foreach (DictionaryEntry entry in Settings.GetEntries())
                info[(string)entry.Key] = (string)entry.Value;

            string output = OutputPath ?? SourceData;
            using (FileStream stream = new FileStream(output, FileMode.Create))
            {
                PdfStamper stamper = new PdfStamper(reader, stream);
                stamper.MoreInfo = info;
                stamper.XmpMetadata = XmpStream.ToArray();
                stamper.Close();
            }
            reader.Close();
            WriteMessage(MessageTypes.PROCESSING, "The document was written to: " + output, String.Empty, String.Empty);
        }
    }
}
