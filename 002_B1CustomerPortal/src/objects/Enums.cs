/*
 * Enumerations for parameter sources, payment methods and the outcome states of payment
 * processing.
 */
namespace B1CustomerPortal.objects
{
    public enum ParamType { XPATH, SESSION, URI, CUSTOM }

    public enum PaymentTypeEnum
    {
        CreditCard,
        ACH
    }

	public enum PaymentProcessingStatus
	{
		Success,
		FailedCardValidation,
		FailedOnB1PaymentCreation,
		NoPaymentGateway,
		Initialized,
		NoResponse
	}
}
