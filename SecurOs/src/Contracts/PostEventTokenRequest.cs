/*
 * Socket request shapes. SocketAuthRequest sends a token under a type. SocketSubscribeRequest
 * carries an id and a SubscribeBody, which can clear the subscriptions and add or delete Rules by
 * type, id, states, action and events.
 */
using System.Collections.Generic;
namespace SecurOs.Contracts
{
    public class SocketAuthRequest
    {
        public string type { get; set; }

        public string token { get; set; }
    }

    public class Rule
    {
        public string type { get; set; }
        public string id { get; set; }

        public List<string> states { get; set; }

        public string action { get; set; }

        public List<string> events { get; set; }
    }

    public class SubscribeBody
    {
        public bool clear { get; set; }
        public List<Rule> add_rules { get; set; }
        public List<Rule> delete_rules { get; set; }
    }

    public class SocketSubscribeRequest
    {
        public string type { get; set; }
        public int id{ get; set; }
        public SubscribeBody data { get; set; }
    }
}
