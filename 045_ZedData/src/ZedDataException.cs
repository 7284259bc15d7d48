/*
 * Serializable exception type for ZedData, with standard constructors plus a deserialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace ZedData
{
    [Serializable()]
    public class ZedDataException : System.Exception, System.Runtime.Serialization.ISerializable
    {
        public ZedDataException() { }

        public ZedDataException(string message) : base(message) { }

        public ZedDataException(string message, System.Exception e) : base(message, e) { }

        /// <summary>
        /// Reads nothing from info or context and uses the base parameterless constructor.
        /// </summary>
        protected ZedDataException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) { }
    }
}
