/*
 * Checks that MessageEventBus.Instance delivers a published argument only to handlers subscribed
 * to the same token, and stops delivering after UnSubscribe. Both tokens wrap fresh GUIDs, so
 * other subscribers on the shared bus are not reached.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using Xunit;

namespace RelationshipDepict.Tests
{
    public class MessageBusTests
    {
        [Fact]
        public void PublishedMessageReachesSubscribersOfItsTokenUntilUnsubscribed()
        {
            var token = new MessageToken(Guid.NewGuid());
            var other = new MessageToken(Guid.NewGuid());
            var received = new List<object>();
            MessageEventHandler handler = (sender, args) => received.Add(args.Argument);
            MessageEventBus.Instance.Subscribe(token, handler);

            MessageEventBus.Instance.Publish(token, this, new MessageEventArgs { Argument = "first" });
            MessageEventBus.Instance.Publish(other, this, new MessageEventArgs { Argument = "other" });
            MessageEventBus.Instance.UnSubscribe(token, handler);
            MessageEventBus.Instance.Publish(token, this, new MessageEventArgs { Argument = "after" });

            // Only "first" arrives: "other" went to a different token, and "after" was published
            // after the handler was removed.
            Assert.Equal(new object[] { "first" }, received);
        }
    }
}
