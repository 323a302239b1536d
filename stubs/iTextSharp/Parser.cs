// Replaces iTextSharp's text parser on PdfPig (iTextSharp is not served here).
using System.Text;
using iTextSharp.text.pdf;
using UglyToad.PdfPig.Content;

namespace iTextSharp.text.pdf.parser
{
    public interface IRenderListener
    {
        void BeginTextBlock();
        void EndTextBlock();
        void RenderImage(ImageRenderInfo renderInfo);
        void RenderText(TextRenderInfo renderInfo);
    }

    public interface ITextExtractionStrategy : IRenderListener
    {
        string GetResultantText();
    }

    public class TextRenderInfo
    {
        internal Letter Letter { get; }

        internal TextRenderInfo(Letter letter)
        {
            Letter = letter;
        }

        /// <summary>
        /// Gives a single letter in this stub, where iTextSharp gives the text of a whole
        /// text-showing operation.
        /// </summary>
        public string GetText()
        {
            return Letter.Value;
        }
    }

    /// <summary>
    /// Carries no image data, unlike iTextSharp's, which exposes the image and its matrix.
    /// </summary>
    public class ImageRenderInfo
    {
    }

    public static class PdfTextExtractor
    {
        // Feeds each letter of the page, with its position, to the strategy
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            var page = reader.Document.GetPage(pageNumber);
            // One begin and end wrap the whole page here, where iTextSharp calls them around each
            // text block.
            strategy.BeginTextBlock();
            foreach (var letter in page.Letters)
                strategy.RenderText(new TextRenderInfo(letter));
            strategy.EndTextBlock();
            foreach (var image in page.GetImages())
                strategy.RenderImage(new ImageRenderInfo());
            return strategy.GetResultantText();
        }
    }

    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        private List<Letter> _chunks = new List<Letter>();

        public void BeginTextBlock() { }

        public void EndTextBlock() { }

        public void RenderImage(ImageRenderInfo renderInfo) { }

        public void RenderText(TextRenderInfo renderInfo)
        {
            _chunks.Add(renderInfo.Letter);
        }

        // Chunks sorted into lines, top to bottom and left to right
        public string GetResultantText()
        {
            var lines = new List<List<Letter>>();
            foreach (var chunk in _chunks.OrderByDescending(x => x.StartBaseLine.Y))
            {
                if (lines.Count == 0 || Math.Abs(lines[^1][0].StartBaseLine.Y - chunk.StartBaseLine.Y) > 1)
                    lines.Add(new List<Letter>());
                lines[^1].Add(chunk);
            }

            var sb = new StringBuilder();
            foreach (var line in lines)
            {
                if (sb.Length > 0)
                    sb.Append('\n');

                Letter previous = null;
                foreach (var chunk in line.OrderBy(x => x.StartBaseLine.X))
                {
                    // One space where a gap separates two chunks
                    if (previous != null && previous.Value != " " && chunk.Value != " "
                        && chunk.StartBaseLine.X - previous.EndBaseLine.X > chunk.PointSize * 0.15)
                        sb.Append(' ');
                    sb.Append(chunk.Value);
                    previous = chunk;
                }
            }

            return sb.ToString();
        }
    }
}
