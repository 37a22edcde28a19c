/*
 * Flags text containing SQL comment markers or keyword sequences shaped like statements, ignoring
 * case. Lone words such as "select", "update" or "drop" pass, while "select a from b" or "drop
 * table t" is caught.
 */
using System.Text.RegularExpressions;

namespace NorreLia.Net.LibClass
{
    public class SqlChecker
    {
        /// <summary>
        /// SQL 语句关键字（作为语句使用时）与注释
        /// </summary>
        private static readonly Regex KeyWord = new Regex(
            @"(--|/\*|\bselect\b[\s\S]+\bfrom\b|\binsert\s+into\b|\bupdate\s+\[?\w+\]?\s+set\b|\bdelete\s+from\b|\b(drop|truncate|alter|create)\s+(table|database|view|procedure|index)\b|\bexec(ute)?(\s+|\()\w|\bunion\b[\s\S]*\bselect\b)",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// 检查是否含有 SQL 语句，含有时返回 true
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool CheckKeyWord(string text)
        {
            // Null text makes Regex.IsMatch throw ArgumentNullException.
            return KeyWord.IsMatch(text);
        }
    }
}
