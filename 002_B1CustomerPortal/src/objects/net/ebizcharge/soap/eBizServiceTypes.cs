// The data types of the eBizCharge SOAP contract (IeBizService), which the generated proxy held
// beside it: written from the contract's signatures, the proxy's plain serializable classes in
// the service's XML namespace. No WSDL is at hand, so they carry no fields; nothing in the site
// calls the service (a billing gateway, not rebuilt here).
namespace B1CustomerPortal.objects.net.ebizcharge.soap {
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ApplicationData {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ApplicationDataResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ApplicationTransactionRequest {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ApplicationTransactionResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ApplicationTransactionSearchResult {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Atachment {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class BatchSearchResult {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class BatchStatus {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Customer {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class CustomerListSearchResult {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class CustomerResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class CustomerTransactionRequest {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class EPaymentForm {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class EbizWebForm {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class EmailReceiptResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class EmailTemplate {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class GlobalBINData {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Invoice {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class InvoicePaymentRequest {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class InvoicePaymentResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class InvoiceResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ItemDetails {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ItemDetailsResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class LoginResult {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class MerchantData {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class MerchantDataResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class MerchantTransactionData {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class ModifyScheduledRecurringPaymentResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Payment {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class PaymentMethodProfile {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class PaymentRequest {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class PaymentResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Receipt {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class RecurringBilling {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class RecurringBillingDetails {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SalesOrder {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SalesOrderResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SalesRep {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SalesRepResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SearchFilter {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SecurityToken {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SubCustomer {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class SubCustomerResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class Terms {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class TermsResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class TransactionObject {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class TransactionRequestObject {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class TransactionResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class TransactionSearchResult {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class UploadAttachmentResponse {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class UserData {
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://eBizCharge.ServiceModel.SOAP")]
    public partial class UserDataResponse {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModifyScheduledRecurringPaymentStatus", WrapperNamespace="http://eBizCharge.ServiceModel.SOAP", IsWrapped=true)]
    public partial class ModifyScheduledRecurringPaymentStatusRequest {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModifyScheduledRecurringPaymentStatusResponse", WrapperNamespace="http://eBizCharge.ServiceModel.SOAP", IsWrapped=true)]
    public partial class ModifyScheduledRecurringPaymentStatusResponse1 {
    }
}
