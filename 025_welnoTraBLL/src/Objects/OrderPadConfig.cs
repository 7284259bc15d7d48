/*
 * Order pad settings built on BaseConfig<OrderPadConfig>. It holds flags for creating, editing and
 * cancelling orders and quotes, notification switches, query category and query names, and
 * discount limits, plus a nested AvaTaxConfig block. The constructor sets the defaults a fresh
 * configuration starts from. CountryState is kept out of XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace welnoTra.BLL.Objects
{
    public class OrderPadConfig : BaseConfig<OrderPadConfig>
    {
        
        public string Inventory { get; set; }
        public bool DisplayInventoryAvailability { get; set; }
        public bool AllowBackOrders { get; set; }
        /// <summary>
        /// AvailabilityThreshold is a string, not a number, so any parsing is left to the code that
        /// reads it.
        /// </summary>
        public string AvailabilityThreshold { get; set; }

        public string QueryCategory { get; set; }
        public string Query { get; set; }
        public string OrderType { get; set; }

        public bool AllowCreatingOrders { get; set; }
        public bool AllowCancellingOrders { get; set; }
        public bool AllowCancellingQuotes { get; set; }
        public bool AllowCreatingQuotes { get; set; }
        public bool AllowEditingQuotes { get; set; }
        public bool AllowEditingOrders { get; set; }

        public bool EnablePreview { get; set; }
        public bool EnableCustomAddress { get; set; }
        public bool EnableCustomAddressTaxSelection { get; set; }
        public string CustomAddressDefaultTax { get; set; }

        public bool NotifyUserOrder { get; set; }
        public bool NotifySalesOrder { get; set; }
        public bool NotifyInsideSalesOrder { get; set; }
        public bool EnableXSLTProcessing { get; set; }
        public bool NotifyAdminOrderFail { get; set; }
        public bool EnableQuickAddQuery { get; set; }
        public bool EnableSimpleCheckout { get; set; }

        public bool UseOrderPad10 { get; set; }
        public bool StopOrderProcessingOnFail { get; set; }
        public string AdminOrderEmail { get; set; }
        public bool EnableTextLines { get; set; }

        public bool HasOrderMultiple { get; set; }
        public string OrderMultipleQueryCategory { get; set; }
        public string OrderMultipleQuery { get; set; }

        public bool HideDeliveryDate { get; set; }
        public string DeliveryDateQueryCategory { get; set; }
        public string DeliveryDateQuery { get; set; }

        public string ItemPriceQueryCategory { get; set; }
        public string ItemPriceQuery { get; set; }
        public string InsideSalesEmail { get; set; }
        public bool HideShippingMethod { get; set; }
        /// <summary>
        /// No range is enforced on either discount limit. Both start at 0 because the constructor
        /// does not set them.
        /// </summary>
        public decimal MaximumLineDiscount { get; set; }
        public decimal MaximumOrderDiscount { get; set; }
        public bool AllowDiscounting { get; set; }
        public bool EnableAvailableToPromise { get; set; }
        public string ValidationLevel { get; set; }
        public string AvaiableToPromiseQueryCategory { get; set; }
        public string AvailableToPromiseQuery { get; set; }

        public bool EnableZeroPricedItems { get; set; }

        public bool EnableFactoring { get; set; }

        public bool EnableCustomItemPricing { get; set; }
        public string CpCustomItemPricingQuery { get; set; }
        public string EpCustomItemPricingQuery { get; set; }



        /// <summary>
        /// Built by the constructor with its own defaults, so it is not null on a new instance
        /// unless it is replaced.
        /// </summary>
        public AvaTaxConfig AvaTax { get; set; }

        /// <summary>
        /// XmlSerializer cannot handle Dictionary types, so without XmlIgnore serializing this
        /// class would fail. After reading XML, this holds the empty dictionary that the
        /// constructor made.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Country> CountryState { get; set; }

        /// <summary>
        /// Strings set here start empty. Inventory, InsideSalesEmail, ValidationLevel,
        /// AvaiableToPromiseQueryCategory, AvailableToPromiseQuery and CpCustomItemPricingQuery are
        /// not set and stay null, so callers must null-check them. Bools left unset, such as
        /// UseOrderPad10, EnableTextLines, AllowDiscounting and EnableAvailableToPromise, are
        /// false.
        /// </summary>
        public OrderPadConfig()
        {
            this.AllowBackOrders = true;
            this.DisplayInventoryAvailability = false;
            this.AvailabilityThreshold = string.Empty;
            
            this.QueryCategory = string.Empty;
            this.Query = string.Empty;
            this.OrderType = string.Empty;

            // Creating and cancelling orders and quotes are on by default; editing them is off.
            this.AllowCreatingOrders = true;
            this.AllowCancellingOrders = true;
            this.AllowCancellingQuotes = true;
            this.AllowCreatingQuotes = true;
            this.AllowEditingOrders = false;
            this.AllowEditingQuotes = false;

            

            this.EnablePreview = true;
            this.EnableCustomAddress = false;
            this.CustomAddressDefaultTax = string.Empty;

            // NotifyInsideSalesOrder is the only Notify flag that starts off.
            this.NotifyUserOrder = true;
            this.NotifySalesOrder = true;
            this.NotifyInsideSalesOrder = false;
            this.EnableXSLTProcessing = true;
            this.NotifyAdminOrderFail = true;

            this.StopOrderProcessingOnFail = true;
            this.AdminOrderEmail = string.Empty;

            this.CountryState = new Dictionary<string, Country>();
            this.EnableQuickAddQuery = true;

            this.EnableSimpleCheckout = true;

            this.HasOrderMultiple = false;
            this.OrderMultipleQueryCategory = string.Empty;
            this.OrderMultipleQuery = string.Empty;

            this.HideShippingMethod = false;

            this.HideDeliveryDate = false;
            this.DeliveryDateQueryCategory = string.Empty;
            this.DeliveryDateQuery = string.Empty;

            this.ItemPriceQueryCategory = string.Empty;
            this.ItemPriceQuery = string.Empty;

            this.EnableZeroPricedItems = false;

            this.EnableFactoring = false;

            this.EnableCustomItemPricing = false;
            // Only the Ep pricing query gets a default path; the Cp one stays null.
            this.EpCustomItemPricingQuery = "QueryPortal/ItemPrice.aspx";
            // PC-981 AvaTax Calculation
            this.AvaTax = new AvaTaxConfig
                              {
                                  Enabled = false,
                                  CompanyCode = string.Empty,
                                  AccountNumber = string.Empty,
                                  LicenseKey = string.Empty,
                                  ServiceUrl = string.Empty,
                                  ExpenseCode = 1,
                                  TaxCode = "Avatax"
                              };
        }

        // PC-981 AvaTax Calculation
        public class AvaTaxConfig
        {
            /// <summary>
            /// AvaTaxConfig has no defaults of its own: a new instance has Enabled false,
            /// ExpenseCode 0 and null strings. ExpenseCode 1 and the TaxCode value come only from
            /// the OrderPadConfig constructor.
            /// </summary>
            public bool Enabled { get; set; }
            public string CompanyCode { get; set; }
            public int ExpenseCode { get; set; }
            public string TaxCode { get; set; }
            public string AccountNumber { get; set; }
            public string LicenseKey { get; set; }
            public string ServiceUrl { get; set; }
        }
    }
}
