/*
 * Handles voice commands. The recognized text is matched against the name of every setting in
 * SetParm, and the first setting whose name occurs anywhere in the text is executed through
 * DataCenter.proxy.SetParm1 with "voice" as the user and answered with 201. No match, or base64
 * that will not decode, gives 1006.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Data;
using System.Text;

namespace NorreLia.Net.LibClass
{
    public class VoiceLib : Libs
    {
        /// <summary>
        /// 语音控制：识别出的文字含有某个设置项名称时执行该设置
        /// </summary>
        /// <param name="data">文字，或 base64 的 UTF-8 文字</param>
        /// <param name="type">"string" 或 "byte"</param>
        /// <returns></returns>
        public static DataResult VoiceControl(string data, string type)
        {
            DataResult result = new DataResult();
            try
            {
                string text = data;
                // Any type other than "byte" takes data as plain text.
                if (type == "byte")
                {
                    try
                    {
                        text = Encoding.UTF8.GetString(Convert.FromBase64String(data));
                    }
                    catch (FormatException)
                    {
                        return ApiCode.Code1006(result);
                    }
                }

                DataTable dt = DataCenter.db_proxy.GetDataTableFromSQL("select equip_no,set_no,set_nm from SetParm order by equip_no,set_no");
                // Rows come ordered by equip_no, then set_no, so when several names occur in the
                // text, the lowest device and setting numbers win. Empty names are skipped because
                // "" is contained in every string.
                foreach (DataRow row in dt.Rows)
                {
                    string set_nm = row["set_nm"].ToString();
                    if (set_nm != "" && text.Contains(set_nm))
                    {
                        DataCenter.proxy.SetParm1(Convert.ToInt32(row["equip_no"]), Convert.ToInt32(row["set_no"]), "voice");
                        return ApiCode.Code201(result);
                    }
                }
                return ApiCode.Code1006(result);
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(result, ex.ToString());
            }
        }
    }
}
