namespace Miverio.IA.Client.Common
{

    /// <summary>
    /// Delegate that specifies the signature for message event handlers.
    /// </summary>
    /// <param name="sender">Object that raised the event.</param>
    /// <param name="args">Event argument.</param>
    public delegate void MessageEventHandler(object sender, MessageEventArgs args);
}
