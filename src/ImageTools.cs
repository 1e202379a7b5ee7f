using System.Drawing;

namespace Belveza.Imaging
{
	public static class ImageTools
	{
		// Blank: at most lowerTolerance percent of the pixels are not white.
		public static bool IsBlank(Bitmap img, double lowerTolerance)
		{
			int white = Color.White.ToArgb();
			long notWhite = 0;
			for (int y = 0; y < img.Height; y++)
			{
				for (int x = 0; x < img.Width; x++)
				{
					if (img.GetPixel(x, y).ToArgb() != white)
						notWhite++;
				}
			}
			return notWhite * 100.0 / ((long)img.Width * img.Height) <= lowerTolerance;
		}
	}
}
