using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// What a published message carries to its subscribers.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public object Source { get; set; }

        public object Argument { get; set; }

        public string EventType { get; set; }
    }
}
