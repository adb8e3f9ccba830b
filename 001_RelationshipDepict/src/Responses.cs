/*
 * Holds a response's data string, a success flag and a message.
 */
namespace RelationshipDepict
{
    public class Responses
    {
        public string data { get; set; }

        public bool success { get; set; }

        public string message { get; set; }
    }
}
