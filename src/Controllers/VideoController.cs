/*
 * Serves two POST endpoints that hand video requests to VideoLib: one returns playback
 * configuration, the other returns channel configuration for one device number. Both pass along a
 * token read from the request's Authorization header.
 */
using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace NorreLia.Net.Controllers
{
    public class VideoController : ApiAuthController
    {
        /// <summary>
        /// 获取视频播放的配置
        /// </summary>
        [HttpPost]
        [SQLCheckFilter]
        public object video_config()
        {
            // The token is the scheme part of the Authorization header, so a header of
            // "Authorization: abc123" gives "abc123".
            string token = Request.Headers.Authorization.Scheme;
            object resultBack = VideoLib.VideoConfigs(token);
            return resultBack;
        }

        /// <summary>
        /// 根据设备ID获取视频通道配置
        /// </summary>      
        [HttpPost]
        [SQLCheckFilter]
        public object video_infor(JObject obj)
        {
            DataResult result = new DataResult();

            dynamic data = obj;
            string eqpNo = data.equip_no;

            // A missing or empty equip_no stops here with code 1003, before VideoLib is called.
            if (string.IsNullOrEmpty(eqpNo))
            {
                return ApiCode.Code1003(result);
            }

            string token = Request.Headers.Authorization.Scheme;
            result = VideoLib.VideoInfor(eqpNo, token);

            return result;
        }
    }
}
