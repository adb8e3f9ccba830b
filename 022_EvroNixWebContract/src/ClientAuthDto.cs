/*
 * One client authority entry: a key and display name plus a property name, property value and
 * condition string.
 */
namespace EvroNix.Web.Contract
{
    public class ClientAuthDto
    {
        public string Id { get; set; }

        public string AuthKey { get; set; }

        public string AuthName { get; set; }

        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }

        public string Condition { get; set; }
    }
}
