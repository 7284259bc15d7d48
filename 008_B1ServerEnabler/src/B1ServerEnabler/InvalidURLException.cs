using System;

namespace B1ServerEnabler
{
    /// <summary>
    /// Exception class for invalid URIs.
    /// </summary>
    public class InvalidURLException : B1EnablerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidURLException"/> class.
        /// </summary>
        public InvalidURLException()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidURLException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidURLException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidURLException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InvalidURLException(string message)
            : base(message)
        {
        }
    }

}
