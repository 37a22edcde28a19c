/*
 * Stateless helpers used by the library classes. They cover an append-only error log, turning
 * uploaded files into byte arrays, splitting the permission string, building SQL condition text
 * from comma-separated device numbers or a time range, and XML deserialization. Every
 * device-number helper goes through EquipNumbers, so only entries that parse as integers reach the
 * SQL text, and other entries are dropped without an error. VideoLib reaches these methods through
 * Libs.meth.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Serialization;

namespace NorreLia.Net.LibClass
{
    public class Methods
    {
        /// <summary>
        /// 异常日志：写入 path，path 为空时写入程序目录下的 ErrorLog.txt
        /// </summary>
        /// <param name="error"></param>
        /// <param name="path"></param>
        public void ErrorLog(string error, string path)
        {
            // Any write failure is swallowed, so logging never throws back into a caller that is
            // already inside its own catch block.
            try
            {
                // A null or empty path means the default file in the application folder. Each call
                // appends one line: the 24-hour timestamp, a space, then the text.
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt");
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + error + Environment.NewLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 上传文件转 byte 集合
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public List<byte[]> HttpFilesToByteList(HttpFileCollection files)
        {
            List<byte[]> list = new List<byte[]>();
            for (int i = 0; i < files.Count; i++)
            {
                // Disposing the reader also closes the upload's InputStream. The list keeps the
                // order of the collection, and an empty collection gives an empty list.
                using (BinaryReader reader = new BinaryReader(files[i].InputStream))
                {
                    list.Add(reader.ReadBytes(files[i].ContentLength));
                }
            }
            return list;
        }

        /// <summary>
        /// 拆分权限串 "设备号,...;设备号.项号,..."：[0] 设备号，[1] 特定项（没有 ; 时为 null）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string[][] EquipListSp(string list)
        {
            // Example: "1,2;3.5,4.1" gives [0] = {"1","2"} and [1] = {"3.5","4.1"}, while "1,2"
            // gives [1] = null. Text after a second ';' is ignored, and "1,,2," loses its empty
            // entries.
            string[] parts = list.Split(';');
            string[][] result = new string[2][];
            result[0] = parts[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            result[1] = parts.Length > 1 ? parts[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
            return result;
        }

        /// <summary>
        /// 权限串中的设备号
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string[] EquipList(string list)
        {
            return EquipListSp(list)[0];
        }

        /// <summary>
        /// equip_no_list 中用户可浏览的设备号，逗号分隔，没有时为 ""
        /// </summary>
        /// <param name="list">权限串</param>
        /// <param name="equip_no_list">设备号，逗号分隔</param>
        /// <returns></returns>
        public string EquipListUser(string list, string equip_no_list)
        {
            string[] allowed = EquipList(list);
            // Matching is by text against each number's canonical form. With list "1,2,5" and
            // equip_no_list "2, 3,x,5", the numbers are 2,3,5 and the result is "2,5". A
            // permission entry written as "02" or " 2" would not match.
            return string.Join(",", EquipNumbers(equip_no_list).Where(n => allowed.Contains(n.ToString())));
        }

        /// <summary>
        /// 设备号条件
        /// </summary>
        /// <param name="equip_no_list"></param>
        /// <returns></returns>
        public string ConditionEquipNo(string equip_no_list)
        {
            // Non-integer entries vanish: "3,a,4" gives "equip_no in (3,4)".
            return "equip_no in (" + string.Join(",", EquipNumbers(equip_no_list)) + ")";
        }

        /// <summary>
        /// 接在 "where (Equip.equip_no = 表.equip_no " 之后的设备号条件，没有设备时为 ""
        /// </summary>
        /// <param name="equip_no_list"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public string SQLEquipConnect(string equip_no_list, string tableName)
        {
            List<int> numbers = EquipNumbers(equip_no_list);
            // When no entry parses, nothing is returned, so the closing ')' is left out as well.
            if (numbers.Count == 0)
            {
                return "";
            }
            // The leading ')' closes the parenthesis in the caller's text: "3,4" with table
            // YcYxEvt gives ") and YcYxEvt.equip_no in (3,4)".
            return ") and " + tableName + ".equip_no in (" + string.Join(",", numbers) + ")";
        }

        /// <summary>
        /// 时间区间条件，times 为 "开始时间,结束时间"
        /// </summary>
        /// <param name="times"></param>
        /// <returns></returns>
        public string SQLTimeConnect(string times)
        {
            string[] time = times.Split(',');
            // Both parts go through DateTime.Parse with the current culture and are written back
            // in one fixed 24-hour format, with both bounds inclusive. Fewer than two parts, or a
            // time that will not parse, throws.
            return "time >= '" + DateTime.Parse(time[0]).ToString("yyyy-MM-dd HH:mm:ss") + "' and time <= '" + DateTime.Parse(time[1]).ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }

        /// <summary>
        /// XML 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public T DeserializeObject<T>(string xml)
        {
            // The XML root must match what XmlSerializer expects for T, otherwise Deserialize
            // throws InvalidOperationException.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Splits on commas, trims each entry and keeps those that parse as int, in order and with
        /// duplicates: "3, 7,abc,,7" gives 3,7,7.
        /// </summary>
        private static List<int> EquipNumbers(string equip_no_list)
        {
            List<int> numbers = new List<int>();
            foreach (string s in equip_no_list.Split(','))
            {
                int n;
                if (int.TryParse(s.Trim(), out n))
                {
                    numbers.Add(n);
                }
            }
            return numbers;
        }
    }
}
