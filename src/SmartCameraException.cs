using System;
using System.Text;


namespace SmartCamera
{
    /// <summary>
    /// Exception that was thrown from the SmartCamera.
    /// </summary>
    public class SmartCameraException : Exception
    {
        /// <summary>
        /// The wrapped exception supplies Message and StackTrace, so the base class fields stay
        /// empty.
        /// </summary>
        private Exception exp;
        /// <summary>
        /// Construct an exception messages from another exception.
        /// </summary>
        /// <param name="e">Reference to the error-originating exception.</param>
        public SmartCameraException(Exception e) { exp = e; }

        /// <summary>
        /// Construct an exception from an error message.
        /// </summary>
        /// <param name="e">Error message.</param>
        public SmartCameraException(String e) { exp = new Exception(e); }

        /// <summary>
        /// Error message reporting the reason for the exception.
        /// </summary>
        public override String Message
        {
            get { return exp.Message; }
        }

        /// <summary>
        /// Stack trace of the error-originating exception.
        /// </summary>
        public override String StackTrace
        {
            get { return exp.StackTrace; }
        }
        /// <summary>
        /// Returns the root exception that caused this exception.
        /// </summary>
        /// <returns>Exception object containing information about the root cause of the exception.</returns>
        public override Exception GetBaseException()
        {
            return exp;
        }

        /// <summary>
        /// Constructs a string representing the exception.
        /// </summary>
        /// <returns>String representing the error message and stack trace.</returns>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SmartCameraException caught:\n\n");
            sb.Append(exp.Message);
            if (exp.StackTrace != null)
            {
                // Added only when the inner exception was thrown; an exception built from a
                // message has no trace.
                sb.Append("\n" + exp.StackTrace);
            }
            return sb.ToString();
        }
    }

}
