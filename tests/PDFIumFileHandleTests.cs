/*
 * xUnit tests of PDFIumFileHandle on sample PDFs, covering opening by path, stream and password,
 * page rendering, PNG conversion and blank-page checks.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace Belveza.Imaging.PdfIum.Tests
{
	// Two pages of 200 x 100 points, the second with a black 100 x 50 rectangle in the middle.
	public class PDFIumFileHandleTests
	{
		[Fact]
		public void OpensFromFileAndStreamAndCountsPages()
		{
			using (PDFIumFileHandle handle = new PDFIumFileHandle("data/twopages.pdf"))
				Assert.Equal(2, handle.GetPageCount());
			using (PDFIumFileHandle handle = new PDFIumFileHandle(File.OpenRead("data/twopages.pdf")))
				Assert.Equal(2, handle.GetPageCount());
		}

		[Fact]
		public void OpensEncryptedOnlyWithPassword()
		{
			using (PDFIumFileHandle handle = new PDFIumFileHandle("data/encrypted.pdf", "secret"))
				Assert.Equal(2, handle.GetPageCount());
			Assert.Throws<IOException>(() => new PDFIumFileHandle("data/encrypted.pdf"));
		}

		[Fact]
		public void GetPageImageScalesByPointsAndRendersPage()
		{
			using (PDFIumFileHandle handle = new PDFIumFileHandle("data/twopages.pdf"))
			using (Bitmap img = handle.GetPageImage(1, 144))
			{
				// At 72 points per inch, 144 dpi doubles the 200 x 100 point page to 400 x 200
				// pixels.
				Assert.Equal(new Size(400, 200), img.Size);
				// The centre pixel lies in the rectangle, scaled to x 100 to 300 and y 50 to 150;
				// (10, 10) lies outside it.
				Assert.Equal(Color.Black.ToArgb(), img.GetPixel(200, 100).ToArgb());
				Assert.Equal(Color.White.ToArgb(), img.GetPixel(10, 10).ToArgb());
			}
		}

		[Fact]
		public void ConvertToPNGWritesEveryPageAtEachResolution()
		{
			File.Copy("data/twopages.pdf", "convert.pdf", true);
			Directory.CreateDirectory("convert.pdf.imageFiles");
			File.WriteAllText("convert.pdf.imageFiles/stale.png", "");
			using (PDFIumFileHandle handle = new PDFIumFileHandle("convert.pdf"))
			{
				// By default the images go to the file's path plus .imageFiles, and that path is
				// returned.
				Assert.Equal("convert.pdf.imageFiles", handle.ConvertToPNG());
				// The count of four includes stale.png if conversion keeps it.
				Assert.Equal(4, Directory.GetFiles("convert.pdf.imageFiles").Length);
				Assert.True(File.Exists("convert.pdf.imageFiles/1_200.png"));
				Directory.CreateDirectory("given");
				handle.ConvertToPNG("given", new float[] { 36 });
				Assert.True(File.Exists("given/1_36.png"));
			}
		}

		[Fact]
		public void IsBlankPageChecksSelectedPageWithinTolerance()
		{
			using (PDFIumFileHandle handle = new PDFIumFileHandle("data/twopages.pdf"))
			{
				Assert.True(handle.IsBlankPage());
				handle.SelectPage(2);
				// The rectangle covers 25 percent of the page, between the tolerances 20 and 30.
				Assert.False(handle.IsBlankPage(20));
				Assert.True(handle.IsBlankPage(30));
				handle.SelectPage(1);
				Assert.True(handle.IsBlankPage());
			}
		}
	}
}
