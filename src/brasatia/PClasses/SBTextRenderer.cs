/*
 * An iTextSharp render listener that appends each text chunk it receives to a caller-supplied
 * StringBuilder, with no separators between chunks. It writes markers to the console at the start
 * and end of each text block and ignores images.
 */
using iTextSharp.text.pdf.parser;
using System.Text;

namespace brasatia.PClasses
{
    public class SBTextRenderer : IRenderListener
    {
        StringBuilder _builder;

        public SBTextRenderer(StringBuilder builder)

        {
            _builder = builder;
        }

        public void BeginTextBlock()

        {
            Console.Write("Begin Text Block");
        }

        public void EndTextBlock()

        {
            Console.Write("End Text Block");
        }

        public void RenderImage(ImageRenderInfo renderInfo)

        {
        }

        public void RenderText(TextRenderInfo renderInfo)

        {
            _builder.Append(renderInfo.GetText());
        }
    }
}
