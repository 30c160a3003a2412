/*
 * Holds an error reply: the error, its message and request_id.
 */
namespace SecurOs.Contracts
{
    public class ErrorData
    {
        public string error { get; set; }

        public string message { get; set; }

        public string request_id { get; set; }
    }

}
