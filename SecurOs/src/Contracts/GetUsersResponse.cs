/*
 * User list reply: a status plus data entries. Each user's id, department and rights ids are kept
 * as strings, alongside name, email, phone and comment.
 */
using System.Collections.Generic;
namespace SecurOs.Contracts
{
    public class SecurOsUser
    {
        public string comment { get; set; }

        public string department_id { get; set; }
        public string email { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string phone { get; set; }

        public string user_rights_id { get; set; }
    }

    public class SecurOsUsersResponse
    {
        public List<SecurOsUser> data { get; set; }
        public string status { get; set; }
    }
}
