/*
 * Registers push devices and sends push messages through JPushLib. The POST actions read fields
 * from a JSON body and require only id. They pass JPushLib the caller's token, taken from the
 * scheme part of the Authorization header. get_push_all takes no input and returns JPushLib's
 * result directly.
 */
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorreLia.Net.Controllers
{
    public class JPushController : ApiAuthController
    {
        /// <summary>
        /// 增加当前用户PushID设备
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object add_push_id(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string id = data.id;
            string phoneName = data.phoneName;
            string phoneModel = data.phoneModel;
            // phoneName, phoneModel and phoneVersion are optional and may reach AddPushID as null.
            string phoneVersion = data.phoneVersion;
            if (string.IsNullOrEmpty(id))
                return ApiCode.Code1003(DT);
           
            // The token is the Authorization header's scheme, its first word, not the parameter
            // that may follow it.
            string token = Request.Headers.Authorization.Scheme;
            DT= JPushLib.AddPushID(id,phoneName,phoneModel,phoneVersion, token);
            return DT;
        }

        /// <summary>
        /// 获取PushID设备集合
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object get_push_all()
        {
            return JPushLib.GetPushAll();
        }

        /// <summary>
        /// 消息通知调用
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object send_push_msg(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string id = data.id;
            // message is not checked, so it may reach SendMessageForID as null or empty.
            string message = data.message;
            if (string.IsNullOrEmpty(id))
                return ApiCode.Code1003(DT);

            string token = Request.Headers.Authorization.Scheme;
            DT = JPushLib.SendMessageForID(id, message, token);
            return DT;
        }
    }
}
