namespace SmartBuy.Sage50c.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SmartBuy.Sage50c.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up the column template (JSON) of the item columns and of one cost type's value,
        ///   percentage and unit columns.
        /// </summary>
        internal static string DataGridViewConfiguration1 {
            get {
                return ResourceManager.GetString("DataGridViewConfiguration1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the column template (JSON) of the columns that follow the cost columns.
        /// </summary>
        internal static string DataGridViewConfiguration2 {
            get {
                return ResourceManager.GetString("DataGridViewConfiguration2", resourceCulture);
            }
        }
    }
}
