/*
 * Exposes HTTP POST endpoints for an asset's maintenance records and images, each keyed by a zcid
 * value. Every action checks its required inputs and returns ApiCode.Code1003 if one is missing or
 * empty. Otherwise it hands the values to AssetsLib and returns that DataResult unchanged.
 * add_record reads fields and uploads from the current request, while the others take a JSON body
 * and carry SQLCheckFilter.
 */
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
            Methods meth = new Methods();
            DataResult DT = new DataResult();//错误结构
            // Request[...] searches the query string, form fields, cookies and server variables,
            // so zcid and record may arrive in any of them.
            string zcid = HttpContext.Current.Request["zcid"];
            string record = HttpContext.Current.Request["record"];
            HttpFileCollection files = HttpContext.Current.Request.Files;
            if (string.IsNullOrEmpty(zcid) || string.IsNullOrEmpty(record))
            {
                return ApiCode.Code1003(DT);
            }
            // Uploads are read into memory only after both fields pass the check, so a rejected
            // request never loads file contents.
            List<byte[]> fileList = meth.HttpFilesToByteList(files);
            DT = AssetsLib.AddWeihuRecord4ZC(zcid, record, fileList);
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
            // A property missing from the JSON body reads as null through the dynamic JObject, and
            // the check below treats that like an empty string.
            string zcid = data.zcid;  
            if (string.IsNullOrEmpty(zcid))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.RemoveWeihuRecord4ZC(zcid);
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
            string zcid = data.zcid;  
            // Both zcid and bs are required, and bs is passed to SendImageToSvr as given.
            string bs = data.bs;  
            if (string.IsNullOrEmpty(zcid) || string.IsNullOrEmpty(bs))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.SendImageToSvr(zcid, bs);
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
            string zcid = data.zcid;
            if (string.IsNullOrEmpty(zcid))
            {
                return ApiCode.Code1003(DT);
            }
            DT = AssetsLib.GetImageFromSvr(zcid);
            return DT;
        }

    }

}
