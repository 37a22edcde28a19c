/*
 * Result shape returned by the Lib methods. The constructor presets code to 200, so an untouched
 * result reads as success.
 */
using System.Web;

namespace NorreLia.Net.Models
{
    public class DataResult
    {
        public DataResult()
        {
            this.code = 200;
        }

        public int code { get; set; }
        public string message { get; set; }
        public object data { get; set; }
    }
}
