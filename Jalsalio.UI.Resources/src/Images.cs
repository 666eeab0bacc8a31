/*
 * Loads a WPF bitmap from a resource embedded in an assembly and returns null when no resource has
 * the given name.
 */
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Jalsalio.UI.Resources
{
    public class Images
    {

        /// <summary>
        /// Create image from the assembly embedded resource
        /// </summary>
        /// <param name="assembly">source assembly</param>
        /// <param name="resourceName">full name of the image resource</param>
        public static BitmapImage FromAssemblyEmbeddedResource(Assembly assembly, string resourceName)
        {
            BitmapImage img = new BitmapImage();
            using (Stream resource = assembly.GetManifestResourceStream(resourceName))
            {
                if (resource != null)
                {
                    img.BeginInit();
                    resource.Seek(0, SeekOrigin.Begin);
                    // OnLoad decodes the whole image during EndInit, so the bitmap stays usable
                    // after the using block disposes the stream.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = resource;
                    img.EndInit();
                }
                else
                {
                    // Callers get null rather than an empty bitmap when the name matches no
                    // resource.
                    img = null;
                }
            }
            return img;
        }
    }
}
