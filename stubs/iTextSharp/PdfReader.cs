// Replaces iTextSharp's PDF reader on PdfPig (iTextSharp is not served here).
using UglyToad.PdfPig;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal PdfDocument Document { get; }

        public PdfReader(string filename)
        {
            Document = PdfDocument.Open(filename);
        }

        public int NumberOfPages { get { return Document.NumberOfPages; } }

        public void Dispose()
        {
            Document.Dispose();
        }
    }
}
