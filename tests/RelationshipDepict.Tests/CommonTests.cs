/*
 * Checks where Show on an exception sends it on the MessageEventBus. A NetworkLostException
 * becomes a temporary NetWorkLost message and never a ShowError event, while other exceptions go
 * to ShowError. For an EndpointNotFoundException, the event's Argument carries a fixed message
 * text. Handlers are subscribed around the Show calls and removed in finally, because the bus is
 * one shared instance.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Xunit;

namespace RelationshipDepict.Tests
{
    public class CommonTests
    {
        [Fact]
        public void LostNetworkIsAnnouncedAsTemporaryMessageNotAsError()
        {
            var lost = new NetworkLostException("");
            var other = new InvalidOperationException("坏了");
            var temporary = new List<TemporaryMessageEnum>();
            var errors = new List<object>();
            // This handler reads the TemporaryMessageArg from sender, not from args.
            MessageEventHandler onTemporary = (sender, args) => temporary.Add(((TemporaryMessageArg)sender).MessageEnum);
            // The bus is shared, so the handler keeps only events whose Source is one of this
            // test's two exceptions.
            MessageEventHandler onError = (sender, args) => { if (args.Source == lost || args.Source == other) errors.Add(args.Source); };
            MessageEventBus.Instance.Subscribe(MessageTokens.TemporaryMessageEvent, onTemporary);
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowError, onError);
            try
            {
                lost.Show();
                other.Show();
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.TemporaryMessageEvent, onTemporary);
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowError, onError);
            }
            Assert.Equal(new[] { TemporaryMessageEnum.NetWorkLost }, temporary);
            Assert.Equal(new object[] { other }, errors);
        }

        [Fact]
        public void UnreachableServiceIsShownAsErrorWithItsFriendlyMessage()
        {
            var notFound = new EndpointNotFoundException("no endpoint");
            var shown = new List<object>();
            MessageEventHandler onError = (sender, args) => { if (args.Source == notFound) shown.Add(args.Argument); };
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowError, onError);
            try
            {
                notFound.Show();
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowError, onError);
            }
            Assert.Equal(new object[] { "找不到服务或连接已断开！" }, shown);
        }
    }
}
