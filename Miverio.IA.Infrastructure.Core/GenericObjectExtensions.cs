namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// Small checks shared by the client.
    /// </summary>
    public static class GenericObjectExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
