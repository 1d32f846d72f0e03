/*
 * The view and plugin icons (images of Resources.resx) that the views and plugins of every assembly
 * read; public so the other plugin assemblies reach it.
 */
namespace Evderen.PExplorer.FrontendPlugin {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evderen.PExplorer.FrontendPlugin.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static global::System.Drawing.Bitmap table_view {
            get {
                object obj = ResourceManager.GetObject("table_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap table_view_h {
            get {
                object obj = ResourceManager.GetObject("table_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap table_view_t {
            get {
                object obj = ResourceManager.GetObject("table_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap html_view {
            get {
                object obj = ResourceManager.GetObject("html_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap html_view_h {
            get {
                object obj = ResourceManager.GetObject("html_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap html_view_t {
            get {
                object obj = ResourceManager.GetObject("html_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap native_view {
            get {
                object obj = ResourceManager.GetObject("native_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap native_view_h {
            get {
                object obj = ResourceManager.GetObject("native_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap native_view_t {
            get {
                object obj = ResourceManager.GetObject("native_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap text_view {
            get {
                object obj = ResourceManager.GetObject("text_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap text_view_h {
            get {
                object obj = ResourceManager.GetObject("text_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap text_view_t {
            get {
                object obj = ResourceManager.GetObject("text_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap cloud_view {
            get {
                object obj = ResourceManager.GetObject("cloud_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap cloud_view_h {
            get {
                object obj = ResourceManager.GetObject("cloud_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap cloud_view_t {
            get {
                object obj = ResourceManager.GetObject("cloud_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap domain_cloud_view {
            get {
                object obj = ResourceManager.GetObject("domain_cloud_view", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap domain_cloud_view_h {
            get {
                object obj = ResourceManager.GetObject("domain_cloud_view_h", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap domain_cloud_view_t {
            get {
                object obj = ResourceManager.GetObject("domain_cloud_view_t", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap iexplore {
            get {
                object obj = ResourceManager.GetObject("iexplore", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap delicious {
            get {
                object obj = ResourceManager.GetObject("delicious", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
