/*
 * Opens a PDF from a path or a stream through PdfiumViewer and serves its pages through the
 * ImagingFileHandle interface. GetPageImage turns a zero-based page into a white-backed bitmap at
 * a given dpi, and both ConvertToPNG and IsBlankPage draw their pages through it. SelectPage and
 * IsBlankPage share m_pageNumber, so a page is selected before it is checked, or page 1 is used.
 * The loaded document is held until Dispose releases it.
 */
using System;
using System.IO;
using PdfiumViewer;
using Belveza.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Belveza.Imaging.PdfIum
{
	public class PDFIumFileHandle : ImagingFileHandle, IDisposable
	{
		/// <summary>
		/// Dispose sets this to null, and every other member reads it without a check, so none of
		/// them may be called after disposal.
		/// </summary>
		private PdfDocument pdfDocument = null;
        /// <summary>
        /// ConvertToPNG derives its default output directory from this, and the stream constructor
        /// never sets it.
        /// </summary>
        private string m_fileName;
        private int m_pageNumber = 1;

        
        public PDFIumFileHandle(string fileName, string password = null)
        {
	        // An empty password is treated the same as no password.
	        if (!string.IsNullOrEmpty(password))
		        pdfDocument = PdfDocument.Load(fileName, password);
	        else
		        pdfDocument = PdfDocument.Load(fileName);
	        m_fileName = fileName;
        }

        public PDFIumFileHandle(Stream stm, string password = null)
        {
	        if (!string.IsNullOrEmpty(password))
		        pdfDocument = PdfDocument.Load(stm, password);
	        else
		        pdfDocument = PdfDocument.Load(stm);
        }

        public override void Dispose()
        {
	        if (pdfDocument != null)
	        {
		        pdfDocument.Dispose();
		        pdfDocument = null;
	        }
        }

        public PdfDocument Document
        {
	        get
	        {
		        return pdfDocument;
	        }
        }

        public string ConvertToPNG(string outputDir = null, float[] resolutions = null)
        {
            if (resolutions == null)
            {
	            // With the default, each page gets one image at 75 dpi and one at 200 dpi.
	            resolutions = new float[] { 75.0f, 200.0f };
	        }
	        // Only a derived directory is deleted and recreated; an outputDir passed by the caller
	        // is used as it is and must already exist for the saves to succeed.
	        if (string.IsNullOrEmpty(outputDir))
	        {
		        if (!string.IsNullOrEmpty(m_fileName))
			        outputDir = m_fileName + ".imageFiles";
		        if (Directory.Exists(outputDir))
			        Directory.Delete(outputDir, true);
		        Directory.CreateDirectory(outputDir);
	        }
	        for (int resolutionIndex = 0; resolutionIndex < resolutions.Length; resolutionIndex++)
	        {
		        for (int pageIndex = 0; pageIndex < GetPageCount(); pageIndex++)
		        {
			        // Names give the zero-based page and then the dpi, so page 0 at 75 dpi becomes
			        // "0_75.png".
			        string outFileName = Path.Combine(outputDir, pageIndex.ToString() + "_" + resolutions[resolutionIndex].ToString() + ".png");
			        // Each bitmap is disposed as soon as it is saved, so only one page image is
			        // held at a time.
			        using (Bitmap img = this.GetPageImage(pageIndex, resolutions[resolutionIndex]))
			        {
				        img.Save(outFileName);
			        }
		        }
	        }
	        return outputDir;
        }

        public override int GetPageCount()
        {
	        return pdfDocument.PageCount;
        }


        public Bitmap GetPageImage(int pageIndex, float dpi = 300f)
        {
	        SizeF originalSize = pdfDocument.PageSizes[pageIndex];
	        // Page sizes are in points, 72 to the inch, so at 200 dpi a 612 x 792 page size
	        // gives a 1700 x 2200 bitmap; the int cast truncates any fraction.
	        Size imageSize = new Size((int)(originalSize.Width * dpi / 72.0f), (int)(originalSize.Height * dpi / 72.0f));
	        Rectangle bounds = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
	        // The caller owns the returned bitmap and must dispose it.
	        Bitmap img = new Bitmap(imageSize.Width, imageSize.Height);
	        img.SetResolution(dpi, dpi);
	        using (Graphics g = Graphics.FromImage(img))
	        {
		        g.CompositingQuality = CompositingQuality.HighQuality;
		        g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		        // Clearing to white first gives any area the render leaves untouched a white
		        // background instead of a transparent one.
		        g.Clear(Color.White);
		        pdfDocument.Render(pageIndex, g, dpi, dpi, bounds, true);
	        }
	        return img;
        }

        public override bool IsBlankPage(double lowerTolerance = 0, bool removeMargins = false)
        {
	        // Checks the page chosen through SelectPage, a one-based page number that starts at
	        // the first page.
	        using (Bitmap img = GetPageImage(m_pageNumber - 1))
	        {
		        return ImageTools.IsBlank(img, lowerTolerance);
	        }
        }
        

        /// <summary>
        /// The value is stored unchanged as a one-based page number, and it is not range-checked
        /// until IsBlankPage renders it.
        /// </summary>
        public override void SelectPage(int pageIndex)
        {
	        m_pageNumber = pageIndex;
        }
	}
}
