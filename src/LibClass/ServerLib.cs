/*
 * Static service functions for the API, each answering with a DataResult whose code comes from
 * ApiCode. A login key is read in two steps: appkey, after URL-decoding and DES.GetGuidKeys, must
 * yield 8 key characters followed by an expiry time. Infokey, passed to DES.DecryptDES with those
 * 8 characters, holds the user name padded to 16 characters followed by the password.
 * VerifyService adds a password check against WebUserDictionary, while UserKeyDecrypt only returns
 * the name. Every catch logs through Libs.ErrorLog and answers 1004, except ProgramVersion, which
 * answers 1011.
 */
using AlarmCenter.DataCenter;
using NorreLia.Net.Models;
using System;
using System.Configuration;
using System.Globalization;
using System.Web;

namespace NorreLia.Net.LibClass
{
    public class ServerLib : Libs
    {
        /// <summary>
        /// 验证密钥：appkey 过期 1001，账户或密码错误 1002，参数有误 1008；通过时 message 为用户名
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="infokey"></param>
        /// <returns></returns>
        public static DataResult VerifyService(string appkey, string infokey)
        {
            string password;
            DataResult dr = KeyDecrypt(appkey, infokey, out password);
            try
            {
                // Only a successfully decoded key is checked further; a 1001, 1008 or 1004 from
                // KeyDecrypt is returned as it is.
                if (dr.code == 200)
                {
                    string userName = dr.message;
                    // The user is removed and added again before the lookup, so the password is
                    // compared with what AddUser loads now rather than an entry left from an
                    // earlier call.
                    WebUserDictionary.RemoveUser(userName);
                    WebUserDictionary.AddUser(userName);
                    UserItem user = WebUserDictionary.GetWebUser(userName);
                    // A null user gives 1002 just as a mismatch does, and the comparison is exact
                    // and case-sensitive.
                    if (user == null || user.UserPWD != password)
                    {
                        return ApiCode.Code1002(dr);
                    }
                }
                return dr;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dr, ex.ToString());
            }
        }

        /// <summary>
        /// 解密密钥，不验证密码：message 为用户名
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="infokey"></param>
        /// <returns></returns>
        public static DataResult UserKeyDecrypt(string appkey, string infokey)
        {
            string password;
            return KeyDecrypt(appkey, infokey, out password);
        }

        private static DataResult KeyDecrypt(string appkey, string infokey, out string password)
        {
            DataResult dr = new DataResult();
            // password stays null on every failure path.
            password = null;
            try
            {
                string guidKey = DES.GetGuidKeys(HttpUtility.UrlDecode(appkey));
                DateTime expirationDate;
                // The text must be longer than 8 characters, and everything after the 8th must
                // match the date layout exactly, otherwise the answer is 1008.
                if (guidKey.Length <= 8 || !DateTime.TryParseExact(guidKey.Substring(8), "yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out expirationDate))
                {
                    return ApiCode.Code1008(dr);
                }
                // An expiry strictly before now gives 1001; one equal to now still passes.
                if (expirationDate < DateTime.Now)
                {
                    return ApiCode.Code1001(dr);
                }
                string userInfo = DES.DecryptDES(HttpUtility.UrlDecode(infokey), guidKey.Substring(0, 8));
                // Text shorter than 16 characters gives 1008; exactly 16 characters gives an empty
                // password.
                if (userInfo.Length < 16)
                {
                    return ApiCode.Code1008(dr);
                }
                // Example: "admin" plus 11 spaces, then "pw", gives user "admin" and password
                // "pw". TrimEnd drops only trailing whitespace.
                password = userInfo.Substring(16).TrimEnd();
                return ApiCode.Code200(dr, userInfo.Substring(0, 16).TrimEnd());
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dr, ex.ToString());
            }
        }

        /// <summary>
        /// 执行查询，data 为 DataTable（SQL 出错时为 null）
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataResult GetDataTableSQL(string sql)
        {
            DataResult dr = new DataResult();
            try
            {
                // The table is stored as returned, and code keeps DataResult's default because no
                // ApiCode call is made on success.
                dr.data = DataCenter.db_proxy.GetDataTableFromSQL(sql);
                return dr;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dr, ex.ToString());
            }
        }

        /// <summary>
        /// 执行 SQL，data 为影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataResult ExecuteSQL(string sql)
        {
            DataResult dr = new DataResult();
            try
            {
                dr.data = DataCenter.db_proxy.ExecuteSQL(sql);
                return dr;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dr, ex.ToString());
            }
        }

        /// <summary>
        /// 程序版本
        /// </summary>
        /// <returns></returns>
        public static DataResult ProgramVersion()
        {
            DataResult dr = new DataResult();
            try
            {
                dr.data = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return dr;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1011(dr);
            }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        /// <returns></returns>
        public static DataResult GetAuthName()
        {
            DataResult dr = new DataResult();
            try
            {
                // A missing AuthName setting gives null data rather than an exception.
                dr.data = ConfigurationManager.AppSettings["AuthName"];
                return dr;
            }
            catch (Exception ex)
            {
                Libs.ErrorLog(ex.ToString(), "");
                return ApiCode.Code1004(dr, ex.ToString());
            }
        }

        /// <summary>
        /// 版本更新检查："1" 有新版本，"0" 没有
        /// </summary>
        /// <param name="fromPath">来源路径</param>
        /// <returns></returns>
        public static DataResult VersionAutoUpdate(string fromPath)
        {
            return UpdateLib.CheckUpdate();
        }
    }
}
