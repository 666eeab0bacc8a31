using System.Reflection;
using System.Windows.Media.Imaging;

namespace Jalsalio.UI.Resources.Images {
    /// <summary>
    /// Returns null when the named resource is not in the assembly; names are case-sensitive and
    /// include the default namespace.
    /// </summary>
    public class ImageResource {

        /// <summary>
        /// Creates <see cref="BitmapImage"/> from embedded resource located within the provided <see cref="System.Reflection.Assembly"/>
        /// </summary>
        /// <param name="assembly"><see cref="System.Reflection.Assembly"/> where the embbedded resource is located</param>
        /// <param name="resourceName">Name of the embedded resource</param>
        /// <returns></returns>
        public static BitmapImage FromAssemblyEmbeddedResource(Assembly assembly, string resourceName) {
            BitmapImage retBitmap = new BitmapImage();

            using (System.IO.Stream embeddedResourceStream = assembly.GetManifestResourceStream(resourceName)) {
                if (embeddedResourceStream != null) {
                    retBitmap.BeginInit();
                    retBitmap.CacheOption = BitmapCacheOption.OnLoad;

                    // StreamSource is read during EndInit, so loading must finish before the using
                    // block disposes the stream.
                    embeddedResourceStream.Seek(0, System.IO.SeekOrigin.Begin);
                    retBitmap.StreamSource = embeddedResourceStream;

                    retBitmap.EndInit();
                } else {
                    retBitmap = null;
                }
            }

            return retBitmap;
        }
    }
}
