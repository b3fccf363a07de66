namespace de.solleNix.paperCMD.License.UI
{
    using System.ComponentModel;
    using System.Windows.Forms;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class Resources
    {
        private static global::System.Resources.ResourceManager ms_Resources;

        private static global::System.Globalization.CultureInfo ms_Culture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((ms_Resources == null))
                {
                    ms_Resources = new global::System.Resources.ResourceManager("de.solleNix.paperCMD.License.UI.UIResource", typeof(Resources).Assembly);
                }
                return ms_Resources;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return ms_Culture;
            }
            set
            {
                ms_Culture = value;
            }
        }

        public static string ACTION_DETAIL
        {
            get
            {
                return ResourceManager.GetString("ACTION_DETAIL", ms_Culture);
            }
        }

        public static global::System.Drawing.Icon Annotate_Default
        {
            get
            {
                object obj = ResourceManager.GetObject("Annotate_Default", ms_Culture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Icon Annotate_Warning
        {
            get
            {
                object obj = ResourceManager.GetObject("Annotate_Warning", ms_Culture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static string DATE_PATTERN
        {
            get
            {
                return ResourceManager.GetString("DATE_PATTERN", ms_Culture);
            }
        }

        public static string ERROR_DETAIL
        {
            get
            {
                return ResourceManager.GetString("ERROR_DETAIL", ms_Culture);
            }
        }

        public static string ERROR_STRING
        {
            get
            {
                return ResourceManager.GetString("ERROR_STRING", ms_Culture);
            }
        }

        public static string INVALID_DATA
        {
            get
            {
                return ResourceManager.GetString("INVALID_DATA", ms_Culture);
            }
        }

        public static string LICENSE_ID
        {
            get
            {
                return ResourceManager.GetString("LICENSE_ID", ms_Culture);
            }
        }

        public static string NO_RESPONSE_PASTED
        {
            get
            {
                return ResourceManager.GetString("NO_RESPONSE_PASTED", ms_Culture);
            }
        }

        public static string NO_RESPONSEFILE
        {
            get
            {
                return ResourceManager.GetString("NO_RESPONSEFILE", ms_Culture);
            }
        }

        public static string OFFLINE_ACTIVATION
        {
            get
            {
                return ResourceManager.GetString("OFFLINE_ACTIVATION", ms_Culture);
            }
        }

        public static string ONLINE_ACTIVATION
        {
            get
            {
                return ResourceManager.GetString("ONLINE_ACTIVATION", ms_Culture);
            }
        }

        public static string TYPE_OF_ACTION
        {
            get
            {
                return ResourceManager.GetString("TYPE_OF_ACTION", ms_Culture);
            }
        }
    }
}
