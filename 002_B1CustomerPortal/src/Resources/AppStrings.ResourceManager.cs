namespace Resources {
    // The rest of AppStrings: the resource manager and the keys the pages use that the designer file
    // lacks. The strings are the site's App_GlobalResources/AppStrings.resx, which the build also
    // embeds in this assembly: Mono names the assembly it compiles App_GlobalResources into with a
    // suffix of its own, so Assembly.Load("App_GlobalResources") finds none.
    internal partial class AppStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.AppStrings", typeof(AppStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invoice Details.
        /// </summary>
        internal static string BreadcrumbInvoiceDetails {
            get {
                return ResourceManager.GetString("BreadcrumbInvoiceDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Payment Details.
        /// </summary>
        internal static string BreadcrumbPaymentDetails {
            get {
                return ResourceManager.GetString("BreadcrumbPaymentDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quote Details.
        /// </summary>
        internal static string BreadcrumbQuoteDetails {
            get {
                return ResourceManager.GetString("BreadcrumbQuoteDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Return Details.
        /// </summary>
        internal static string BreadcrumbReturnDetails {
            get {
                return ResourceManager.GetString("BreadcrumbReturnDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service Call Details.
        /// </summary>
        internal static string BreadcrumbServiceCallDetails {
            get {
                return ResourceManager.GetString("BreadcrumbServiceCallDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Profile.
        /// </summary>
        internal static string BreadcrumbMyProfile {
            get {
                return ResourceManager.GetString("BreadcrumbMyProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Address.
        /// </summary>
        internal static string LblCustomAddress {
            get {
                return ResourceManager.GetString("LblCustomAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Details.
        /// </summary>
        internal static string LblDocumentDetailsHeader {
            get {
                return ResourceManager.GetString("LblDocumentDetailsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ###,###,###.######.
        /// </summary>
        internal static string QuantityFormat {
            get {
                return ResourceManager.GetString("QuantityFormat", resourceCulture);
            }
        }
    }
}
