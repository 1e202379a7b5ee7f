/*
 * Abstract handle to a paged image file: count pages, select one, test it for blankness.
 */
namespace Belveza.Imaging
{
	public abstract class ImagingFileHandle
	{
		public abstract void Dispose();

		public abstract int GetPageCount();

		public abstract bool IsBlankPage(double lowerTolerance = 0, bool removeMargins = false);

		public abstract void SelectPage(int pageIndex);
	}
}
