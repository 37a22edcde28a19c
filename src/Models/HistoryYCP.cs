/*
 * Holds one point of a historical series: a timestamp, a series point type and a value, all stored
 * as strings.
 */
using System.Web;

namespace NorreLia.Net.Models
{
    /// <summary>
    /// 遥测历史数据
    /// </summary>
    public class HistoryYCP
    {
        public string datetime { get; set; }
        public string mySeriesPointType { get; set; }
        public string value { get; set; }
    }
}
