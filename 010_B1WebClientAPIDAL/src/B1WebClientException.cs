using System;

namespace B1WebClientAPI.DAL
{
    /// <summary>
    /// Exception type that adds no members of its own, so callers can catch it by type and read the
    /// base message and inner exception.
    /// </summary>
    public class B1WebClientException : Exception
    {
        public B1WebClientException() { }
        public B1WebClientException(string message) : base(message) { }
        public B1WebClientException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Passes stored serialization data to the base Exception so an instance can be rebuilt
        /// from it.
        /// </summary>
        public B1WebClientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
