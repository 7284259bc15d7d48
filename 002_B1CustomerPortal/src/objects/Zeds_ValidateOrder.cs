/*
 * Defines a record for BaseUDTClass with two string columns tagged UDTColumn and a null
 * column-name prefix, plus an empty ProcessPaymentResult type.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace B1CustomerPortal.objects {
    public class Zeds_ValidateOrder : BaseUDTClass {
        public Zeds_ValidateOrder() {}
        public Zeds_ValidateOrder(B1DataSource dataSource) : base(dataSource) {}
        public override string ColumnNamePrefix {
            get {
                return null;
            }
        }

        [UDTColumn]
        public string OrderKey { get; set; }

        [UDTColumn]
        public string ItemCodes { get; set; }
    }

    public class ProcessPaymentResult {
        public ProcessPaymentResult() {}
    }
}
