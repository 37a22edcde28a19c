/*
 * A pair of key strings, appkey and infokey, with no behaviour of its own.
 */
using System.Web;

namespace NorreLia.Net.Models
{
    public class KeysInfo
    {
        public string appkey { get; set; }
        public string infokey { get; set; }
    }
}
