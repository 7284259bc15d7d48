namespace B1CustomerPortal.objects.Quadavia
{
    /// <summary>
    /// The service call of the Quadavia partner: ServiceCallsManager builds this name
    /// (objects.Quadavia.QuadaviaServiceCall) when the Quadavia theme is on.
    /// </summary>
    public class QuadaviaServiceCall : ServiceCall
    {
    }
}
