/*
 * Builds a WPF splash screen from a product-specific splash.jpg packed in the assembly, using the
 * common folder's image when the product has none. CheckIfResourcesExist lists the keys of the
 * assembly's g.resources bundle, so Create can test for the file before SplashScreen loads it.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Resources;
using System.Reflection;

namespace TorsaRa.Common.Utils
{
    class SplashScreenUtil
    {
        public static bool CheckIfResourcesExist(string resPath)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The first segment of the namespace names the WPF resource bundle, e.g.
            // TorsaRa.g.resources.
            var currentNameSpace = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType!.Namespace!.Split(".")[0];
            var resourceLocater = currentNameSpace + ".g.resources";
            // WPF stores the keys of this resource bundle in lowercase, so the path is lowered
            // before the comparison.
            var newResPath = resPath.ToLower(null);

            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceLocater))
            {
                using (System.Resources.ResourceReader reader = new System.Resources.ResourceReader(stream))
                {
                    var resources = reader.Cast<System.Collections.DictionaryEntry>()
                        .Select(entry => (string)entry.Key)
                        .ToArray();
                    return resources.Contains(newResPath);
                }
            }
        }
        public static SplashScreen Create(string resName, bool autoClose = true)
        {
            var resPath = $"assets/resources/product";
            var resFaile = $"splash.jpg";

            // A resName with no splash.jpg in its folder falls back to common/splash.jpg.
            if (!CheckIfResourcesExist($"{resPath}/{resName}/{resFaile}"))
                resName = $"common";

            return new SplashScreen($"{resPath}/{resName}/{resFaile}");
        }
        

    }
}
