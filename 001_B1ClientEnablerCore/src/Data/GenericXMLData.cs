/*
 * B1Data subclass that adds nothing; its fields stay unset until Init is called.
 */
namespace B1ClientEnabler.Core.Data
{
    public class GenericXMLData : B1Data
    {
        public GenericXMLData(): base()
        {
        }
    }
}
