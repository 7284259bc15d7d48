namespace welnoTra.ServerManager
{
    using System;

    /// <summary>
    /// Raised by MetaDataManager when the metadata versions cannot be checked, e.g. when no
    /// companies are configured.
    /// </summary>
    public class MetaDataManagerException : Exception
    {
        public MetaDataManagerException(string message)
            : base(message)
        {
        }
    }
}
