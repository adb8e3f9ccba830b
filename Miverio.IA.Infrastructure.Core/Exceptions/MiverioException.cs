using System;

namespace Miverio.IA.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// The program's own failure, carrying a message for the user.
    /// </summary>
    public class MiverioException : Exception
    {
        public MiverioException(string message) : base(message)
        {
        }

        public MiverioException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
