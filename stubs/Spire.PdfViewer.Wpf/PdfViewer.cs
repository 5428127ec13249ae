// Plain stand-in for Spire's WPF PDF viewer, which no package registry serves and which is a PDF
// renderer: the members that the screens call. It does not render the PDF; the document it hands
// to the print dialog holds one page that names the loaded file.
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Spire.PdfViewer.Wpf
{
    /// <summary>
    /// Loads a PDF file for printing.
    /// </summary>
    public class PdfViewer
    {
        /// <summary>
        /// The dialog that the screens print through. The screens set it.
        /// </summary>
        public PrintDialog PrintDialog { get; set; }

        /// <summary>
        /// The loaded file as a document whose DocumentPaginator the print calls take.
        /// </summary>
        public FixedDocument PrintDocument { get; private set; }

        public void LoadFromFile(string fileName)
        {
            FixedPage page = new FixedPage();
            TextBlock text = new TextBlock();
            text.Text = fileName;
            page.Children.Add(text);

            PageContent content = new PageContent();
            ((IAddChild)content).AddChild(page);

            PrintDocument = new FixedDocument();
            PrintDocument.Pages.Add(content);
        }
    }
}
