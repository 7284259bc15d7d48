/*
 * Derives from B1Data and adds a read-only Key property of its own.
 */
namespace B1ClientEnabler.Core.Data
{
    public class UDOData : B1Data
    {
        public string Key
        {
            get { return null; }
        }

        public UDOData() : base() { }
    }
}
