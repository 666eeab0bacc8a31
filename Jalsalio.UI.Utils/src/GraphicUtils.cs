/*
 * Loads an image embedded in a given assembly's manifest resources into a BitmapImage, or returns
 * null when no such resource exists.
 */
using System.Windows.Media.Imaging;
using System.Reflection;
using System.IO;

namespace Jalsalio.UI.Utils
{
	public static class GraphicUtils
	{
		public static BitmapImage GetBitmapImageFromAssemblyResource(
			Assembly assembly,                      // eg Assembly.GetEntryAssembly() or typeof(ICON_MANIFEST).Assembly
			string embeddedResourceName             // eg Metafile.K_TITLE_BAR_LOGO.EmbeddedResourceName
		)
		{
			BitmapImage bitmapImage = new BitmapImage();
			using (Stream fileStream = assembly.GetManifestResourceStream(embeddedResourceName)) // eg "Data/GoodMark.png"
			{
				// http://stackoverflow.com/questions/10956202/load-jpeg-image-from-file-and-create-a-bitmapsource/10956313#10956313
				if (fileStream != null)
				{
					bitmapImage.BeginInit();
					// Rewinds so decoding starts at the first byte.
					fileStream.Seek(0, SeekOrigin.Begin);
					// OnLoad makes EndInit decode the whole image now, so it outlives the stream
					// disposed by the using block.
					bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
					bitmapImage.StreamSource = fileStream;
					bitmapImage.EndInit();
				}
				else
				{
					// Callers must check for null.
					bitmapImage = null;
				} // if
			} // using
			return bitmapImage;
		} // GetBitmapImageFromAssemblyResource()

	} // GraphicUtils{}
}
