// Stands in for Sunny.Lib, the maker's utility library, which cannot be had.
namespace Sunny.Lib.Extension
{
    using System;
    using System.Text;

    public static class ExceptionExtension
    {
        /// <summary>
        /// The exception's message followed by the message of each inner exception.
        /// </summary>
        public static string DetailMessage(this Exception ex)
        {
            StringBuilder builder = new StringBuilder(ex.Message);
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                builder.Append(Environment.NewLine).Append(inner.Message);
            }
            return builder.ToString();
        }
    }
}
