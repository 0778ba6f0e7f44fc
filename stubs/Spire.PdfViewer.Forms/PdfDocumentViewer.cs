// STAND-IN: a plain replacement for the commercial PDF viewer control that FormHelp uses, which
// no registry here serves. It holds only what FormHelp calls; PdfPig reads the PDF, and the
// current page is drawn as its words, each where it stands on the page.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace Spire.PdfViewer.Forms
{
    public enum ZoomMode
    {
        Default
    }

    public class PdfDocumentViewer : Control
    {
        private PdfDocument document;
        private int pageNumber = 1;

        public PdfDocumentViewer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public int MultiPagesThreshold { get; set; }
        public int Threshold { get; set; }
        public ZoomMode ZoomMode { get; set; }

        public void LoadFromStream(Stream stream)
        {
            if (document != null) document.Dispose();
            document = PdfDocument.Open(stream);
            pageNumber = 1;
            Invalidate();
        }

        public void GoToPreviousPage()
        {
            if (pageNumber > 1) pageNumber--;
            Invalidate();
        }

        public void GoToNextPage()
        {
            if (document != null && pageNumber < document.NumberOfPages) pageNumber++;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (document == null) return;
            Page page = document.GetPage(pageNumber);
            // The page is fitted into the control with a margin, keeping its proportions.
            float scale = Math.Min((ClientSize.Width - 20) / (float)page.Width, (ClientSize.Height - 20) / (float)page.Height);
            if (scale <= 0) return;
            float left = (ClientSize.Width - (float)page.Width * scale) / 2, top = 10;
            e.Graphics.FillRectangle(Brushes.White, left, top, (float)page.Width * scale, (float)page.Height * scale);
            foreach (Word word in page.GetWords())
            {
                float size = (float)word.Letters.Max(l => l.PointSize) * scale;
                if (size <= 0) continue;
                // The screen font is narrowed to the word's own width on the page.
                float width = e.Graphics.MeasureString(word.Text, Font, PointF.Empty, StringFormat.GenericTypographic).Width * size / Font.Size;
                if (width > word.BoundingBox.Width * scale && width > 0) size *= (float)word.BoundingBox.Width * scale / width;
                using (Font font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
                {
                    // PDF coordinates run upwards from the page's bottom left corner.
                    e.Graphics.DrawString(word.Text, font, Brushes.Black,
                        left + (float)word.BoundingBox.Left * scale, top + (float)(page.Height - word.BoundingBox.Top) * scale - size * 0.2f);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && document != null) document.Dispose();
            base.Dispose(disposing);
        }
    }
}
