/*
 * Holds one stream's identifier, URL and type; the constructor sets all three, and each stays
 * publicly settable afterwards.
 */
using SecurOs.Messages.Messages.Commands;

namespace SecurOs.Client
{
    public class StreamInfo
    {
        public string StreamID { get; set; }

        public StreamType Type { get; set; }

        public string Url { get; set; }

        public StreamInfo(string streamId, string url, StreamType type)
        {
            StreamID = streamId;
            Url = url;
            Type = type;
        }
    }
}
