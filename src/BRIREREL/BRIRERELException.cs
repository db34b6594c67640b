using System;

namespace BRIREREL
{   
    /// <summary>
    /// The exception that is thrown when abnormal situation occurs in BRIREREL Unity SDK.
    /// </summary>
    [Serializable]
    public class BRIRERELException : ApplicationException
    {
		/// <summary>
        /// Initializes a new instance of the BRIRERELException class.
        /// </summary>
        public BRIRERELException()
        {}

        /// <summary>
        /// Initializes a new instance of the BRIRERELException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public BRIRERELException(string message) : base(message)
        {}

        /// <summary>
        /// Initializes a new instance of the BRIRERELException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public BRIRERELException(string message, System.Exception inner) : base(message, inner)
        {}
    }
}
