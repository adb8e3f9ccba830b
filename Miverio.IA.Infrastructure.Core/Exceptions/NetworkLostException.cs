using System;

namespace Miverio.IA.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Raised when a request to the cloud service finds no network; ExceptionHelper announces it
    /// as a temporary message instead of an error dialog.
    /// </summary>
    public class NetworkLostException : MiverioException
    {
        public NetworkLostException() : base("网络连接已断开")
        {
        }

        public NetworkLostException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
