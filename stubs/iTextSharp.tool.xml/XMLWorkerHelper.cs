// Replacement for XML Worker's XMLWorkerHelper, which no package registry serves: only the two
// members that Faktura calls. It hands the HTML on to HtmlWorker of iTextSharp.LGPLv2.Core and
// adds what that parses to the document.
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using System.IO;

namespace iTextSharp.tool.xml
{
    /// <summary>
    /// Turns an invoice's HTML into the content of a PDF document.
    /// </summary>
    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        /// <summary>
        /// Parses the HTML from reader and adds each element to the open document.
        /// </summary>
        public void ParseXHtml(PdfWriter writer, Document doc, TextReader reader)
        {
            foreach (IElement element in HtmlWorker.ParseToList(reader, null))
            {
                doc.Add(element);
            }
        }
    }
}
