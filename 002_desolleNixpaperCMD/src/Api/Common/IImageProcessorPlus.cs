/*
 * Declares one call returning a string for a bounded region of an image ID.
 */
namespace de.solleNix.paperCMD.Api.Common
{
	public interface IImageProcessorPlus
	{
		string DoOcr(int imageId, int left, int top, int right, int bottom);
	}
}
