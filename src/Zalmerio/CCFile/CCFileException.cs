using System;

namespace Zalmerio.CCFile
{
    /// <summary>
    /// User-defined exception for handling errors in CCFile.
    /// </summary>
    [Serializable()]
    public class CCFileException : Exception
    {
        #region Constructors
        /// <summary>
        /// Creates message with the text explainig the error.
        /// </summary>
        /// <param name="message">The text explaining the reason for the error.</param>
        public CCFileException(String message) : base(message)
        {
        }
        #endregion
    } 
}
