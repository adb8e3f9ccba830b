using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Identifies one kind of message on the MessageEventBus; two tokens are equal when their ids are.
    /// </summary>
    public class MessageToken : IEquatable<MessageToken>
    {
        public MessageToken(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public bool Equals(MessageToken other) => other != null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as MessageToken);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
