/*
 * Socket message shape: a type plus data holding event fields (action, id, parameters, ticks,
 * time, type). The same data can instead carry error, message and request_id, as in ErrorData.
 */
using System;
using System.Collections.Generic;
namespace SecurOs.Contracts
{
    public class SocketEventData
    {
        public string action { get; set; }
        public string id { get; set; }

        public Dictionary<string, string> parameters { get; set; }

        public long ticks { get; set; }

        public DateTime time { get; set; }
        public string type { get; set; }

        public string error { get; set; }

        public string message { get; set; }

        public string request_id { get; set; }
    }

    public class SecurOsEvent
    {
        public SocketEventData data { get; set; }
        public string type { get; set; }
    }
}
