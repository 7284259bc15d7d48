namespace Resources {
    
    
    // The slice of AppStrings between LblAttachmentTypeNotAllowed and LblEmailSendTo, which the
    // first commit lacks: the keys the portal code (041, 034, 040) reads from it, in the other
    // slices' form.
    internal partial class AppStrings {
        
        /// <summary>
        ///  Looks up a localized string similar to The portal configuration could not be loaded..
        /// </summary>
        internal static string LblConfigFailed1 {
            get {
                return ResourceManager.GetString("LblConfigFailed1", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Check the portal setup in SAP Business One and the connection to B1WebAPI, then try again..
        /// </summary>
        internal static string LblConfigFailed2 {
            get {
                return ResourceManager.GetString("LblConfigFailed2", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Custom Address.
        /// </summary>
        internal static string LblCustomAddress {
            get {
                return ResourceManager.GetString("LblCustomAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Document Details.
        /// </summary>
        internal static string LblDocumentDetailsHeader {
            get {
                return ResourceManager.GetString("LblDocumentDetailsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Please select an attachment type..
        /// </summary>
        internal static string LblEmailAttachmentTypeRequired {
            get {
                return ResourceManager.GetString("LblEmailAttachmentTypeRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0}.
        /// </summary>
        internal static string LblEmailDocAttachmentName {
            get {
                return ResourceManager.GetString("LblEmailDocAttachmentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0} Details.
        /// </summary>
        internal static string LblEmailDocDetailsHeader {
            get {
                return ResourceManager.GetString("LblEmailDocDetailsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0}.
        /// </summary>
        internal static string LblEmailDocSubject {
            get {
                return ResourceManager.GetString("LblEmailDocSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to The email could not be sent.
        /// </summary>
        internal static string LblEmailError {
            get {
                return ResourceManager.GetString("LblEmailError", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0} on behalf of {1}.
        /// </summary>
        internal static string LblEmailFromDisplay {
            get {
                return ResourceManager.GetString("LblEmailFromDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to No sender address is configured for email..
        /// </summary>
        internal static string LblEmailInvalidConfigFrom {
            get {
                return ResourceManager.GetString("LblEmailInvalidConfigFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to The document content is not valid..
        /// </summary>
        internal static string LblEmailInvalidContent {
            get {
                return ResourceManager.GetString("LblEmailInvalidContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to There is no document content to send..
        /// </summary>
        internal static string LblEmailInvalidContentNull {
            get {
                return ResourceManager.GetString("LblEmailInvalidContentNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to The email has no recipients..
        /// </summary>
        internal static string LblEmailInvalidNoRecipients {
            get {
                return ResourceManager.GetString("LblEmailInvalidNoRecipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to There is no email to send..
        /// </summary>
        internal static string LblEmailInvalidNull {
            get {
                return ResourceManager.GetString("LblEmailInvalidNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to The message is too long..
        /// </summary>
        internal static string LblEmailMessageTooLong {
            get {
                return ResourceManager.GetString("LblEmailMessageTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Please enter at least one recipient..
        /// </summary>
        internal static string LblEmailNoRecipients {
            get {
                return ResourceManager.GetString("LblEmailNoRecipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0}.{1}.
        /// </summary>
        internal static string LblEmailReportAttachmentName {
            get {
                return ResourceManager.GetString("LblEmailReportAttachmentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to The report was sent..
        /// </summary>
        internal static string LblEmailReportSent {
            get {
                return ResourceManager.GetString("LblEmailReportSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to {0} Report.
        /// </summary>
        internal static string LblEmailReportSubject {
            get {
                return ResourceManager.GetString("LblEmailReportSubject", resourceCulture);
            }
        }
    }
}
