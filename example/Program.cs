/*
 * Opens the PDF in the first argument, with an optional password second, and prints its page
 * count, each page's blankness and ConvertToPNG's result.
 */
using System;

namespace Belveza.Imaging.PdfIum.Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			using (PDFIumFileHandle handle = new PDFIumFileHandle(args[0], args.Length > 1 ? args[1] : null))
			{
				Console.WriteLine(handle.GetPageCount() + " pages");
				for (int pageIndex = 0; pageIndex < handle.GetPageCount(); pageIndex++)
				{
					// Pages are selected counting from one, while the printed index starts at
					// zero.
					handle.SelectPage(pageIndex + 1);
					Console.WriteLine("page " + pageIndex + " blank: " + handle.IsBlankPage());
				}
				Console.WriteLine(handle.ConvertToPNG());
			}
		}
	}
}
