namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// A message for the enabler's message service, mapped by the B1Object* attributes; the root
    /// element comes from its MessageServiceObject attribute.
    /// </summary>
    public class MessageServiceObject : B1Object
    {
    }
}
