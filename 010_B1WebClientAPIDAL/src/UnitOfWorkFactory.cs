/*
 * Creates a fresh UnitOfWork on each StartNew call, and the private constructor blocks instances
 * of the factory itself.
 */
using log4net;

namespace B1WebClientAPI.DAL
{
    public sealed class UnitOfWorkFactory
    {

        private UnitOfWorkFactory()
        {
        }

        // Static methods ------------------
        public static IUnitOfWork StartNew() 
        {
            return new UnitOfWork(); 
        }

    }
}
