using NorreLia.Net.LibClass;
using NorreLia.Net.Models;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorreLia.Net.Controllers
{
    public class AssetsController : ApiAuthController
    {
        /// <summary>
        /// 添加设备表资料（维护资料页面合并后以此连接代替add_track_record,无地图上传）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object add_record()
        {
            Methods MF = new Methods();
            DataResult DT = new DataResult();//错误结构
            string Str = HttpContext.Current.Request["zcid"];
            string Str2 = HttpContext.Current.Request["record"];
            HttpFileCollection HF = HttpContext.Current.Request.Files;
            if (string.IsNullOrEmpty(Str) || string.IsNullOrEmpty(Str2))
            {
                return ApiCode.Code1003(DT);
            }
            List<byte[]> LT = MF.HttpFilesToByteList(HF);
            DT = AssetsLib.AddWeihuRecord4ZC(Str.ToString(), Str2.ToString(), LT);
            return DT;
        }

        /// <summary>
        /// 删除设备维护资料
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object remove_record(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string Str = data.zcid;  
            if (string.IsNullOrEmpty(Str))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.RemoveWeihuRecord4ZC(Str.ToString());
            return DT;
        }

        /// <summary>
        /// 匹配资产维护图片
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object setup_zcimg(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string Str = data.zcid;  
            string Str2 = data.bs;  
            if (string.IsNullOrEmpty(Str) || string.IsNullOrEmpty(Str2))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.SendImageToSvr(Str.ToString(), Str2.ToString());
            return DT;
        }

        /// <summary>
        /// 返回资产维护图片
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [SQLCheckFilter]
        public object get_zcimg(JObject obj)
        {
            DataResult DT = new DataResult();
            dynamic data = obj;
            string Str = data.zcid;
            if (string.IsNullOrEmpty(Str))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.GetImageFromSvr(Str.ToString());
            return DT;
        }

    }

}
