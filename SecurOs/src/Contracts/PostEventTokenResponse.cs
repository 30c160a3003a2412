/*
 * Reply carrying a socket token under data.token.
 */
namespace SecurOs.Contracts
{
    public class SocketSubscribeInfo
    {
        public string token { get; set; }
    }

    public class SocketEventTokenResponse
    {
        public SocketSubscribeInfo data { get; set; }
    }
}
