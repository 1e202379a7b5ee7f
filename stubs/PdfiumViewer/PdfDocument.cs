// Stand-in for the PdfiumViewer package, working through pdfium: what PDFIumFileHandle calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
	public class PdfDocument : IDisposable
	{
		private GCHandle m_buffer;
		private IntPtr m_document;
		private List<SizeF> m_pageSizes = new List<SizeF>();

		static PdfDocument()
		{
			FPDF_InitLibrary();
		}

		private PdfDocument(byte[] data, string password)
		{
			m_buffer = GCHandle.Alloc(data, GCHandleType.Pinned);
			m_document = FPDF_LoadMemDocument(m_buffer.AddrOfPinnedObject(), data.Length, password);
			if (m_document == IntPtr.Zero)
			{
				m_buffer.Free();
				throw new IOException("pdfium can't open the document");
			}
			for (int page = 0; page < FPDF_GetPageCount(m_document); page++)
			{
				double width, height;
				FPDF_GetPageSizeByIndex(m_document, page, out width, out height);
				m_pageSizes.Add(new SizeF((float)width, (float)height));
			}
		}

		public static PdfDocument Load(string path, string password = null)
		{
			return new PdfDocument(File.ReadAllBytes(path), password);
		}

		public static PdfDocument Load(Stream stream, string password = null)
		{
			MemoryStream memory = new MemoryStream();
			stream.CopyTo(memory);
			return new PdfDocument(memory.ToArray(), password);
		}

		public int PageCount
		{
			get
			{
				return m_pageSizes.Count;
			}
		}

		public IList<SizeF> PageSizes
		{
			get
			{
				return m_pageSizes;
			}
		}

		/// <summary>
		/// dpiX and dpiY are ignored in this stub, which stretches the page to fill bounds;
		/// PdfiumViewer scales the drawing when they differ from the Graphics resolution.
		/// </summary>
		public void Render(int page, Graphics graphics, float dpiX, float dpiY, Rectangle bounds, bool forPrinting)
		{
			using (Bitmap img = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb))
			{
				BitmapData bits = img.LockBits(new Rectangle(Point.Empty, img.Size), ImageLockMode.ReadWrite, img.PixelFormat);
				IntPtr pdfPage = FPDF_LoadPage(m_document, page);
				IntPtr pdfBitmap = FPDFBitmap_CreateEx(bits.Width, bits.Height, 4, bits.Scan0, bits.Stride);
				FPDF_RenderPageBitmap(pdfBitmap, pdfPage, 0, 0, bits.Width, bits.Height, 0, forPrinting ? 0x800 : 0);
				FPDFBitmap_Destroy(pdfBitmap);
				FPDF_ClosePage(pdfPage);
				img.UnlockBits(bits);
				graphics.DrawImage(img, bounds);
			}
		}

		public void Dispose()
		{
			if (m_document != IntPtr.Zero)
			{
				FPDF_CloseDocument(m_document);
				m_document = IntPtr.Zero;
				m_buffer.Free();
			}
		}

		[DllImport("pdfium")] static extern void FPDF_InitLibrary();
		[DllImport("pdfium")] static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
		[DllImport("pdfium")] static extern int FPDF_GetPageCount(IntPtr document);
		[DllImport("pdfium")] static extern int FPDF_GetPageSizeByIndex(IntPtr document, int page, out double width, out double height);
		[DllImport("pdfium")] static extern IntPtr FPDF_LoadPage(IntPtr document, int page);
		[DllImport("pdfium")] static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr scan0, int stride);
		[DllImport("pdfium")] static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int x, int y, int width, int height, int rotate, int flags);
		[DllImport("pdfium")] static extern void FPDFBitmap_Destroy(IntPtr bitmap);
		[DllImport("pdfium")] static extern void FPDF_ClosePage(IntPtr page);
		[DllImport("pdfium")] static extern void FPDF_CloseDocument(IntPtr document);
	}
}
