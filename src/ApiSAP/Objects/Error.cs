/*
 * Error shape: an integer code plus a message holding a language and text.
 */
namespace CyroNor.ApiSAP.Objects
{
    public class Error
    {
        public int code { get; set; }
        public Message message { get; set; }
    }
    public class Message
    {
        public string lang { get; set; }
        public string value { get; set; }
    }
}
