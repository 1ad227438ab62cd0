/*
 * Draws a running header and a page number on every page of a PDF built with iTextSharp, acting as
 * a page event helper attached to the writer. At each page end, m_pageHeader is centred at the top
 * edge of the writer's "MarginBox" box and "-- Page N --" at its bottom edge, so that box must be
 * defined.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Disassembly
{
    public class HeaderFooter : PdfPageEventHelper
    {
		public string m_pageHeader = "";

        public override void OnStartPage(PdfWriter writer, Document document)
        {
            base.OnStartPage(writer, document);
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
			Font FONT = FontFactory.GetFont(BaseFont.HELVETICA, 8.0f);

			// add page header
			Phrase ph = new Phrase(m_pageHeader, FONT );
			Rectangle rec = writer.GetBoxSize("MarginBox");
			int centerX = (int) ((rec.Left + rec.Right)/2.0f);
			ColumnText.ShowTextAligned(writer.DirectContent,
			Element.ALIGN_CENTER, ph,
			(float) centerX, rec.Top, 0);

			// add page footer
			Phrase p = new Phrase("-- Page " + writer.PageNumber.ToString() + " --", FONT);
			   ColumnText.ShowTextAligned(writer.DirectContent,
			Element.ALIGN_CENTER, p,
			(float) centerX, rec.Bottom, 0);
        }
    }
}
