using System;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;

namespace gdi
{
    /// <summary>
    /// The viewer page. For the document FN it answers the image of page PN at WI x HI, turned by
    /// RO and stamped by SN/SV (a PNG), the page count with PC=Y, or the page size with SS=Y; a
    /// document that is not there, or not in the document folder, gives the error image. PDF
    /// documents are drawn by QualaRix.
    /// With the DB back end, FN is the key of a document kept in the database.
    /// </summary>
    public class tsview : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["ts_net_backend"] + ""))
                Server.Execute("includevariables.aspx");
            ValteVel.ValteVel t = new ValteVel.ValteVel();
            string doc = Request["FN"] + "";
            t.fileName = doc;
            t.pageNumber = Request["PN"] ?? "1";
            t.imageWidth = Request["WI"] + "";
            t.imageHeight = Request["HI"] + "";
            t.imageRotation = Request["RO"] + "";
            t.stampName = Request["SN"] + "";
            t.stampValue = Request["SV"] + "";
            FenmeVio.TIFFServerAudit.logAction("VIEW");

            if (Session["ts_backend"] + "" == "DB")
            {
                // FN is the document's key in the image table.
                t.loadImageFromDB(Session["ts_cstring"] + "", "SELECT " + Session["ts_image_column"] + " FROM " + Session["ts_image_table"] + " WHERE " + Session["ts_image_table_key"] + "=@FN");
                if (Request["PC"] == "Y")
                    t.renderPC();
                else if (Request["SS"] == "Y")
                    t.renderSS(int.Parse(t.pageNumber) - 1, doc);
                else
                {
                    t.b.SelectActiveFrame(new FrameDimension(t.b.FrameDimensionsList[0]), int.Parse(t.pageNumber) - 1);
                    t.afReadStampFile(doc);
                    t.renderImage(doc);
                }
            }
            else if (!doc.StartsWith("http") && Session["ts_net_backend"] + "" != "CUSTOM" && !File.Exists(doc))
                t.renderMessage("The document " + doc + " was not found.");
            else if (Path.GetExtension(doc).ToLower() == ".pdf")
                QualaRix.TIFFServerRender.renderImage(t.defaultRes.ToString(), "", Session["ts_doc_folder"] + "", t.isLicensed);
            else if (!doc.StartsWith("http") && !ValteVel.ValteVel.isInDocFolder(doc))
                t.renderMessage("The document " + doc + " was not found.");
            else if (Request["PC"] == "Y")
                t.renderPCFromFile(doc);
            else if (Request["SS"] == "Y")
                t.renderSSFromFile(int.Parse(t.pageNumber) - 1, doc);
            else if (Session["ts_net_backend"] + "" == "LIBTIFF")
                t.renderLibTiff(doc);
            else
                t.renderImageGDI(doc, false);
        }
    }
}
