namespace de.solleNix.paperCMD.License.UI.Properties
{
    /// <summary>
    ///   The strings of the activation wizard (Properties/Resources.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("de.solleNix.paperCMD.License.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string MessageCaption
        {
            get
            {
                return ResourceManager.GetString("MessageCaption", resourceCulture);
            }
        }

        internal static string MessageNoLicenseFile
        {
            get
            {
                return ResourceManager.GetString("MessageNoLicenseFile", resourceCulture);
            }
        }

        internal static string MessageNoLicenseKey
        {
            get
            {
                return ResourceManager.GetString("MessageNoLicenseKey", resourceCulture);
            }
        }

        internal static string ErrorMessageHeader
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageHeader", resourceCulture);
            }
        }

        internal static string ErrorMessageCheckInput
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageCheckInput", resourceCulture);
            }
        }

        internal static string ErrorMessageOnline
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageOnline", resourceCulture);
            }
        }

        internal static string ErrorMessageOffline
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageOffline", resourceCulture);
            }
        }

        internal static string ErrorMessageUserCount
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageUserCount", resourceCulture);
            }
        }

        internal static string ErrorMessageProduct
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageProduct", resourceCulture);
            }
        }

        internal static string ErrorMessageVersion
        {
            get
            {
                return ResourceManager.GetString("ErrorMessageVersion", resourceCulture);
            }
        }
    }
}
