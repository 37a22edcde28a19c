/*
 * Carries a user name and an expiration date as plain, unvalidated strings.
 */
using System.Web;

namespace NorreLia.Net.Models
{
    public class ClientInfo
    {
        public string userName
        {
            get;
            set;
        }
        public string expirationDate
        {
            get;
            set;
        }
    }
}
