/*
 * Each static helper stamps a fixed numeric code and message onto the DataResult passed in and
 * returns that same instance, so a caller can write return ApiCode.CodeX(dr). The two Code200
 * overloads leave data as it was. Every other helper overwrites data, with null for most codes and
 * with false for 1013 to 1015. The messages are fixed Chinese text for the client, except in
 * Code1004, which takes its message from the caller.
 */
using NorreLia.Net.Models;
using System.Web;

namespace NorreLia.Net.LibClass
{
    public class ApiCode
    {
        /// <summary>
        /// This overload puts the given user name into message instead of a status text, so
        /// Code200(dr, "admin") yields code 200, message "admin", and data unchanged.
        /// </summary>
        public static DataResult Code200(DataResult dr, string userName)
        {
            dr.code = 200;
            dr.message = userName;
            return dr;
        }

        public static DataResult Code200(DataResult dr)
        {
            dr.code = 200;
            dr.message = "OK";
            return dr;
        }

        /// <summary>
        /// Unlike the 200 overloads, 201 clears data, so the reply carries only the code and the
        /// message.
        /// </summary>
        public static DataResult Code201(DataResult dr)
        {
            dr.code = 201;
            dr.message = "操作成功";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1000(DataResult dr)
        {
            dr.code = 1000;
            dr.message = "无法连接服务器";
            dr.data = null;
            return dr;
        }
        public static DataResult Code1001(DataResult dr)
        {
            dr.code = 1001;
            dr.message = "appkey已过期，请重新获取appkey";
            dr.data = null;
            return dr;
        }
        public static DataResult Code1002(DataResult dr)
        {
            dr.code = 1002;
            dr.message = "用户名或密码错误";
            dr.data = null;
            return dr;
        }
        public static DataResult Code1003(DataResult dr)
        {
            dr.code = 1003;
            dr.message = "参数值不能为空";
            dr.data = null;
            return dr;
        }

        /// <summary>
        /// The Lib classes use 1004 as their general failure code; their catch blocks pass the full
        /// exception text as msg.
        /// </summary>
        public static DataResult Code1004(DataResult dr, string msg)
        {
            dr.code = 1004;
            dr.message = msg;
            dr.data = null;
            return dr;
        }

        public static DataResult Code1005(DataResult dr)
        {
            dr.code = 1005;
            dr.message = "当前用户无权限访问";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1006(DataResult dr)
        {
            dr.code = 1006;
            dr.message = "服务器未能识别语音";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1007(DataResult dr)
        {
            dr.code = 1007;
            dr.message = "认证参数不全";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1008(DataResult dr)
        {
            dr.code = 1008;
            dr.message = "认证参数有误";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1010(DataResult dr)
        {
            dr.code = 1010;
            dr.message = "未找到AlarmCenter程序目录";
            dr.data = null;
            return dr;
        }

        public static DataResult Code1011(DataResult dr)
        {
            dr.code = 1011;
            dr.message = "无法读取到程序版本";
            dr.data = null;
            return dr;
        }

        /// <summary>
        /// Starting here, the failure helpers set data to false rather than null.
        /// </summary>
        public static DataResult Code1013(DataResult dr)
        {
            dr.code = 1013;
            dr.message = "tcp连接未能匹配到服务，请查看当前ip与AlarmCenter服务绑定的IP是否一致";
            dr.data = false;
            return dr;
        }

        public static DataResult Code1014(DataResult dr)
        {
            dr.code = 1014;
            dr.message = "AlarmCenter服务未启动或服务运行出错，若服务出错请查看/AlarmCenter/XLog.txt错误日志";
            dr.data = false;
            return dr;
        }

        public static DataResult Code1015(DataResult dr)
        {
            dr.code = 1015;
            dr.message = "验证码输入错误";
            dr.data = false;
            return dr;
        }
    }
}
