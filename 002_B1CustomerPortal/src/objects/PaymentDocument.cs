namespace B1CustomerPortal.objects
{
    /// <summary>
    /// One document picked for payment; Payment.aspx lists the session's picks (Session["DOCLIST"])
    /// in its grid and totals their PaymentAmount.
    /// </summary>
    public class PaymentDocument
    {
        public decimal PaymentAmount { get; set; }
    }
}
