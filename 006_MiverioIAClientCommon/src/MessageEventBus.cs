using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Process-wide publish/subscribe by MessageToken. Publish calls every handler subscribed to the
    /// token, in subscription order, on the publishing thread.
    /// </summary>
    public class MessageEventBus
    {
        public static MessageEventBus Instance { get; } = new MessageEventBus();

        /// <summary>
        /// All access goes through a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<MessageToken, List<MessageEventHandler>> _handlers = new Dictionary<MessageToken, List<MessageEventHandler>>();

        public void Subscribe(MessageToken token, MessageEventHandler handler)
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(token, out var list))
                {
                    // The first subscriber to a token creates its list.
                    _handlers[token] = list = new List<MessageEventHandler>();
                }
                // Duplicates are kept: a handler subscribed twice is called twice per publish.
                list.Add(handler);
            }
        }

        public void UnSubscribe(MessageToken token, MessageEventHandler handler)
        {
            lock (_handlers)
            {
                if (_handlers.TryGetValue(token, out var list))
                {
                    // Removes one occurrence. An emptied list stays in the dictionary.
                    list.Remove(handler);
                }
            }
        }

        public void Publish(MessageToken token, object sender = null, MessageEventArgs args = null)
        {
            MessageEventHandler[] handlers;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(token, out var list))
                {
                    return;
                }
                // Copied under the lock and called outside it, so a handler can subscribe or
                // unsubscribe during a publish without deadlock. Such changes take effect from the
                // next publish.
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                // A handler that throws stops the rest, and the exception reaches the publisher.
                handler(sender, args);
            }
        }
    }
}
