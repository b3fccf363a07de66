using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;

namespace de.solleNix.paperCMD.License
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal sealed class Resources
    {
        private static ResourceManager resourceManager;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static ResourceManager GetResourceManager()
        {
            if (resourceManager == null)
            {
                resourceManager = new ResourceManager(ResourceStrings.wf(31738), typeof(Resources).Assembly);
            }
            return resourceManager;
        }

        internal static string GetResourceString()
        {
            return GetResourceManager().GetString(ResourceStrings.wf(31663), resourceCulture);
        }
    }
}
