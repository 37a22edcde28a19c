/*
 * Serves the login-related endpoints. verification_code stores a four-character code in the
 * session. getkey_pc checks it and then clears it, so the two must be called in that order within
 * one session. Both key endpoints pad the credentials to fixed widths and DES-encrypt them with an
 * 8-character key derived from a fresh master key. They URL-encode the master key and the
 * ciphertext and pass both to ServerLib.VerifyService. On success the two encoded strings are
 * returned as appkey and infokey. The remaining actions return ServerLib results unchanged.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorreLia.Net.Models;
using NorreLia.Net.App_Start;
using NorreLia.Net.LibClass;

namespace NorreLia.Net.Controllers
{
    public class ServerController : ApiAuthController
    {
        /// <summary>
        /// 获取验证码图片（SVG），验证码存入 Session["VerificationCode"]
        /// </summary>
        /// <returns></returns>
        [HttpGet, AllowAnonymous]
        public object verification_code()
        {
            DataResult dr = new DataResult();
            // The 32 characters leave out I, O, 0 and 1.
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            System.Random random = new System.Random();
            string code = "";
            for (int i = 0; i < 4; i++)
            {
                // Four draws produce a code such as "K7QM". It is uppercase only, which is why
                // getkey_pc uppercases what the user enters.
                code += chars[random.Next(chars.Length)];
            }
            // getkey_pc compares its input against this value.
            HttpContext.Current.Session["VerificationCode"] = code;
            // The code appears as plain text inside the returned SVG markup.
            dr.data = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"80\" height=\"30\"><text x=\"8\" y=\"23\" font-size=\"22\" font-family=\"monospace\">" + code + "</text></svg>";
            return dr;
        }

        /// <summary>
        /// 获取密钥匙串
        /// </summary>
        /// <param name="username">登录账户</param>
        /// <param name="userpwd">登录密码</param>
        /// <param name="verificationCode">验证码</param> 
        [HttpPost, AllowAnonymous]
        [SQLCheckFilter]
        public object getkey_pc(JObject obj)
        {
            DataResult dr = new DataResult();

            dynamic data = obj;
            string username = data.username;
            string userpwd = data.userpwd;
            string verificationCode = data.verificationCode;

            // A missing session value becomes "". The value is removed before any check, so each
            // stored code serves a single attempt, whether it succeeds or fails.
            string vcode = (HttpContext.Current.Session["VerificationCode"] ?? "").ToString();
            HttpContext.Current.Session.Remove("VerificationCode");
            vcode = vcode.Replace(" ", "");
            Libs.meth.ErrorLog(vcode, "");

            if (string.IsNullOrEmpty(verificationCode))
            {
                return ApiCode.Code1015(dr);
            }
            // With input "k7qm" uppercased, it matches a stored "K7QM".
            verificationCode = verificationCode.ToUpper();
            if (!verificationCode.Equals(vcode))
            {
                return ApiCode.Code1015(dr);
            }
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(userpwd))
            {
                return ApiCode.Code1003(dr);
            }

            //为登陆信息预留空格
            int leftUserNameL = 16 - username.Length;
            // The username is padded to 16 characters and the password to 32. A longer value gives
            // a negative count, and the loop then adds nothing. For example, "admin" gets 11
            // spaces, and the combined plaintext for short inputs is 48 characters.
            int leftUserPwdL = 32 - userpwd.Length;
            for (int i = 0; i < leftUserNameL; i++)
            {
                username += " ";
            }
            for (int i = 0; i < leftUserPwdL; i++)
            {
                userpwd += " ";
            }

            // A new master key is made on every call. A second key is derived from it, and its
            // first 8 characters become the DES key.
            string masterKey = DES.GetGuidKeys();
            string encryptMasterKey = DES.GetGuidKeys(masterKey);
            encryptMasterKey = encryptMasterKey.Substring(0, 8);
            string encryptData = DES.EncryptDES(username + userpwd, encryptMasterKey);

            //加密了的应用密匙
            string DkeyStr = HttpUtility.UrlEncode(masterKey);
            //加密的登陆密匙
            string PkeyStr = HttpUtility.UrlEncode(encryptData);

            //把密钥转发给服务器进行验证
            dr = ServerLib.VerifyService(DkeyStr, PkeyStr);
            // On failure the DataResult from VerifyService is returned as it is, with no keys
            // attached.
            if (dr.code == 200)
            {
                KeysInfo keys = new KeysInfo();
                keys.appkey = DkeyStr;
                keys.infokey = PkeyStr;
                dr.data = keys;
            }
            return dr;
        }

        /// <summary>
        /// 获取密钥匙串
        /// </summary>
        /// <param name="username">登录账户</param>
        /// <param name="userpwd">登录密码</param>
        [HttpPost, AllowAnonymous]
        [SQLCheckFilter]
        public object getkey(JObject obj)
        {
            DataResult dr = new DataResult();

            // Missing fields read as null and are caught by the check below.
            dynamic data = obj;
            string username = data.username;
            string userpwd = data.userpwd; 

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(userpwd))
            {
                return ApiCode.Code1003(dr);
            }

            //为登陆信息预留空格
            int leftUserNameL = 16 - username.Length;
            // The password is padded to 16 here, unlike the 32 in getkey_pc, so short inputs give
            // 32 characters of plaintext. This endpoint needs no captcha.
            int leftUserPwdL = 16 - userpwd.Length;
            for (int i = 0; i < leftUserNameL; i++)
            {
                username += " ";
            }
            for (int i = 0; i < leftUserPwdL; i++)
            {
                userpwd += " ";
            }

            string masterKey = DES.GetGuidKeys();
            string encryptMasterKey = DES.GetGuidKeys(masterKey);
            encryptMasterKey = encryptMasterKey.Substring(0, 8);
            string encryptData = DES.EncryptDES(username + userpwd, encryptMasterKey);

            //加密了的应用密匙
            string DkeyStr = HttpUtility.UrlEncode(masterKey);
            //加密的登陆密匙
            string PkeyStr = HttpUtility.UrlEncode(encryptData);

            //把密钥转发给服务器进行验证
            dr = ServerLib.VerifyService(DkeyStr, PkeyStr);
            if (dr.code == 200)
            {
                KeysInfo keys = new KeysInfo();
                keys.appkey = DkeyStr;
                keys.infokey = PkeyStr;
                dr.data = keys;
            } 
            return dr;
        }
         
        /// <summary>
        /// 获取软件版本信息
        /// </summary>
        /// <returns></returns>
        [HttpGet, AllowAnonymous]
        [SQLCheckFilter]
        public object version()
        {
            // The ServerLib result is returned without changes.
            DataResult dr = ServerLib.ProgramVersion();
            return dr;
        } 

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        [HttpGet] 
        [SQLCheckFilter]
        public object auth_name()
        {
            DataResult dr = ServerLib.GetAuthName();
            return dr;
        }
         

        /// <summary>
        /// 获取软件版本信息
        /// </summary>
        ///<param name="fromPath">来源路径: 例如 Silverlight Flash BSClient API</param>
        /// <returns></returns>
        [HttpPost, AllowAnonymous]
        [SQLCheckFilter]
        public object version_adapt(JObject obj)
        {
            dynamic temp = obj;
            // If the body has no fromPath, null is passed on.
            string fromPath = temp.fromPath;
            DataResult dr = ServerLib.VersionAutoUpdate(fromPath);
            return dr;
        }
    }
}
