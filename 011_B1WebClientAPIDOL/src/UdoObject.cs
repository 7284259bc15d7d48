using B1WebClientAPI.DOL.Reflection;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// A user-defined object, mapped by the same B1Object* column, key and collection attributes.
    /// </summary>
    public class UdoObject : B1Object
    {
        /// <summary>
        /// The UDO code registered on the server; by default the class's element name.
        /// </summary>
        public virtual string UdoName
        {
            get { return GetType().GetElementName(); }
        }
    }
}
