namespace B1CustomerPortal.objects.net.ebizcharge.soap {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP", ConfigurationName="eBizcharge.IeBizService")]
    public interface IeBizService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomers", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomersResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Customer[] SearchCustomers(SecurityToken securityToken, string customerInternalId, string customerId, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomers", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomersResponse")]
        System.Threading.Tasks.Task<Customer[]> SearchCustomersAsync(SecurityToken securityToken, string customerInternalId, string customerId, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomerList", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomerListResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CustomerListSearchResult SearchCustomerList(SecurityToken securityToken, SearchFilter[] filters, int start, int limit, string sort, bool includeCustomerToken, bool includePaymentMethodProfiles, bool countOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomerList", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchCustomerListResponse")]
        System.Threading.Tasks.Task<CustomerListSearchResult> SearchCustomerListAsync(SecurityToken securityToken, SearchFilter[] filters, int start, int limit, string sort, bool includeCustomerToken, bool includePaymentMethodProfiles, bool countOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CustomerResponse AddCustomer(SecurityToken securityToken, Customer customer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerResponse")]
        System.Threading.Tasks.Task<CustomerResponse> AddCustomerAsync(SecurityToken securityToken, Customer customer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CustomerResponse UpdateCustomer(SecurityToken securityToken, Customer customer, string customerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerResponse")]
        System.Threading.Tasks.Task<CustomerResponse> UpdateCustomerAsync(SecurityToken securityToken, Customer customer, string customerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Customer GetCustomer(SecurityToken securityToken, string customerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerResponse")]
        System.Threading.Tasks.Task<Customer> GetCustomerAsync(SecurityToken securityToken, string customerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetGWCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetGWCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Customer GetGWCustomer(SecurityToken securityToken, string customerId, string customerToken, bool import);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetGWCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetGWCustomerResponse")]
        System.Threading.Tasks.Task<Customer> GetGWCustomerAsync(SecurityToken securityToken, string customerId, string customerToken, bool import);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSubCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubCustomerResponse AddSubCustomer(SecurityToken securityToken, SubCustomer subcustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSubCustomerResponse")]
        System.Threading.Tasks.Task<SubCustomerResponse> AddSubCustomerAsync(SecurityToken securityToken, SubCustomer subcustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSubCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubCustomerResponse UpdateSubCustomer(SecurityToken securityToken, SubCustomer subCustomer, string customerId, string subCustomerId, string subCustomerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSubCustomerResponse")]
        System.Threading.Tasks.Task<SubCustomerResponse> UpdateSubCustomerAsync(SecurityToken securityToken, SubCustomer subCustomer, string customerId, string subCustomerId, string subCustomerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSubCustomerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubCustomer GetSubCustomer(SecurityToken securityToken, string customerId, string subCustomerId, string subCustomerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSubCustomer", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSubCustomerResponse")]
        System.Threading.Tasks.Task<SubCustomer> GetSubCustomerAsync(SecurityToken securityToken, string customerId, string subCustomerId, string subCustomerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoiceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InvoiceResponse AddInvoice(SecurityToken securityToken, Invoice invoice);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoiceResponse")]
        System.Threading.Tasks.Task<InvoiceResponse> AddInvoiceAsync(SecurityToken securityToken, Invoice invoice);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateInvoiceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InvoiceResponse UpdateInvoice(SecurityToken securityToken, Invoice invoice, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateInvoiceResponse")]
        System.Threading.Tasks.Task<InvoiceResponse> UpdateInvoiceAsync(SecurityToken securityToken, Invoice invoice, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoiceResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Invoice GetInvoice(SecurityToken securityTokenCustomer, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoice", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoiceResponse")]
        System.Threading.Tasks.Task<Invoice> GetInvoiceAsync(SecurityToken securityTokenCustomer, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchInvoices", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchInvoicesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        Invoice[] SearchInvoices(SecurityToken securityTokenCustomer, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId, SearchFilter[] filters, int start, int limit, string sort, bool includeItems);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchInvoices", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchInvoicesResponse")]
        System.Threading.Tasks.Task<Invoice[]> SearchInvoicesAsync(SecurityToken securityTokenCustomer, string customerId, string subCustomerId, string invoiceNumber, string invoiceInternalId, SearchFilter[] filters, int start, int limit, string sort, bool includeItems);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] GetPayments(SecurityToken securityToken, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsResponse")]
        System.Threading.Tasks.Task<Payment[]> GetPaymentsAsync(SecurityToken securityToken, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsCount", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsCountResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        System.Int32 GetPaymentsCount(SecurityToken securityToken, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsCount", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsCountResponse")]
        System.Threading.Tasks.Task<int> GetPaymentsCountAsync(SecurityToken securityToken, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoicePayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoicePaymentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] GetInvoicePayments(SecurityToken securityToken, string customerId, string customerInternalId, string invoiceNumber, string invoiceInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoicePayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetInvoicePaymentsResponse")]
        System.Threading.Tasks.Task<Payment[]> GetInvoicePaymentsAsync(SecurityToken securityToken, string customerId, string customerInternalId, string invoiceNumber, string invoiceInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentFormURL", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentFormURLResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetPaymentFormURL(SecurityToken securityToken, EPaymentForm ePaymentForm);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentFormURL", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentFormURLResponse")]
        System.Threading.Tasks.Task<string> GetPaymentFormURLAsync(SecurityToken securityToken, EPaymentForm ePaymentForm);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEbizWebFormURL", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEbizWebFormURLResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        string GetEbizWebFormURL(SecurityToken securityToken, EbizWebForm ePaymentForm);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEbizWebFormURL", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEbizWebFormURLResponse")]
        System.Threading.Tasks.Task<string> GetEbizWebFormURLAsync(SecurityToken securityToken, EbizWebForm ePaymentForm);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddPayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddPaymentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PaymentResponse AddPayment(SecurityToken securityToken, PaymentRequest payment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddPayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddPaymentResponse")]
        System.Threading.Tasks.Task<PaymentResponse> AddPaymentAsync(SecurityToken securityToken, PaymentRequest payment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoicePayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoicePaymentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InvoicePaymentResponse AddInvoicePayment(SecurityToken securityToken, InvoicePaymentRequest payment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoicePayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddInvoicePaymentResponse")]
        System.Threading.Tasks.Task<InvoicePaymentResponse> AddInvoicePaymentAsync(SecurityToken securityToken, InvoicePaymentRequest payment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkPaymentAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkPaymentAsAppliedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PaymentResponse MarkPaymentAsApplied(SecurityToken securityToken, string invoiceNumber, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkPaymentAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkPaymentAsAppliedResponse")]
        System.Threading.Tasks.Task<PaymentResponse> MarkPaymentAsAppliedAsync(SecurityToken securityToken, string invoiceNumber, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsByGatewayRefNum", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsByGatewayRefNumResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] GetPaymentsByGatewayRefNum(SecurityToken securityToken, string refNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsByGatewayRefNum", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetPaymentsByGatewayRefNumResponse")]
        System.Threading.Tasks.Task<Payment[]> GetPaymentsByGatewayRefNumAsync(SecurityToken securityToken, string refNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchItems", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchItemsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemDetails[] SearchItems(SecurityToken securityToken, string itemInternalId, string itemId, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchItems", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchItemsResponse")]
        System.Threading.Tasks.Task<ItemDetails[]> SearchItemsAsync(SecurityToken securityToken, string itemInternalId, string itemId, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddItem", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddItemResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemDetailsResponse AddItem(SecurityToken securityToken, ItemDetails itemDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddItem", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddItemResponse")]
        System.Threading.Tasks.Task<ItemDetailsResponse> AddItemAsync(SecurityToken securityToken, ItemDetails itemDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateItem", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateItemResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ItemDetailsResponse UpdateItem(SecurityToken securityToken, ItemDetails itemDetails, string itemInternalId, string itemId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateItem", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateItemResponse")]
        System.Threading.Tasks.Task<ItemDetailsResponse> UpdateItemAsync(SecurityToken securityToken, ItemDetails itemDetails, string itemInternalId, string itemId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkInvoiceAsSynchronized", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkInvoiceAsSynchronizedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InvoiceResponse MarkInvoiceAsSynchronized(SecurityToken securityToken, string invoiceInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkInvoiceAsSynchronized", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkInvoiceAsSynchronizedResponse")]
        System.Threading.Tasks.Task<InvoiceResponse> MarkInvoiceAsSynchronizedAsync(SecurityToken securityToken, string invoiceInternalId);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEmailTemplates", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEmailTemplatesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EmailTemplate[] GetEmailTemplates(SecurityToken securityToken, string templateInternalId, string templateName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEmailTemplates", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetEmailTemplatesResponse")]
        System.Threading.Tasks.Task<EmailTemplate[]> GetEmailTemplatesAsync(SecurityToken securityToken, string templateInternalId, string templateName);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionData", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        MerchantTransactionData GetMerchantTransactionData(SecurityToken securityToken);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionData", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataResponse")]
        System.Threading.Tasks.Task<MerchantTransactionData> GetMerchantTransactionDataAsync(SecurityToken securityToken);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataBySK", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataBySKResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        MerchantTransactionData GetMerchantTransactionDataBySK(string sourcekey);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataBySK", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantTransactionDataBySKResponse")]
        System.Threading.Tasks.Task<MerchantTransactionData> GetMerchantTransactionDataBySKAsync(string sourcekey);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/AuthenticateSK", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/AuthenticateSKResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        string AuthenticateSK(string sourcekey);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/AuthenticateSK", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/AuthenticateSKResponse")]
        System.Threading.Tasks.Task<string> AuthenticateSKAsync(string sourcekey);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ScheduleRecurringPayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ScheduleRecurringPaymentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string ScheduleRecurringPayment(SecurityToken securityToken, string customerInternalId, string paymentMethodProfileId, RecurringBilling recurringBilling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ScheduleRecurringPayment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ScheduleRecurringPaymentResponse")]
        System.Threading.Tasks.Task<string> ScheduleRecurringPaymentAsync(SecurityToken securityToken, string customerInternalId, string paymentMethodProfileId, RecurringBilling recurringBilling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPaymentStatus", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPaymentStatusResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ModifyScheduledRecurringPaymentStatusResponse1 ModifyScheduledRecurringPaymentStatus(ModifyScheduledRecurringPaymentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPaymentStatus", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPaymentStatusResponse")]
        System.Threading.Tasks.Task<ModifyScheduledRecurringPaymentStatusResponse1> ModifyScheduledRecurringPaymentStatusAsync(ModifyScheduledRecurringPaymentStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_PaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_PaymentMethodProfileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ModifyScheduledRecurringPaymentResponse ModifyScheduledRecurringPayment_PaymentMethodProfile(SecurityToken securityToken, string scheduledPaymentInternalId, string paymentMethodProfileId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_PaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_PaymentMethodProfileResponse")]
        System.Threading.Tasks.Task<ModifyScheduledRecurringPaymentResponse> ModifyScheduledRecurringPayment_PaymentMethodProfileAsync(SecurityToken securityToken, string scheduledPaymentInternalId, string paymentMethodProfileId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_RecurringBilling", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_RecurringBillingResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ModifyScheduledRecurringPaymentResponse ModifyScheduledRecurringPayment_RecurringBilling(SecurityToken securityToken, string scheduledPaymentInternalId, RecurringBilling recurringBilling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_RecurringBilling", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ModifyScheduledRecurringPayment_RecurringBillingResponse")]
        System.Threading.Tasks.Task<ModifyScheduledRecurringPaymentResponse> ModifyScheduledRecurringPayment_RecurringBillingAsync(SecurityToken securityToken, string scheduledPaymentInternalId, RecurringBilling recurringBilling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchScheduledRecurringPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchScheduledRecurringPaymentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RecurringBillingDetails[] SearchScheduledRecurringPayments(SecurityToken securityToken, string customerInternalId, string customerId, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchScheduledRecurringPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchScheduledRecurringPaymentsResponse")]
        System.Threading.Tasks.Task<RecurringBillingDetails[]> SearchScheduledRecurringPaymentsAsync(SecurityToken securityToken, string customerInternalId, string customerId, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchRecurringPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchRecurringPaymentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] SearchRecurringPayments(SecurityToken securityToken, string scheduledPaymentInternalId, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchRecurringPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchRecurringPaymentsResponse")]
        System.Threading.Tasks.Task<Payment[]> SearchRecurringPaymentsAsync(SecurityToken securityToken, string scheduledPaymentInternalId, string customerId, string customerInternalId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkRecurringPaymentAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkRecurringPaymentAsAppliedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PaymentResponse MarkRecurringPaymentAsApplied(SecurityToken securityToken, string invoiceNumber, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkRecurringPaymentAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkRecurringPaymentAsAppliedResponse")]
        System.Threading.Tasks.Task<PaymentResponse> MarkRecurringPaymentAsAppliedAsync(SecurityToken securityToken, string invoiceNumber, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormPendingPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormPendingPaymentsResponse" +
            "")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] SearchPaymentFormPendingPayments(SecurityToken securityToken, string customerId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormPendingPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormPendingPaymentsResponse" +
            "")]
        System.Threading.Tasks.Task<Payment[]> SearchPaymentFormPendingPaymentsAsync(SecurityToken securityToken, string customerId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormReceivedPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormReceivedPaymentsResponse" +
            "")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] SearchPaymentFormReceivedPayments(SecurityToken securityToken, string customerId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormReceivedPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchPaymentFormReceivedPaymentsResponse" +
            "")]
        System.Threading.Tasks.Task<Payment[]> SearchPaymentFormReceivedPaymentsAsync(SecurityToken securityToken, string customerId, System.DateTime fromDateTime, System.DateTime toDateTime, int start, int limit, string sort);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormPendingPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormPendingPaymentsResponse" +
            "")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] SearchEbizWebFormPendingPayments(SecurityToken securityToken, string customerId, System.DateTime fromPaymentRequestDateTime, System.DateTime toPaymentRequestDateTime, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormPendingPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormPendingPaymentsResponse" +
            "")]
        System.Threading.Tasks.Task<Payment[]> SearchEbizWebFormPendingPaymentsAsync(SecurityToken securityToken, string customerId, System.DateTime fromPaymentRequestDateTime, System.DateTime toPaymentRequestDateTime, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormReceivedPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormReceivedPaymentsResponse" +
            "")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Payment[] SearchEbizWebFormReceivedPayments(SecurityToken securityToken, string customerId, System.DateTime fromPaymentRequestDateTime, System.DateTime toPaymentRequestDateTime, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormReceivedPayments", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchEbizWebFormReceivedPaymentsResponse" +
            "")]
        System.Threading.Tasks.Task<Payment[]> SearchEbizWebFormReceivedPaymentsAsync(SecurityToken securityToken, string customerId, System.DateTime fromPaymentRequestDateTime, System.DateTime toPaymentRequestDateTime, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendPaymentFormEmail", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendPaymentFormEmailResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string ResendPaymentFormEmail(SecurityToken securityToken, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendPaymentFormEmail", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendPaymentFormEmailResponse")]
        System.Threading.Tasks.Task<string> ResendPaymentFormEmailAsync(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendEbizWebFormEmail", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendEbizWebFormEmailResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        string ResendEbizWebFormEmail(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendEbizWebFormEmail", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/ResendEbizWebFormEmailResponse")]
        System.Threading.Tasks.Task<string> ResendEbizWebFormEmailAsync(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteEbizWebFormPayment", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteEbizWebFormPaymentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        PaymentResponse DeleteEbizWebFormPayment(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteEbizWebFormPayment", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteEbizWebFormPaymentResponse")]
        System.Threading.Tasks.Task<PaymentResponse> DeleteEbizWebFormPaymentAsync(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkEbizWebFormPaymentAsApplied", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkEbizWebFormPaymentAsAppliedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        PaymentResponse MarkEbizWebFormPaymentAsApplied(SecurityToken securityToken, string paymentInternalId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkEbizWebFormPaymentAsApplied", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkEbizWebFormPaymentAsAppliedResponse")]
        System.Threading.Tasks.Task<PaymentResponse> MarkEbizWebFormPaymentAsAppliedAsync(SecurityToken securityToken, string paymentInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/Login", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/LoginResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LoginResult Login(string userId, string userPassword, string applicationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/Login", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/LoginResponse")]
        System.Threading.Tasks.Task<LoginResult> LoginAsync(string userId, string userPassword, string applicationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddUserDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UserDataResponse AddUserData(SecurityToken securityToken, UserData userData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddUserDataResponse")]
        System.Threading.Tasks.Task<UserDataResponse> AddUserDataAsync(SecurityToken securityToken, UserData userData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetUserDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UserData GetUserData(SecurityToken securityToken, string userInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetUserDataResponse")]
        System.Threading.Tasks.Task<UserData> GetUserDataAsync(SecurityToken securityToken, string userInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateUserDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UserDataResponse UpdateUserData(SecurityToken securityToken, string userInternalId, UserData userData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateUserData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateUserDataResponse")]
        System.Threading.Tasks.Task<UserDataResponse> UpdateUserDataAsync(SecurityToken securityToken, string userInternalId, UserData userData);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateMerchantData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateMerchantDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MerchantDataResponse UpdateMerchantData(SecurityToken securityToken, string merchantInternalId, MerchantData merchantData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateMerchantData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateMerchantDataResponse")]
        System.Threading.Tasks.Task<MerchantDataResponse> UpdateMerchantDataAsync(SecurityToken securityToken, string merchantInternalId, MerchantData merchantData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MerchantData GetMerchantData(SecurityToken securityToken, string merchantInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetMerchantDataResponse")]
        System.Threading.Tasks.Task<MerchantData> GetMerchantDataAsync(SecurityToken securityToken, string merchantInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UploadAttachment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UploadAttachmentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UploadAttachmentResponse UploadAttachment(SecurityToken securityToken, string parentDocumentInternalId, Atachment attachment, string parentDocumentType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UploadAttachment", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UploadAttachmentResponse")]
        System.Threading.Tasks.Task<UploadAttachmentResponse> UploadAttachmentAsync(SecurityToken securityToken, string parentDocumentInternalId, Atachment attachment, string parentDocumentType);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerToken", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerTokenResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetCustomerToken(SecurityToken securityToken, string CustomerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerToken", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerTokenResponse")]
        System.Threading.Tasks.Task<string> GetCustomerTokenAsync(SecurityToken securityToken, string CustomerId, string customerInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerPaymentMethodProfileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string AddCustomerPaymentMethodProfile(SecurityToken securityToken, string customerInternalId, PaymentMethodProfile paymentMethodProfile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddCustomerPaymentMethodProfileResponse")]
        System.Threading.Tasks.Task<string> AddCustomerPaymentMethodProfileAsync(SecurityToken securityToken, string customerInternalId, PaymentMethodProfile paymentMethodProfile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerPaymentMethodProfileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool UpdateCustomerPaymentMethodProfile(SecurityToken securityToken, string customerToken, PaymentMethodProfile paymentMethodProfile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateCustomerPaymentMethodProfileResponse")]
        System.Threading.Tasks.Task<bool> UpdateCustomerPaymentMethodProfileAsync(SecurityToken securityToken, string customerToken, PaymentMethodProfile paymentMethodProfile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteCustomerPaymentMethodProfileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool DeleteCustomerPaymentMethodProfile(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/DeleteCustomerPaymentMethodProfileResponse")]
        System.Threading.Tasks.Task<bool> DeleteCustomerPaymentMethodProfileAsync(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfiles", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfilesRespo" +
            "nse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PaymentMethodProfile[] GetCustomerPaymentMethodProfiles(SecurityToken securityToken, string customerToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfiles", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfilesRespo" +
            "nse")]
        System.Threading.Tasks.Task<PaymentMethodProfile[]> GetCustomerPaymentMethodProfilesAsync(SecurityToken securityToken, string customerToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfileResponse" +
            "")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PaymentMethodProfile GetCustomerPaymentMethodProfile(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCustomerPaymentMethodProfileResponse" +
            "")]
        System.Threading.Tasks.Task<PaymentMethodProfile> GetCustomerPaymentMethodProfileAsync(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SetDefaultCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SetDefaultCustomerPaymentMethodProfileRe" +
            "sponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool SetDefaultCustomerPaymentMethodProfile(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SetDefaultCustomerPaymentMethodProfile", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SetDefaultCustomerPaymentMethodProfileRe" +
            "sponse")]
        System.Threading.Tasks.Task<bool> SetDefaultCustomerPaymentMethodProfileAsync(SecurityToken securityToken, string customerToken, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/runTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/runTransactionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionResponse runTransaction(SecurityToken securityToken, TransactionRequestObject tran);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/runTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/runTransactionResponse")]
        System.Threading.Tasks.Task<TransactionResponse> runTransactionAsync(SecurityToken securityToken, TransactionRequestObject tran);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/runCustomerTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/runCustomerTransactionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionResponse runCustomerTransaction(SecurityToken securityToken, string custNum, string paymentMethodID, CustomerTransactionRequest tran);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/runCustomerTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/runCustomerTransactionResponse")]
        System.Threading.Tasks.Task<TransactionResponse> runCustomerTransactionAsync(SecurityToken securityToken, string custNum, string paymentMethodID, CustomerTransactionRequest tran);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTransactionDetails", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTransactionDetailsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionObject GetTransactionDetails(SecurityToken securityToken, string transactionRefNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTransactionDetails", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTransactionDetailsResponse")]
        System.Threading.Tasks.Task<TransactionObject> GetTransactionDetailsAsync(SecurityToken securityToken, string transactionRefNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetReceiptsList", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetReceiptsListResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Receipt[] GetReceiptsList(SecurityToken securityToken, string receiptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetReceiptsList", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetReceiptsListResponse")]
        System.Threading.Tasks.Task<Receipt[]> GetReceiptsListAsync(SecurityToken securityToken, string receiptType);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/EmailReceipt", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/EmailReceiptResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        EmailReceiptResponse EmailReceipt(SecurityToken securityToken, string transactionRefNum, string receiptRefNum, string receiptName, string emailAddress);

        [System.ServiceModel.OperationContractAttribute(Action = "http://eBizCharge.ServiceModel.SOAP/IeBizService/EmailReceipt", ReplyAction = "http://eBizCharge.ServiceModel.SOAP/IeBizService/EmailReceiptResponse")]
        System.Threading.Tasks.Task<EmailReceiptResponse> EmailReceiptAsync(SecurityToken securityToken, string transactionRefNum, string receiptRefNum, string receiptName, string emailAddress);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/RenderReceipt", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/RenderReceiptResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string RenderReceipt(SecurityToken securityToken, string transactionRefNum, string receiptRefNum, string receiptName, string contentType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/RenderReceipt", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/RenderReceiptResponse")]
        System.Threading.Tasks.Task<string> RenderReceiptAsync(SecurityToken securityToken, string transactionRefNum, string receiptRefNum, string receiptName, string contentType);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTransactionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionSearchResult SearchTransactions(SecurityToken securityToken, SearchFilter[] filters, bool matchAll, bool countOnly, string start, string limit, string sort);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTransactionsResponse")]
        System.Threading.Tasks.Task<TransactionSearchResult> SearchTransactionsAsync(SecurityToken securityToken, SearchFilter[] filters, bool matchAll, bool countOnly, string start, string limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchBatches", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchBatchesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BatchSearchResult SearchBatches(SecurityToken securityToken, SearchFilter[] filters, bool matchAll, bool countOnly, string start, string limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchBatches", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchBatchesResponse")]
        System.Threading.Tasks.Task<BatchSearchResult> SearchBatchesAsync(SecurityToken securityToken, SearchFilter[] filters, bool matchAll, bool countOnly, string start, string limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchStatus", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchStatusResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BatchStatus GetBatchStatus(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchStatus", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchStatusResponse")]
        System.Threading.Tasks.Task<BatchStatus> GetBatchStatusAsync(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/CloseBatch", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/CloseBatchResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool CloseBatch(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/CloseBatch", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/CloseBatchResponse")]
        System.Threading.Tasks.Task<bool> CloseBatchAsync(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchTransactionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionObject[] GetBatchTransactions(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetBatchTransactionsResponse")]
        System.Threading.Tasks.Task<TransactionObject[]> GetBatchTransactionsAsync(SecurityToken securityToken, string batchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationDataResponse AddApplicationData(SecurityToken securityToken, string applicationId, string lookupKey, string base64String);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationDataResponse")]
        System.Threading.Tasks.Task<ApplicationDataResponse> AddApplicationDataAsync(SecurityToken securityToken, string applicationId, string lookupKey, string base64String);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetApplicationDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationData GetApplicationData(string applicationId, string lookupKey, string applicationDataInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetApplicationDataResponse")]
        System.Threading.Tasks.Task<ApplicationData> GetApplicationDataAsync(string applicationId, string lookupKey, string applicationDataInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateApplicationDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationDataResponse UpdateApplicationData(string applicationId, string lookupKey, string applicationDataInternalId, ApplicationData applicationData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateApplicationData", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateApplicationDataResponse")]
        System.Threading.Tasks.Task<ApplicationDataResponse> UpdateApplicationDataAsync(string applicationId, string lookupKey, string applicationDataInternalId, ApplicationData applicationData);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesOrderResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderResponse AddSalesOrder(SecurityToken securityToken, SalesOrder salesOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesOrderResponse")]
        System.Threading.Tasks.Task<SalesOrderResponse> AddSalesOrderAsync(SecurityToken securityToken, SalesOrder salesOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesOrderResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderResponse UpdateSalesOrder(SecurityToken securityToken, SalesOrder salesOrder, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesOrderResponse")]
        System.Threading.Tasks.Task<SalesOrderResponse> UpdateSalesOrderAsync(SecurityToken securityToken, SalesOrder salesOrder, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesOrderResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrder GetSalesOrder(SecurityToken securityToken, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesOrder", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesOrderResponse")]
        System.Threading.Tasks.Task<SalesOrder> GetSalesOrderAsync(SecurityToken securityToken, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesOrders", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesOrdersResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrder[] SearchSalesOrders(SecurityToken securityToken, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId, SearchFilter[] filters, int start, int limit, string sort, bool includeItems);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesOrders", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesOrdersResponse")]
        System.Threading.Tasks.Task<SalesOrder[]> SearchSalesOrdersAsync(SecurityToken securityToken, string customerId, string subCustomerId, string salesOrderNumber, string salesOrderInternalId, SearchFilter[] filters, int start, int limit, string sort, bool includeItems);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkSalesOrderAsSynchronized", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkSalesOrderAsSynchronizedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesOrderResponse MarkSalesOrderAsSynchronized(SecurityToken securityToken, string salesOrderInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkSalesOrderAsSynchronized", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkSalesOrderAsSynchronizedResponse")]
        System.Threading.Tasks.Task<SalesOrderResponse> MarkSalesOrderAsSynchronizedAsync(SecurityToken securityToken, string salesOrderInternalId);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesRepResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesRepResponse AddSalesRep(SecurityToken securityToken, SalesRep salesRep);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddSalesRepResponse")]
        System.Threading.Tasks.Task<SalesRepResponse> AddSalesRepAsync(SecurityToken securityToken, SalesRep salesRep);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesRepResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesRepResponse UpdateSalesRep(SecurityToken securityToken, SalesRep salesRep, string salesRepId, string salesRepInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateSalesRepResponse")]
        System.Threading.Tasks.Task<SalesRepResponse> UpdateSalesRepAsync(SecurityToken securityToken, SalesRep salesRep, string salesRepId, string salesRepInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesRepResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesRep GetSalesRep(SecurityToken securityToken, string salesRepId, string salesRepInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesRep", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetSalesRepResponse")]
        System.Threading.Tasks.Task<SalesRep> GetSalesRepAsync(SecurityToken securityToken, string salesRepId, string salesRepInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesReps", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesRepsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SalesRep[] SearchSalesReps(SecurityToken securityToken, string salesRepInternalId, string salesRepId, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesReps", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchSalesRepsResponse")]
        System.Threading.Tasks.Task<SalesRep[]> SearchSalesRepsAsync(SecurityToken securityToken, string salesRepInternalId, string salesRepId, SearchFilter[] filters, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddTermsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TermsResponse AddTerms(SecurityToken securityToken, Terms terms);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddTermsResponse")]
        System.Threading.Tasks.Task<TermsResponse> AddTermsAsync(SecurityToken securityToken, Terms terms);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateTermsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TermsResponse UpdateTerms(SecurityToken securityToken, Terms terms, string termsId, string termsInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/UpdateTermsResponse")]
        System.Threading.Tasks.Task<TermsResponse> UpdateTermsAsync(SecurityToken securityToken, Terms terms, string termsId, string termsInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTermsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Terms GetTerms(SecurityToken securityToken, string termsId, string termsInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetTermsResponse")]
        System.Threading.Tasks.Task<Terms> GetTermsAsync(SecurityToken securityToken, string termsId, string termsInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTermsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Terms[] SearchTerms(SecurityToken securityToken, string termsInternalId, string termsId, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTerms", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchTermsResponse")]
        System.Threading.Tasks.Task<Terms[]> SearchTermsAsync(SecurityToken securityToken, string termsInternalId, string termsId, int start, int limit, string sort);

        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationTransactionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationTransactionResponse AddApplicationTransaction(SecurityToken securityToken, ApplicationTransactionRequest applicationTransactionRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationTransaction", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/AddApplicationTransactionResponse")]
        System.Threading.Tasks.Task<ApplicationTransactionResponse> AddApplicationTransactionAsync(SecurityToken securityToken, ApplicationTransactionRequest applicationTransactionRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchApplicationTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchApplicationTransactionsRespons" +
            "e")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationTransactionSearchResult SearchApplicationTransactions(SecurityToken securityToken, SearchFilter[] filters, bool countOnly, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchApplicationTransactions", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/SearchApplicationTransactionsRespons" +
            "e")]
        System.Threading.Tasks.Task<ApplicationTransactionSearchResult> SearchApplicationTransactionsAsync(SecurityToken securityToken, SearchFilter[] filters, bool countOnly, int start, int limit, string sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkApplicationTransactionAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkApplicationTransactionAsAppliedRes" +
            "ponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ApplicationTransactionResponse MarkApplicationTransactionAsApplied(SecurityToken securityToken, string applicationTransactionInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkApplicationTransactionAsApplied", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/MarkApplicationTransactionAsAppliedRes" +
            "ponse")]
        System.Threading.Tasks.Task<ApplicationTransactionResponse> MarkApplicationTransactionAsAppliedAsync(SecurityToken securityToken, string applicationTransactionInternalId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCardInfo", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCardInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GlobalBINData GetCardInfo(SecurityToken securityToken, string cardBIN, string customerInternalId, string paymentMethodId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCardInfo", ReplyAction="http://eBizCharge.ServiceModel.SOAP/IeBizService/GetCardInfoResponse")]
        System.Threading.Tasks.Task<GlobalBINData> GetCardInfoAsync(SecurityToken securityToken, string cardBIN, string customerInternalId, string paymentMethodId);
    }
}
